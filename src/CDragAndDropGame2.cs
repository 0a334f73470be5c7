/*
 * Runs a drag-and-drop round in which each item becomes a spawner on the background picture, and
 * copies from the spawners are dragged into slots. Every item has slots tagged with its index, and
 * extra slots tagged -1 must stay empty. LoadDataCoroutine sets the background and help text, then
 * requests the slot sprite. The callback starts KeepLoading, which creates the spawners and all
 * slots and only then switches to the help screen. CheckResult scores the slots, and a static
 * instance lets dragged items toggle raycasts on placed items through SetRaycastTargets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CDragAndDropGame2 : GameManager
{
	private const string ICON = "icon";
    private const string SLOTS = "slots";
    private const string SLOT = "slot";
    private const string EXTRA = "extra";
    private const string ID = "id";
    /// <summary>
    /// Spawner ids count up from zero and never take this value, so an extra slot is correct only
    /// when it is empty.
    /// </summary>
    private const int EXTRASLOTID = -1;
    [SerializeField]
	private Image _background;
	[SerializeField]
	private TextMeshProUGUI _helpText;
	[SerializeField]
	private CDNDSpawner _spawnerPref;
	[SerializeField]
	private CDropZone2 _dropPref;
	List<CDNDSpawner> _gSpawners;
	[SerializeField]
	Transform[] _spawnersPositions;
	List<CDropZone2> _gSlots;
	bool _checked;
	/// <summary>
	/// Holds the first instance to wake; later copies destroy their own GameObject. CSpawnedItem
	/// reaches the game through this field.
	/// </summary>
	public static CDragAndDropGame2 _instance;

	protected override void Awake()
	{
		base.Awake();
		if(_instance == null)
		{
			_instance = this;
		}else if(_instance != this){
			Destroy(this.gameObject);
		}
	}

	void Start()
	{
		// The slot list is created here, while LoadDataCoroutine only creates the spawner list.
		_gSlots = new List<CDropZone2>();
	}

	private void ClearData()
	{
		if(_gSpawners != null)
		{
			for(int i = 0 ; i < _gSpawners.Count ; i++)
			{
				Destroy(_gSpawners[i].gameObject);
			}
			_gSpawners.Clear();
		}
		if(_gSlots != null)
		{
			for(int i = 0 ; i < _gSlots.Count ; i++)
			{
				Destroy(_gSlots[i].gameObject);
			}
			_gSlots.Clear();
		}
	}

	public override IEnumerator LoadDataCoroutine()
	{
		ClearData();
		_checked = false;
		if(_gSpawners == null) _gSpawners = new List<CDNDSpawner>();
		
		yield return GlobalValues.GetImage(_data.title, (aSprite)=>{
			_background.sprite = aSprite;
		});
        //Tamaño del fondo
		_background.GetComponent<AspectRatioFitter>().aspectRatio = _background.sprite.rect.width / _background.sprite.rect.height;

		_helpText.text = _data.description;
        // Not yielded on. The rest of the loading runs from this callback in KeepLoading, so the
        // end of this coroutine does not mean the round is built.
        GlobalValues.GetImage(_data.slot, OnGetSlotSprite);
        yield return null;
	}

	private void OnGetSlotSprite(Sprite aSlotSprite)
	{
		StartCoroutine(KeepLoading(aSlotSprite));
	}

	/// <summary>
	/// Spawners get ids 0, 1, 2 in item order, and each item's slots reuse that id. The maximum
	/// score is the total slot count: two items with two and one slots plus one extra slot give 4.
	/// </summary>
	IEnumerator KeepLoading(Sprite tSlotSprite)
	{
		RectTransform tBGTransform = _background.transform as RectTransform;
        int tCount = 0;
        int tMaxScore = 0;
        _gSlots.Clear();
        foreach(CCourse.GameItem lItem in _data.items)
        {
        	Sprite tItemSprite = null;
        	yield return GlobalValues.GetImage(lItem.image, (aSprite)=>{ tItemSprite = aSprite; });
        	CDNDSpawner lSpawner = Instantiate(_spawnerPref, _background.transform, false);
        	lSpawner.sprite = tItemSprite;
		    lSpawner.SetId(tCount);
		    Vector2 tPos = lItem.position;
		    Debug.Log("Pos: " + tPos);
		    // Placement needs the title sprite's size, so it happens inside the callback. The
		    // spawner's Image shows the title sprite, while lSpawner.sprite holds the item image.
		    GlobalValues.GetImage(lItem.title, (aSprite)=>{
	            lSpawner.GetComponent<Image>().sprite = aSprite;
			    CDragAndDropGame1.AnchorImageToParent(lSpawner.transform as RectTransform, _background.sprite, aSprite, tPos);
	        });
	        _gSpawners.Add(lSpawner);
	        foreach(Vector2 tSlot in lItem.slots)
            {
                _gSlots.Add(CreateSlot(tSlotSprite, tSlot, tCount));
                tMaxScore++;
            }
            tCount++;
            yield return null;
        }
        foreach(Vector2 lSlot in _data.extraSlots)
        {
            _gSlots.Add(CreateSlot(tSlotSprite, lSlot, EXTRASLOTID));
            tMaxScore++;
        }
        tBGTransform.GetComponent<AspectRatioFitter>().enabled = true;
        SetMaxScore(tMaxScore);
        SetState(State.HelpScreen);
	}

	private CDropZone2 CreateSlot(Sprite aSprite, Vector2 aPos, int pId)
	{
		CDropZone2 lSlot = Instantiate(_dropPref, _background.transform, false);
		lSlot.SetId(pId);
		lSlot.GetComponentInChildren<Image>().sprite = aSprite;
		//Posicionar
		RectTransform lSlotRT = lSlot.transform as RectTransform;
		CDragAndDropGame1.AnchorImageToParent(lSlotRT, _background.sprite, aSprite, aPos);
		return lSlot;
	}

	/// <summary>
	/// Only slots not yet correct are judged. A regular slot is right when its first child's
	/// CSpawnedItem id equals the slot id, and an extra slot is right when it has no child. A wrong
	/// slot is marked tried, so a later success counts as a retry.
	/// </summary>
	public void CheckResult()
	{
		if(_checked) return;
		bool lCheck = true; 
		for(int i = 0 ; i < _gSlots.Count ; i++)
		{
			if(!_gSlots[i].WasCorrect())
			{
				int lSlotId = _gSlots[i].GetId();
				if(lSlotId == EXTRASLOTID)
				{
					if(_gSlots[i].transform.childCount > 0)
					{
						RegisterWrongAnswer();
						_gSlots[i].Tried();
						lCheck = false;
					}else{
						if(!_gSlots[i].HasTried())
						{
							RegisterRightAnswer();
							_gSlots[i].SetCorrect();
						}else{
							RegisterRetryAnswer();
							_gSlots[i].SetCorrect();
						}
					}
				}else{
					if(_gSlots[i].transform.childCount > 0)
					{
						// The slot's first child is expected to be a dropped item that carries
						// CSpawnedItem.
						if(lSlotId != _gSlots[i].transform.GetChild(0).GetComponent<CSpawnedItem>().GetId())
						{
							RegisterWrongAnswer();
							_gSlots[i].Tried();
							lCheck = false;
						}else{
							if(!_gSlots[i].HasTried())
							{
								RegisterRightAnswer();
								_gSlots[i].SetCorrect();
							}else{
								RegisterRetryAnswer();
								_gSlots[i].SetCorrect();
							}
						}
					}else{
						RegisterWrongAnswer();
						_gSlots[i].Tried();
						lCheck = false;
					}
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

	protected override void SetState(State aState)
	{
		// Maps Start to Playing, so the round never stays in the Start state.
		base.SetState(aState == State.Start ? State.Playing : aState);
	}

	/// <summary>
	/// CSpawnedItem turns these off when a drag starts and back on when it ends. While dragging,
	/// pointer events pass through placed items to the slots beneath them.
	/// </summary>
	public void SetRaycastTargets(bool pState)
	{
		for(int i = 0 ; i < _gSlots.Count ; i++)
		{
			if(_gSlots[i].transform.childCount > 0)
			{
				_gSlots[i].transform.GetChild(0).GetComponent<CanvasGroup>().blocksRaycasts = pState;
			}
		}
	}
}
