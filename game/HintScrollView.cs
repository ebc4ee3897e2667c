/*
 * Shows a titled, scrollable message with one confirm button. Initial activates the view, fills
 * both texts, scrolls back to the top and rebinds the confirm button so only this call's handlers
 * are attached. Confirming runs the optional action and then hides the view.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using AK.UI;

public class HintScrollView : MonoBehaviour
{
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI mainMessageText;
    public ScrollRect scrollRect;

    public UIPointerEventHandler confirmButton;
    public ButtonEffectController confirmButtonEffectController;

    public void Initial(string title, string msg, UnityAction confirmAction = null)
    {
        gameObject.SetActive(true);
        titleText.text = title;
        mainMessageText.text = msg;
        // In a ScrollRect, a vertical normalized position of 1 is the top, so each prompt starts
        // unscrolled.
        scrollRect.verticalNormalizedPosition = 1f;
        confirmButton.RemoveAllOnClickEvents();
        confirmButton.RemoveAllOnPressEvents();
        confirmButton.RemoveAllOnReleaseEvents();

        confirmButton.OnPress += delegate (UnityEngine.EventSystems.PointerEventData eventData) {
            if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
            confirmButtonEffectController.DoScale(new Vector3(1.1f,1.1f,1));
        };

        // Press and release handlers are cleared above, so they do not pile up over repeated calls.
        confirmButton.OnRelease += delegate (UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
            confirmButtonEffectController.DoScale(new Vector3(1, 1, 1));
        };

        confirmButton.RemoveAllOnClickEvents();
        confirmButton.OnClick += delegate (UnityEngine.EventSystems.PointerEventData eventData)
        {
            confirmAction?.Invoke();
        };
        // This handler is added after the action handler, so confirmAction runs before the view
        // hides; with no action, confirm only hides it.
        confirmButton.OnClick += delegate (UnityEngine.EventSystems.PointerEventData eventData)
        {
            gameObject.SetActive(false);
        };
    }
}
