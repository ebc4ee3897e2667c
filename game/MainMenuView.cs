/*
 * Holds the main menu's UI references and its visual effects: press-scale handlers for the close
 * button and an entrance punch-scale. The punch hides the collection tab until it ends. The view
 * also has a debug text line and a coupon number animation. MainMenuController reads its fields
 * and calls these methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AK.UI;
using Sirenix.OdinInspector;
using DG.Tweening;

public class MainMenuView : MonoBehaviour
{
    public CanvasGroup thisCanvasGroup;
    public GameObject mainObject;

    [Title("CouponNumber")]
    public SpriteAnimPlayer couponNumberAnimPlayer;

    [Title("Tab")]
    public GameObject collectionTab;
    public GameObject systemSettingTab;
    public UIPointerEventHandler collectionTabButton;
    public UIPointerEventHandler systemSettingTabButton;

    public UIPointerEventHandler closeMenuButton;
    public ButtonEffectController closeMenuButtonEffectController;
    private float enterEffectDuration = 0.5f;

    public UIPointerEventHandler resetButton;
    public Text debugText;

    /// <summary>
    /// Adds handlers without removing earlier ones, so each call stacks another pair;
    /// MainMenuController calls it once from Start.
    /// </summary>
    public void SetButtonEffect()
    {
        closeMenuButton.OnPress += delegate (UnityEngine.EventSystems.PointerEventData eventData) {
            if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
            closeMenuButtonEffectController.DoScale(new Vector3(1.1f,1.1f,1));
        };

        closeMenuButton.OnRelease += delegate (UnityEngine.EventSystems.PointerEventData eventData) {
            if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
            closeMenuButtonEffectController.DoScale(new Vector3(1,1,1));
        };
    }

    public void DisplayMainMenuEffect()
    {
        collectionTab.SetActive(false);
        StartCoroutine(DelayDisplayCollectionTabView(enterEffectDuration));
        // Punches the scale by 0.3 in x and y over 0.5 seconds, with vibrato 4 and elasticity 1.
        // That is the same duration the coroutine waits before showing the collection tab.
        transform.DOPunchScale(new Vector3(0.3f, 0.3f, 1),enterEffectDuration, 4, 1);
    }

    IEnumerator DelayDisplayCollectionTabView(float time)
    {
        // WaitForSeconds uses scaled time, so a Time.timeScale of 0 keeps the tab hidden.
        yield return new WaitForSeconds(time);
        collectionTab.SetActive(true);
    }

    public void DebugMessageDisplay(string msg)
    {
        debugText.text = msg;
    }

    public void DisplayCouponNumber(bool display)
    {
        if (display)
        {
            couponNumberAnimPlayer.gameObject.SetActive(true);
            couponNumberAnimPlayer.Initial(0);
            StartCoroutine(couponNumberAnimPlayer.Play());
        }
        else
        {
            couponNumberAnimPlayer.gameObject.SetActive(false);
        }
    }
}
