using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Script used to add cards that can be used to the player pool
/// </summary>
public class TTPoolSlot : MonoBehaviour, IPointerClickHandler
{
    [NonSerialized] public TTDeckHandler Handler;
    public int Id { get; internal set; }
    public TTCard card { get; private set; }
    public GameObject CardPrefab;
    public CardData.Card CardData { get; set; }
    [SerializeField] private Image emptyCardImage;
    [NonSerialized] public bool Active = true;

    Color originalColor;

    private void Start()
    {
        //Added the card prefab as a child -> All the card data is added to card object
        card = Instantiate(CardPrefab).GetComponent<TTCard>();
        card.transform.SetParent(this.transform, false);

        RectTransform rect = card.GetComponent<RectTransform>();
        rect.anchorMin = Vector3.zero;
        rect.anchorMax = Vector3.one;
        rect.offsetMin = Vector3.zero;
        rect.offsetMax = Vector3.one;
        rect.anchoredPosition = Vector2.zero;

        Destroy(card.GetComponent<Drag>()); //This card is just a visualizer, should not drag

        card.SetData(CardData);
        emptyCardImage.sprite = CardData.image;
        if(Id >= 5)
        {
            if (CGameSave.Inst.ttData.UnlockedCardIndex[CardData.id] == false)
            {
                //Not unlocked -> Can't play with this card
                card.Hide();
                Deactivate();
            }
        }
        card.SetBackground();
    }

    internal void Deselect()
    {
        card.UnGlow();
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (!Active)
            return;

        Handler.PoolSlotSelected(this);
    }

    internal void Select()
    {
        card.Glow();
    }

    internal void Activate()
    {
        Active = true;
        card.transform.SetParent(this.transform, false);
    }

    internal void Deactivate()
    {
        Active = false;
    }
}
