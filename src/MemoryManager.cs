/*
 * Runs a memory game in which each matched pair opens a multiple-choice question. Awake creates
 * columns × rows cards and computes their grid slots. LoadDataCoroutine loads the item data, and
 * Update then runs the Shuffle coroutine, waits for it, and moves on to the help screen. In the
 * Start state cards are dealt one at a time from _startPos to their slots. Playing runs its own
 * sub-state machine (choosing, waiting, question transitions). QuestionCard reports the chosen
 * answer back through Chosen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class MemoryManager : GameManager
{
    private const string OPTIONS = "options";

    /// <summary>
    /// Lazily cached cast of GameManager.Inst, filled on first access to Game.
    /// </summary>
    private static MemoryManager _game;

    [SerializeField]
    private int _columns = 2;
    [SerializeField]
    private int _rows = 3;

    [SerializeField]
    private BoxCollider2D _gameArea;

    [SerializeField]
    private GameObject _cardPrefab;
    [SerializeField]
    private Transform _cardsRoot;

    [SerializeField]
    private Vector3 _startPos;

    [SerializeField]
    private float _waitTimeBeforeFlipping = 1.0f;

    [SerializeField]
    private QuestionCard _questionCard;

    public class CardData
    {
        public Sprite image;
        public string text;
        public string[] options;
    }

    bool _loaded;
    bool _shuffle;

    [SerializeField]
    private Vector2 _cardSize = new Vector2(2.5f,2.5f);
    [SerializeField]
    private float _border;
    MemoryCard[] _cards;
    /// <summary>
    /// Positions in _cards of the two cards currently turned up. _shownCardsNum counts how many of
    /// the two are filled.
    /// </summary>
    int[] _showCards;
    int _shownCardsNum = 0;
    CardData[] _cardData;
    Vector3[] _positions;

    float _startSingleCardTime;
    /// <summary>
    /// Used twice: as the card being dealt in the Start state, and later as the data index of the
    /// matched pair shown on the question card.
    /// </summary>
    int _currentCard;
    /// <summary>
    /// For each slot in _cards, the index into _cardData of the item on that card. Each data index
    /// appears exactly twice.
    /// </summary>
    int[] _cardsIndex;
    float _singleCardTime;

    /// <summary>
    /// Both arrays are indexed by card slot. _corrects marks answered pairs, and _tried marks cards
    /// whose question was answered wrong at least once.
    /// </summary>
    bool[] _corrects;
    bool[] _tried;

    public static MemoryManager Game{

        get{
            if (_game == null)
            {
                _game = GameManager.Inst as MemoryManager;
            }

            return _game;
        }
    }

    protected override void Awake()
    {
        int amountOfCards = _columns * _rows;
        // An odd count only logs the error, and setup continues.
        if(amountOfCards%2 != 0)
        {
            Debug.LogError("The amount of cards must be even");
        }

        base.Awake();
        _cards = new MemoryCard[amountOfCards];
        _positions = new Vector3[_cards.Length];
        _corrects = new bool[_cards.Length];
        _tried = new bool[_cards.Length];
        // One point per pair. A 2×3 grid gives 6 cards and a maximum score of 3.
        SetMaxScore(Mathf.RoundToInt(_cards.Length * 0.5f));
        for (int i = 0; i < amountOfCards; i++)
        {
            MemoryCard c = Instantiate(_cardPrefab).GetComponent<MemoryCard>();
            _cards[i] = c;
        }
        LocateCardsStart();
        // The base class's start transition time is split evenly across cards, so each card gets
        // one slice of the deal.
        _startSingleCardTime = _startTransitionTime / _cards.Length;
        _showCards = new int[2];
    }

    void LocateCardsStart()
    {
        // Spare space along each axis, inside the border, is shared evenly between columns (or
        // rows). For example, 2 columns of 2.5-wide cards, an x extent of 5 and a border of 0.5
        // give 9 - 5 = 4 units of gap. Card centres then sit 1.75 and 8.25 from the left edge,
        // which is -3.25 and 3.25 with zero offset.
        var startX = _columns * _cardSize.x;
        var startY = _rows * _cardSize.y;
        var spaceX = (_gameArea.bounds.extents.x - _border) * 2 - startX;
        var spaceY = (_gameArea.bounds.extents.y - _border) * 2 - startY;

        var breakX = spaceX / (_columns - 1);
        var breakY = spaceY / (_rows - 1);

        for (int i = 0; i < _columns; i++)
        {
            for (int j = 0; j < _rows; j++)
            {
                // Slots are numbered row by row, so slot = column + columns × row.
                int ind = _columns * j + i;
                var card = _cards[ind];
                card.Init(_cardsRoot);
                // Each card is pushed back by its index along z, so the cards form a stacked deck
                // at _startPos before dealing.
                card.transform.localPosition = _startPos - Vector3.forward * ind;
                _positions[ind] = (Vector3)_gameArea.offset
                    - _gameArea.bounds.extents
                    + new Vector3(
                        _border + breakX * i + _cardSize.x * (i + 0.5f),
                        _border + breakY * j + _cardSize.y * (j + 0.5f));
            }
        }
    }

    public override IEnumerator LoadDataCoroutine()
    {
        _loaded = false;
        _cardData = new CardData[_data.items.Length];
        for (int i = 0; i < _data.items.Length; i++)
        {
            var tNode = _data.items[i];
            var tData = new CardData() 
            {
                text = tNode.text,
            };

            // Waits for each image before moving on. The closure fills the sprite of the CardData
            // object created for this item.
            yield return GlobalValues.GetImage(tNode.image, (aSprite) => {
                Debug.Log("aSprite.pixelsPerUnit"+ aSprite.pixelsPerUnit);
                tData.image = aSprite;
            }, false);
            tData.options = tNode.options;
            _cardData[i] = tData;
            yield return null;
        }

        // Update sees this flag in the Loading state and starts Shuffle.
        _shuffle = true;
    }

    System.Collections.IEnumerator Shuffle()
    {
        //Data selection
        List<int> tCardIndices = new List<int>();
        for (int i = 0; i < _cardData.Length; i++)
        {
            tCardIndices.Add(i);
        }
        // Draws cards/2 distinct data items without replacement, so _cardData must hold at least
        // that many. Each chosen item goes on one card in the first half and again on the matching
        // card in the second half.
        int tLength = _cards.Length / 2;
        _cardsIndex = new int[_cards.Length];
        for (int i = 0; i < tLength; i++)
        {
            var tRandomIndex = Random.Range(0, tCardIndices.Count);
            var tInd = tCardIndices[tRandomIndex];
            _cardsIndex[i] = tInd;
            _cards[i].SetData(_cardData[tInd]);
            tCardIndices.RemoveAt(tRandomIndex);
            yield return null;
        }
        for (int i = tLength; i < _cards.Length; i++)
        {
            int tCardIndex = _cardsIndex[i-tLength];
            _cards[i].SetData(_cardData[tCardIndex]);
            _cardsIndex[i] = tCardIndex;
            yield return null;
        }


        //Table location
        tCardIndices.Clear();
        for (int i = 0; i < _cards.Length; i++)
        {
            tCardIndices.Add(i);
        }
        var tNewIndexes = new int[_cardsIndex.Length];
        var tNewCards = new MemoryCard[_cards.Length];
        // Permutes cards and their data indices together, so after this _cardsIndex[k] still
        // describes _cards[k]. Because _positions isn't permuted, the dealing step sends card k to
        // slot k.
        for (int i = 0; i < _cards.Length; i++)
        {
            var tRandomIndex = Random.Range(0, tCardIndices.Count);
            var tInd = tCardIndices[tRandomIndex];
            tNewIndexes[i] = _cardsIndex[tInd];
            tNewCards[i] = _cards[tInd];
            tCardIndices.RemoveAt(tRandomIndex);
        }

        _cards = tNewCards;
        _cardsIndex = tNewIndexes;
        yield return new WaitForSecondsRealtime(_waitTimeBeforeStart);
        // Signals Update to leave Loading for the help screen.
        _loaded = true;
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);

        switch (_state)
        {
            case State.Loading:
                for (int i = 0; i < _corrects.Length; i++)
                {
                    _corrects[i] = false;
                    _tried[i] = false;
                }
                GameUI.Inst.feedbackSystem.ShowTime(false);
                break;
            case State.HelpScreen:
                _questionCard.Hide(false);
                break;
            case State.Start:
                _currentCard = 0;
                _singleCardTime = 0;
                SetGameState(GameState.Chosing);
                _shownCardsNum = 0;
                _questionCard.Hide(false);
                break;
            case State.Playing:
                break;
            case State.EndGame:
                break;
            case State.Pause:
                break;
        }
    }

    GameState _gameState;
    float _gameStateTime;
    GameState _targetState;

    /// <summary>
    /// Question, Chosing and Waiting only record the state and reset its timer. The two transitions
    /// start the question card's animation, and its callback moves on to Question or back to
    /// Chosing.
    /// </summary>
    private void SetGameState(GameState aState)
    {
        _gameState = aState;
        _gameStateTime = 0.0f;
        if (_gameState == GameState.Question || _gameState == GameState.Chosing) return;
        if (_gameState == GameState.TransitionIn)
        {
            _questionCard.SetData(_cardData[_currentCard]);
            _questionCard.Show(true,()=> { SetGameState(GameState.Question); });
        }
        else if(_gameState == GameState.TransitionOut)
        {
            _questionCard.Hide(true, () => { SetGameState(GameState.Chosing); });
        }
    }

    protected override void Update()
    {
        switch (_state)
        {
            case State.Loading:
                if (_shuffle)
                {
                    StartCoroutine(Shuffle());
                    _shuffle = false;
                }
                else if(_loaded)
                {
                    SetState(State.HelpScreen);
                }
                return;
            case State.Start:
                if(_singleCardTime < _startSingleCardTime)
                {
                    // Moves the current card linearly from the deck to its slot over one time
                    // slice. Once the slice is over, the card is placed exactly in its slot and
                    // the next card starts. After the last card, play begins.
                    _cards[_currentCard].transform.localPosition = Vector3.Lerp(_startPos, _positions[_currentCard], _singleCardTime / _startSingleCardTime);
                    _singleCardTime += Time.deltaTime;
                }
                else
                {
                    _singleCardTime = 0;
                    _cards[_currentCard].transform.localPosition = _positions[_currentCard];
                    _currentCard++;
                    if(_currentCard >= _cards.Length)
                    {
                        SetState(State.Playing);
                    }
                }
                break;
            case State.Playing:
                switch (_gameState)
                {
                    case GameState.Chosing:
                        if (CTouchInputControl.GetOneTouchDown())
                        {
                            Vector2 aInputPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                            int aInd;
                            // Only face-down cards can be hit, so flipped or matched cards are
                            // ignored. A second tap therefore can't pick the card already turned
                            // up.
                            var aCard = GetClickedCard(aInputPos, out aInd);
                            if (aCard != null)
                            {
                                _showCards[_shownCardsNum] = aInd;
                                _shownCardsNum++;
                                aCard.Flip(true);
                                if (_shownCardsNum >= 2)
                                {
                                    _shownCardsNum = 0;
                                    // The two cards match when they hold the same data index.
                                    // Either way the game waits in Waiting for
                                    // _waitTimeBeforeFlipping before opening the question or
                                    // turning the cards back.
                                    if (AllValuesEqual(_cardsIndex, _showCards))
                                    {
                                        _currentCard = _cardsIndex[_showCards[0]];
                                        _targetState = GameState.TransitionIn;
                                        SetGameState(GameState.Waiting);
                                    }
                                    else
                                    {
                                        _targetState = GameState.Chosing;
                                        SetGameState(GameState.Waiting);
                                    }
                                }
                            }
                        }
                        break;
                    case GameState.Question:
                        break;
                    case GameState.Waiting:
                        if(_gameStateTime >= _waitTimeBeforeFlipping)
                        {
                            if (_targetState == GameState.Chosing)
                            {
                                for (int i = 0; i < _showCards.Length; i++)
                                {
                                    _cards[_showCards[i]].Flip(false);
                                }
                            }
                            SetGameState(_targetState);
                        }
                        break;
                    case GameState.TransitionIn:
                        break;
                    case GameState.TransitionOut:
                        break;
                }
                // The sub-state timer only advances while in Playing, so Waiting doesn't count
                // down during Pause.
                _gameStateTime += Time.deltaTime;
                break;
            case State.Pause:
                break;
        }

        base.Update();
    }

    public MemoryCard GetClickedCard(Vector2 aPos, out int aInd)
    {
        for (int i = 0; i < _cards.Length; i++)
        {
            var tCard = _cards[i];
            // Returns the first hidden card under the point. aInd is -1 and the result null when
            // none is hit.
            if (tCard.IsHidden() && tCard.CursonInCard(aPos))
            {
                aInd = i;
                return tCard;
            }
        }
        aInd = -1;
        return null;
    }

    public override void Restart()
    {
        base.Restart();
        _loaded = false;
        _shuffle = false;
        _questionCard.Hide(true);
        LocateCardsStart();
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawSphere(_cardsRoot.TransformPoint(_startPos), 0.2f);
    }

    /// <summary>
    /// A value is said to be equal if it comes from the same index
    /// </summary>
    /// <param name="aList"></param>
    /// <param name="aIndexList"></param>
    /// <returns></returns>
    bool AllValuesEqual(int[] aList, int[]aIndexList)
    {
        // Compares each element with the previous one, so an index list with zero or one entry
        // counts as all equal.
        for (int i = 1; i < aIndexList.Length; i++)
        {
            if (aList[aIndexList[i]] != aList[aIndexList[i-1]])
            {
                return false;
            }
        }
        return true;
    }

    private enum GameState{
        Chosing,
        TransitionIn,
        Question,
        TransitionOut,
        Waiting,
    }

    /// <summary>
    /// Called by QuestionCard with whether the chosen option was correct. A wrong answer turns the
    /// pair face down again, so it has to be found again, and marks both cards as tried.
    /// </summary>
    public void Chosen(bool aCorrect)
    {
        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(aCorrect);

        if (!aCorrect)
        {
            for (int i = 0; i < _showCards.Length; i++)
            {
                _cards[_showCards[i]].Flip(false);
                _tried[_showCards[i]] = true;
            }
            RegisterWrongAnswer();
        }
        else
        {
            // Both cards of a pair are marked tried together, so checking the first shown card is
            // enough to choose between a retry answer and a first-time right answer.
            if (_tried[_showCards[0]])
            {
                RegisterRetryAnswer();
            }
            else
            {
                RegisterRightAnswer();
            }
            for (int i = 0; i < _showCards.Length; i++)
            {
                _corrects[_showCards[i]] = true;
            }
            for (int i = 0; i < _showCards.Length; i++)
            {
                // Matched cards stay face up, which keeps GetClickedCard from ever returning them.
                _cards[_showCards[i]].SetMatch(true);
            }
        }

        // The game ends once every card is marked correct. Otherwise the question card animates
        // out and choosing resumes.
        if (AllCorrect())
        {
            _questionCard.Hide(false);
            SetState(State.EndGame);
        }
        else{
            SetGameState(GameState.TransitionOut);
        }
    }

    bool AllCorrect()
    {
        for (int i = 0; i < _corrects.Length; i++)
        {
            if (!_corrects[i])
            {
                return false;
            }
        }
        return true;
    }
}
