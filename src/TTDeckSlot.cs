using System;
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

/// <summary>
/// Script used to select which card from the pool list will the deck recieve
/// </summary>
public class TTDeckSlot : MonoBehaviour, IPointerClickHandler
{
    [NonSerialized] public TTDeckHandler Handler;
    [NonSerialized] public TTPoolSlot AssignedPoolSlot; //Card that is currently assigned to this deck slot

    internal int Index;
    private Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        Handler.SlotSelected(this);
    }

    internal void Assign(TTPoolSlot selectedPoolCard)
    {
        //If we already have a poolslot card -> Activate it
        if (AssignedPoolSlot != null)
        {
            AssignedPoolSlot.Activate();
        }
        selectedPoolCard.Deselect();
        selectedPoolCard.Deactivate();
        AssignedPoolSlot = selectedPoolCard;
        AssignedPoolSlot.card.transform.SetParent(transform, false);
    }

    public void Shake(bool aBool)
    {
        if(aBool)
        {
            anim.SetTrigger("shake");
        }
        else
        {
            anim.SetTrigger("reset");
        }
    }
}
