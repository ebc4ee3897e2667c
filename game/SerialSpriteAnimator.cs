/*
 * Plays frame-by-frame sprite animations on a UI Image, swapping its sprite each frame from a
 * coroutine. Play, PlayAnim, Pause and Stop each stop the coroutine held in co before acting, so
 * one animation started through them runs at a time. Both int-indexed Play overloads end in
 * Play(SpriteAnim), which reads its timing and looping from the SpriteAnim itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Sirenix.OdinInspector;

public class SerialSpriteAnimator : MonoBehaviour
{
    [System.Serializable]
    public class SpriteAnim
    {
        public string Name;
        public bool Loop;
        public float ClipDuration = 1;
        public float Duration = -1; // -1 infinite
        public bool PlayEnd = true;
        public bool AutoDisplaySize;
        public Vector2 DisplaySize;
        public Sprite[] imgs;
    }

    public SpriteAnim[] Anims;
    public Image renderer;
    public bool PlayOnStart;

    public int playIdx;
    private Coroutine co;

    [Button]
    public void Play()
    {
        var anim = Anims[playIdx];
        if (co != null)
        {
            StopCoroutine(co);
        }
        co = StartCoroutine(Play(playIdx, anim.ClipDuration, anim.Loop, anim.Duration));
    }

    [Button]
    public void Pause()
    {
        if (co != null)
        {
            StopCoroutine(co);
        }
    }

    [Button]
    public void Stop()
    {
        if (co != null)
        {
            StopCoroutine(co);
        }
        // Unlike Pause, Stop also hides the image rather than leaving the current sprite shown.
        renderer.enabled = false;
    }

    public void PlayAnim(SpriteAnim anim, float delay = 0)
    {
        if (co != null)
        {
            StopCoroutine(co);
        }
        co = StartCoroutine(Play(anim, delay));
    }

    public IEnumerator Play(int idx)
    {
        var anim = Anims[idx];
        yield return Play(idx, anim.ClipDuration, anim.Loop, anim.Duration, anim.PlayEnd);
    }

    RectTransform rectTrans;
    /// <summary>
    /// The clipDuration, loop, duration and playEnd arguments are not read; Anims[idx] supplies
    /// those settings.
    /// </summary>
    public IEnumerator Play(int idx, float clipDuration, bool loop, float duration = -1, bool playEnd = true)
    {
        yield return Play(Anims[idx]);
    }

    public IEnumerator Play(SpriteAnim anim, float delay = 0)
    {
        // A zero ClipDuration is rejected because the frame index divides by it.
        if (anim.imgs == null || anim.imgs.Length == 0 || renderer == null || anim.ClipDuration == 0)
        {
            yield break;
        }
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if (rectTrans == null)
        {
            rectTrans = renderer.GetComponent<RectTransform>();
        }

        renderer.enabled = true;

        // The stored size is applied only when AutoDisplaySize is off and a nonzero size is set;
        // otherwise the rect keeps its size.
        if (!anim.AutoDisplaySize && anim.DisplaySize != Vector2.zero)
        {
            rectTrans.sizeDelta = anim.DisplaySize;
        }
        var totalTime = 0.0f;
        var loopTime = 0.0f;
        while (totalTime < anim.Duration || anim.Duration < 0)
        {
            // Example: 4 imgs, ClipDuration 1 and loopTime 0.6 give floor(2.4) = 2, the third
            // sprite.
            var frameIndex = Mathf.FloorToInt(loopTime / anim.ClipDuration * anim.imgs.Length);
            renderer.sprite = anim.imgs[frameIndex];
            yield return null;
            totalTime += Time.deltaTime;
            loopTime += Time.deltaTime;

            // A non-looping clip ends after one pass even if Duration remains; a looping one
            // restarts at frame 0, dropping the overshoot.
            if (loopTime >= anim.ClipDuration)
            {
                // if inifinite shouldn't break
                if (!anim.Loop)
                {
                    break;
                }
                loopTime = 0;
            }
        }
        if (anim.PlayEnd)
        {
            renderer.enabled = false;
        }
    }
}
