/*
 * Runs the deck editor scene. It forces landscape, creates one pool slot per pool card across
 * successive frames, fills the deck slots from the saved deck ids, and keeps its width in step
 * with screen size changes. Editing works by selecting a pool slot, which makes the deck slots
 * shake, then selecting a deck slot, which writes that card's id into the saved deck and assigns
 * it. The new-card notification can be dismissed only after loading finishes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

public class TTDeckHandler : MonoBehaviour
{
	public TTDeckSlot[] DeckSlots;
	public GameObject PoolSlotPrefab;
	public RectTransform Pool;

	List<TTPoolSlot> poolSlots = new List<TTPoolSlot>();
	public CardData CardsData;

	TTPoolSlot selectedPoolCard;

	public RectTransform WidthReference;
	public RectTransform SideMenu;

    [SerializeField] UIElement newCardNotification;

    bool notificationReady;

	//Mobile
	private void Awake()
	{
		GlobalValues.Landscape();
	}

	private IEnumerator Start()
	{
		GlobalValues.Landscape();
		int[] deckCards = new int[6];
		deckCards = CGameSave.Inst.ttData.Deck;

		for (int i = 0; i < DeckSlots.Length; i++)
		{
			var slot = DeckSlots[i];
			slot.Handler = this;
			slot.Index = i;
		}

		for (int i = 0; i < CardsData.pool.Length; i++)
		{
			yield return null;
			TTPoolSlot slot = Instantiate(PoolSlotPrefab).GetComponent<TTPoolSlot>();
			slot.Handler = this;
			// Id is the pool index, not the card's id.
			slot.Id = i;
			slot.transform.SetParent(Pool.transform, false);
			slot.CardData = CardsData.pool[i];
			poolSlots.Add(slot);
		}
		yield return null;

		// A deck id of 0 means an empty slot, and ids with no matching pool card are skipped;
		// deckCards needs at least as many entries as DeckSlots.
		for (int i = 0; i < DeckSlots.Length; i++)
		{
			var deckCard = deckCards[i];
			if (deckCard != 0)
			{
				
				TTPoolSlot poolSlot = poolSlots.FirstOrDefault(s => s.CardData.id == deckCard);
				if (poolSlot != null)
				{
					DeckSlots[i].Assign(poolSlot);
				}
			}
		}

		MobileEvents.AddOnScreenSizeChange(OnRotate);
		OnRotate();

		yield return null;
		int deckAssignedCount = deckCards.Count(a => a != 0);

		yield return null;
		if(!SaveData.Inst.newCardNotificationSeen)
		{
			newCardNotification.gameObject.SetActive(true);
		}
		else
		{
			newCardNotification.gameObject.SetActive(false);
		}

		yield return null;
        notificationReady = true;

		LoadingScreen.DoneLoading();
	}	

	private void OnDestroy()
	{
		MobileEvents.RemoveOnScreenSizeChange(OnRotate);
	}

	void OnRotate()
	{
		// Example: a 1920-wide reference and a 400-wide side menu give a preferred width of 1520.
		this.GetComponent<LayoutElement>().preferredWidth = WidthReference.rect.width - SideMenu.rect.width;
	}

	void Update()
	{
		// Landscape is forced again on any frame where the screen is taller than wide.
		if(Screen.width < Screen.height)
		{
			GlobalValues.Landscape();
		}
	}

	/// <summary>
	/// Does nothing unless a pool card is selected; the save is written before the slot is updated,
	/// and every deck slot stops shaking.
	/// </summary>
	internal void SlotSelected(TTDeckSlot deckSlot)
	{
		if(this.selectedPoolCard != null)
		{
			CGameSave.Inst.ttData.Deck[deckSlot.Index] = this.selectedPoolCard.CardData.id;
            CGameSave.Save();
			deckSlot.Assign(this.selectedPoolCard);
			this.selectedPoolCard = null;
			foreach (var item in DeckSlots)
			{
				item.Shake(false);
			}
		}
	}

	/// <summary>
	/// Selecting the already selected slot does nothing; otherwise the previous selection is
	/// deselected and the deck slots start shaking.
	/// </summary>
	internal void PoolSlotSelected(TTPoolSlot poolSlot)
	{
		if (this.selectedPoolCard != null && this.selectedPoolCard != poolSlot)
		{
			this.selectedPoolCard.Deselect();
		}

		if (this.selectedPoolCard != poolSlot)
		{
			if (this.selectedPoolCard != null)
			{
				this.selectedPoolCard.Deselect();
			}
			poolSlot.Select();
			this.selectedPoolCard = poolSlot;
			foreach (var item in DeckSlots)
			{
				item.Shake(true);
			}
		}
	}

	public void HideNotification()
	{
		// notificationReady blocks dismissal before Start finishes and a second dismissal after
		// the first.
		if(!SaveData.Inst.newCardNotificationSeen && notificationReady)
		{
			SaveData.Inst.newCardNotificationSeen = true;
			SaveData.Save();
			newCardNotification.Hide();
			notificationReady = false;
		}
    }

	public void OnIndexClick()
	{
		// Scene loads are deferred by one frame through ExecuteNextFrame.
		GlobalValues.ExecuteNextFrame(GlobalValues.LoadMainMenu, 1);
	}

	public void OnReturnClick()
	{
		GlobalValues.ExecuteNextFrame(() => LoadingScreen.Load("TripleTriad Map"), 1);
	}
	public void OnHelpClick()
	{
		GlobalValues.ExecuteNextFrame(() => LoadingScreen.Load("TripleTriadTutorial"), 1);
	}
}
