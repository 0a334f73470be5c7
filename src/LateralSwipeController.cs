/*
 * A card follows a one-finger horizontal drag, tilting and fading in a "true" or "false" label as
 * it moves away from its home position. Another script must call ApiUpdate every frame, which runs
 * a small state machine. SetStartData must run before any drag, because it stores the home pose,
 * the distance thresholds and the child renderers. When the card is released past the threshold,
 * the select callback fires, the card slides away while fading out, and the leave callback fires.
 * When it is released short of the threshold, the card eases back to its home pose.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class LateralSwipeController : MonoBehaviour {
    /// <summary>
    /// IDLE waits for a touch that lands on the collider, DRAGGED follows the finger, RETURNING
    /// eases back home, and LEAVING slides off and fades.
    /// </summary>
    private enum State { IDLE, DRAGGED, RETURNING, LEAVING }

    // Variables editables a dedo
    [SerializeField] private float _returnTime = 0.3f, _rotationIntensity = 1f, _maxDistanceToCenter = 0.3f, _maxRotation = 20f;
    /// <summary>
    /// Picks which drag direction means "true"; it flips the sign in IsTrue and in every label lerp
    /// factor.
    /// </summary>
    [SerializeField] bool _trueIsRight = true;

    // Dibujos que aparecen y texto
    [SerializeField] private TextMeshPro _trueGraphic, _falseGraphic;

    // Varibales para el control
    private State _state;
    /// <summary>
    /// Seconds since the last SetState, added at the end of ApiUpdate; the return and leave
    /// animations use it as their clock.
    /// </summary>
    private float _timeState;
    private Transform _transform;
    /// <summary>
    /// The pose captured when RETURNING or LEAVING starts, used as the starting point of that lerp.
    /// </summary>
    private Vector3 _startPos, _middlePos;
    private Quaternion _startRot, _middleRot;
    private Vector3 _targetPos;
    /// <summary>
    /// The horizontal offset from home beyond which a release counts as a choice; it is also the
    /// offset at which a label reaches full opacity.
    /// </summary>
    private float _maxDistance;
    private Color _trueColor, _trueTransparent;
    private Color _falseColor, _falseTransparent;
    private Action<bool> _onSelect;
    private Action _onLeave;
    /// <summary>
    /// The full width of the game bounds, which is how far the card travels while leaving.
    /// </summary>
    private float _distanceLeave;
    private SpriteRenderer[] _graphics;
    private TextMeshPro[] _texts;
    /// <summary>
    /// Starting alphas, with sprites first and then texts offset by _graphics.Length; Restart reads
    /// them back.
    /// </summary>
    private float[] _startingTransparencies;
    private bool _leavingRight;
    private Collider2D _collider;
    /// <summary>
    /// The previous world-space touch point; the drag applies only the delta, so the card keeps its
    /// offset from the finger instead of snapping its centre to it.
    /// </summary>
    private Vector3 _prevTouchPos;
    private bool _interactable;

    private void Awake() {
        _transform = transform;
        _collider = GetComponent<Collider2D>();
    }

    // Configurar valores
    private void Start() {
        _trueColor = _trueGraphic.color;
        _trueTransparent = _trueColor; _trueTransparent.a = 0f;

        _falseColor = _falseGraphic.color;
        _falseTransparent = _falseColor; _falseTransparent.a = 0f;

        _trueGraphic.color = _trueTransparent;
        _falseGraphic.color = _falseTransparent;

        _interactable = true;
    }

    // Set el estado e inicializar si necesita
    private void SetState(State aState) {
        _state = aState;
        _timeState = 0f;

        switch (_state) {
            case (State.IDLE):

                break;

            case (State.DRAGGED):

                break;

            case (State.RETURNING):
                _middlePos = _transform.position;
                _middleRot = _transform.rotation;
                break;

            case (State.LEAVING):
                _middlePos = _transform.position;
                _targetPos = _middlePos + Vector3.right * (_leavingRight ? 1f : -1f) * _distanceLeave;
                // The alphas are snapshotted here so the fade starts from each renderer's current
                // value and Restart can restore them.
                _startingTransparencies = new float[_graphics.Length + _texts.Length];
                for (int i = 0; i < _graphics.Length; i++)
                    _startingTransparencies[i] = _graphics[i].color.a;
                for (int i = 0; i < _texts.Length; i++)
                    _startingTransparencies[i + _graphics.Length] = _texts[i].color.a;
                break;
        }
    }

    // Mover tarjeta
    public void ApiUpdate() {
        // Idle
        if (_state == State.IDLE) {
            // The drag can start only on a touch-down frame, not while a touch is held.
            if (_interactable && CTouchInputControl.GetOneTouchDown()) {
                Vector3 pos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                // Zeroing z keeps the later position deltas from moving the card along z.
                pos.z = 0;

                // Si toco la tarjeta, comienza a arrastrar
                if (_collider.OverlapPoint(pos)) {
                    _prevTouchPos = pos;
                    SetState(State.DRAGGED);
                    return;
                }
            }
        }

        // Arrastra
        else if (_state == State.DRAGGED) {
            // Seguir el cursor
            bool isTouching = _interactable && CTouchInputControl.GetOneTouch();
            // Making the card non-interactable mid-drag sets isTouching to false, so it is handled
            // as a release.
            if (isTouching) {
                Vector3 pos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                pos.z = 0;
                _transform.position += pos - _prevTouchPos;
                _prevTouchPos = pos;
            }

            // Rotar
            float xDif = _transform.position.x - _startPos.x;
            // The tilt is proportional to the offset and capped: with xDif = -3, intensity 10 and
            // max 20, yRot = -20, which becomes a z rotation of +20.
            float yRot = Mathf.Sign(xDif) * Mathf.Min(Mathf.Abs(xDif * _rotationIntensity), _maxRotation);
            _transform.rotation = Quaternion.Euler(-Vector3.forward * yRot);

            // Mostrar el texto true si es true
            bool isTrue = IsTrue(xDif);
            if (isTrue) {
                // Color.Lerp clamps t, so with _maxDistance 2 and xDif 1 the label is at half
                // alpha, and it is fully opaque from 2 upward.
                _trueGraphic.color = Color.Lerp(_trueTransparent, _trueColor, (_trueIsRight ? 1f : -1f) * xDif / _maxDistance);
                _falseGraphic.color = _falseTransparent;
            }
            else {
                _trueGraphic.color = _trueTransparent;
                _falseGraphic.color = Color.Lerp(_falseTransparent, _falseColor, (_trueIsRight ? -1f : 1f) * xDif / _maxDistance);
            }

            // Si se termina de arrastrar, volver o salir
            if (!isTouching) {
                // The choice is reported before the leave animation starts; short drags fall back
                // to RETURNING.
                if (Mathf.Abs(xDif) > _maxDistance) {
                    _onSelect?.Invoke(isTrue);
                    _leavingRight = xDif > 0;
                    SetState(State.LEAVING);
                    return;
                }
                else {
                    SetState(State.RETURNING);
                    return;
                }
            }
        }

        // Vuelve
        else if (_state == State.RETURNING) {
            float xDif = _transform.position.x - _startPos.x;

            // Mostrar el texto true si es true
            if (IsTrue(xDif)) {
                _trueGraphic.color = Color.Lerp(_trueTransparent, _trueColor, (_trueIsRight ? 1f : -1f) * xDif/_maxDistance);
                _falseGraphic.color = _falseTransparent;
            }
            else {
                _trueGraphic.color = _trueTransparent;
                _falseGraphic.color = Color.Lerp(_falseTransparent, _falseColor, (_trueIsRight ? -1f : 1f) * xDif / _maxDistance);
            }

            // Efecto de volver
            if (_timeState < _returnTime) {
                // pct never reaches 1 here, so the else branch snaps the card exactly onto its
                // home pose.
                float pct = _timeState / _returnTime;
                _transform.position = Vector3.Lerp(_middlePos, _startPos, pct);
                _transform.rotation = Quaternion.Lerp(_middleRot, _startRot, pct);
            }

            // He terminado de volver
            else {
                _transform.position = _startPos;
                _transform.rotation = _startRot;

                _trueGraphic.color = _trueTransparent;
                _falseGraphic.color = _falseTransparent;
                SetState(State.IDLE);
                return;
            }
        }

        // Sale
        else if (_state == State.LEAVING) {
            // Efecto de salir
            if (_timeState < _returnTime) {
                // Salir
                _transform.position = Vector3.Lerp(_middlePos, _targetPos, _timeState/_returnTime);
                // Each renderer fades linearly from its snapshot alpha to zero over _returnTime.
                for (int i = 0; i < _graphics.Length; i++) {
                    Color col = _graphics[i].color;
                    _graphics[i].color = new Color(col.r, col.g, col.b, Mathf.Lerp(_startingTransparencies[i], 0, _timeState / _returnTime));
                }
                for (int i = 0; i < _texts.Length; i++) {
                    Color col = _texts[i].color;
                    _texts[i].color = new Color(col.r, col.g, col.b, Mathf.Lerp(_startingTransparencies[i + _graphics.Length], 0, _timeState / _returnTime));
                }

                // Mostrar el texto true si es true
                if (_leavingRight == _trueIsRight)
                    _trueGraphic.color = Color.Lerp(_trueColor, _trueTransparent, _timeState / _returnTime);
                else
                    _falseGraphic.color = Color.Lerp(_falseColor, _falseTransparent, _timeState / _returnTime);
            }

            // He terminado de salir
            else {   
                _transform.position = _targetPos;
                for (int i = 0; i < _graphics.Length; i++) {
                    Color col = _graphics[i].color;
                    _graphics[i].color = new Color(col.r, col.g, col.b, 0);
                }
                for (int i = 0; i < _texts.Length; i++) {
                    Color col = _texts[i].color;
                    _texts[i].color = new Color(col.r, col.g, col.b, 0);
                }

                // Only the label on the side the card left toward is visible, so only that one is
                // cleared.
                if (_leavingRight == _trueIsRight)
                    _trueGraphic.color = _trueTransparent;
                else
                    _falseGraphic.color = _falseTransparent;

                // A callback may move the card and call Restart; IDLE is set after it either way.
                _onLeave?.Invoke();

                SetState(State.IDLE);
            }
        }

        // States that change return before this line, so the new state starts with its timer at 0.
        _timeState += Time.deltaTime;
    }

    // Comprueba si el desplazamiento es positivo
    private bool IsTrue(float aDist) {
        // An offset of exactly zero counts as "not right", so it is true only when _trueIsRight is
        // false.
        return _trueIsRight == (aDist > 0);
    }

    // Obtiene la distancia de borde a borde de la pantalla
    void GetDistanceToCenter() {
        // For example, bounds half-width 5 gives _distanceLeave 10, and with _maxDistanceToCenter
        // 0.3, _maxDistance becomes 3.
        _distanceLeave = GameManager.Inst.GetBounds().bounds.extents.x * 2f;
        _maxDistance = _distanceLeave * _maxDistanceToCenter;
    }

    // Asignar acciones
    public void SetOnSelect(Action<bool> aCallback) {
        // Removing the handler before adding it keeps a repeated call from subscribing the same
        // handler twice.
        _onSelect -= aCallback;
        _onSelect += aCallback;
    }

    public void RemoveOnSelect(Action<bool> aCallback) {
        _onSelect -= aCallback;
    }

    public void SetOnLeave(Action aCallback) {
        _onLeave -= aCallback;
        _onLeave += aCallback;
    }

    public void RemoveOnLeave(Action aCallback) {
        _onLeave -= aCallback;
    }

    // Guardar datos de posicion y rotacion de inicio
    public void SetStartData() {
        // The card's current pose becomes home; this runs each time TrueFalseCard reaches its Idle
        // state.
        _startPos = _transform.position;
        _startRot = _transform.rotation;

        GetDistanceToCenter();
        // This keeps the thresholds in step with resizes; OnDestroy removes the handler.
        MobileEvents.AddOnScreenSizeChange(GetDistanceToCenter);

        _graphics = GetComponentsInChildren<SpriteRenderer>();
        _texts = GetComponentsInChildren<TextMeshPro>();
    }

    private void OnDestroy() {
        MobileEvents.RemoveOnScreenSizeChange(GetDistanceToCenter);
    }

    public void SetInteractable(bool aState) {
        _interactable = aState;
    }

    public void SetTrueFalseText(string aTrueText, string aFalseText) {
        _trueGraphic.text = aTrueText;
        _falseGraphic.text = aFalseText;
    }

    /// <summary>
    /// Restart restores the alphas saved when the leave started, takes the card's current position
    /// as its new home, resets rotation and labels, and returns to IDLE.
    /// </summary>
    public void Restart() {
        // Resetear transparencias
        for (int i = 0; i < _graphics.Length; i++) {
            Color col = _graphics[i].color;
            _graphics[i].color = new Color(col.r, col.g, col.b, _startingTransparencies[i]);
        }
        for (int i = 0; i < _texts.Length; i++) {
            Color col = _texts[i].color;
            _texts[i].color = new Color(col.r, col.g, col.b, _startingTransparencies[i+_graphics.Length]);
        }

        // The card is not moved here, so a caller that repositions it first sets the new home this
        // way.
        _startPos = transform.position;
        _transform.rotation = _startRot;

        _trueGraphic.color = _trueTransparent;
        _falseGraphic.color = _falseTransparent;

        SetState(State.IDLE);
    }
}
