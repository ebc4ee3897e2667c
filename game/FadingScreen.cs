/*
 * Plays a logo sequence. The public DoFade coroutine takes the CanvasGroups one after another, and
 * for each it tweens alpha to 1, holds for imageStayTime, tweens alpha to 0 and then waits
 * imageEachInterval, invoking the optional callback after the last group. It only advances when
 * run as a coroutine.
 */
using Alien;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// 此類別為簡易的淡入淡出效果框架，可設定淡入時間、停留時間、淡出時間。
public class FadingScreen : MonoBehaviour
{
    public List<CanvasGroup> fadingCanvasLogos;
    public GameObject LoadingPanel;

    /// <summary>
    /// Fixed seconds; with the default half-second tweens one group takes about 0.5 + 0.8 + 0.5 +
    /// 0.5 = 2.3 seconds.
    /// </summary>
    private float imageStayTime = 0.8f;
    private float imageEachInterval = 0.5f;

    // 依序對每個CanvasGroup執行淡入淡出
    public IEnumerator DoFade(
        List<CanvasGroup> logoPanels,
        UnityAction callBack = null,
        float inDuration = 0.5f,
        float outDuration = 0.5f,
        bool inWait = true,
        bool outWait = true
        )
    {
        foreach ( CanvasGroup c in logoPanels)
        {
            // Yielding the nested IEnumerator makes Unity run it to completion before the next
            // group starts.
            yield return DoFade(c, inDuration, outDuration, inWait, outWait);
        }

        callBack?.Invoke();
    }

    // 以CanvasGroup為動畫目標
    private IEnumerator DoFade(
        CanvasGroup LogoPanel,
        float inDuration = 0.5f,
        float outDuration = 0.5f,
        bool inWait = true,
        bool outWait = true
        )
    {
        #region 淡入

        // The tween starts from the group's current alpha, so a group already at 1 only holds.
        var fadeInTweener = DOTween.To(
            () => LogoPanel.alpha,
            x => LogoPanel.alpha = x,
            1,
            inDuration
        );
        fadeInTweener.PlayForward();

        // With inWait false the hold timer starts while the fade-in is still running, so the two
        // overlap; outWait works the same for the final pause.
        if (inWait)
            yield return fadeInTweener.WaitForCompletion();
        #endregion

        #region 停留

        yield return new WaitForSeconds(imageStayTime);
        #endregion

        #region 淡出

        var fadeOutTweener = DOTween.To(
            () => LogoPanel.alpha,
            x => LogoPanel.alpha = x,
            0,
            outDuration
        );
        fadeOutTweener.PlayForward();

        if (outWait)
            yield return fadeOutTweener.WaitForCompletion();

        #endregion

        yield return new WaitForSeconds(imageEachInterval);

    }
}
