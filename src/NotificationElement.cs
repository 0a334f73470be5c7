/*
 * Each instance is one card in a falling stack. It drops at a set speed until it rests on the card
 * below it, or, with nothing below, until it passes the manager's bottom line, where the manager
 * moves it back to the top. When the manager selects it, the player drags it sideways. On release,
 * Update judges the side and distance, reports through Swiped, and slides the card to a dock or
 * back to the centre. Size and depth changes run as coroutines, and alpha fades as an unselected
 * card moves away from x = 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class NotificationElement : MonoBehaviour
{
    [SerializeField] private TextMeshPro _text;
    [SerializeField] private SpriteRenderer _image;
    [SerializeField] private GameObject _textObject;
    [SerializeField] private float _slideTime = 0.1f;
    [SerializeField] private float _minDistanceToCenter = 0.5f;
    [SerializeField] private Vector3 _selectedSize = Vector3.one * 1.5f;
    [SerializeField] private Vector3 _smallSize = Vector3.one * 0.5f;
    private float _originZ;
    private Vector3 _normalSize;
    private enum State
    {
        FALLING,
        IDLE,
        STOPPED
    }

    bool _right;
    Transform _transform;
    bool _dead;
    float _speed;
    bool _hasText;
    bool _tried;
    NotificationElement _below;
    BoxCollider2D _collider;
    SpriteRenderer[] _renderers;
    NotificationTetris _gameManager;
    NotificationElement.State _state;
    bool _selected;
    bool _sliding;
    Vector3 _prevTouchPos;
    Vector3 _fromPos;
    Vector3 _target;
    float _slideTimer;
    bool _centered;
    bool _kill;
    private bool _out;

    /// <summary>
    /// Fetches GameManager.Inst on first use and caches it; the `as` cast gives null when the
    /// current manager is not a NotificationTetris.
    /// </summary>
    private NotificationTetris gameManager
    {
        get
        {
            if(_gameManager == null)
            {
                _gameManager = GameManager.Inst as NotificationTetris;
            }
            return _gameManager;
        }
    }

    /// <summary>
    /// Records the starting scale as _normalSize, so every size target in ChangeSize is a multiple
    /// of it, and the starting z as the base depth that Enlarge and the other size changes move
    /// from.
    /// </summary>
    private void Awake()
    {
        _transform = transform;
        _collider = GetComponent<BoxCollider2D>();
        _renderers = GetComponentsInChildren<SpriteRenderer>();
        _normalSize = _transform.localScale;
        _originZ = _transform.position.z;
    }
    
    /// <summary>
    /// Resets a pooled card for reuse by clearing the out, kill and tried flags, restoring full
    /// alpha and hiding the label until selection. _hasText is false for null or empty text, so
    /// SetSelected never shows an empty label.
    /// </summary>
    public void SetContent(bool aRight, string aText, Transform aParent, Sprite aImage)
    {
        _right = aRight;
        _text.text = aText;
        _hasText = aText != null && aText != "";
        _transform.SetParent(aParent);
        _transform.localScale = Vector3.one;
        _target = Vector3.zero;
        _centered = true;
        SetAlpha(1.0f);
        _image.sprite = aImage;
        _textObject.SetActive(false);
        _out = false;
        _kill = false;
        _tried = false;
    }

    public bool IsRight()
    {
        return _right;
    }

    private void SetState(NotificationElement.State aState)
    {
        _state = aState;
    }

    public void Update()
    {
        // Nothing moves while paused; once play stops, only a selected card keeps updating so its
        // slide can finish.
        if (gameManager.IsPaused() || (!gameManager.IsPlaying() && !_selected))
        {
            return;
        }
        if(_state == NotificationElement.State.FALLING)
        {
            _transform.position -= Vector3.up * _speed * Time.deltaTime;
            if (_below != null)
            {
                // The resting y is the top of the card below plus this card's half-height, so
                // centres stack: a card below topping out at 1.0 and a half-height of 0.5 give a
                // rest at 1.5.
                float aux = _below.GetHeight()+ _collider.bounds.extents.y;
                if(_transform.position.y <= aux)
                {
                    _transform.position = new Vector3(_transform.position.x, aux, _transform.position.z);
                    SetState(NotificationElement.State.IDLE);
                    return;
                }
            }
            else
            {
                // Only the bottom card has no card below, so this is where the bottom card is
                // recycled to the top once it drops past the bottom line.
                if (_transform.position.y <= gameManager.GetBottom())
                {
                    gameManager.MoveUp(this);
                }
            }
        }
        else if(_state == NotificationElement.State.IDLE)
        {
            float height;
            if (_below != null)
            {
                // The idle threshold is one half-height above the resting y. With the card below
                // topping out at 1.0 and a half-height of 0.5, the card rests at 1.5 and falls
                // again only once it is above 2.0.
                height = _below.GetHeight() + _collider.bounds.extents.y + _collider.bounds.extents.y;
            }
            else
            {
                height = gameManager.GetBottom() + _collider.bounds.extents.y;
            }
            if(_transform.position.y > height)
            {
                SetState(NotificationElement.State.FALLING);
                return;
            }
        }

        if (_selected)
        {
            // When not dragging, a new touch on this card resumes the drag; otherwise the card
            // eases from _fromPos to _target over _slideTime.
            if (!_sliding)
            {
                if (CTouchInputControl.GetOneTouchDown())
                {
                    Vector3 aux = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                    if (_collider.OverlapPoint(aux))
                    {
                        _sliding = true;
                        _prevTouchPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                        return;
                    }
                }
                if(_slideTimer < _slideTime)
                {
                    _transform.position = Vector3.Lerp(_fromPos, _target, _slideTimer / _slideTime);
                }
                else
                {
                    _transform.position = _target;
                    // After a wrong swipe finishes sliding out, the card goes back to the top of
                    // the stack with full alpha before it is deselected.
                    if (_kill)
                    {
                        gameManager.MoveUp(this);
                        SetAlpha(1.0f);
                        _kill = false;
                    }
                    SetSelected(false);
                }
                _slideTimer += Time.deltaTime;
            }
            else
            {
                if (!CTouchInputControl.GetOneTouch())
                {
                    _sliding = false;
                    _slideTimer = 0;
                    _fromPos = _transform.position;
                    // The swipe threshold is a fraction of the game area's half-width. With a
                    // half-width of 4 and a factor of 0.5 it is 2, so releasing at x = 2.5 counts
                    // as a right swipe and first aims the card at x = 6, three thresholds out.
                    float aux = gameManager.GetHalfWidth() * _minDistanceToCenter;
                    if (Mathf.Abs(_transform.position.x) > aux)
                    {
                        _target = _fromPos;
                        _target.x = Mathf.Sign(_transform.position.x) * aux * 3;
                        bool correct = _transform.position.x > 0 == _right;
                        gameManager.Swiped(this, correct);
                        if (correct)
                        {
                            // A correct card goes to the next free slot of the dock on its side.
                            // It shrinks there and is marked _out, so the centre fading below no
                            // longer changes its alpha.
                            if (_transform.position.x > 0)
                            {
                                _target = gameManager.GetRightDock();
                            }
                            else
                            {
                                _target = gameManager.GetLeftDock();
                            }
                            Shrink();
                            _out = true;
                            SetAlpha(1.0f);
                        }
                        else
                        {
                            // A wrong card slides out and then returns through _kill; _tried makes
                            // a later correct swipe of it score as a retry.
                            _tried = true;
                            _kill = true;
                        }
                    }
                    else
                    {
                        _target = _fromPos;
                        _target.x = 0;
                    }
                }
                else
                {
                    // The drag follows only the horizontal change of the touch in world space; y
                    // and z stay as they are.
                    Vector3 aux = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                    _transform.position += Vector3.right * (aux.x - _prevTouchPos.x);
                    _prevTouchPos = aux;
                }
            }
        }

        if(!_out && !_selected)
        {
            // Fading starts only after the card has left x = 0. Alpha stays 1 within the
            // threshold, then falls linearly to 0 at three thresholds: with a threshold of 2, x =
            // 4 gives 0.5 and x = 6 gives 0.
            if (_centered)
            {
                if(_transform.position.x != 0)
                {
                    _centered = false;
                }
            }
            else
            {
                float x = Mathf.Abs(_transform.position.x);
                float alpha;
                float aux = gameManager.GetHalfWidth() * _minDistanceToCenter;
                if (x < aux)
                {
                    alpha = 1;
                }
                else
                {
                    alpha = Mathf.Lerp(1, 0, (x - aux) / (aux * 2));
                }
                SetAlpha(alpha);
                if(_transform.position.x == 0)
                {
                    _centered = true;
                }
            }
        }
    }

    /// <summary>
    /// Changes only the alpha of every child sprite renderer and of the label, keeping their RGB.
    /// </summary>
    public void SetAlpha(float aAlpha)
    {
        for(int i = 0; i < _renderers.Length; i++)
        {
            SpriteRenderer aux = _renderers[i];
            Color color = aux.color;
            color.a = aAlpha;
            aux.color = color;
        }
        Color textColor = _text.color;
        textColor.a = aAlpha;
        _text.color = textColor;
    }

    public bool IsDead()
    {
        return _dead;
    }

    public void SetDead(bool aDead)
    {
        _dead = aDead;
    }

    public void SetSpeed(float aSpeed)
    {
        _speed = aSpeed;
    }

    public void SetPos(Vector3 aPos)
    {
        _transform.position = aPos;
    }

    public Vector3 GetPos()
    {
        return _transform.position;
    }

    public void SetBelow(NotificationElement aElement)
    {
        _below = aElement;
    }

    /// <summary>
    /// Returns the world y of the collider's top edge. It is the support height for the card above
    /// and, for the top card, part of the spawn height.
    /// </summary>
    public float GetHeight()
    {
        return _collider.bounds.center.y + _collider.bounds.extents.y;
    }

    public void Fall()
    {
        SetState(NotificationElement.State.FALLING);
    }

    public void Stop()
    {
        SetState(NotificationElement.State.STOPPED);
    }

    public bool Clicked(Vector2 aPos)
    {
        return _collider.OverlapPoint(aPos);
    }

    /// <summary>
    /// Selection starts straight in drag mode, using the current touch as the reference so the
    /// first frame moves nothing. Deselecting restores normal size unless the card is docked, and
    /// tells the manager, which sets every stacked card falling again.
    /// </summary>
    public void SetSelected(bool aValue)
    {
        _selected = aValue;
        if (_selected)
        {
            Enlarge();
            _sliding = true;
            _prevTouchPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
        }
        else
        {
            if (!_out)
            {
                SetNormalSize();
            }
            gameManager.Unselected();
        }

        if (_hasText)
        {
            _textObject.SetActive(_selected);
        }
    }

    public void Shrink()
    {
        StartCoroutine(ChangeSize(_smallSize, 0, _slideTime));
    }

    public void Enlarge()
    {
        // Enlarge sets z to 5 units below the starting depth; Shrink and SetNormalSize return to
        // that depth.
        StartCoroutine(ChangeSize(_selectedSize, 5, _slideTime));
    }

    public void SetNormalSize()
    {
        StartCoroutine(ChangeSize(Vector3.one, 0, _slideTime));
    }

    /// <summary>
    /// Advances t by a fixed 0.01 per 0.01-second wait rather than by frame time, then snaps to the
    /// exact scale and depth.
    /// </summary>
    private IEnumerator ChangeSize(Vector3 aTargetSize, float aZPos, float aTime)
    {
        Vector3 origin = _transform.localScale;
        Vector3 target = Vector3.Scale(_normalSize, aTargetSize);

        float originZ = _transform.position.z;
        float targetZ = _originZ - aZPos;

        float t = 0;
        while(t < aTime)
        {
            _transform.localScale = Vector3.Lerp(origin, target, t / aTime);
            _transform.position = new Vector3(_transform.position.x, _transform.position.y, Mathf.Lerp(originZ, targetZ, t / aTime));
            t += 0.01f;
            yield return new WaitForSeconds(0.01f);
        }

        _transform.position = new Vector3(_transform.position.x, _transform.position.y, targetZ);
        _transform.localScale = target;
    }

    public bool Tried()
    {
        return _tried;
    }
    
}
