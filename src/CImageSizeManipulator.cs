/*
 * Lets the user drag the element with a finger or the mouse and pinch it with two fingers to
 * resize it, but only while the parent UI element is visible. Once input stops, it eases the
 * element back over _adjustTime so that its size is not below its anchor rect and its edges cover
 * that rect. A double tap eases it either into a zoom or back to rest. Update handles all of this,
 * and the ease state is held in the _origin, _target, _autoAdjust and _time fields. When
 * _enableButtonWhenStill is set, the listed buttons are disabled while the element is being
 * manipulated.
 */
using DoozyUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CImageSizeManipulator : MonoBehaviour
{
    [SerializeField] private float _adjustTime = 0.3f;
    /// <summary>
    /// This is the scale a double tap zooms to. A value of 2 adds one full rect size to sizeDelta,
    /// which doubles the element.
    /// </summary>
    [SerializeField] private float _zoomSize = 2;
    /// <summary>
    /// When set, buttons become non-interactable while the element is dragged or pinched, and
    /// become interactable again on frames with no input.
    /// </summary>
    [SerializeField] private bool _enableButtonWhenStill;
    [SerializeField] private Button[] _buttons;
    [SerializeField] private float _doubleTapTime;
    [SerializeField] private UIElement _parent;
    [SerializeField] private Canvas _canvas;

    RectTransform _transform;
    /// <summary>
    /// _autoAdjust is true while an ease from _originPos and _originSize toward _targetPos and
    /// _targetSize is running, and _time counts the seconds it has run.
    /// </summary>
    bool _autoAdjust;
    Vector2 _originPos;
    Vector2 _originSize;
    Vector2 _targetPos;
    Vector2 _targetSize;
    float _time = 0;
    /// <summary>
    /// _oneTap marks that a first release was seen, and _tapTimer counts the seconds since that
    /// release.
    /// </summary>
    bool _oneTap;
    float _tapTimer = 0;

    // Mouse
    Vector3 _prevMousePos;

    private void Awake()
    {
        _transform = transform as RectTransform;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Returns the element to its anchored layout, with zero offset from the anchors and no extra
    /// size.
    /// </summary>
    public void ResetPosition()
    {
        _transform.anchoredPosition = Vector2.zero;
        _transform.sizeDelta = Vector2.zero;
    }
    // Update is called once per frame
    void Update()
    {
        if (!_parent.isVisible)
            return;

        if (Input.touchCount >= 2)
        {
            // Resize submenu
            Touch tmpTouch1 = Input.GetTouch(0);
            Touch tmpTouch2 = Input.GetTouch(1);

            // The previous finger distance is rebuilt by subtracting each touch's frame delta. For
            // example, fingers 200 px apart last frame and 240 px apart now give a resize of 40,
            // which is divided by the canvas scale to get canvas units.
            float tmpPrevMagnitude = (tmpTouch1.position - tmpTouch1.deltaPosition - tmpTouch2.position + tmpTouch2.deltaPosition).magnitude;
            float tmpMagnitude = (tmpTouch1.position - tmpTouch2.position).magnitude;
            Resize((tmpMagnitude - tmpPrevMagnitude) / _canvas.scaleFactor);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Recording the position at the press keeps the first drag frame from jumping by the
            // distance the mouse moved since the last release.
            _prevMousePos = Input.mousePosition;
        }

        if (Input.touchCount > 0)
        {
            _autoAdjust = false;

            // Swipe to move submenu
            Vector2 tmpDelta = Vector2.zero;
            foreach (var tmpTouch in Input.touches)
            {
                Vector2 tmpCurrDelta = tmpTouch.deltaPosition;
                Debug.Log(tmpTouch.deltaTime);
                if (tmpTouch.deltaTime != 0)
                {
                    // Dividing by the touch's own delta time and multiplying by the frame time
                    // rescales its movement to this frame. The sum is then averaged over the touch
                    // count.
                    tmpCurrDelta /= tmpTouch.deltaTime;
                }
                tmpCurrDelta *= Time.deltaTime;
                tmpDelta += tmpCurrDelta;
            }

            tmpDelta /= Input.touchCount;

            Move(tmpDelta / _canvas.scaleFactor);
        }
        else if (Input.GetMouseButton(0))
        {
            _autoAdjust = false;
            Vector2 tmpDelta = Input.mousePosition - _prevMousePos;
            _prevMousePos = Input.mousePosition;
            Move(tmpDelta /  _canvas.scaleFactor);
        }
        else
        {
            if (_autoAdjust)
            {
                if (_time < _adjustTime)
                {
                    float tmpPercentage = _time / _adjustTime;
                    _transform.anchoredPosition = Vector2.Lerp(_originPos, _targetPos, tmpPercentage);
                    _transform.sizeDelta = Vector2.Lerp(_originSize, _targetSize, tmpPercentage);
                    _time += Time.deltaTime;
                }
                else
                {
                    _transform.anchoredPosition = _targetPos;
                    _transform.sizeDelta = _targetSize;
                    _autoAdjust = false;
                }
            }
            else
            {
                // No input is active and no ease is running, so this computes where the element
                // should settle.
                _originPos = _transform.anchoredPosition;
                _targetPos = _originPos;
                _originSize = _transform.sizeDelta;
                _targetSize = _originSize;

                // Fit size
                if (_originSize.x < 0 || _originSize.y < 0)
                {
                    // A negative extra size means the element is smaller than its anchor rect, so
                    // it is grown back to zero.
                    _targetSize = Vector2.zero;
                }

                // Fit inside rect
                if (_originPos.x - _targetSize.x * 0.5f > 0)
                {
                    _targetPos.x -= (_originPos.x - _targetSize.x * 0.5f);
                }
                else if(_originPos.x + _targetSize.x * 0.5f < 0)
                {
                    _targetPos.x -= (_originPos.x + _targetSize.x * 0.5f);
                }

                if (_originPos.y - _targetSize.y * 0.5f > 0)
                {
                    _targetPos.y -= (_originPos.y - _targetSize.y * 0.5f);
                }
                else if(_originPos.y + _targetSize.y * 0.5f < 0)
                {
                    _targetPos.y -= (_originPos.y + _targetSize.y * 0.5f);
                }

                // An ease starts only when something is out of bounds. Otherwise this branch just
                // re-checks on every idle frame.
                if (_targetPos != _originPos || _targetSize != _originSize)
                {
                    _autoAdjust = true;
                    _time = 0;
                }
            }
            if (_enableButtonWhenStill)
            {
                foreach (var tmpBtn in _buttons)
                {
                    tmpBtn.interactable = true;
                }
            }
        }

        // Check double tap
        if (TouchUp())
        {
            if (!_oneTap)
            {
                _oneTap = true;
                _tapTimer = 0;
            }
            else if (_tapTimer < _doubleTapTime)
            {
                // Only an element exactly at rest zooms in. Any other state, including a zoomed
                // one, eases back to rest. For example, a 400 x 300 rect with _zoomSize 2 targets
                // a sizeDelta of 400 x 300.
                if (_transform.anchoredPosition.x == 0 && _transform.anchoredPosition.y == 0 &&
                    _transform.sizeDelta.x == 0 && _transform.sizeDelta.y == 0)
                {
                    _targetPos = Vector2.zero;
                    _targetSize = _transform.rect.size * (_zoomSize - 1);
                }
                else
                {
                    _targetPos = Vector2.zero;
                    _targetSize = Vector2.zero;
                }
                _originPos = _transform.anchoredPosition;
                _originSize = _transform.sizeDelta;
                _autoAdjust = true;
                _time = 0;
            }
        }
        // Reset double tap
        if (_tapTimer > _doubleTapTime)
        {
            _oneTap = false;
        }
        else
            _tapTimer += Time.deltaTime;
    }

    /// <summary>
    /// True on the frame a lone touch ends or the left mouse button is released.
    /// </summary>
    bool TouchUp()
    {
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                return true;
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            return true;
        }
        return false;
    }

    void Resize(float aDelta)
    {
        DisableButton();
        // Lowering offsetMin and raising offsetMax by half of aDelta each widens both axes by
        // aDelta around the same centre.
        _transform.offsetMin -= aDelta * 0.5f * new Vector2(1, 1);
        _transform.offsetMax += aDelta * 0.5f * new Vector2(1, 1);
    }

    void Move(Vector2 aDelta)
    {
        DisableButton();
        _transform.anchoredPosition += aDelta;
    }

    void DisableButton()
    {
        if (_enableButtonWhenStill)
        {
            foreach (var tmpBtn in _buttons)
            {
                // The button the event system currently has selected is left interactable.
                if(EventSystem.current.currentSelectedGameObject != tmpBtn.gameObject)
                {
                    tmpBtn.interactable = false;
                }
            }
        }
    }
}
