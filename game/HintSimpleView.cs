using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AK.UI;
public class HintSimpleView : MonoBehaviour
{
    public TextMeshProUGUI messageText;

    public UIPointerEventHandler confirmButton;
    public ButtonEffectController confirmButtonEffectController;

    /// <summary>
    /// Unlike the scroll dialog, confirming never hides this view; confirmAction (or a scene's UI
    /// button on the confirm) must close it if that is wanted.
    /// </summary>
    public void Initial(string msg, UnityAction confirmAction = null)
    {
        messageText.text = msg;

        confirmButton.RemoveAllOnClickEvents();

        // The scale handlers are cleared first, so each call leaves one pair.
        confirmButton.RemoveAllOnPressEvents();
        confirmButton.RemoveAllOnReleaseEvents();
        confirmButton.OnPress += delegate (UnityEngine.EventSystems.PointerEventData eventData) {
            if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
            confirmButtonEffectController.DoScale(new Vector3(1.1f,1.1f,1));
        };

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
    }
}
