/*
 * A UI rotary control. Dragging rotates the element by how much the pointer's angle around the
 * wheel's center changes. On release, Update eases the angle to the nearest multiple of
 * 360/DiscreteStates. While held, CBook pagination is paused, and the drag and release callbacks
 * fire.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Wheel : MonoBehaviour,
    IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public event Action OnReleaseCB, OnDragCB;

    /// <summary>
    /// The number of interactable states it has.
    /// </summary>
    public int DiscreteStates = 4;

    /// <summary>
    /// The UI element that will rotate.
    /// </summary>
    public Graphic UI_Element;

    private RectTransform rectT;

    private Vector2 centerPoint;

    private float wheelAngle;

    private float wheelPrevAngle;

    private bool wheelBeingHeld;

    private float dampVel;

    public float GetAngle()
    {
        return wheelAngle;
    }
    
    #region Base Methods

    private void Start()
    {
        rectT = UI_Element.rectTransform;
    }

    private void Update()
    {
        if (!wheelBeingHeld)
        {
            // For example, with 4 states the step is 90, so an angle of 130 rounds to 1*90 and
            // SmoothDamp moves it there in about 0.05 seconds.
            float unit = 360f / DiscreteStates;
            wheelAngle = Mathf.SmoothDamp(wheelAngle, Mathf.Round(wheelAngle / unit) * unit, ref dampVel, 0.05f);
        }

        // Vector3.back makes z equal to -wheelAngle, so a positive angle turns the element
        // clockwise.
        rectT.localEulerAngles = Vector3.back * wheelAngle;
    }

    private void UpdateRect()
    {
        Canvas c = GetComponentInParent<Canvas>();
        centerPoint = transform.position;

        if (c.worldCamera)
        {
            // Pointer positions are in screen space, so for camera canvases the world-space center
            // is converted to screen space; for other canvases the transform position is used as
            // is.
            centerPoint = c.worldCamera.WorldToScreenPoint(centerPoint);
        }
    }

    #endregion

    #region Interface Implementations

    public void OnPointerDown(PointerEventData eventData)
    {
        var click = eventData.position;
        wheelBeingHeld = true;
        UpdateRect();

        // Pause pagination.
        CBook.Inst.StopPagination();
        // Vector2.Angle is unsigned, from 0 to 180, measured from straight up.
        wheelPrevAngle = Vector2.Angle(Vector2.up, click - centerPoint);
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        var click = eventData.position;
        UpdateRect();

        var stickDist = Vector2.Distance(click, centerPoint);
        var currentAngle = Vector2.Angle(Vector2.up, click - centerPoint);
        
        // Pointer moves within 10 pixels of the center are ignored because the angle is unstable
        // there, but wheelPrevAngle is still updated.
        if (stickDist > 10f)
        {
            // The unsigned angle grows with clockwise motion on the right half and with
            // counterclockwise motion on the left. For example, going from 30 to 60 adds 30 on the
            // right but subtracts 30 on the left.
            if (click.x > centerPoint.x)
            {
                wheelAngle += (currentAngle - wheelPrevAngle);
            }
            else
            {
                wheelAngle -= (currentAngle - wheelPrevAngle);
            }
        }

        wheelPrevAngle = currentAngle;

        if (OnDragCB != null)
        {
            OnDragCB();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // The final OnDrag applies the last pointer movement and fires OnDragCB before the hold
        // ends.
        OnDrag(eventData);
        wheelBeingHeld = false;
        CBook.Inst.ResumePagination();

        if (OnReleaseCB != null)
        {
            OnReleaseCB();
        }
    }

    #endregion
}
