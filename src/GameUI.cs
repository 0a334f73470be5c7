/*
 * Drives the in-game UI overlay as a scene-wide singleton reached through Inst. Awake hooks the
 * end-game menu's show and hide events so _endMenuState tracks whether that menu is up. ApiStart
 * must run before the help-screen methods, because it hides every menu and caches
 * _helpRootElement. Navigation (Close, Next, GoToTasks, GoToGame, Pause) goes through
 * GlobalValues.ExecuteNextFrame. Next sets _disableMenu once it starts loading another activity,
 * and from then on Restart and Next do nothing.
 */
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine;
using TMPro;
using DoozyUI;
using UnityEngine.UI;
using UnityEngine.Events;
using RhoTools.Audio;

public class GameUI : MonoBehaviour
{
    /// <summary>
    /// Star images lit by SetScore1. Entry k is shown when the score is at least k+1.
    /// </summary>
    [SerializeField]
    private Image[] _stars;
    /// <summary>
    /// Indexed by stars - 1, so it needs at least as many entries as the highest star count passed
    /// to SetScore1.
    /// </summary>
    [SerializeField]
    private string[] _victoryStrings;
    [SerializeField]
    private AudioClip[] _victoryClips;
    [SerializeField]
    private TextMeshProUGUI _victoryText;

    [SerializeField]
    private FeedbackSystem _feedbackSystem;
    [SerializeField]
    private UIElement _endGameMenu;
    /// <summary>
    /// Elements shown only while a round is running. ApiStart hides them, and the
    /// Show/HideOnlyOnPlayElements pair toggles them.
    /// </summary>
    [SerializeField]
    private UIElement[] _onlyOnPlayElements;
    [SerializeField]
    private Image _topBar;
    [SerializeField]
    private Transform _gameRoot;
    [SerializeField]
    private Transform _helpRoot;
    [SerializeField]
    private UIElement _confirmationMenu;
    
    public CardData CardsData;
    public BossData BossData;
    public GameObject CardUnlocked, _noCardUnlocked, AllCardsUnlocked;

    [SerializeField]
    private UIElement _summaryMenu, _cardMenu;
    [SerializeField]
    private GameObject cardPrefab;
    [SerializeField]
    private Transform cardHolder;


    public static GameUI Inst { get; private set; }

    GameObject _helpObj;

    public FeedbackSystem feedbackSystem { get { return _feedbackSystem; } }

    /// <summary>
    /// True between the end menu's in-animation start and its out-animation finish. The listeners
    /// registered in Awake set it.
    /// </summary>
    bool _endMenuState;

    void Awake()
    {
        Inst = this;
        // The DoozyUI start/finish events only fire when these flags are on, so they must be set
        // before the listeners below can update _endMenuState.
        _endGameMenu.useInAnimationsStartEvents = true;
        _endGameMenu.useOutAnimationsFinishEvents = true;
        _endGameMenu.onInAnimationsStart.AddListener(OnEndGameMenuShow);
        _endGameMenu.onOutAnimationsFinish.AddListener(OnEndGameMenuHide);
        // Stays true after Next begins loading another activity, blocking further Restart and Next
        // calls on this instance.
        _disableMenu = false;
    }

    void ApiStart()
    {
        // Activates each menu object, then hides it with Hide(true), so every menu starts in its
        // hidden state. Its previous active state doesn't matter.
        _endGameMenu.gameObject.SetActive(true);
        _endMenuState = false;
        _endGameMenu.Hide(true);
        _helpRootElement = _helpRoot.GetComponent<UIElement>();

        // The three card-reward messages start off. Only one of them is ever turned on, by the
        // Show* methods below.
        CardUnlocked.SetActive(false);
        _noCardUnlocked.SetActive(false);
        AllCardsUnlocked.SetActive(false);

        // The confirmation menu may be unassigned, so it is the only menu here that is
        // null-checked.
        if (_confirmationMenu != null) {
            _confirmationMenu.gameObject.SetActive(true);
            _confirmationMenu.Hide(true);
        }
        _summaryMenu.gameObject.SetActive(true);
        _summaryMenu.Hide(true);

        _cardMenu.gameObject.SetActive(true);
        _cardMenu.Hide(true);

        for (int i = 0; i < _onlyOnPlayElements.Length; i++)
        {
            _onlyOnPlayElements[i].Hide(true);
        }
    }

    public void ShowOnlyOnPlayElements()
    {
        for (int i = 0; i < _onlyOnPlayElements.Length; i++)
        {
            _onlyOnPlayElements[i].Show(false);
        }
    }
    public void HideOnlyOnPlayElements()
    {
        for (int i = 0; i < _onlyOnPlayElements.Length; i++)
        {
            _onlyOnPlayElements[i].Hide(false);
        }
    }

    public void Pause()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            GameManager.Inst.ShowPause();
        });
    }

    public void UnPause()
    {
        GameManager.Inst.HidePause();
    }

    public void Close() //for some reason it needs to get executed the next frame
    {
        GlobalValues.ExecuteNextFrame(() => 
        {
            GlobalValues.startInPage = true;
            GlobalValues.LoadBook(GlobalValues.BookUnit);
        });
    }

    public void ShowConfirmationMenu()
    {
        var aPopUp = new OptionsPopUp(
            "Salir",
            "¿Deseas regresar al menú de actividades?",
            "No",
            "Si",
            false);
        aPopUp.Open();
        // The handler is attached after Open. The positive button leaves to the activity menu
        // through Close; any other close trigger only restores Time.timeScale through Resume.
        aPopUp.OnPopUpClose += (trigger) =>
        {
            if (trigger == UIPopUp.PopUpCloseTrigger.PositiveButton)
            {
                Close();
            }
            else
            {
                Resume();
            }
        };
    }

    public void Resume()
    {
        Time.timeScale = 1.0f;
    }

    bool _disableMenu;

    public void Restart()
    {
        // Once Next has begun loading the next activity, restarting is ignored.
        if (_disableMenu) return;
        GameManager.Inst.Restart();
        // The end menu is hidden only if it is currently shown, judged by _endMenuState.
        if (_endMenuState) _endGameMenu.Hide(false);
    }

    int _score;
    /// <summary>
    /// Requires 1 &lt;= stars &lt;= _victoryStrings.Length. For example, stars = 2 with three star
    /// images turns images 0 and 1 white, makes image 2 clear, shows _victoryStrings[1] and keeps 2
    /// in _score for PlayVictoryClip.
    /// </summary>
    public void SetScore1(int stars)
    {
        for (int i = 0; i < stars; i++)
        {
            _stars[i].color = Color.white;
        }
        for (int i = stars; i < _stars.Length; i++)
        {
            _stars[i].color = Color.clear;
        }
        _victoryText.text = _victoryStrings[stars - 1];
        _score = stars;
    }

    /// <summary>
    /// Uses the score stored by the last SetScore1 call, so it must come after it. A score of 3
    /// plays _victoryClips[2].
    /// </summary>
    public void PlayVictoryClip()
    {
        AudioManager.PlayFX(_victoryClips[_score - 1]);
    }

    private void OnEndGameMenuShow()
    {
        _endMenuState = true;
    }

    private void OnEndGameMenuHide()
    {
        _endMenuState = false;
    }

    /// <summary>
    /// Shows the unlocked-card message and builds a card for the card whose id equals index.
    /// Enumerable.First throws if no card in the pool has that id.
    /// </summary>
    public void ShowCardUnlocked(int index)
    {
        CardUnlocked.SetActive(true);
        _noCardUnlocked.SetActive(false);
        AllCardsUnlocked.SetActive(false);
        // A new card instance is created on every call, and none of these methods removes earlier
        // ones from cardHolder.
        TTCard c = Instantiate(cardPrefab).GetComponent<TTCard>();

        var rect = c.GetComponent<RectTransform>();
        rect.anchorMin = Vector3.zero;
        rect.anchorMax = Vector3.one;
        rect.offsetMin = Vector3.zero;
        rect.offsetMax = Vector3.one;

        c.SetData(GlobalValues.Inst.GetCardData().pool.First(aCard => aCard.id == index),true);
        // Passing false keeps the local layout set above rather than the prefab's world position.
        c.transform.SetParent(cardHolder, false);
        // Disabling the Drag component makes the shown card display-only.
        c.GetComponentInChildren<Drag>().enabled = false;
    }
    public void ShowCardCollectionFull()
    {
        CardUnlocked.SetActive(false);
        _noCardUnlocked.SetActive(false);
        AllCardsUnlocked.SetActive(true);
    }
    public void ShowCardAlreadyUnlocked()
    {
        CardUnlocked.SetActive(false);
        _noCardUnlocked.SetActive(true);
        AllCardsUnlocked.SetActive(false);
    }
    public void HideCardMessage()
    {
        CardUnlocked.SetActive(false);
        _noCardUnlocked.SetActive(false);
        AllCardsUnlocked.SetActive(false);
    }

    public void HideEndGameMenu()
    {
        // The argument is the negation of _endMenuState: true when the menu isn't marked as shown,
        // false when it is.
        _endGameMenu.Hide(!_endMenuState);
    }

    public void ShowEndGameMenu()
    {
        _endGameMenu.gameObject.SetActive(true);
        _endGameMenu.Show(false);
    }

    public void SetTopBarColor(Color aColor)
    {
        if (_topBar != null)
        {
            _topBar.color = aColor;
        }
    }

    public void Next()
    {
        if (_disableMenu) return;

        GlobalValues.ExecuteNextFrame(()=> { 
            // Advances the shared activity index first. If it is still within GamesLength, the
            // next activity's scene is loaded by its type. Otherwise the player returns to the
            // book through Close.
            GlobalValues.currentGame++;
            if (GlobalValues.currentGame < GlobalValues.GamesLength)
            {
                LoadingScreen.Load(ScenesManagement.GetActivitySceneName(GlobalValues.GameData.type));
                _disableMenu = true;
            }
            else
            {
                Close();
            }
        });
    }

    public void GoToGame()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            LoadingScreen.Load("TripleTriad Deck");
        });
    }

    public void SetUIGame(RectTransform aGame)
    {
        // Reparents the game view under _gameRoot and stretches it to fill that root exactly, with
        // zero offsets.
        aGame.SetParent(_gameRoot);
        aGame.anchorMin = Vector2.zero;
        aGame.anchorMax = Vector2.one;
        aGame.offsetMin = Vector2.zero;
        aGame.offsetMax = Vector2.zero;
    }

    public void SetHelpScreen(GameObject aPrefab)
    {
        // The help object is created only once. Later calls reuse it and ignore the prefab they
        // are given.
        if (_helpObj == null)
        {
            _helpObj = Instantiate(aPrefab, _helpRoot, false);
        }

        // Resets the instance's rect so it fills _helpRoot with no offset, scale or rotation.
        var aRect = _helpObj.GetComponent<RectTransform>();
        aRect.anchoredPosition = Vector2.zero;
        aRect.offsetMax = Vector2.zero;
        aRect.offsetMin = Vector2.zero;
        aRect.localScale = Vector3.one;
        aRect.rotation = Quaternion.identity;
        

        // Depends on _helpRootElement, which ApiStart caches.
        _helpRootElement.Show(false);
    }

    UIElement _helpRootElement;

    public void HideHelpScreen()
    {
        _helpRootElement.Hide(false);
    }

    public void ShowHelpScreen()
    {
        _helpRootElement.Show(false);
    }

    public void ShowCardMenu()
    {
        GlobalValues.ExecuteNextFrame(() => {
            _cardMenu.gameObject.SetActive(true);
            _cardMenu.Show(false);

        });
    }

    public void GoToTasks()
    {
        GlobalValues.ExecuteNextFrame(() =>
        {
            // Unlike Close, this moves the book one page forward before reloading it.
            GlobalValues.bookPage++;
            GlobalValues.startInPage = true;
            GlobalValues.LoadBook(GlobalValues.BookUnit);
        });
    }
}
