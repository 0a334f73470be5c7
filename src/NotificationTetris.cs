/*
 * Runs a round in which notification cards fall into one stack and the player swipes each card to
 * its left or right side. LoadDataCoroutine places both docks from the camera, picks random course
 * items, loads their images and spawns every card. Update then moves the state from Loading to
 * HelpScreen and from Start to Playing. During play, a touch selects a card and freezes the stack,
 * and the card reports back through Swiped, MoveUp and Unselected. These keep _stack ordered
 * bottom to top, with each card linked to the one beneath it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NotificationTetris : GameManager
{
    [SerializeField][Header("Specific")] private Collider2D _gameArea;
    [SerializeField] private GameObject _notificationPref;
    [SerializeField] private TextMeshPro _textLeft;
    [SerializeField] private TextMeshPro _textRight;
    [SerializeField] private float _speed = 5;
    [SerializeField] private float _borderTop = -1.5f;
    [SerializeField] private float _border = 2.0f;
    [SerializeField] private float _cardHieght = 2;

    [System.Serializable]
    public class Notification
    {
        public Sprite image;
        public string text;
        public bool right;
    }

    CObjectPool<NotificationElement> _pool;
    /// <summary>
    /// Cards on screen, from bottom to top; _itemsPool holds loaded cards that have not been
    /// spawned yet.
    /// </summary>
    List<NotificationElement> _stack;
    List<Notification> _itemsPool;
    bool _loaded;
    int _correct;
    int _totalItems;
    bool _selected;
    Vector3 _leftDock;
    Vector3 _rightDock;

    protected override void Awake()
    {
        base.Awake();
        _pool = new CObjectPool<NotificationElement>();
        _pool.SetInitialData(_notificationPref, 10, 10);
        // The pool reads and writes each card's dead flag through these two delegates.
        _pool.SetDeadFunctions(SetDead, IsDead);
        _stack = new List<NotificationElement>();
    }

    protected override void ApiStart()
    {
        _pool.APIInit(_gameArea.transform, true);
        base.ApiStart();
    }

    public override IEnumerator LoadDataCoroutine()
    {
        // Each dock starts at a bottom corner of the camera view, where half the width is
        // orthographicSize times the aspect ratio, and is moved inward and up by half a card plus
        // 0.2. With size 5, a 16:9 screen, a camera at 0 and a card height of 2, the left dock is
        // at about (-7.69, -3.8).
        _leftDock = _camera.transform.position - Vector3.right * _camera.orthographicSize * Screen.width / Screen.height;
        _leftDock -= Vector3.up * _camera.orthographicSize;
        _leftDock += Vector3.one * (_cardHieght * 0.5f + 0.2f);
        _leftDock.z = -0.2f;

        _rightDock = _camera.transform.position + Vector3.right * _camera.orthographicSize * Screen.width / Screen.height;
        _rightDock -= Vector3.up * _camera.orthographicSize;
        _rightDock += (Vector3.up-Vector3.right) * (_cardHieght * 0.5f + 0.2f);
        _rightDock.z = -0.2f;

        _loaded = false;
        // amount caps the card count: 5 with 8 items gives 5, and 0 or less uses all 8.
        _totalItems = Mathf.Min(_data.amount, _data.items.Length);
        if(_totalItems <= 0)
        {
            _totalItems = _data.items.Length;
        }
        SetMaxScore(_totalItems);

        if(_data.extra.Length >= 2)
        {
            _textLeft.text = _data.extra[0];
            _textRight.text = _data.extra[1];
        }

        List<int> tAvailables = new List<int>();
        for(int i = 0; i < _data.items.Length; i++)
        {
            tAvailables.Add(i);
        }

        _pool.Clear();
        _stack.Clear();
        _itemsPool = new List<Notification>();
        // Draws item indices at random without replacement. Each image comes through the GetImage
        // coroutine callback, and yielding null spreads the loading over frames.
        for (int i = 0; i < _totalItems; i++)
        {
            int r = Random.Range(0, tAvailables.Count);
            int itemsIndex = tAvailables[r];
            tAvailables.RemoveAt(r);
            
            CCourse.GameItem gameItem = _data.items[itemsIndex];
            
            Notification tCard = new Notification()
            {
                text = gameItem.text,
                right = gameItem.value
            };
            yield return GlobalValues.GetImage(gameItem.image, (aSprite) =>
            {
                tCard.image = aSprite;
            }, false);
            _itemsPool.Add(tCard);

            yield return null;
        }

        // The count is taken first because Spawn removes from _itemsPool; every card is spawned at
        // once, each placed above the previous one.
        int count = _itemsPool.Count;
        for (int j = 0; j < count; j++)
        {
            Spawn();
        }

        _loaded = true;
    }

    protected override void SetState(GameManager.State aState)
    {
        base.SetState(aState);
        // The timer is hidden while loading, and the correct count resets when the help screen
        // opens.
        if(_state == GameManager.State.Loading)
        {
            GameUI.Inst.feedbackSystem.ShowTime(false);
        }
        else if (_state == GameManager.State.HelpScreen)
        {
            _correct = 0;
        }
    } 

    protected override void Update()
    {
        base.Update();

        if (_state == GameManager.State.Loading)
        {
            if (_loaded)
            {
                SetState(GameManager.State.HelpScreen);
            }
        }
        else if (_state == GameManager.State.Start)
        {
            SetState(GameManager.State.Playing);
        }
        else if (_state == GameManager.State.Playing)
        {
            _pool.APIUpdate();

            if (_itemsPool.Count <= 0 && _stack.Count == 0)
            {
                SetState(GameManager.State.EndGame);
                return;
            }
            // Only one card can be selected at a time; the search runs from the bottom and takes
            // the first card under the touch.
            if (!_selected && CTouchInputControl.GetOneTouchDown())
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                for (int i = 0; i < _stack.Count; i++)
                {
                    NotificationElement aux = _stack[i];
                    if (aux.Clicked(pos))
                    {
                        SetSelected(aux);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes a random remaining card, places it at the top position, links it to the current top
    /// card and appends it, so the stack order stays bottom to top.
    /// </summary>
    private void Spawn()
    {
        int i = Random.Range(0, _itemsPool.Count);
        Notification tCard = _itemsPool[i];
        
        NotificationElement tCardElement = _pool.GetObject();
        _itemsPool.RemoveAt(i);
        tCardElement.SetContent(tCard.right, tCard.text, _gameArea.transform, tCard.image);
        tCardElement.SetSpeed(_speed);
        tCardElement.SetPos(GetTopPos());
        if (_stack.Count > 0)
        {
            tCardElement.SetBelow(_stack[_stack.Count - 1]);
        }
        else
        {
            tCardElement.SetBelow(null);
        }
        tCardElement.Fall();
        _stack.Add(tCardElement);
    }

    private bool IsDead(NotificationElement aObj)
    {
        return aObj.IsDead();
    }

    private void SetDead(NotificationElement aObj, bool aDead)
    {
        aObj.SetDead(aDead);
    }

    public float GetTop()
    {
        return _camera.transform.position.y + _camera.orthographicSize + _borderTop;
    }

    /// <summary>
    /// Keeps x and z from the game area and uses the spawn line or the top of the highest card,
    /// whichever is higher, so a new card never starts inside the stack.
    /// </summary>
    public Vector3 GetTopPos()
    {
        Vector3 aux = _gameArea.transform.position;
        if (_stack.Count > 0) {
            aux.y = Mathf.Max(GetTop(), _stack[_stack.Count - 1].GetHeight());
        }
        else
        {
            aux.y = GetTop();
        }
        return aux;
    }

    public float GetBottom()
    {
        return _camera.transform.position.y - _camera.orthographicSize - _border;
    }

    public float GetHalfWidth()
    {
        return _gameArea.bounds.extents.x;
    }

    public void Swiped(NotificationElement aElement, bool aCorrect)
    {
        // A correct card leaves the stack after the card above it is relinked to the card below,
        // or to null when it was the bottom card. A wrong swipe leaves the stack unchanged,
        // because the card later returns through MoveUp.
        if (aCorrect)
        {
            int ind = _stack.IndexOf(aElement);
            _correct++;
            if (_stack.Count > 1)
            {
                if (ind == 0)
                {
                    _stack[1].SetBelow(null);
                }
                else if (ind < _stack.Count-1)
                {
                    _stack[ind+1].SetBelow(_stack[ind-1]);
                }
            }
            _stack.RemoveAt(ind);
            if (aElement.Tried())
            {
                RegisterRetryAnswer();
            }
            else
            {
                RegisterRightAnswer();
            }
        }
        else
        {
            RegisterWrongAnswer();
        }
        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(aCorrect);
        _selected = false;
    }

    /// <summary>
    /// Moves a card to the top of the stack. With [A, B, C], MoveUp(A) unlinks B from A, links A to
    /// C and gives [B, C, A]. A card already on top is only repositioned.
    /// </summary>
    public void MoveUp(NotificationElement aElement)
    {
        int ind = _stack.IndexOf(aElement);
        if (ind < _stack.Count - 1)
        {
            if (ind == 0)
            {
                _stack[1].SetBelow(null);
            }
            else if (ind < _stack.Count - 1)
            {
                _stack[ind + 1].SetBelow(_stack[ind - 1]);
            }
            _stack[ind].SetBelow(_stack[_stack.Count - 1]);
        }
        ListUtils.MoveToLast(_stack, ind);
        aElement.SetPos(GetTopPos());
    }

    public void Unselected()
    {
        for(int i = 0; i < _stack.Count; i++)
        {
            _stack[i].Fall();
        }
        _selected = false;
    }

    /// <summary>
    /// Returns the current slot and moves the next one up by a card height, so docked cards pile
    /// upward.
    /// </summary>
    public Vector3 GetRightDock()
    {
        Vector3 aux = _rightDock;
        _rightDock += Vector3.up * _cardHieght;
        return aux;
    }

    public Vector3 GetLeftDock()
    {
        Vector3 aux = _leftDock;
        _leftDock += Vector3.up * _cardHieght;
        return aux;
    }

    public override void Restart()
    {
        base.Restart();
        // Clearing _loaded makes the Loading state wait for the next load to finish.
        _loaded = false;
    }

    public void SetSelected(NotificationElement aElement)
    {
        // Every card is stopped, so the stack stays frozen while the selected card is dragged.
        for (int i = 0; i < _stack.Count; i++)
        {
            _stack[i].Stop();
        }

        aElement.SetSelected(true);
        _selected = true;
    }
}
