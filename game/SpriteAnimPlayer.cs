/*
 * Plays the imgs sprites on a UI Image from a coroutine, picking each frame from the time elapsed
 * in the current clip, and hides the Image when done. With Loop on, clips repeat after an optional
 * pause until Duration seconds pass, and a negative Duration never ends. With Loop off, at most
 * one clip plays.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SpriteAnimPlayer : MonoBehaviour
{
    #region Variable Declarations
    public bool Loop = true;
    public float Duration = -1;

    public float clipDuration = 1;

    public bool PlayOnStart = false;
    public Sprite[] imgs;
    public Image renderer;
    #endregion

    #region Unity Lifecycle Methods
    void Start()
    {
        if (PlayOnStart)
            StartCoroutine(Play());
    }
    #endregion

    #region Main Methods
    public void Initial(int startFrame = 0)
    {
        if (imgs == null || renderer == null)
            return;
        if (startFrame >= 0 && startFrame < imgs.Length)
            renderer.sprite = imgs[startFrame];

    }

    public IEnumerator Play(float waitingTime = 0)
    {
        if (imgs == null || renderer == null || clipDuration == 0)
            yield break;
        renderer.enabled = true;
        float totalTime = 0;
        float loopTime = 0;

        while (totalTime < Duration || Duration < 0)
        {
            // With clipDuration 1 and 4 sprites, a loopTime of 0.6 gives floor(2.4) = frame 2.
            int index = Mathf.FloorToInt(loopTime / clipDuration * imgs.Length);
            renderer.sprite = imgs[index];

            yield return null;
            totalTime += Time.deltaTime;
            loopTime += Time.deltaTime;

            if (loopTime >= clipDuration)
            {
                if (!Loop)
                    break;
                loopTime = 0;
                // The pause is not added to totalTime, so Duration counts playing time only.
                yield return new WaitForSeconds(waitingTime);
            }
        }

        renderer.enabled = false;
    }


    #endregion

}
