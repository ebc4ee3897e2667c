/*
 * Extension method that tints each renderer in the array with one fill colour and fill amount
 * through its own material property block.
 */
using UnityEngine;

public static class CapooCollectionView
{
    public static void FillColor(this Renderer[] renderers, Color fillColor, float opacity = 1f)
    {
        int SHADER_FILL_PROPERTY = Shader.PropertyToID("_FillPhase");
        int SHADER_FILL_COLOR_PROPERTY = Shader.PropertyToID("_FillColor");
        for (int i = 0; i < renderers.Length; i++)
        {
            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            mpb.SetColor(SHADER_FILL_COLOR_PROPERTY, fillColor);
            mpb.SetFloat(SHADER_FILL_PROPERTY, opacity);
            // This replaces any property block already set on the renderer.
            renderers[i].SetPropertyBlock(mpb);
        }
    }
}
