/*
 * Tracks whether the attached ScrollRect's vertical position is at its top or bottom, and fires
 * the matching UnityEvents only when that state changes. Checks run on drag and whenever the
 * content transform reports a change. Content shorter than the viewport counts as both top and
 * bottom at start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class ScrollReachControl : MonoBehaviour, IDragHandler
{
    public bool Top => _top;
    public bool Bottom => _bottom;
    public bool Contained => _contained;
    
    [SerializeField] private float _threshold = 0.1f; // defines how much the scroll should be considered scroll up

    [SerializeField] private UnityEngine.Events.UnityEvent _onReachTop;
    [SerializeField] private UnityEngine.Events.UnityEvent _onReachBottom;
    [SerializeField] private UnityEngine.Events.UnityEvent _onNotTop;
    [SerializeField] private UnityEngine.Events.UnityEvent _onNotBottom;

    private ScrollRect _scroll;
    private bool _top;
    private bool _bottom;
    private bool _contained;
    private float _normalizedThreshold;

    private void Awake()
    {
        _scroll = GetComponent<ScrollRect>();
    }

    private System.Collections.IEnumerator Start()
    {
        // Waits one frame so layout has sized the content and viewport before their heights are
        // read.
        yield return null;

        // Converts the threshold into the normalized scroll range by dividing it by the content
        // height: 0.1 over 1000 units gives 0.0001.
        _normalizedThreshold = _threshold / _scroll.content.rect.height;

        _contained = _scroll.content.rect.height < _scroll.viewport.rect.height;

        _top = ReachedTop();

        if (_top || _contained)
        {
            _onReachTop.Invoke();
        }
        else
        {
            _onNotTop.Invoke();
        }

        _bottom = ReachedBottom();

        if (_bottom || _contained)
        {
            _onReachBottom.Invoke();
        }
        else
        {
            _onNotBottom.Invoke();
        }
    }

    public void OnDrag(PointerEventData data)
    {
        CheckScrollState();
    }

    public bool ReachedBottom()
    {
        // verticalNormalizedPosition runs from 1 at the top to 0 at the bottom.
        return _scroll.verticalNormalizedPosition <= 0f + _normalizedThreshold;
    }

    public bool ReachedTop()
    {
        return _scroll.verticalNormalizedPosition >= 1f - _normalizedThreshold;
    }

    public void CheckScrollState()
    {
        _contained = _scroll.content.rect.height < _scroll.viewport.rect.height;

        if (ReachedTop())
        {
            // Events fire only on a change of state, so repeated checks at the same edge invoke
            // nothing.
            if (!_top)
            {
                _onReachTop.Invoke();
                _top = true;
            }
        }
        else if (_top)
        {
            _onNotTop.Invoke();
            _top = false;
        }

        if (ReachedBottom())
        {
            if (!_bottom)
            {
                _onReachBottom.Invoke();
                _bottom = true;
            }
            return;
        }
        else if (_bottom)
        {
            _onNotBottom.Invoke();
            _bottom = false;
        }
    }

    private void Update()
    {
        // Covers movement that no drag event reports, such as inertia after release.
        if (_scroll.content.hasChanged)
        {
            CheckScrollState();
        }
    }
}
