/*
 * Shows a dismissible message: Initial sets the text, and Start wires the close button once so
 * that a click with any pointer button hides the object.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using AK.UI;

public class HintMessageView : MonoBehaviour
{
    public Text messageText;
    public UIPointerEventHandler closeButton;

    private void Start()
    {
        closeButton.OnClick += delegate (UnityEngine.EventSystems.PointerEventData eventData)
        {
            this.gameObject.SetActive(false);
        };
    }

    public void Initial(string msg)
    {
        messageText.text = msg;
    }
}
