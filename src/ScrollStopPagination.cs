/*
 * Coordinates a ScrollRect with the book's paginator. Vertical drags stop pagination and let the
 * scroll move, while horizontal drags disable the scroll for that gesture. The scroll also stays
 * disabled while the paginator's spark is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollStopPagination : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    private ScrollRect _scroll;

    private void Awake()
    {
        _scroll = GetComponent<ScrollRect>();
    }

    private void Update()
    {
        if (CBook.Inst.paginator.isSparkActive.Value)
        {
            _scroll.enabled = false;
            return;
        }

        if (Input.GetMouseButtonUp(0) && _scroll != null)
        {
            _scroll.enabled = true;
        }
    }

    public void OnBeginDrag(PointerEventData data)
    {
        if (Mathf.Abs(data.delta.y) > Mathf.Abs(data.delta.x))
        {
            CBook.Inst.StopPagination();
        }
        else
        {
            // Update re-enables the scroll when the button is released.
            _scroll.enabled = false;
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        if (!GlobalValues.afterSearchButtons)
        {
            CBook.Inst.ResumePagination();
        }
    }
}
