/*
 * Makes a vertical ScrollRect settle on element boundaries once a fling slows down. Dragging uses
 * normal inertia. After a drag ends, Update waits until the vertical speed drops under 1200, then
 * turns inertia off and eases the content toward the nearest multiple of one element's height.
 * Element height is the content's height divided by its child count, so every child is taken to be
 * equally tall.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
///  This class creates a snap-on-stop behaviour for scroll rect,
///  Applicable for fixed size rects
/// </summary>
public class PerObjectScroll : ScrollRect
{
    private Vector3[] corners = new Vector3[4];

    /// <summary>
    /// Velocity state for SmoothDamp, seeded from the scroll velocity so the snap continues the
    /// fling's motion instead of starting from rest.
    /// </summary>
    private float velocityy;
    private bool everMoved;
    private bool slowedDown;

    private bool pointerDown;
    private float LerpTo;

    private void Update()
    {
        // This latches once per drag. OnEndDrag clears slowedDown, so the snap waits here until
        // the fling has slowed.
        if (!slowedDown && Mathf.Abs(velocity.y) < 1200)
        {
            slowedDown = true;
            velocityy = this.velocity.y;
        }
        if (!pointerDown && slowedDown && everMoved)
        {
            // Inertia is turned off so ScrollRect's own deceleration does not fight the
            // SmoothDamp; OnBeginDrag turns it back on.
            inertia = false;
            LerpTo = FindClosest();
            Vector2 position = content.anchoredPosition;
            position.y = Mathf.SmoothDamp(position.y, LerpTo, ref velocityy, 0.2f);
            content.anchoredPosition = position;
        }
    }

    public void GoToElement(int i)
    {
        var bounds = this.GetBounds();
        // Jumps without animation, since element i sits at i times the element height: 5 children
        // in 500 units put element 2 at y 200.
        var elementHeight = Mathf.Abs(bounds.max.y - bounds.min.y) / getChildrenSize();
        var position = content.anchoredPosition;
        position.y = i * elementHeight;
        content.anchoredPosition = position;
    }

    private int getChildrenSize()
    {
        return content.transform.childCount;
    }

    private Bounds GetBounds()
    {
        if (content == null)
        {
            return new Bounds();
        }

        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Matrix4x4 worldToLocalMatrix = viewRect.worldToLocalMatrix;
        content.GetWorldCorners(corners);

        for (int i = 0; i < 4; i++)
        {
            Vector3 corner = worldToLocalMatrix.MultiplyPoint3x4(corners[i]);
            min = Vector3.Min(corner, min);
            max = Vector3.Max(corner, max);
        }

        var bounds = new Bounds(min, Vector3.zero);
        bounds.Encapsulate(max);
        return bounds;
    }

    private float getElementHeight()
    {
        Bounds bounds = GetBounds();
        int childrenSize = getChildrenSize();
        return Mathf.Abs(bounds.max.y - bounds.min.y) / childrenSize;
    }

    private float FindClosest()
    {
        Bounds bounds = GetBounds();
        float total_height_content = Mathf.Abs(bounds.max.y - bounds.min.y);
        float elementHeight = total_height_content / getChildrenSize();

        // Example: a height of 500 with 5 children gives 100 per element. At y 230, floor is 200
        // and ceil is 300, and 200 wins because it is 30 away against 70. Equal distances pick
        // ceil.
        float floor = Mathf.Floor(content.anchoredPosition.y / elementHeight) * elementHeight;
        floor = Mathf.Clamp(floor, 0, floor);

        float ceil = Mathf.Ceil(content.anchoredPosition.y / elementHeight) * elementHeight;
        ceil = Mathf.Clamp(ceil, 0, total_height_content);

        float closest = ceil;

        if (Mathf.Abs(content.anchoredPosition.y - floor) < Mathf.Abs(content.anchoredPosition.y - ceil))
        {
            closest = floor;
        }

        return closest;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        pointerDown = false;
        velocityy = velocity.y;
        everMoved = true;
        slowedDown = false;
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        inertia = true;
        base.OnBeginDrag(eventData);
        pointerDown = true;
    }
}
