/*
 * Lets a UI item be dragged between drop zones while a layout keeps a gap for it. When a drag
 * starts, the item leaves a placeholder of the same size at its index, stores its parent as
 * parentToReturn and moves under the CDragAndDropCanvasOld canvas. It also stops blocking
 * raycasts, so the CDropZoneOld under the pointer gets drop, enter and exit events; those handlers
 * move the placeholder and may change parentToReturn and placeHolderParent. While dragging, the
 * item follows the pointer and the placeholder is reordered by x position. On release the item
 * returns under parentToReturn and the placeholder is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Draggable item.
/// </summary>
public class CDraggableOld : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// The parent the item goes back to on release; CDropZoneOld.OnDrop replaces it with the zone
    /// the item was dropped on.
    /// </summary>
    public Transform parentToReturn;
    /// <summary>
    /// The zone among whose children OnDrag reorders the placeholder.
    /// </summary>
    public CDropZoneOld placeHolderParent;
    public GameObject placeHolder;
    public int lastSiblingIndex;
    public Image childImage;

    [SerializeField]
    private bool _useLabel;

    [SerializeField]
    private Text _labelText;

    protected LayoutElement _layOutElement;

    private int _id;
    private GameObject _label;
    private Camera _camera;
    protected Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        _layOutElement = GetComponent<LayoutElement>();
        // Needs a first child with an Image, a second child when _useLabel is set, and a
        // CanvasScaler parent whose Canvas has a world camera.
        childImage = transform.GetChild(0).GetComponent<Image>();
        if (_useLabel)
        {
            _label = transform.GetChild(1).gameObject;
        }
        _camera = GetComponentInParent<CanvasScaler>().GetComponent<Canvas>().worldCamera; 
    }

    // Called when click on the item
    public virtual void OnBeginDrag(PointerEventData _eventData)
    {
        if (_useLabel)
        {
            _label.SetActive(true);
        }

        lastSiblingIndex = transform.GetSiblingIndex();

        CreatePlaceHolder(transform.parent);

        // The placeholder takes the item's slot before the item leaves, so the layout keeps the
        // space.
        placeHolder.transform.SetSiblingIndex(transform.GetSiblingIndex());

        parentToReturn = transform.parent;

        placeHolderParent = parentToReturn.GetComponent<CDropZoneOld>();

        transform.SetParent(CDragAndDropCanvasOld._instance.transform);

        // With raycasts passing through the dragged item, the drop zone beneath it receives the
        // pointer events.
        GetComponent<CanvasGroup>().blocksRaycasts = false;

        if(anim != null)
        {
            anim.SetTrigger("drag");
        }
    }

    // called when draggin the item
    public void OnDrag(PointerEventData _eventData)
    {
        float tParantZ = transform.position.z;
        // The pointer is converted to world space through the canvas camera, and the item keeps
        // its current z.
        Vector3 tMousePosition = _camera.ScreenToWorldPoint(_eventData.position);
        tMousePosition.z = tParantZ;
        transform.position = tMousePosition;

        if (placeHolder != null)
        {
            // If no child lies right of the item, the placeholder goes last. Otherwise it takes
            // the index of the first such child, minus one when the placeholder is earlier, since
            // moving it shifts later children down; e.g. placeholder at 0, children at x 0, 100
            // and 200, item at 150 give 2 - 1 = 1.
            int tSiblingsCount = placeHolderParent.transform.childCount;

            for (int i = 0; i < placeHolderParent.transform.childCount; i++)
            {
                if (transform.position.x < placeHolderParent.transform.GetChild(i).position.x)
                {
                    tSiblingsCount = i;

                    if (placeHolder.transform.GetSiblingIndex() >= tSiblingsCount)
                        break;

                    //Offset when the placeholder is the parent
                    tSiblingsCount -= 1;
                    break;
                }
            }

            placeHolder.transform.SetSiblingIndex(tSiblingsCount);
        }
    }

    // Called when stop dragging the item
    public virtual void OnEndDrag(PointerEventData _eventData)
    {
        if (_useLabel)
        {
            _label.SetActive(false);
        }

        transform.SetParent(parentToReturn);

        // The item takes the placeholder's index only when the placeholder is not under the object
        // named "PlaceHolderDropZone" and is the only child of its parent; otherwise it goes to
        // the _lastSibling recorded by the return zone's OnPointerExit.
        if(placeHolder.transform.parent.name != "PlaceHolderDropZone" && placeHolder.transform.parent.childCount == 1)  
        {
            //Move between word
            transform.SetSiblingIndex(placeHolder.transform.GetSiblingIndex());

            //Clean up option
            if (placeHolderParent.isPickupZone && placeHolderParent.GetComponentInChildren<CDraggableOld>() == null)
            {
                // A pickup zone left with no draggable is destroyed, and the reference falls back
                // to the return zone.
                Destroy(placeHolderParent.gameObject);

                placeHolderParent = parentToReturn.GetComponent<CDropZoneOld>();
            }
        }
        else
        {
            //Return to its place
            transform.SetSiblingIndex(parentToReturn.GetComponent<CDropZoneOld>()._lastSibling);
        }

        // Turned back on so the item can be picked up again.
        GetComponent<CanvasGroup>().blocksRaycasts = true;

        DestroyPlaceHolder();

        if (anim != null)
        {
            anim.SetTrigger("reset");
        }
    }

    // To create temporary place holder object
    public void CreatePlaceHolder(Transform pParent)
    {
        // An empty object with a LayoutElement of the item's preferred size and no flexible size
        // holds the item's space in a layout group; it reads _layOutElement, which Awake sets.
        placeHolder = new GameObject();
        placeHolder.transform.SetParent(pParent);

        var tLayoutElement = placeHolder.AddComponent<LayoutElement>();

        tLayoutElement.preferredWidth = _layOutElement.preferredWidth;
        tLayoutElement.preferredHeight = _layOutElement.preferredHeight;
        tLayoutElement.flexibleWidth = 0;
        tLayoutElement.flexibleHeight = 0;
    }

    // To change place holder when swaping between place holders
    public void ChangePlaceHolderParent(Transform pParent)
    {
        // Does nothing when there is no placeholder.
        if (placeHolder != null)
        {
            placeHolder.transform.SetParent(pParent);
        }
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
