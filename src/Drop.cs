/*
 * A drop slot that holds at most one Drag. SetDrag snaps the drag to the slot and records the slot
 * in the drag's LastDrop. Available is true while the slot is empty. CheckClose tests whether the
 * two rectangles overlap, and the Mark methods tint the slot's Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class Drop : MonoBehaviour
{
    private Vector3[] corners = new Vector3[4];
    private Drag currentDrag;

    public Drag CurrentDrag
    {
        get { return currentDrag; }
    }

    public void SetDrag(Drag drag)
    {
        currentDrag = drag;

        // SetDrag neither checks Available nor clears a previous drag; callers decide that.
        drag.transform.position = transform.position;
        drag.LastDrop = this;
    }

    public void ClearDrag()
    {
        currentDrag = null;
    }

    private Vector3 absVector(Vector3 vec)
    {
        return new Vector3(Mathf.Abs(vec.x), Mathf.Abs(vec.y), Mathf.Abs(vec.z));
    }

    public bool CheckClose(Drag drag)
    {
        drag.GetComponent<RectTransform>().GetWorldCorners(corners);
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right.
        // corners[3]-corners[1] is (width, -height), and taking absolute values gives the size.
        // The shared corners buffer is reused for both rectangles.
        Rect dragRect = new Rect(corners[0], absVector(corners[3] - corners[1]));

        GetComponent<RectTransform>().GetWorldCorners(corners);
        Rect dropRect = new Rect(corners[0], absVector(corners[3] - corners[1]));

        return dragRect.Overlaps(dropRect);
    }

    public bool Available
    {
        get
        {
            return currentDrag == null;
        }
    }

    public void MarkCorrect()
    {
        GetComponent<Image>().color = Color.green;
    }

    public void MarkIncorrect()
    {
        GetComponent<Image>().color = Color.red;
    }
}
