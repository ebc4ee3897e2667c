/*
 * Turns Unity's pointer callbacks on one UI element into C# events: the EventSystem calls the
 * three handler methods, each passes its PointerEventData to any subscribers, and each Remove
 * method drops all subscribers of one event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace AK.UI
{
    /// <summary>
    /// A UI element's pointer events: a click raises OnClick, a press OnPress and a release OnRelease.
    /// </summary>
    public class UIPointerEventHandler : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public delegate void PointerEventDel(PointerEventData eventData);

        public event PointerEventDel OnClick;
        public event PointerEventDel OnPress;
        public event PointerEventDel OnRelease;

        public void OnPointerClick(PointerEventData eventData) { OnClick?.Invoke(eventData); }
        public void OnPointerDown(PointerEventData eventData) { OnPress?.Invoke(eventData); }
        public void OnPointerUp(PointerEventData eventData) { OnRelease?.Invoke(eventData); }

        /// <summary>
        /// Setting the event to null also drops handlers that other scripts added, not only the
        /// caller's.
        /// </summary>
        public void RemoveAllOnClickEvents() { OnClick = null; }
        public void RemoveAllOnPressEvents() { OnPress = null; }
        public void RemoveAllOnReleaseEvents() { OnRelease = null; }
    }
}
