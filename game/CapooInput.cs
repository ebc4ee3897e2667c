/*
 * Bridges mouse events from the mascot window's CharacterCameraController into Unity's UI event
 * system. Init subscribes the press, release and click handlers; each handler converts the window
 * mouse position in GetHitUI, raycasts the UI through the stored GraphicRaycaster and, when a hit
 * object carries an IEventSystemHandler, sends it the matching pointer down, up or click event
 * through ExecuteEvents. The IsLeft/Right/MiddleMouseDown flags record whether a press reached UI
 * and are cleared on release. With DraggableUI off, a left press on an object with
 * AK.UI.UIPointerEventHandler turns window dragging off until the left release.
 */
using DesktopMascotMaker;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Windows.Forms;
using Alien;

public class CapooInput : MonoBehaviour
{
    /// <summary>
    /// Window whose mouse events feed this component; GetHitUI uses its MascotFormSize height to
    /// flip the y coordinate.
    /// </summary>
    public CharacterCameraController mascotmaker;
    /// <summary>
    /// Raycaster used for every hit test; a repeat Init with the same window replaces it without
    /// subscribing again.
    /// </summary>
    public GraphicRaycaster raycaster;
    /// <summary>
    /// When true, a press on UI leaves DragMove alone, so the window can still be dragged from UI
    /// elements.
    /// </summary>
    public bool DraggableUI; //是否允許任意拉動角色，且不影響UI功能。

    /// <summary>
    /// Last window whose events were subscribed, compared by reference in Init so that repeated
    /// calls with the same window do not add the handlers twice, which would send every UI event
    /// twice.
    /// </summary>
    private CharacterCameraController initializedMascotmaker;

    /// <summary>
    /// Adds the handlers once for a window; a later call for the same window only sets the raycaster.
    /// </summary>
    public void Init(CharacterCameraController mascotmaker, GraphicRaycaster raycaster)
    {
        this.mascotmaker = mascotmaker;
        this.raycaster = raycaster;
        if (initializedMascotmaker == mascotmaker) return;
        // A call with a different window subscribes to that one as well; handlers on the earlier
        // window are not removed here.
        initializedMascotmaker = mascotmaker;
        mascotmaker.OnLeftMouseDown += LeftMouseDown;
        mascotmaker.OnLeftMouseUp += LeftMouseUp;
        mascotmaker.OnRightMouseDown += RightMouseDown;
        mascotmaker.OnRightMouseUp += RightMouseUp;
        mascotmaker.OnMiddleMouseDown += MiddleMouseDown;
        mascotmaker.OnMiddleMouseUp += MiddleMouseUp;

        mascotmaker.OnMouseClick += MouseClick;
    }

    /// <summary>
    /// Each flag is set only when a press hit a UI handler, and is cleared on that button's release
    /// (and, for left and right, on a click) whether or not the release lands on UI.
    /// </summary>
    public bool IsLeftMouseDown { get; private set; }
    public bool IsRightMouseDown { get; private set; }
    public bool IsMiddleMouseDown { get; private set; }

    /// <summary>
    /// Returns the first raycast result, in list order, whose GameObject has any component
    /// implementing IEventSystemHandler; on an empty list or no match it returns false with result
    /// null.
    /// </summary>
    private bool FindEventHandler(List<RaycastResult> list, out GameObject result)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].gameObject.GetComponent<IEventSystemHandler>() != null)
            {
                result = list[i].gameObject;
                return true;
            }
        }

        result = null;
        return false;
    }
    private bool FindEventHandler(RaycastResult raycastResult, out GameObject result)
    {

            if (raycastResult.gameObject.GetComponent<IEventSystemHandler>() != null)
            {
                result = raycastResult.gameObject;
                return true;
            }
        

        result = null;
        return false;
    }

    /// <summary>
    /// Returns true with the handler object and the pointer data used for the raycast, or false
    /// with both null. Example: on a window 300 pixels high, a press at window y 20 is tested at
    /// screen y 280.
    /// </summary>
    private bool GetHitUI(MouseEventArgs e, out GameObject go, out PointerEventData data)
    {
        // A new PointerEventData is built per event, so the button set by one handler never
        // carries over to the next.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        // The window's mouse y counts from its top; the screen position counts from its bottom.
        eventData.position = new Vector2(e.Location.X, mascotmaker.MascotFormSize.Height - e.Location.Y);
        List<RaycastResult> list = new List<RaycastResult>();
        raycaster.Raycast(eventData, list);
        // The first hit with a handler takes the event, so a button's text or icon passes it on.
        if (list.Count > 0 && FindEventHandler(list, out go))
        {
            data = eventData;
            return true;
        }

        go = null;
        data = null;
        return false;
    }

    /// <summary>
    /// Sends pointerClick for left and right clicks that land on UI and clears that button's held
    /// flag; middle clicks are not forwarded.
    /// </summary>
    public void MouseClick(object sender, MouseEventArgs e)
    {
        if (GetHitUI(e, out GameObject go, out PointerEventData data))
        {
            if (e.Button == MouseButtons.Left)
            {
                IsLeftMouseDown = false;
                data.button = PointerEventData.InputButton.Left;
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            }
            else if (e.Button == MouseButtons.Right)
            {
                IsRightMouseDown = false;
                data.button = PointerEventData.InputButton.Right;
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            }
        }
    }

    /// <summary>
    /// A press outside any UI handler leaves IsLeftMouseDown false and DragMove unchanged.
    /// </summary>
    public void LeftMouseDown(object sender, MouseEventArgs e)
    {
        if(GetHitUI(e, out GameObject go, out PointerEventData data))
        {
            // Only the component's presence matters; a press on such an object stops window
            // dragging until the left button is released.
            if (!DraggableUI && go.TryGetComponent(out AK.UI.UIPointerEventHandler eventHandler))
            {                
                mascotmaker.DragMove = false;
            }

            IsLeftMouseDown = true;
            data.button = PointerEventData.InputButton.Left;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        }
    }
    public void LeftMouseUp(object sender, MouseEventArgs e)
    {
        // Held state is cleared wherever the release lands.
        IsLeftMouseDown = false;
        if (GetHitUI(e, out GameObject go, out PointerEventData data))
        {
            data.button = PointerEventData.InputButton.Left;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);

        }

        // DragMove, turned off by a press on UI, is set back to true when DraggableUI is off.
        if (!DraggableUI)
        {
            mascotmaker.DragMove = true;         
        }
    }
    /// <summary>
    /// Right and middle presses follow the left pattern but never touch DragMove.
    /// </summary>
    public void RightMouseDown(object sender, MouseEventArgs e)
    {
        if (GetHitUI(e, out GameObject go, out PointerEventData data))
        {
            IsRightMouseDown = true;
            data.button = PointerEventData.InputButton.Right;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        }
    }
    public void RightMouseUp(object sender, MouseEventArgs e)
    {
        IsRightMouseDown = false;
        if (GetHitUI(e, out GameObject go, out PointerEventData data))
        {
            data.button = PointerEventData.InputButton.Right;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        }
    }
    public void MiddleMouseDown(object sender, MouseEventArgs e)
    {
        if (GetHitUI(e, out GameObject go, out PointerEventData data))
        {
            IsMiddleMouseDown = true;
            data.button = PointerEventData.InputButton.Middle;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
        }
    }
    public void MiddleMouseUp(object sender, MouseEventArgs e)
    {
        IsMiddleMouseDown = false;
        if (GetHitUI(e, out GameObject go, out PointerEventData data))
        {
            data.button = PointerEventData.InputButton.Middle;
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
        }
    }
}
