/*
 * Turns a horizontal ScrollRect over a grid into a carousel that comes to rest on one item. After
 * a drag ends the state is Scrolling, and the content is held within _margin of the first and last
 * item. Once the horizontal speed drops below threshold, the nearest item is picked and the
 * content is lerped to it over adjustTime, firing _onScrollStop on arrival. Every frame each child
 * is also scaled between scaleSmall and scaleBig by its distance from the current position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScrollControl : MonoBehaviour
{
    public float scaleBig = 1.5f;
    public float scaleSmall = 0.5f;
    public float adjustTime = 0.3f;
    public float threshold = 10;

    [SerializeField]
    private bool _clamped = true;
    [SerializeField]
    private float _margin = 20;

    /// <summary>
    /// Idle and Handled do nothing per frame; while Handled, the ScrollRect follows the drag on its
    /// own.
    /// </summary>
    enum State
    {
        Idle,
        Handled,
        Scrolling,
        Adjusting
    }

    public RectTransform Content
    {
        get
        {
            return _scroll.content;
        }
    }

    [SerializeField]
    UnityEvent _onScrollStop;

    [SerializeField]
    ScrollRect _scroll;
    [SerializeField]
    GridLayoutGroup _grid;

    [SerializeField]
    AnimationCurve _scaleCurve;

    State _state;
    float _time;
    float _fromPosition, _targetPosition;
    
    void Awake()
    {
    }

    void Start()
    {
        // Both positions still hold their default of zero, so the first adjustment moves the
        // content to x = 0 and then fires _onScrollStop.
        SetState(State.Adjusting);
    }

    /// <summary>
    /// Maps a content x to the nearest item index. The position is negated because the content
    /// moves left as later items come into view, and it is limited to the content width. It is then
    /// shifted by half a cell and divided by the cell pitch. With 200-wide cells and spacing 20, x
    /// = -540 gives round((540 - 100) / 220) = 2.
    /// </summary>
    int GetStep(float aPosition)
    {
        aPosition *= -1;

        if (aPosition < 0)
        {
            aPosition = 0;
        }
        else if(aPosition> _scroll.content.rect.width)
        {
            aPosition = _scroll.content.rect.width;
        }

        int step = Mathf.Clamp(Mathf.RoundToInt((aPosition - (_grid.cellSize.x / 2)) / (_grid.cellSize.x + _grid.spacing.x)), 0, Content.childCount - 1);
        if (step < 0)
        {
            step = 0;
        }
        else if (step > Content.childCount - 1)
        {
            step = Content.childCount - 1;
        }

        return step;        
    }

    /// <summary>
    /// The inverse of GetStep: with the sizes above, item 2 gives -(100 + 2 * 220) = -540. Indices
    /// out of range are clamped to the first or last child.
    /// </summary>
    float GetPosition(int i)
    {
        if (i < 0)
        {
            i = 0;
        }
        else if (i >= _scroll.content.childCount)
        {
            i = _scroll.content.childCount - 1;
        }

        return -((_grid.cellSize.x / 2) + i * (_grid.cellSize.x + _grid.spacing.x));
    }

    void SetState(State aState)
    {
        _state = aState;
        _time = 0;

        switch (_state)
        {
            case State.Handled:
                break;
            case State.Scrolling:
                break;
            case State.Adjusting:
                // Clearing the inertia keeps the ScrollRect from moving the content while the lerp
                // runs.
                _scroll.velocity = Vector2.zero;
                break;
        }
    }

    public void Update()
    {
        if (_state == State.Scrolling)
        {
            if (_clamped)
            {
                float position = GetPosition(0);

                // Content x above item 0's position means the content was dragged past the start,
                // so it is pinned _margin beyond that position with its speed cleared; the last
                // item is handled the same way.
                if (_scroll.content.anchoredPosition.x > position+_margin)
                {
                    _scroll.content.anchoredPosition = new Vector2(position+_margin, _scroll.content.anchoredPosition.y);
                    _scroll.velocity = Vector2.zero;
                }
                else
                {
                    position = GetPosition(Content.childCount - 1);

                    if (_scroll.content.anchoredPosition.x < position - _margin)
                    {
                        _scroll.content.anchoredPosition = new Vector2(position - _margin, _scroll.content.anchoredPosition.y);
                        _scroll.velocity = Vector2.zero;
                    }
                }
            }

            if (Mathf.Abs(_scroll.velocity.x) < threshold)
            {
                _fromPosition = _scroll.content.anchoredPosition.x;
                int step = GetStep(_fromPosition);
                _targetPosition = GetPosition(step);
                SetState(State.Adjusting);
                return;
            }

        }
        else if (_state == State.Adjusting)
        {
            if (_time < adjustTime)
            {
                _scroll.content.anchoredPosition = new Vector2(Mathf.Lerp(_fromPosition, _targetPosition, _time / adjustTime), _scroll.content.anchoredPosition.y);
            }
            else
            {
                _scroll.content.anchoredPosition = new Vector2(_targetPosition, _scroll.content.anchoredPosition.y);
                _onScrollStop.Invoke();
                SetState(State.Idle);
                return;
            }
            // Time advances after the lerp, so the first Adjusting frame uses t = 0.
            _time += Time.deltaTime;
        }

        if (_scroll.content.childCount > 0)
        {
            for (int i = 0; i < _scroll.content.childCount; i++)
            {
                // The curve input is 1 minus the item's distance from the current position over
                // half the viewport width: an item at the current position gets 1, and one half a
                // viewport away gets 0.
                _scroll.content.GetChild(i).localScale = Vector3.one*CMath.Lerp(scaleSmall, scaleBig, 1-(Mathf.Abs(_scroll.content.anchoredPosition.x-GetPosition(i))/(_scroll.viewport.rect.width*0.5f)), _scaleCurve); 
            }
        }
    }

    public void StartHandle()
    {
        SetState(State.Handled);
    }

    public void EndHandle()
    {
        SetState(State.Scrolling);
    }

    public void Shuffle()
    {
        for (int i=0; i<Content.childCount; i++)
        {
            // Each child moves to a random sibling index, and the grid lays its children out in
            // that new order.
            Content.GetChild(i).SetSiblingIndex(Random.Range(0, Content.childCount));
        }
    }

    public bool IsStopped() 
    {
        return _state==State.Idle;
    }

    public Transform GetSelectedObject()
    {
        return Content.GetChild(GetCurrentSelected());
    }

    public int GetCurrentSelected()
    {
        // Read from the current position, so during a scroll it reports the item nearest now, not
        // the one the content will settle on.
        return GetStep(Content.anchoredPosition.x);
    }

    public void Select(int aIndex, bool aInstant)
    {
        if (aInstant)
        {
            _scroll.content.anchoredPosition = new Vector2(GetPosition(aIndex), _scroll.content.anchoredPosition.y);
            // Going straight to Idle does not fire _onScrollStop.
            SetState(State.Idle);
        }
        else
        {
            _fromPosition = _scroll.content.anchoredPosition.x;
            _targetPosition = GetPosition(aIndex);
            SetState(State.Adjusting);
        }
    }

}
