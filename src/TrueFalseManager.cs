/*
 * Runs a true/false card game. Loading draws a random subset of data items into card records and
 * sets the two answer labels. Entering Start builds card objects, shuffles them into a queue and
 * animates them into a stack. During Playing each card is updated every frame, and when the
 * current card reports a selection the next card is taken from the queue; once the queue is empty
 * the game ends. CardSelected records the score for each answer and puts wrongly answered cards
 * back at the end of the queue, so they come back until answered correctly.
 */
using System.Collections;
using System.Collections.Generic;
using static CCourse;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TrueFalseManager: GameManager
{
    private const string TRUE = "true";
    private const string AMOUNT = "amount";
    private const string CAT_LEFT = "cat_left";
    private const string CAT_RIGHT = "cat_right";

    private static TrueFalseManager _game;
    /// <summary>
    /// Caches GameManager.Inst cast to this type; if Inst is a different manager the cast yields
    /// null and is tried again on every access.
    /// </summary>
    public static TrueFalseManager Game
    {
        get
        {
            if (_game == null)
            {
                _game = GameManager.Inst as TrueFalseManager;
            }

            return _game;
        }
    }

    [SerializeField]
    private GameObject _cardPrefab;
    [SerializeField]
    private Transform _cardsRoot;
    [SerializeField]
    private Vector3 _cardsPosition;
    [SerializeField]
    private Transform _cardsStartPosition;
    /// <summary>
    /// Seconds allowed per card; the total limit is this value times the card count.
    /// </summary>
    [SerializeField]
    private float _maxTimePerCard = 5.0f;
    [SerializeField]
    private AnimationCurve _timeCurve;
    [SerializeField]
    private GameObject _timeObject;

    [SerializeField]
    private string _defaultLeftText = "FALSO";
    [SerializeField]
    private string _defaultRightText = "VERDADERO";

    [SerializeField]
    private TextMeshPro _leftText;
    [SerializeField]
    private TextMeshPro _rightText;

    /// <summary>
    /// _cardsData holds the records drawn during loading, _cards the spawned card objects, which
    /// SortCards reorders.
    /// </summary>
    private Card[] _cardsData;
    private TrueFalseCard[] _cards;

    private TrueFalseCard _currentCard;
    private int _cardIndex;
    private float _timeLimit;
    private int _numerOfCards;
    private int _correctAnswers;

    /// <summary>
    /// Set once LoadDataCoroutine has drawn every card; Update waits for it in Loading before
    /// showing the help screen.
    /// </summary>
    private bool _loaded;
    
    private class Card
    {
        public string text;
        public Sprite image;
        public bool value;
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);

        switch (_state)
        {
            case State.Loading:
                GameUI.Inst.feedbackSystem.ShowTime(false);
                break;
            // Cards are built from _cardsData here, so loading must have finished before the game
            // enters Start.
            case State.Start:
                _bottomPos = 0;
                _cards = new TrueFalseCard[_cardsData.Length];
                SetMaxScore(_cards.Length);
                for (int i = 0; i < _cards.Length; i++)
                {
                    GameObject aux = Object.Instantiate(_cardPrefab);
                    TrueFalseCard card = aux.GetComponent<TrueFalseCard>();
                    card.transform.SetParent(_cardsRoot);
                    card.transform.localScale = Vector3.one;
                    card.transform.position = _cardsStartPosition.position;
                    Card auxCardData = _cardsData[i];
                    card.SetData(auxCardData.text, auxCardData.image, auxCardData.value);
                    card.Hide();                    
                    _cards[i] = card;
                }
                // After shuffling, the queue holds _cards in reverse, so the first card taken is
                // the last element, which is why _cardIndex starts at Length - 1.
                SortCards();
                _cardIndex = _cards.Length -1;
                _currentCard = GetNextCard();
                // E.g. 8 cards at 5 seconds each give a 40 second limit.
                _timeLimit = _maxTimePerCard * _cards.Length;
                _gameTime = 0;
                GameUI.Inst.feedbackSystem.ShowTime(false);
                _correctAnswers = 0;
                break;
            case State.Playing:
                break;
            case State.Pause:
                break;
            case State.EndGame:
                for (int i = 0; i < _cards.Length; i++)
                {
                    _cards[i].SetInteractable(false);
                }
                break;
            default:
                break;
        }
    }

    private float TimeLeft()
    {
        return _timeLimit - _gameTime;
    }

    protected override void Update()
    {
        // base.Update runs after the switch, except on frames that return right after a state
        // change.
        switch (_state)
        {
            case State.Loading:
                if (_loaded)
                {
                    SetState(State.HelpScreen);
                }
                break;
            case State.Start:
                // t runs from 0 to 1 over the start transition and is passed through _timeCurve
                // for every lerp below.
                float t = _timeState / _startTransitionTime;
                if (_timeState < _startTransitionTime)
                {
                    _currentCard.transform.localPosition = Vector3.Lerp(_cardsStartPosition.localPosition, _cardsPosition - Vector3.forward * (1 + _cardIndex), _timeCurve.Evaluate(t));
                    Vector3 start = _cardsStartPosition.localPosition - _cardsPosition;
                    start.Normalize();
                    // Other cards begin fanned out toward the start point, 5 units per step away
                    // from the current card; the (1 - t) factor shrinks that spread to zero, so
                    // all end on the stack, each one unit deeper by index.
                    for (int i = 0; i < _cardIndex; i++)
                    {                        
                        _cards[i].transform.localPosition = Vector3.Lerp(_cardsStartPosition.localPosition, _cardsPosition + start * 5 * (_cardIndex - i) * (1 - t) - Vector3.forward * (1 + i), _timeCurve.Evaluate(t));
                    }
                }
                else
                {
                    // Each pass advances _bottomPos twice, once in BottomPosition and once here,
                    // so depths go 1, 3, 5 from the last card down.
                    for (int i = _cards.Length - 1; i >= 0; i--)
                    {
                        _cards[i].transform.localPosition = BottomPosition();
                        _bottomPos++;
                    }
                    _currentCard.Show();
                    SetState(State.Playing);
                    return;
                }             
                break;
            case State.Playing:
                for (int i = 0; i < _cards.Length; i++ )
                {
                    _cards[i].ApiUpdate();
                }

                // A selected card is replaced by the next one in the queue; an empty queue ends
                // the game.
                if (_currentCard.IsSelected())
                {
                    if(_nextCard.Count > 0)
                    {
                        _currentCard = GetNextCard();
                        _currentCard.Show();
                    }
                    else
                    {
                        SetState(State.EndGame);
                        return;
                    }
                }
                break;
            case State.Pause:
                break;
            case State.EndGame:
                for (int i = 0; i < _cards.Length; i++)
                {
                    _cards[i].ApiUpdate();
                }
                break;
        }

        base.Update();
    }

    private int _bottomPos;
    /// <summary>
    /// Returns the next slot behind the stack position and advances _bottomPos, which Start resets
    /// to 0.
    /// </summary>
    public Vector3 BottomPosition()
    {
        Vector3 newPos = _cardsPosition + Vector3.forward * (1 + _bottomPos);
        _bottomPos++;
        return newPos;
    }

    private List<TrueFalseCard> _nextCard;
    /// <summary>
    /// Takes from the front of the queue; Playing checks the count first, while Start calls it
    /// right after SortCards has filled the queue.
    /// </summary>
    private TrueFalseCard GetNextCard()
    {
        TrueFalseCard card =_nextCard[0];
        _nextCard.RemoveAt(0);
        return card;
    }

    /// <summary>
    /// True only when every drawn card exists and has its image; false while _cardsData has not
    /// been created.
    /// </summary>
    public bool AllTexturesLoaded()
    {
        if(_cardsData != null)
        {
            for (int i = 0; i < _cardsData.Length; i++)
            {
                if (_cardsData[i] == null || _cardsData[i].image == null)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    public override IEnumerator LoadDataCoroutine()
    {        
        _loaded = false;
        // Uses amount when it is positive and not above the item count; e.g. amount 5 with 12
        // items draws 5, amount 20 draws 12, and amount 0 or less draws all 12.
        int numOfCards = Mathf.Min(_data.amount, _data.items.Length);
        if(numOfCards <= 0)
            numOfCards = _data.items.Length;

        List<int> availables = new List<int>();
        for (int i = 0; i < _data.items.Length; i++)
        {
            availables.Add(i);
        }
        
        if (_data.slot == null)
        {
            _data.slot = "";
        }

        // The slot holds the two labels separated by a comma, left first; with fewer than two
        // entries the current label texts stay.
        string[] options = _data.slot.Split(',');
        if(options.Length >= 2)
        {
            _leftText.text = options[0];
            _rightText.text = options[1];
        }

        _cardsData = new Card[numOfCards];
        for (int i = 0; i < numOfCards; i++)
        {
            // Removing each pick keeps the draw free of repeats.
            int index = Random.Range(0, availables.Count);
            int value = availables[index];
            availables.RemoveAt(index);

            GameItem auxItem = _data.items[value];
            Card aux = new Card();
            aux.text = auxItem.text;
            aux.value = auxItem.value;

            yield return GlobalValues.GetImage(auxItem.image, aSprite =>
            {
                aux.image = aSprite;
            }, false);

            _cardsData[i] = aux;
        }

        // Set only after the last card record is stored, which lets Update leave Loading.
        _loaded = true;
    }

    /// <summary>
    /// Linear search: true if any element of tList equals aVal.
    /// </summary>
    private bool InList(int[] tList, int aVal)
    {
        for (int i = 0; i < tList.Length; i++)
        {
            if (tList[i] == aVal)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Rebuilds _cards in random order by drawing each index once, then refills the play queue in
    /// reverse, reusing the list when it already exists.
    /// </summary>
    void SortCards()
    {
        TrueFalseCard[] aux = new TrueFalseCard[_cards.Length];
        List<int> availables = new List<int>();
        for (int i = 0; i < _cards.Length; i++)
        {
            availables.Add(i);
        }

        for (int i = 0; i < aux.Length; i++)
        {
            int index = Random.Range(0, availables.Count);
            aux[i] = _cards[availables[index]];
            availables.RemoveAt(index);
        }
        _cards = aux;
        if (_nextCard == null)
        {
            _nextCard = new List<TrueFalseCard>();
        }
        else
        {
            _nextCard.Clear();
        }
        for (int i = _cards.Length - 1; i >= 0; i--)
        {
            _nextCard.Add(_cards[i]);
        }
    }

    public void CardSelected(bool aCorrect, bool aTried)
    {
        // A correct answer counts as a retry when the card was answered wrongly before.
        if (aCorrect)
        {
            if (aTried)
                RegisterRetryAnswer();
            else
                RegisterRightAnswer();

            _correctAnswers++;
        }
        else
        {
            RegisterWrongAnswer();
            // A wrong answer on the final card deselects it so it stays current and can be
            // answered again; otherwise the card is requeued at the end and Update moves on to the
            // next one.
            if (_nextCard.Count == 0)
            {
                _currentCard.Deselect();
            }
            else
            {
                _nextCard.Add(_currentCard);
            }
        }
        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(aCorrect);
    }

    /// <summary>
    /// Spawned cards are destroyed before the base restart, because entering Start instantiates a
    /// new set.
    /// </summary>
    public override void Restart()
    {
        for (int i = 0; i < _cards.Length; i++)
        {
            Destroy(_cards[i].gameObject);
        }
        base.Restart();
    }

    /// <summary>
    /// Returns the label currently shown, which loading may have replaced with the first slot
    /// entry.
    /// </summary>
    public string GetLeftText()
    {
        return _leftText.text;
    }

    public string GetRightText()
    {
        return _rightText.text;
    }
}
