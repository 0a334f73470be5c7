/*
 * Makes a UI element follow the pointer while keeping the offset recorded on pointer down. Each
 * move raises ForwardDrag with the world-space displacement, and release raises ForwardDragEnd.
 * While GameManager reports paused, input is ignored; if there is no GameManager, input is treated
 * as unpaused. MoveTo places the element from code and raises both events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Drag : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler
{
    public event Action<Vector3> ForwardDrag;
    public event Action ForwardDragEnd;

    private RectTransform rect;
    private Vector3 dragDelta;
    private Vector3 positionBeforeDrag;
    private Canvas canvas;

    public virtual void Start()
    {
        rect = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
    }

    private Vector3 mouseInWorld()
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.GetComponent<RectTransform>(),
            Input.mousePosition, canvas.worldCamera, out pos);

        // The screen mouse position is turned into a canvas-local point and then into world space,
        // so this works whether or not the canvas uses a camera.
        return canvas.transform.TransformPoint(pos);
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (GameManager.Inst != null && GameManager.Inst.IsPaused())
        {
            return;
        }

        // Drag events with zero pointer movement are skipped.
        if (eventData.delta.sqrMagnitude == 0f)
        {
            return;
        }
        
        // Adding dragDelta keeps the grab point. For example, with the element at (5,0) and
        // pointer down at (3,0), delta is (2,0), so moving the pointer to (4,0) puts the element
        // at (6,0).
        drag(mouseInWorld() + dragDelta);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (GameManager.Inst == null || !GameManager.Inst.IsPaused())
        {
            // Sets reference point for dragging.
            dragDelta = rect.position - mouseInWorld();
        }
    }

    public List<string> Log;
    [NonSerialized]
    public Drop LastDrop;

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (GameManager.Inst == null || !GameManager.Inst.IsPaused())
        {
            end();
        }
    }

    public virtual void MoveTo(Vector2 position)
    {
        drag(position);
        end();
    }

    /// <summary>
    /// The parameter is a Vector2, so the Vector3 passed in loses z, and z is 0 when assigned back
    /// to rect.position.
    /// </summary>
    private void drag(Vector2 position)
    {
        var old = rect.position;
        rect.position = position;
        // Subscribers receive the real change in position, measured after assignment.
        if (ForwardDrag != null)
            ForwardDrag(rect.position - old);
    }

    private void end()
    {
        if (ForwardDragEnd != null)
        {
            ForwardDragEnd();
        }
    }
}
