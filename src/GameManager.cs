/*
 * Serves as the base class for the activities, driving a state machine from Loading through
 * HelpScreen and Start to Playing, with Pause and EndGame. Entering Loading calls LoadData, which
 * stores the game data and runs the subclass's LoadDataCoroutine. Subclasses set the maximum score
 * and record answers through the Register methods. Entering EndGame turns the score into 1 to 3
 * stars, may unlock a collectible card, saves progress and shows the end menu. Pause sets the time
 * scale to 0, and every other state puts it back to 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;

// Your basic game manager
public class GameManager : MonoBehaviour
{
    protected const string ITEMS = "items";
    protected const string TEXT = "text";
    protected const string IMAGE = "image";
    protected const string VALUE = "value";
    const string GAME = "game";

    [SerializeField]
    protected Camera _camera;        // Game camera
    [SerializeField]
    private float _cameraDistance = 10f; // Hack to make the world 3d

    [SerializeField]
    private BoxCollider2D _cameraBounds;    // Camera boundaries

    [SerializeField]
    protected float _startTransitionTime = 0.5f; // Time until game start

    [SerializeField]
    protected TextAsset _backupData;
    
    [SerializeField]
    private GameObject _helpPrefab;

    [SerializeField]
    private Color _topBarColor = Color.white;

    [SerializeField]
    protected float _waitTimeBeforeStart = 0.5f;

    [SerializeField]
    protected RectTransform scrollView;

    [SerializeField, ReadOnly]
    protected int _score;
    [SerializeField, ReadOnly]
    private int _maxScore;

    [SerializeField, ReadOnly]
    protected State _state;

    public float LeftScreenEdge {
        get { return Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f)).x; }
    }

    public float RightScreenEdge {
        get { return Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, 0f)).x; }
    }
    float leftScreenEdge, rightScreenEdge;

    protected float _timeState;
    protected float _gameTime;

    protected CCourse.Game _data;

    private State _previousState;

    /// <summary>
    /// Set in Awake, so it refers to the most recently woken manager.
    /// </summary>
    public static GameManager Inst {get; private set;}
    
    protected virtual void Awake ()
    {
        Inst = this;

        // Narrows the scroll view by a percentage of screen width: with a 1000-pixel screen and a
        // 5 percent margin it loses 50 units.
        if( scrollView != null )
        {
            scrollView.sizeDelta = new Vector2 (scrollView.sizeDelta.x - Screen.width * GlobalValues.Inst._standaloneMarginPercent / 100f, scrollView.sizeDelta.y);
        }
    }

    public virtual void MayCheckResult()
    {
    }

    /// <summary>
    /// Falls back to the main camera, fits it now and on every screen-size change (unhooked in
    /// OnDestroy), then enters Loading. _data is set by the time of the call below because LoadData
    /// stores it before starting the coroutine.
    /// </summary>
    protected virtual void ApiStart ()
    {
        if (_camera == null) {
            _camera = Camera.main;
        }

        AdjustCamera();
        MobileEvents.AddOnScreenSizeChange (AdjustCamera);

        SetState(State.Loading);

        GameUI.Inst.SetTopBarColor( _topBarColor );

        if( GameUI.Inst.feedbackSystem != null )
        {
            // The progress bar counts games from one: game index 1 of 4 shows 0.5.
            GameUI.Inst.feedbackSystem.SetProgress( (float) (GlobalValues.currentGame +1) / (float)GlobalValues.GamesLength );
        }
        DataCollection.ActivityStart( _data.id, GlobalValues.currentUnit.id );
    }

    void OnDestroy ()
    {
        MobileEvents.RemoveOnScreenSizeChange (AdjustCamera);
    }

    protected virtual void SetState (State aState)
    {
        // Leaving Playing for any other state hides the elements shown only during play.
        if( _state == State.Playing && _state != aState )
        {
			GameUI.Inst.HideOnlyOnPlayElements();
        }
        _state = aState;
        // _timeState measures time in the current state and is advanced in Update.
        _timeState = 0;

        switch( _state )
        {
            case State.Loading:
                _score = 0;
                // Data already held is reused, as on Restart; otherwise the shared game data is
                // used when launched from the menu, or the backup TextAsset is parsed.
                if( _data != null )
                {
                    LoadData (_data);
                }
                else if( GlobalValues.loadGames )
                {
                    LoadData (GlobalValues.GameData);
                }
                else
                {
                    LoadData (JsonUtility.FromJson<CCourse.Game>(_backupData.text));
                }
                break;
            case State.HelpScreen:

                LoadingScreen.DoneLoading();

				GameUI.Inst.SetHelpScreen(_helpPrefab);
                break;
            case State.Start:
                break;
            case State.Playing:
                GameUI.Inst.ShowOnlyOnPlayElements();
                break;
            case State.EndGame:
                SetScore (GetNormalizedScore ());
                Debug.Log ("Score: " + _score);
                GameUI.Inst.ShowEndGameMenu();
                break;
            case State.Pause:
                Time.timeScale = 0;
				GameUI.Inst.ShowHelpScreen();
                break;
        }
        if( _state != State.Pause )
        {
            Time.timeScale = 1;
        }
    }
    
    public struct UnitUnlockables
    {
        public int startIndex, endIndex;

        public int UnlockCount
        {
            get
            {
                return endIndex - startIndex;
            }
        }
    }

    public struct UnlockablesData
    {
        public int unlockedIndex;
        public UnitUnlockables unitUnlockables;
    }

    /// <summary>
    /// Splits the unlockable cards into four slices of ceil(total/4): with 10 cards the size is 3,
    /// so unit 0 covers 0–3 and unit 3 covers 9 up to a clamped end of 10.
    /// </summary>
    public static UnitUnlockables UnlockablesForUnit(int unit, CardData cardsData, BossData bossData)
    {
        List<CardData.Card> cards = cardsData.Unlockables(bossData);
        int TOTAL_UNITS = 4;

        int totalUnlockables = cards.Count;
        int fractionSize = Mathf.CeilToInt(totalUnlockables / (float)TOTAL_UNITS);

        int baseIndex = fractionSize * unit;
        int endIndex = Mathf.Clamp(baseIndex + fractionSize, 0, totalUnlockables);

        return new UnitUnlockables() { startIndex = baseIndex, endIndex = endIndex};
    }

    /// <summary>
    /// Maps a unit score between 3 and the maximum (3 per game) onto the unit's slice. With 4 games
    /// (max 12) and slice 0–3, a score of 8 gives floor(5/9 × 2) = 1. A score under 3 gives -1, and
    /// exactly the maximum gives the slice's last card.
    /// </summary>
    public static UnlockablesData GetUnlockableForScore (int unitScore, CardData CardsData, BossData bossData, int bookUnit)
    {
        int gameCount = GlobalValues.UnitGameCount(bookUnit);
        UnitUnlockables unlockables = UnlockablesForUnit(bookUnit, CardsData, bossData);

        float maxScore = gameCount * 3f;
        int index = Mathf.FloorToInt((unitScore - 3f) / (maxScore - 3f) * (unlockables.UnlockCount - 1)) + unlockables.startIndex;

        if( unitScore < 3 ) index = -1;//No cards for you

        if( unitScore == Mathf.FloorToInt(maxScore) )
        {
            index = unlockables.endIndex - 1;//Card for you
        }
        return new UnlockablesData() { unlockedIndex = index, unitUnlockables = unlockables };
    }

    /// <summary>
    /// Stars are floor(clamp01(score) × 3) with a minimum of 1: 0.7 gives 2, 1.0 gives 3, 0.2 gives
    /// 1. A card is unlocked only when the saved score for this game is still 0.
    /// </summary>
    protected void SetScore (float score)
    {
        int starCount = Mathf.FloorToInt(Mathf.Clamp01(score) * 3);
        starCount = Mathf.Max (1, starCount);

        if( CGameSave.Inst.GameScore( GlobalValues.currentUnit.id , _data.id ) == 0 )
        {
            int index = 0;
            bool found = false;
            bool stillLocked = false;
            bool allActivities = true;
            // Card ids 1 to pool length are checked; allActivities stays true only when no locked
            // card can be unlocked by an activity.
            for (int i = 1; i <= GlobalValues.Inst.GetCardData().pool.Length; i++)
            {
                if (CGameSave.Inst.ttData.UnlockedCardIndex[i] == false)
                {
                    if (GlobalValues.Inst.GetCardData().pool.First(c => c.id == i).activityUnlockable == true)
                    {
                        allActivities = false;
                        break;
                    }
                }
            }
            if (allActivities == false)
            {
                // Draws random ids until one is activity-unlockable and still locked; the loop
                // above guarantees such a card exists.
                while (found == false)
                {
                    index = CMath.RandInt(1, GlobalValues.Inst.GetCardData().pool.Length);
                    bool activityUnlock = GlobalValues.Inst.GetCardData().pool.First(c => c.id == index).activityUnlockable;
                    stillLocked = !CGameSave.Inst.ttData.UnlockedCardIndex[index];
                    if (activityUnlock && stillLocked)
                    {
                        found = true;
                    }
                }
                CGameSave.Inst.ttData.UnlockedCardIndex[index] = true;
                SaveData.Inst.newCardNotificationSeen = false;

                GameUI.Inst.ShowCardUnlocked(index);
            }
            else
            {
                GameUI.Inst.ShowCardCollectionFull();
            }
        }else
        {
            GameUI.Inst.ShowCardAlreadyUnlocked();
        }
        // Saves the stars with the raw score and writes both stores before updating the UI and
        // reporting completion.
        CGameSave.Inst.SetGameStars( GlobalValues.currentUnit.id, _data.id, starCount, _score );
        SaveData.Save();
        CGameSave.Save();
        GameUI.Inst.SetScore1( starCount );

        DataCollection.ActivityComplete( _data.id, starCount, GlobalValues.currentUnit.id );
    }

    /// <summary>
    /// A tap on the help screen moves to Start, and a tap while paused resumes. These transitions
    /// return early, so _timeState is not advanced on that frame; _gameTime grows only while
    /// Playing.
    /// </summary>
    protected virtual void Update ()
    {
        switch( _state )
        {
            case State.HelpScreen:
                if( CTouchInputControl.GetOneTouchDown() )
                {
					GameUI.Inst.HideHelpScreen();
                    SetState (State.Start);
                    return;
                }
                break;
            case State.Playing:
                _gameTime += Time.deltaTime;
                break;
            case State.Pause:
                if( CTouchInputControl.GetOneTouchDown () )
                {
					GameUI.Inst.HideHelpScreen();
                    SetState (State.Playing);
                    return;
                }
                break;
        }
        _timeState += Time.deltaTime;
    }

    // When the screen size is changed, recalculate the camera
    public void AdjustCamera ()
    {
        if(_cameraBounds == null)
            return;

        float screenRatio = (float)Screen.width / (float)Screen.height;
        float targetRatio = _cameraBounds.bounds.extents.x / _cameraBounds.bounds.extents.y;

        if(screenRatio < targetRatio) {
            _camera.orthographicSize = _cameraBounds.bounds.extents.x / screenRatio;
        }
        else {
            _camera.orthographicSize = _cameraBounds.bounds.extents.y;
        }
        _camera.transform.position = _cameraBounds.bounds.center - Vector3.forward * _cameraDistance;
    }

    // Get the boundaries of the stage
    public Collider2D GetBounds ()
    {
        return _cameraBounds;
    }

    public void LoadData (CCourse.Game aData)
    {
        _data = aData;
        StartCoroutine (LoadDataCoroutine ());
    }

	public virtual IEnumerator LoadDataCoroutine ()
    {
        yield return null;
    }

    /// <summary>
    /// Toggles pause and returns true only when it has just paused.
    /// </summary>
    public virtual bool ShowPause ()
    {   
        if( _state == State.Playing )
        {
            SetState( State.Pause );
            return true;
        }else if( _state == State.Pause )
        {
			GameUI.Inst.HideHelpScreen();
            SetState( State.Playing );
        }
        return false;
    }

    public virtual bool HidePause()
    {
        if (_state == State.Pause)
        {
            SetState(State.Playing);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Re-entering Loading reloads with the stored data, so the same game starts over.
    /// </summary>
    public virtual void Restart ()
    {
        HidePause();
		GameUI.Inst.HideEndGameMenu();
        SetState (State.Loading);
    }
    
    public bool IsPaused ()
    {
        return _state == State.Pause;
    }

    public bool IsPlaying ()
    {
        return _state == State.Playing;
    }
    
    protected enum State
    {
        Loading,
        Start,
        HelpScreen,
        Playing,
        Pause,
        EndGame
    }

    /// <summary>
    /// Adds to the maximum score, whereas SetMaxScore replaces it.
    /// </summary>
    protected void AddMaxScore (int aAnswers)
    {
        _maxScore += GlobalValues.RightAnswerPoints * aAnswers;
    }

    protected void SetMaxScore (int aTotalAnswers)
    {
        _maxScore = GlobalValues.RightAnswerPoints * aTotalAnswers;
        print ("Max score possible: " + _maxScore);
    }

    public void RegisterRightAnswer ()
    {
        _score += GlobalValues.RightAnswerPoints;
    }

    public void RegisterWrongAnswer ()
    {
        _score += GlobalValues.WrongAnswerPoints;
    }

    public virtual void RegisterRetryAnswer ()
    {
        _score += GlobalValues.RetryAnswerPoints;
    }

    public int GetScore ()
    {
        return _score;
    }

    /// <summary>
    /// Wrong and retry answers pull this below 1; SetScore clamps it before converting to stars.
    /// </summary>
    public float GetNormalizedScore ()
    {
        return (float)_score / (float)_maxScore;
    }
}
