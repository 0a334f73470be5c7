using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Zone where the draggables can be dropped.
/// </summary>
public class CDropZoneOld : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
    public CDraggableOld currentSelected;

    [SerializeField]
    private bool _limit = false;

    public int _lastSibling;

    public bool isPickupZone;

    /// <summary>
    /// Grab the component that is being draged when droping.
    /// </summary>
    /// <param name="_eventData"></param>
    public void OnDrop(PointerEventData _eventData)
    {
        CDraggableOld tD = _eventData.pointerDrag.GetComponent<CDraggableOld>();

        if (tD != null)
        {
            if (_limit)
            {
                //Clear null
                if(transform.childCount == 0)
                {
                    currentSelected = null;
                }

                //Cross dropzones swap
                if (currentSelected != null)
                {
                    currentSelected.transform.SetParent(tD.parentToReturn);

                    currentSelected.transform.SetSiblingIndex(tD.lastSiblingIndex);

                    tD.parentToReturn.GetComponent<CDropZoneOld>().currentSelected = currentSelected;
                }
            }

            //Update reference to draggable
            currentSelected = tD;

            //Change the return spot
            tD.parentToReturn = this.transform;
        }
    }

    /// <summary>
    /// When the item enters the zone.
    /// </summary>
    /// <param name="_eventData"></param>
    public void OnPointerEnter(PointerEventData _eventData)
    {
        if (_eventData.pointerDrag == null)
            return;

        //Switch between dropzone positions
        if (!_limit)
        {
            CDraggableOld tD = _eventData.pointerDrag.GetComponent<CDraggableOld>();
            tD.ChangePlaceHolderParent(transform);
            tD.placeHolderParent = this;
        }
    }

    /// <summary>
    /// When the item exits the zone.
    /// </summary>
    /// <param name="_eventData"></param>
    public void OnPointerExit(PointerEventData _eventData)
    {
        if (_eventData.pointerDrag == null)
            return;

        //Return the item will/hold
        if (!_limit)
        {
            CDraggableOld tD = _eventData.pointerDrag.GetComponent<CDraggableOld>();
            _lastSibling = tD.placeHolder.transform.GetSiblingIndex();
            tD.ChangePlaceHolderParent(CPlaceHolderDropZoneOld._instance.transform);
            tD.placeHolderParent = tD.parentToReturn.GetComponent<CDropZoneOld>();
        }
            
    }
}
