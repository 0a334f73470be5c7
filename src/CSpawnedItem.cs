/*
 * Moves an item between spawners and slots. When a drag starts, the item parents itself to the
 * drag canvas, asks its spawner for a copy if it is fresh, and stops blocking raycasts so slots
 * can see the pointer. When the drag ends, it joins the slot last hovered or is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CSpawnedItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	[SerializeField]
	int _id;
	Transform _target;
	Image _childImage;
	/// <summary>
	/// The slot the item was last placed in; CDropZone2 sends a displaced occupant here.
	/// </summary>
	public Transform _lastParent;
	/// <summary>
	/// Stays true until the item is first placed in a slot; CDropZone2 uses it to tell fresh copies
	/// from moved items.
	/// </summary>
	public bool _isSpawning = true;
	
	void Start()
	{
		_childImage = transform.GetChild(0).GetComponent<Image>();
	}

	public void SetId(int pId)
	{
		_id = pId;
	}

	public int GetId()
	{
		return _id;
	}

	public void SetTarget(Transform pTarget)
	{
		_target = pTarget;
	}

	public void OnBeginDrag(PointerEventData _eventData)
	{
		GetComponentInChildren<Image>().SetNativeSize();
		CDragAndDropGame2._instance.SetRaycastTargets(false);
		if(_isSpawning)
		{
			transform.parent.GetComponent<CDNDSpawner>().Spawn();
			// Raises alpha to 1 and keeps the color channels unchanged.
			_childImage.color = new Vector4(_childImage.color.r, _childImage.color.g, _childImage.color.b, 1);
		}
		transform.SetParent(CDragAndDropCanvasOld._instance.transform);
		GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	public void OnDrag(PointerEventData _eventData)
	{
		transform.position = Camera.main.ScreenToWorldPoint(_eventData.position);
	}

	public void OnEndDrag(PointerEventData _eventData)
	{
		if(_target != null)
		{
			transform.SetParent(_target);
			_lastParent = _target;
			_isSpawning = false;
			GetComponent<CanvasGroup>().blocksRaycasts = true;
			_target = null;
		}else{
			// An item dropped outside any slot is destroyed, which also empties the slot it was
			// dragged out of.
			Destroy(gameObject);
		}
		CDragAndDropGame2._instance.SetRaycastTargets(true);
	}
}
