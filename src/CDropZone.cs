/*
 * Receives drops and hover events for CDraggable items. It tracks the item it currently holds and
 * steers the dragged item's placeholder and return parent. A zone with _limit set holds one item,
 * swaps any occupant back to the newcomer's origin, and leaves the placeholder alone.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CDropZone : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{

	public CDraggable currentSelected;
	[SerializeField] private bool _limit;
	public int _lastSibling = 0;
	public bool isPickupZone = false;

	public virtual void OnDrop(PointerEventData _eventData)
	{
		// Unity's input module sends the drop before the end-drag event, so the parentToReturn set
		// below decides where OnEndDrag places the item.
		CDraggable d = _eventData.pointerDrag.GetComponent<CDraggable>();

		bool finaly = false;
		bool r = false;
		if (d != null)
		{
			if (_limit)
			{
				// The dragged item was moved to the drag canvas, so a nonzero count here means
				// another item already fills this zone.
				if (this.transform.childCount == 0)
				{
					r = false;
					currentSelected = null;
				}
				else
				{
					r = true;
					if (currentSelected == null)
					{
						currentSelected = this.transform.GetChild(0).GetComponent<CDraggable>();
					}
				}

				if (r)
				{
					// The occupant takes the dragged item's old zone and index and becomes that
					// zone's currentSelected.
					currentSelected.transform.SetParent(d.parentToReturn);
					currentSelected.transform.SetSiblingIndex(d.lastSiblingIndex);
					d.parentToReturn.GetComponent<CDropZone>().currentSelected = currentSelected;

					finaly = false;
				}
				else
					finaly = true;
			}
			else
				finaly = true;

			if (finaly)
				d.parentToReturn.GetComponent<CDropZone>().currentSelected = null;

			currentSelected = d;
			d.parentToReturn = this.transform;
		}
	}

	public virtual void OnPointerEnter(PointerEventData _eventData)
	{
		if (_eventData.pointerDrag == null)
			return;

		if (!_limit)
		{
			CDraggable d = _eventData.pointerDrag.GetComponent<CDraggable>();
			d.ChangePlaceHolderParent(this.transform);
			d.placeHolderParent = this;
		}

	}

	public void OnPointerExit(PointerEventData _eventData)
	{
		if (_eventData.pointerDrag == null)
			return;

		if (!_limit)
		{

			CDraggable d = _eventData.pointerDrag.GetComponent<CDraggable>();
			// The index saved here is the one OnEndDrag falls back to when the placeholder is not
			// left alone in a zone.
			_lastSibling = d.placeHolder.transform.GetSiblingIndex();
			// The placeholder is parked under the shared singleton so the zone it left closes its
			// gap.
			d.ChangePlaceHolderParent(CPlaceHolderDropZone._instance.transform);

			d.placeHolderParent = d.parentToReturn.GetComponent<CDropZone>();
		}
	}
}
