/*
 * Sets up the boss map scene. After one frame it hands each boss and its index to the matching
 * icon's profile, picks the map sprite by the furthest unlocked boss, and replaces a saved deck
 * holding fewer than five cards with the default deck. It then shows the new-card notification if
 * unseen and may award a secret card once the unlockable collection is owned, before ending the
 * loading screen. Button handlers save the chosen boss, or load the menu or the deck scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TTBossSelectorHandler : MonoBehaviour
{
	public BossData BossData;
	[SerializeField] GameObject[] bossIcons = null;
	[SerializeField] GameObject newCardNotification = null;

	[SerializeField] CardData cardData = null;

	[SerializeField] Image mapImage;
	[SerializeField] Sprite[] mapSprites;

	[SerializeField] int[] defaultDeck = { 1, 2, 6, 7, 8 };

	[SerializeField] int secretCardPos;
	[SerializeField] UIElement secretCardElement;
	[SerializeField] GameObject cardPrefab;
	[SerializeField] Transform cardHolder;

	TTBossProfile bossProfile;

	IEnumerator Start()
	{
		secretCardElement.gameObject.SetActive(false);
		yield return null;
		//SetBosses
		for (int i = 0; i <= this.BossData.bosses.Length - 1; i++)
		{
			// bossIcons needs at least as many entries as there are bosses.
			var boss = this.BossData.bosses[i];
			bossProfile = this.bossIcons[i].GetComponent<TTBossProfile>();
			bossProfile.SetData(boss, i);
			bossProfile.Handler = this;
		}

		// UnlockedBoss must be a valid index into mapSprites.
		mapImage.sprite = mapSprites[CGameSave.Inst.ttData.UnlockedBoss];

		if (CGameSave.Inst.ttData.Deck.Count(a => a != 0) < 5)
		{
			CGameSave.Inst.ttData.Deck = defaultDeck;
			CGameSave.Save();
		}

		if (!SaveData.Inst.newCardNotificationSeen)
		{
			newCardNotification.SetActive(true);
		}
		else
		{
			newCardNotification.SetActive(false);
		}
		SaveData.Save();

		yield return null;
		CheckForFullCollection();

		LoadingScreen.DoneLoading();
	}

	public void OnPlayClick(int bossIndex)
	{
		CGameSave.Inst.ttData.SelectedBoss = bossIndex;
		CGameSave.Save();
		ScenesManagement.Instance.GoToGame();
	}

	public void OnIndexClick()
	{
		GlobalValues.Inst.InCardGame = false;
		GlobalValues.LoadMainMenu();
	}

	public void OnDeckClick()
	{
		LoadingScreen.Load("TripleTriad Deck");
	}

	public void CheckForFullCollection()
	{
		// Awards the secret card only while the notification is unseen and the card is still
		// locked, and only if every activity-unlockable pool card with ids 1 through pool.Length
		// is unlocked; First throws if one of those ids has no card.
		if (!SaveData.Inst.newCardNotificationSeen && !CGameSave.Inst.ttData.UnlockedCardIndex[secretCardPos])
		{
            bool tRet = true;
			for (int i = 1; i <= cardData.pool.Length; i++)
			{
				if (!CGameSave.Inst.ttData.UnlockedCardIndex[i] && cardData.pool.First(c => c.id == i).activityUnlockable)
				{
                    tRet = false;
					break;
				}
            }
            if (tRet)
			{
				CGameSave.Inst.ttData.UnlockedCardIndex[secretCardPos] = true;
				CGameSave.Save();
				TTCard tmp = Instantiate(cardPrefab).GetComponent<TTCard>();
                // Stretches the card over its holder, fills it with the secret card's data, draws
                // it at sorting order 13 and disables its drag.
                RectTransform t = tmp.GetComponent<RectTransform>();
                t.anchorMin = Vector3.zero;
                t.anchorMax = Vector3.one;
                t.offsetMin = Vector3.zero;
                t.offsetMax = Vector3.one;
                tmp.SetData(cardData.pool.First(c => c.id == secretCardPos), true);
				tmp.transform.SetParent(cardHolder, false);
				tmp.GetComponent<Canvas>().sortingOrder = 13;
				tmp.GetComponentInChildren<Drag>().enabled = false;
				secretCardElement.gameObject.SetActive(true);
				// Show is deferred to a later frame after the element is activated.
				GlobalValues.ExecuteNextFrame(delegate { secretCardElement.Show(); }, 1);
			}
		}
	}
}
