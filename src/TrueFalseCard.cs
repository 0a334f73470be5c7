using TMPro;
using UnityEngine;

public class TrueFalseCard : MonoBehaviour
{
    private enum State { Showing, Idle, Hidden }
    
    // Elementos donde guardar los datos
    [SerializeField] private TextMeshPro _text;
    [SerializeField] private SpriteRenderer _image;

    // Controlador de la carta
    private LateralSwipeController _controller;

    // Valores internos de la carta
    private bool _value;
    private bool _selected, _selectedValue;
    private bool _tried;

    // Tarjeta que controla la entrada y salida de la carta
    private CardObject _cardObj;

    // Variables para las subrrutinas de que aparezca & desaparezca
    private State _state;
    private float _timeState;

    private void Awake() {
        _controller = GetComponent<LateralSwipeController>();
        _controller.SetOnSelect(OnSelect);
        _controller.SetOnLeave(OnLeave);
        _cardObj = GetComponent<CardObject>();
    }

    // Configurar la carta
    public void SetData(string aText, Sprite aImage, bool aValue) {
        _selected = false;
        _tried = false;
        _image.sprite = aImage;
        _text.text = aText;
        _value = aValue;
        _controller.SetTrueFalseText(TrueFalseManager.Game.GetRightText(), TrueFalseManager.Game.GetLeftText());
    }

    // Configurar estado y inicializar
    private void SetState(State aState) {
        _state = aState;
        _timeState = 0f;

        // Si has aterrizado, comienza a dejar mover la carta
        if (_state == State.Idle)
            _controller.SetStartData();

        else if (_state == State.Showing)
            _cardObj.Show(true, null);

        else if (_state == State.Hidden)
            _cardObj.Hide(false, null);
    }

    // Controlador de la tarieta
    public void ApiUpdate() {
        // Si se puede mover, sigue las instrucciones del control
        if (_state == State.Idle) {
            _controller.ApiUpdate();
        }

        // Aparece de la nada en el medio, cuando acaba pasa a idle, ahora que si se puede mover
        else if (_state == State.Showing) {
            if (_cardObj.IsShown()) {
                SetState(State.Idle);
                return;
            }
        }

        // Desaparece, ahora no hay logica asignada
        else if (_state == State.Hidden) {

        }

        _timeState += Time.deltaTime;
    }

    // Aparecer de la nada
    public void Show() {
        SetState(State.Showing);
    }

    // Desaparecer a la nada
    public void Hide() {
        SetState(State.Hidden);
    }

    // Opción indicada
    private void OnSelect(bool aState) {
        _selected = true;
        _selectedValue = _value == aState;
        TrueFalseManager.Game.CardSelected(_selectedValue, _tried);
        _tried = true;
    }

    // Tarjeta quitada
    private void OnLeave() {
        if (!_selectedValue) {
            transform.position = TrueFalseManager.Game.BottomPosition();
            _controller.Restart();

            Hide();
            if (!_selected) {
                Show();
            }
            _selected = false;
        }
    }

    // Esta seleccionada la tarjeta
    public bool IsSelected() {
        return _selected;
    }

    // Deseleccionar la tarjeta, no mostrar de nuevo el feedback
    public void Deselect() {
        _selected = false;
    }

    // Quitar interacción al tocar
    public void SetInteractable(bool aState) {
        _controller.SetInteractable(aState);
    }
}
