/*
 * Makes a horizontal ScrollRect rest against one side. Whenever no drag is in progress, Update
 * eases the content's x toward LerpTo. LerpTo is 0 for the left edge, or the offset that lines the
 * content's right edge up with the container's. OnEndDrag picks the side, and ToLeft, ToRight and
 * ToRightImmediate set it from code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class SideStickScrollRect: ScrollRect {

    private Vector3[] corners = new Vector3[4];
    private float velocityx;

    private bool pointerDown;
    private float LerpTo;

    private void Update()
    {
        if (!pointerDown)
        {
            Vector2 position = content.anchoredPosition;
            position.x = Mathf.SmoothDamp(position.x, LerpTo, ref velocityx, 0.2f);
            content.anchoredPosition = position;
        }
    }

    public void ToLeft()
    {
        LerpTo = 0.0f;
    }

    public void ToRight()
    {
        var container = this.GetComponent<RectTransform>();
        var bounds = this.GetBounds();
        // This is the container width minus the content width: 400 and 1000 give -600, shifting
        // the content left by its overflow.
        LerpTo = container.rect.width - (bounds.max.x - bounds.min.x);
    }

    public void ToRightImmediate()
    {
        this.ToRight();
        Vector2 position = content.anchoredPosition;
        position.x = LerpTo;
        content.anchoredPosition = position;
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

  

    public override void OnEndDrag(PointerEventData eventData) {
        pointerDown = false;
        var container = this.GetComponent<RectTransform>();
        var bounds = this.GetBounds();

        // Content whose centre lies right of the container's centre snaps back to 0; otherwise its
        // right edge is moved to the container's right edge.
        if (bounds.center.x > container.rect.center.x)
        {
            LerpTo = 0.0f;
        }
        else
        {
            var content_position = content.anchoredPosition;
            // Example: content at -300 with its right edge at 500 and a container xMax of 200
            // gives -600, moving the content 300 to the left.
            LerpTo = content_position.x + container.rect.xMax - bounds.max.x;
        }

        // Seeding the damp velocity carries the release speed into the snap.
        velocityx = velocity.x;
    }

    public override void OnBeginDrag(PointerEventData eventData) {
        base.OnBeginDrag(eventData);
        pointerDown = true;
    }
}
