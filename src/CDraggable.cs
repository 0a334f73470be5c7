/*
 * Lets a UI element be dragged out of its layout zone and dropped back into a zone. When a drag
 * begins, an empty placeholder object holds the item's slot while the item moves under a shared
 * drag canvas and follows the pointer. The drop zones in CDropZone rewrite parentToReturn,
 * placeHolderParent and the placeholder's parent while the pointer moves, and OnEndDrag reads that
 * state to decide where the item lands and at which index.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public Transform parentToReturn = null;
	/// <summary>
	/// Zone whose children OnDrag compares against to position the placeholder; drop zones change
	/// it on pointer enter and exit.
	/// </summary>
	public CDropZone placeHolderParent;
	public GameObject placeHolder;
	public int lastSiblingIndex = 0;
	public Image childImage;
	[SerializeField] private bool _useLabel;
	[SerializeField] private Text _labelText;
	protected LayoutElement _layOutElement;

	private int _id;
	private GameObject _label;
	private Camera _camera;

	protected Animator anim;

	void Awake()
	{
		anim = GetComponent<Animator>();
		_layOutElement = GetComponent<LayoutElement>();
		// Child 0 is assumed to be the image and child 1 the label, so the prefab's child order
		// matters.
		childImage = transform.GetChild(0).GetComponent<Image>();
		if (_useLabel)
		{
			_label = transform.GetChild(1).gameObject;
		}
		_camera = GetComponentInParent<CanvasScaler>().GetComponent<Canvas>().worldCamera;
	}

	public virtual void OnBeginDrag(PointerEventData _eventData)
	{
		if (_useLabel)
		{
			_label.SetActive(true);
		}

		lastSiblingIndex = transform.GetSiblingIndex();
		// The placeholder is created as the last child and then moved to the item's index, which
		// pushes the item down one place until it leaves the parent below.
		CreatePlaceHolder(transform.parent);
		placeHolder.transform.SetSiblingIndex(transform.GetSiblingIndex());

		parentToReturn = this.transform.parent;
		placeHolderParent = parentToReturn.GetComponent<CDropZone>();

		// Moving the item under the drag canvas takes it out of the zone's layout, so the
		// placeholder alone keeps its space.
		transform.SetParent(CDragAndDropCanvasOld._instance.transform);
		// The dragged item stops catching raycasts so that zones under the pointer receive enter,
		// exit and drop events instead of the item.
		GetComponent<CanvasGroup>().blocksRaycasts = false;

		if(anim != null)
			anim.SetTrigger("drag");
	}

	public void OnDrag(PointerEventData _eventData)
	{
		float posZ = transform.position.z;
		Vector3 mousePos = _camera.ScreenToWorldPoint(_eventData.position);
		// The item keeps its own depth, and only x and y follow the pointer.
		mousePos.z = posZ;

		transform.position = mousePos;

		if (placeHolder != null)
		{
			// Defaults to the child count, so if no child lies right of the item the placeholder
			// goes after every child.
			int siblingIndex = placeHolderParent.transform.childCount;

			for (int i = 0; i < placeHolderParent.transform.childCount; i++)
			{
				if (this.transform.position.x < placeHolderParent.transform.GetChild(i).position.x)
				{
					siblingIndex = i;
					// Moving the placeholder removes it from its old index first, so targets after
					// it shift down one. Example: children A, P, B, C and the item between B and C
					// give i = 3, and P at 1 gives index 2, which yields A, B, P, C.
					if (placeHolder.transform.GetSiblingIndex() < siblingIndex)
						siblingIndex--;
					break;
				}
			}
			placeHolder.transform.SetSiblingIndex(siblingIndex);
		}

	}

	public virtual void OnEndDrag(PointerEventData _eventData)
	{
		if (_useLabel)
		{
			_label.SetActive(false);
		}

		this.transform.SetParent(parentToReturn);
		// Uses the placeholder's index only when it sits alone in a zone other than the parking
		// object named PlaceHolderDropZone; otherwise it falls back to the index the return zone
		// saved in OnPointerExit.
		if (placeHolder.transform.parent.name != "PlaceHolderDropZone" && placeHolder.transform.parent.childCount == 1)
		{
			this.transform.SetSiblingIndex(placeHolder.transform.GetSiblingIndex());

			// A pickup zone left with no draggable child is removed, and placeHolderParent is
			// pointed back at the return zone.
			if (placeHolderParent.isPickupZone && placeHolderParent.GetComponentInChildren<CDraggable>() == null)
			{
				Destroy(placeHolderParent.gameObject);
				placeHolderParent = parentToReturn.GetComponent<CDropZone>();

			}
		}
		else
		{
			this.transform.SetSiblingIndex(parentToReturn.GetComponent<CDropZone>()._lastSibling);
		}

		GetComponent<CanvasGroup>().blocksRaycasts = true;
		DestroyPlaceHolder();

		if (anim != null)
			anim.SetTrigger("reset");

	}

	public void CreatePlaceHolder(Transform pParent)
	{
		placeHolder = new GameObject();
		placeHolder.transform.SetParent(pParent);
		// Copying the preferred size makes layout groups reserve exactly the item's space, and
		// zero flexibility keeps the gap from stretching.
		LayoutElement le = placeHolder.AddComponent<LayoutElement>();
		le.preferredWidth = _layOutElement.preferredWidth;
		le.preferredHeight = _layOutElement.preferredHeight;
		le.flexibleWidth = 0;
		le.flexibleHeight = 0;
	}


	public void ChangePlaceHolderParent(Transform pParent)
	{
		if (placeHolder != null)
			placeHolder.transform.SetParent(pParent);
	}


	public void DestroyPlaceHolder()
	{
		Destroy(placeHolder);
	}

	public void SetLabelText(string pText)
	{
		_labelText.text = pText;
	}
}
