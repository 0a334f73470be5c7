/*
 * A shelf card built on Drag. It records where each drag starts and, on release, asks the
 * DraggablesCalculator two levels up whether the drop position overlaps another card. If it does,
 * the card is put back where the drag began.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG;

public class DragAndDropCard : Drag, IDragHandler, IEndDragHandler, IBeginDragHandler
{

    DraggablesCalculator draggablesCalculator;

    bool legalMove;
    Vector3 startPosition;
    Vector3 endPosition;

    public override void Start()
    {
        base.Start();
    }

    protected void Awake()
    {
        startPosition = new Vector3();
        endPosition = new Vector3();
        // Requires the card to sit exactly two levels below the object holding
        // DraggablesCalculator.
        draggablesCalculator = gameObject.transform.parent.parent.GetComponent<DraggablesCalculator>();
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Stored in world space, matching the transform.position that is restored on an
        // overlapping drop.
        startPosition = transform.position;
        //This value is used to calcualte if the card has moved outside a correct position
        legalMove = true;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        endPosition = transform.position; //might not be necesary
        //this send the function the object being dragged, the object position and if needs to check if it
        //is colliding against any other obj
        if (draggablesCalculator.IsOverlapping(transform, endPosition))
        {
            // Clearing the flag makes MoveTo ignore further moves until the next OnBeginDrag sets
            // it again.
            legalMove = false;
            Debug.Log("entra aca");
            transform.position = startPosition;
            Debug.Log("deberia de estar aca " + startPosition);
            Debug.Log("pero el tipo esta aca" + transform.position);
        }
    }

    public override void MoveTo(Vector2 position)
    {
        if (legalMove)
        {
            base.MoveTo(position);
        }
    }

}
