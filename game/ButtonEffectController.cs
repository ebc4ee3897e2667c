/*
 * Sets the main item's local scale directly from the given vector.
 */
using UnityEngine;

public class ButtonEffectController : MonoBehaviour
{
    public RectTransform mainItem;
    public void DoScale(Vector3 scale)
    {
        mainItem.localScale = scale;
    }
}
