/*
 * Flips a card between a back face and a front face by scaling, in two halves of _halfFlipTime
 * each. TransitionIn squeezes the outgoing face edge-on and swaps the active faces. TransitionOut
 * grows the incoming face back to full size, settles in Hidden or Shown and runs any queued
 * callbacks. Show and Hide can jump straight to a state or start a flip. A request against a
 * running flip is queued for when that flip ends. Start puts the card face down without animation.
 */
using UnityEngine;

public class CardObject : MonoBehaviour
{
    [SerializeField]
    Transform _frontCard;
    [SerializeField]
    Transform _backCard;
    [SerializeField]
    float _halfFlipTime;

    /// <summary>
    /// Back and front resting scales; every flip runs between these two values.
    /// </summary>
    [SerializeField]
    float _flippedScale = 0.8f;
    [SerializeField]
    float _frontScale = 1.0f;

    protected enum State
    {
        TransitionIn,
        TransitionOut,
        Hidden,
        Shown
    }
    protected State _state;
    /// <summary>
    /// Seconds spent in the current state; SetState resets it to zero.
    /// </summary>
    float _timeState;
    
    /// <summary>
    /// Set by StartShowTransition or StartHideTransition and read by Update for the flip in
    /// progress.
    /// </summary>
    Transform _hideObject;
    Transform _showObject;
    float _originScale;
    float _targetScale;
    State _targetState;
    System.Action _onEndTransition;

    void Start()
    {
        Hide(false);
    }

    void SetState(State aState)
    {
        _state = aState;
        _timeState = 0.0f;

        // Only the resting states touch the faces; during transition states Update handles scale
        // and visibility.
        if (_state == State.Hidden)
        {
            _backCard.gameObject.SetActive(true);
            _backCard.localScale = Vector3.one * _flippedScale;
            _frontCard.gameObject.SetActive(false);
        }
        else if(_state == State.Shown)
        {
            _frontCard.gameObject.SetActive(true);
            _frontCard.localScale = Vector3.one * _frontScale;
            _backCard.gameObject.SetActive(false);
        }
    }

    protected virtual void Update()
    {
        if(_state != State.Hidden && _state != State.Shown)
        {
            if(_state == State.TransitionIn)
            {
                // Over the first half, x and z shrink to zero while y moves from the origin scale
                // to the target scale. With _halfFlipTime 0.2, the lerp is halfway at 0.1 s. A
                // _halfFlipTime of zero skips straight to the swap.
                if (_timeState < _halfFlipTime)
                {
                    _hideObject.localScale = Vector3.Lerp(Vector3.one * _originScale, Vector3.up * _targetScale, _timeState / _halfFlipTime);
                }
                else
                {
                    _hideObject.gameObject.SetActive(false);
                    _showObject.gameObject.SetActive(true);
                    // The incoming face starts edge-on, where the outgoing face stopped.
                    _showObject.localScale = Vector3.up * _targetScale;
                    SetState(State.TransitionOut);
                    // Returning skips the time increment, so the next phase starts from zero.
                    return;
                }
            }
            else if (_state == State.TransitionOut)
            {
                if (_timeState < _halfFlipTime)
                {
                    _showObject.localScale = Vector3.Lerp(Vector3.up * _targetScale, Vector3.one * _targetScale, _timeState / _halfFlipTime);
                }
                else
                {
                    SetState(_targetState);
                    if(_onEndTransition != null)
                    {
                        // Detaching before invoking lets a callback that queues a new flip, as
                        // Show and Hide do, add to an empty delegate instead of being cleared.
                        System.Action tOnEnd = _onEndTransition;
                        _onEndTransition = null;
                        tOnEnd();
                    }

                    return;
                }
            }
        }

        _timeState += Time.deltaTime;
    }

    /// <summary>
    /// Called while idle, this starts a flip. During a flip toward Hidden, the show flip is queued,
    /// and aCallback is chained onto that second flip. During a flip already heading to Shown, the
    /// call does nothing and its callback is dropped.
    /// </summary>
    public void Show(bool aTransition = true, System.Action aCallback = null)
    {
        if(!aTransition)
        {
            SetState(State.Shown);
            return;
        }

        if (!IsFlipping())
        {
            StartShowTransition();

            if (aCallback != null)
            {
                AddOnEndTransition(aCallback);
            }
        }
        else if (_targetState == State.Hidden)
        {
            if (aCallback != null)
            {
                AddOnEndTransition(() =>
                {
                    StartShowTransition();
                    AddOnEndTransition(aCallback);
                });
            }
            else
            {
                AddOnEndTransition(StartShowTransition);
            }
        }
    }
    /// <summary>
    /// Mirrors Show, with the two faces swapped.
    /// </summary>
    public void Hide(bool aTransition = true, System.Action aCallback = null)
    {
        if (!aTransition)
        {
            SetState(State.Hidden);
            return;
        }

        if(!IsFlipping())
        {
            StartHideTransition();

            if(aCallback != null)
            {
                AddOnEndTransition(aCallback);
            }
        }
        else if(_targetState == State.Shown)
        {
            if(aCallback != null)
            {
                AddOnEndTransition(() =>
                {
                    StartHideTransition();
                    AddOnEndTransition(aCallback);
                });
            }
            else
            {
                AddOnEndTransition(StartHideTransition);
            }
        }
    }

    void StartShowTransition()
    {
        _hideObject = _backCard;
        _showObject = _frontCard;
        _originScale = _flippedScale;
        _targetScale = _frontScale;
        _targetState = State.Shown;
        SetState(State.TransitionIn);
    }
    void StartHideTransition()
    {
        _hideObject = _frontCard;
        _showObject = _backCard;
        _originScale = _frontScale;
        _targetScale = _flippedScale;
        _targetState = State.Hidden;
        SetState(State.TransitionIn);
    }

    public bool IsShown()
    {
        return _state == State.Shown;
    }
    public bool IsHidden()
    {
        return _state == State.Hidden;
    }
    public bool IsFlipping()
    {
        return _state == State.TransitionIn || _state == State.TransitionOut;
    }

    /// <summary>
    /// Removing first keeps only one copy of the method groups StartShowTransition or
    /// StartHideTransition. Each lambda is a new delegate, so lambdas are not deduplicated.
    /// </summary>
    public void AddOnEndTransition(System.Action aCallback)
    {
        _onEndTransition -= aCallback;
        _onEndTransition += aCallback;
    }
}
