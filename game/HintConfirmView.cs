/*
 * Shows a confirm dialog with a message and two kinds of buttons: pointer-event buttons with press
 * scale effects, and standard UI Buttons. Start wires each cancel control to hide the dialog once.
 * Initial sets the message and rebinds the handlers for one prompt, replacing the previous
 * prompt's confirm and cancel actions. Every button is null-checked and may be missing from a
 * scene. messageText must always be set, and each effect controller must be set whenever its
 * button is.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AK.UI;

public class HintConfirmView : MonoBehaviour
{
    [Title("Mascot UI Input")]
    public TextMeshProUGUI messageText;

    public UIPointerEventHandler confirmButton;
    public ButtonEffectController confirmButtonEffectController;

    public UIPointerEventHandler cancelButton;
    public ButtonEffectController cancelButtonEffectController;

    [Title("Normal UI")]
    public Button confirmUIButton;
    public Button cancelUIButton;

    private void Start()
    {
        // Initial later clears this handler with RemoveAllOnClickEvents.
        if (cancelButton != null)
        {
            cancelButton.OnClick += delegate (UnityEngine.EventSystems.PointerEventData eventData)
            {
                this.gameObject.SetActive(false);
            };
        }
        if (cancelButton != null)
        {
            // A left-button press enlarges the cancel button to 1.1 in x and y, and release
            // returns it to 1. Initial never clears these two handlers, so they stay for the
            // object's lifetime.
            cancelButton.OnPress += delegate (UnityEngine.EventSystems.PointerEventData eventData) {
                if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
                cancelButtonEffectController.DoScale(new Vector3(1.1f,1.1f,1));
            };
        }
        if (cancelButton != null)
        {
            cancelButton.OnRelease += delegate (UnityEngine.EventSystems.PointerEventData eventData)
            {
                if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
                cancelButtonEffectController.DoScale(new Vector3(1, 1, 1));
            };
        }

        if (cancelUIButton != null)
        {
            // Initial never touches this listener, so the UI cancel button always just hides the
            // dialog, whatever cancelAction is given.
            cancelUIButton.onClick.AddListener(delegate ()
            {
                this.gameObject.SetActive(false);
            });
        }
    }

    public void Initial(string msg, UnityAction confirmAction, UnityAction cancelAction = null)
    {
        messageText.text = msg;

        if (confirmButton != null)
        {
            confirmButton.RemoveAllOnClickEvents();
        }

        if (cancelButton != null)
        {
            cancelButton.RemoveAllOnClickEvents();
        }
        
        // Press and release handlers are cleared too, so each call leaves one pair of scale handlers.
        if (confirmButton != null)
        {
            confirmButton.RemoveAllOnPressEvents();
            confirmButton.RemoveAllOnReleaseEvents();
            confirmButton.OnPress += delegate (UnityEngine.EventSystems.PointerEventData eventData) {
                if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
                confirmButtonEffectController.DoScale(new Vector3(1.1f,1.1f,1));
            };
        }
        if (confirmButton != null)
        {
            confirmButton.OnRelease += delegate (UnityEngine.EventSystems.PointerEventData eventData)
            {
                if (eventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left) return;
                confirmButtonEffectController.DoScale(new Vector3(1, 1, 1));
            };
        }
        if (confirmButton != null)
        {
            // Clicking confirm runs confirmAction but leaves the dialog open, so the action must
            // hide it if that is wanted.
            confirmButton.OnClick += delegate (UnityEngine.EventSystems.PointerEventData eventData)
            {
                confirmAction.Invoke();
            };
        }
        if (confirmUIButton != null)
        {
            // Listeners are replaced rather than added, so only the latest confirmAction runs from
            // the UI button.
            confirmUIButton.onClick.RemoveAllListeners();
            confirmUIButton.onClick.AddListener(confirmAction);
        }

        // Without a cancelAction, the cancel button closes the dialog, as Start set it to.
        if (cancelAction == null) cancelAction = delegate { this.gameObject.SetActive(false); };
        if (cancelButton != null)
        {
            // If Initial is called before Start has run, Start's close handler is added afterwards
            // and runs alongside this one.
            cancelButton.OnClick += delegate (UnityEngine.EventSystems.PointerEventData eventData)
            {
                cancelAction.Invoke();
            };
        }
    }
}
