// Stand-in for the engine's UI module: UnityEngine.UI (Graphic, Image, Text, Selectable, Button, ScrollRect,
// GraphicRaycaster), the UI-side engine types (Rect, RectTransform, Canvas, CanvasGroup,
// Sprite) and UnityEngine.Events' UnityEvent. Nothing is drawn. Canvases are screen-space: a RectTransform is a
// rect of sizeDelta * lossyScale centred on its position, in the same pixels as a pointer position.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct Rect
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        // A canvas lies on the screen wherever the object holding it is: positions count from the outermost canvas's parent.
        internal bool ContainsScreenPoint(Vector2 point)
        {
            var s = lossyScale;
            float w = Math.Abs(sizeDelta.x * s.x), h = Math.Abs(sizeDelta.y * s.y);
            Transform holder = null;
            for (var t = (Transform)this; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() != null) holder = t.parent;
            var p = holder != null ? position - holder.position : position;
            return new Rect(p.x - w / 2, p.y - h / 2, w, h).Contains(point);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    /// <summary>Blank placeholder art.</summary>
    public sealed class Sprite : Object { }
}

namespace UnityEngine.Events
{
    // Runtime listeners only, called in the order added; listeners added during an Invoke wait for the next one.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> calls = new List<Delegate>();
        public void RemoveAllListeners() { calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public bool raycastTarget { get; set; } = true;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // A left click on an active, enabled and interactable button invokes onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    // No content is laid out, so the position is only kept.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
        // The canvas's active, enabled raycast targets whose rect holds the point, topmost (last drawn) first.
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            var hits = GetComponentsInChildren<Graphic>()
                .Where(g => g.enabled && g.raycastTarget && g.GetComponentInParent<Canvas>() == canvas
                    && g.transform is RectTransform rt && rt.ContainsScreenPoint(eventData.position))
                .Reverse();
            foreach (var g in hits) resultAppendList.Add(new RaycastResult { gameObject = g.gameObject });
        }
    }
}
