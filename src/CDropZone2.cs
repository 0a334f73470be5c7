/*
 * Acts as a slot for CDragAndDropGame2 and tells a dragged item when the pointer is over it. When
 * an item is dropped into an occupied slot, the slot either removes the current occupant or sends
 * it back to the dragged item's previous parent. It also keeps the id and the tried and correct
 * flags that CheckResult uses.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CDropZone2 : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	int _id;
	bool _tried;
	bool _correct;
	
	public void SetId(int pId)
	{
		_id = pId;
	}

	public int GetId()
	{
		return _id;
	}

	public bool HasTried()
	{
		return _tried;
	}

	public void Tried()
	{
		_tried = true;
	}

	void Start()
	{
		_tried = false;
	}

	public bool WasCorrect()
	{
		return _correct;
	}

	public void SetCorrect()
	{
		_correct = true;
	}

	/// <summary>
	/// A fresh copy from a spawner replaces the occupant, which is destroyed, while an item moved
	/// from another slot swaps places with it. Child 0 is still the old occupant here, because the
	/// dragged item stays under the canvas until its OnEndDrag.
	/// </summary>
	public void OnDrop(PointerEventData _eventData)
	{
		if(transform.childCount > 0)
		{
			if(_eventData.pointerDrag == null)
			{
				return;
			}if(_eventData.pointerDrag.GetComponent<CSpawnedItem>()._isSpawning)
			{
				Destroy(transform.GetChild(0).gameObject);
				return;
			}
			transform.GetChild(0).GetComponent<CSpawnedItem>()._lastParent = _eventData.pointerDrag.GetComponent<CSpawnedItem>()._lastParent;
			transform.GetChild(0).transform.SetParent(_eventData.pointerDrag.GetComponent<CSpawnedItem>()._lastParent);
		}
	}

	public void OnPointerEnter(PointerEventData _eventData)
	{
		if(_eventData.pointerDrag == null)
		{
			return;
		}
		// The dragged object must carry CSpawnedItem; it is placed here on drag end only if this
		// target is still set.
		_eventData.pointerDrag.GetComponent<CSpawnedItem>().SetTarget(transform);
	}

	public void OnPointerExit(PointerEventData _eventData)
	{
		if(_eventData.pointerDrag == null)
		{
			return;
		}
		_eventData.pointerDrag.GetComponent<CSpawnedItem>().SetTarget(null);
	}
}
