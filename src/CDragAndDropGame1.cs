/*
 * Builds and scores a drag-and-drop round in which each configured item is spawned as a draggable
 * option under an options root. When a slot image is configured, each item also gets its own drop
 * zone, placed on the background picture at the item's pixel position. LoadDataCoroutine clears
 * the previous round and loads the default, background and slot sprites in order. It then spawns
 * one item per frame and ends on the help screen. CheckState compares each option's parent with
 * its target, scores each item once and ends the game when every option is in place.
 * AnchorImageToParent is also used by CDragAndDropGame2 for placement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CDragAndDropGame1 : GameManager
{
	[SerializeField]
	private Transform _optionsRoot;
	[SerializeField]
	private CTargetedDraggable _optionPref;
	[SerializeField]
	private CDropZone _dropPref;
	[SerializeField]
	private Image _background;
	[SerializeField]
	private TextMeshProUGUI _helpText;
	/// <summary>
	/// Options spawned for the current round, in spawn order. CheckState scores this list, so its
	/// count is the maximum score.
	/// </summary>
	private List<CTargetedDraggable> _gItems;
	/// <summary>
	/// Drop zones of the round, searched by IsDropZone. An option without a target is correct
	/// whenever its parent is not in this list.
	/// </summary>
	private List<CDropZone> _gDropZones;
	/// <summary>
	/// Set once every option is correct, so later CheckState calls neither score again nor schedule
	/// a second EndGame.
	/// </summary>
	private bool _checked;
	[SerializeField]
	private bool _useLabel;

	/// <summary>
	/// Destroys the previous round's options, each together with its own drop zone, and empties
	/// both lists so they can be reused.
	/// </summary>
	private void ClearData()
	{
		if(_gItems != null)
		{
			foreach(CTargetedDraggable lItem in _gItems)
			{
				lItem.Clear();
			}
			_gItems.Clear();
		}
		if(_gDropZones != null)
		{
			 _gDropZones.Clear();
		}
	}

	public override IEnumerator LoadDataCoroutine()
	{
		ClearData();
		_checked = false;
		if(_gItems == null) _gItems = new List<CTargetedDraggable>();
		if(_gDropZones == null) _gDropZones = new List<CDropZone>();
		Sprite lDefaultSprite = null;
		// The fallback sprite must load first, because the background, slot and item callbacks
		// below all substitute it when their own image is missing.
		yield return GlobalValues.GetImage("Default/whiteimage.png", (aSprite)=>{ lDefaultSprite = aSprite; });
		
		yield return GlobalValues.GetImage(_data.title, (aSprite)=>{
			if(aSprite == null)
			{
				_background.sprite = lDefaultSprite;
			}else{
				_background.sprite = aSprite;
			}
			// Uses the background's final sprite, fallback included. For example, a 1600 by 900
			// picture gives an aspect ratio of about 1.78.
			_background.GetComponent<AspectRatioFitter>().aspectRatio = _background.sprite.rect.width / _background.sprite.rect.height;
		});
		RectTransform lBGTransform = _background.transform as RectTransform;

		_helpText.text = _data.description;

		//Slot
		Sprite lSlotSprite = null;
		yield return GlobalValues.GetImage(_data.slot, (aSprite)=>{
			if(aSprite == null)
			{
				lSlotSprite = lDefaultSprite;
			}else{
				lSlotSprite = aSprite;
			}
		});
		
		foreach(CCourse.GameItem lItem in _data.items)
		{
			CTargetedDraggable lSpawnedItem = Instantiate(_optionPref, _optionsRoot, false);
			CDropZone lSpawnedDrop = null;
			// Without a slot image no drop zones are created and the item's target stays null.
			// IsInTarget then accepts the item anywhere outside a drop zone.
			if(_data.slot != null && _data.slot.Trim() != "")
			{
				lSpawnedDrop = Instantiate(_dropPref, _background.transform, false);
				lSpawnedDrop.GetComponentInChildren<Image>().sprite = lSlotSprite;
				//Posicionar
				RectTransform lSpawnedDropRT = lSpawnedDrop.transform as RectTransform;
				Vector2 lPos = new Vector2(lItem.position.x, lItem.position.y);
				AnchorImageToParent(lSpawnedDropRT, _background.sprite, lSlotSprite, lPos);
				_gDropZones.Add(lSpawnedDrop);
			}

			//Dibujito
			GlobalValues.GetImage(lItem.image, (aSprite)=>{
				if(aSprite == null)
				{
					aSprite = lDefaultSprite;
				}
				lSpawnedItem.name = lSpawnedItem.name + " - " + aSprite.name;
				// Scales the sprite by the same ratio at which the background picture is
				// displayed. A 200 pixel wide item on a 1000 pixel background shown 500 units wide
				// gets 100 units.
				Vector2 lSize = new Vector2(aSprite.rect.width / _background.sprite.rect.width * lBGTransform.rect.width, aSprite.rect.height / _background.sprite.rect.height * lBGTransform.rect.height);
				
				lSpawnedItem.SetData(lSpawnedDrop, aSprite, lSize);
			});
			//Texto, si lo hay
			if(_useLabel)
			{
				lSpawnedItem.GetComponent<CDraggable>().SetLabelText(lItem.text);
			}

			// Integer Random.Range excludes its upper bound, and childCount already includes the
			// new option. The option therefore lands at a random index among its siblings, which
			// shuffles the list.
			lSpawnedItem.transform.SetSiblingIndex(Random.Range(0, _optionsRoot.childCount));
			_gItems.Add(lSpawnedItem);
			yield return null;
		}
		SetMaxScore(_gItems.Count);
		SetState(State.HelpScreen);
	}

	/// <summary>
	/// Items out of place count as wrong on every check and are marked tried. Items in place are
	/// scored only once, as a retry if they were ever wrong and as right otherwise.
	/// </summary>
	public void CheckState()
	{
		if(_checked) return;
		bool lCheck = true;
		for(int i = 0 ; i < _gItems.Count ; i++)
		{
			CTargetedDraggable lItem = _gItems[i];
			ShakeImageUI lShaker = lItem.GetComponent<ShakeImageUI>();
			if(!lItem.IsInTarget())
			{
				lCheck = false;
				RegisterWrongAnswer();
				lItem.Tried();
				lShaker.StartFeedback(true, true, false);
			}else{
				lShaker.StartFeedback(false, true, true);
				if(!lItem.WasCorrect())
				{
					if(lItem.HasTried())
					{
						RegisterRetryAnswer();
					}else{
						RegisterRightAnswer();
					}
					lItem.SetCorrect();
				}
			}
		}
		GameUI.Inst.feedbackSystem.ShowCorrectFeedback(lCheck);
		if(lCheck)
		{
			_checked = true;
			GlobalValues.ExecuteAfterTime(() => { SetState(State.EndGame); }, _waitTimeBeforeStart);
		}
	}

	/// <summary>
	/// Converts a pixel position, measured from the top left of the parent sprite, into normalized
	/// anchors, and sizes the child by the sprites' pixel ratio. Example: a 1000 by 500 parent and
	/// a 100 by 50 child at (250, 100) give x 0.25, y 0.8 and size (0.1, 0.1). The anchors then run
	/// from (0.2, 0.75) to (0.3, 0.85), and the zero offsets make the rect fill that box.
	/// </summary>
	public static void AnchorImageToParent(RectTransform aChild, Sprite aImageParent, Sprite aImageChild, Vector2 aPos)
	{
		aPos.x /= aImageParent.rect.width;
		aPos.y = (aImageParent.rect.height - aPos.y) / aImageParent.rect.height;
		Vector2 lSizeChild = new Vector2(aImageChild.rect.width / aImageParent.rect.width, aImageChild.rect.height / aImageParent.rect.height);
		
		aChild.anchorMax = aPos + lSizeChild * 0.5f;
		aChild.anchorMin = aPos - lSizeChild * 0.5f;
		aChild.offsetMax = aChild.offsetMin = Vector2.zero;
	}

	public bool IsDropZone(CDropZone aDropZone)
	{
		for(int i = 0 ; i < _gDropZones.Count ; i++)
		{
			if(_gDropZones[i] == aDropZone)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The Start state goes straight to Playing, and base Update is skipped for that frame.
	/// </summary>
	protected override void Update()
	{
		if(_state == State.Start)
		{
			SetState(State.Playing);
			return;
		}
		base.Update();
	}
}
