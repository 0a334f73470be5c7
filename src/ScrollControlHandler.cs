/*
 * Forwards drag begin and drag end from the EventSystem to a ScrollControl. The control is found
 * on the same object in Awake or set through SetControl.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollControlHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    ScrollControl _control;

    void Awake()
    {
        _control = GetComponent<ScrollControl>();
    }

    public void SetControl(ScrollControl aControl)
    {
        _control = aControl;
    }

    public void OnEndDrag(PointerEventData data)
    {
        _control.EndHandle();
    }

    public void OnBeginDrag(PointerEventData data)
    {
        _control.StartHandle();
    }

}
