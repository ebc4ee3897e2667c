/*
 * Shows or hides a loading overlay; each show resets its sprite animation with Initial(0) and runs
 * Play as a coroutine on this component.
 */
using UnityEngine;

public class LoadingBlockController : MonoBehaviour
{
    public SpriteAnimPlayer loadingAnimPlayer;

    public void DisplayLoadingBlock(bool active)
    {
        gameObject.SetActive(active);
        if (active)
        {
            loadingAnimPlayer.Initial(0);
            StartCoroutine(loadingAnimPlayer.Play());
        }
    }
}
