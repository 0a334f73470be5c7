using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;
using TMPro;

// Clase que administra el array de preguntas
public class CTriviaManager : MonoBehaviour
{
    [SerializeField]
    [TextArea]
    private string _confirmMsg = "¿Seguro que deseas volver al menu?";

    // Sistema de feedback facil
    [SerializeField] private FeedbackSystem _feedbackSystem;

    // Scriptable object de datos
    [SerializeField] private CTriviaData _data;

    // Elementos de interfaz
    [SerializeField] private UIElement _catSelect, _question;

    // Numero de intentos para hayar una pregunta no usada
    [SerializeField] private int _triesUntilGivingUpFindingQuestion;

    // Confirmación de HOME
    [SerializeField] private ConfirmMenu _confirmMenu;

    // Record
    private int _record;

    [Header("Level")]

    // Texto de nivel
    [SerializeField] private TextMeshProUGUI _levelText;

    // Nivel del usuario
    private int _level;

    // Max numbert of levels
    [SerializeField] private int _maxLevel;

    // Respuestas necesarias para conseguir el siguiente nivel
    [SerializeField] private int[] _comboForNextLevel;

    // Particula de confeti en lvl up
    [SerializeField] private ParticleSystem _partConfetti;

    // Tiempo de espera para mostrar el nivel
    [SerializeField] private float _timeLevelUpFeedbackWait = 1.5f;

    // Combo
    private int _combo;

    [Header("Combo")]

    // Texto del combo
    [SerializeField] private TextMeshProUGUI _comboText;

    // Imagen del combo
    [SerializeField] private UIElement _comboImage;

    // Transform que guarda los libros
    [SerializeField] private Transform _comboFloor;

    // Prefab de libros
    [SerializeField] private GameObject[] _bookPrefs;

    // Separación vertical de los libros
    [SerializeField] private float _bookVerticalSeparation;

    // Tiempo de espera por feedback de combo
    [SerializeField] private float _timeComboFeedbackWait = 1f;

    // Última pregunta
    private string _lastQuestion;

    // Forma de reemplazar todos los libros
    [SerializeField] private Image _comboMeter;

    // Sprites de la forma
    [SerializeField] private Sprite[] _comboMeterSprites;

    // Forma que crece para rellenar
    [SerializeField] private Image _comboMeterFluid;

    // Animator de la forma
    [SerializeField] private Animator _comboMeterAnimator;

    // Record text
    [Header("Record")]
    [SerializeField] private TextMeshProUGUI _recordText;

    // Text que avisa que has conseguido un nuevo record
    [SerializeField] private GameObject _newRecordText;

    // Sonidos de fallo, subida de nivel y giro de ruleta
    [SerializeField] private AudioClip _fxFail, _fxLevelUp, _fxWheelSpin;

    // Bool que indica permiso para girar la ruleta
    private bool _canSpin = false;

    // Lista de nombres de categoría
    private List<string> _categoryNames;

    // Lista de libros
    private List<GameObject> _comboBooks;

    // Fuente de audio
    private AudioSource audiosource;

    // Menu actual
    private UIElement _currentMenu;

    // Panel de preguntas
    private CQuestionPanel _questionPanel;

    // Feedback
    public FeedbackSystem Feedback { get => _feedbackSystem; }

    private void Awake() {
        Inst = this;
        GlobalValues.Portrait();
        _confirmMenu.gameObject.SetActive(true);
        audiosource = GetComponent<AudioSource>();
        SetCanSpin(true);
    }

    private void ApiStart() {
        // Desactivar delay del feedback de combo
        float timeComboFeedback = _timeComboFeedbackWait;
        _comboBooks = new List<GameObject>();
        _timeComboFeedbackWait = 0;

        ChangeCombo(false); // Resetear combo y reiniciar preguntas
        
        // Recuperar tiempo de combo feedback
        _timeComboFeedbackWait = timeComboFeedback;

        // Asignar menu actual e iniciar interfaz
        _currentMenu = _catSelect;
        _question.Hide(true);
        _catSelect.Show(true);

        _questionPanel = _question.GetComponent<CQuestionPanel>();

        // Recuperar record
        LoadRecord();

        // Indicar que ha cargado la escena
        LoadingScreen.DoneLoading();

        GlobalValues.Portrait();
    }

    // Reotnra el numero de categorias
    public int NumCategories() { return _data.categories.Length; }

    // Cambiar la racha de respuestas
    public void ChangeCombo(bool pResult, string category = null) {
        // Acierto
        if (pResult) {
            _combo++;

            // Comprobar record
            if (_combo > _record)
                UpdateRecord();
        }
        else {
            _newRecordText.SetActive(false);
            _combo = 0;

            ResetQuestions();
        }

        // Anadir delay al feedback de combo
        GlobalValues.ExecuteAfterTime(() => { ComboFeedback(pResult, category); }, _timeComboFeedbackWait);

        // Cambiar texto
        _comboText.text = "" + _combo;
    }

    // Reotnra el combo
    public int GetCombo() {
        return _combo;
    }

    // Comprueba si puedes subir de nivel
    public void CheckLevel() {     
        if (_level < _comboForNextLevel.Length && _combo == _comboForNextLevel[_level]) {
            _level++;

            // Anadir delay al feedback de combo
            GlobalValues.ExecuteAfterTime(() => { LevelUpFeedback(); }, _timeLevelUpFeedbackWait);

        }
        else if (_combo == 0)  // Resetear el nivel
        {
            _level = 0;
            _levelText.text = "" + (_level+1);
        }
 
    }

    // Devuelve el nivel del jugador
    public int GetLevel() {
        return _level;
    }

    // Cambia las imagenes para mostrar la racha
    private void ComboFeedback(bool correct, string category = null) {
        if (correct) {
            // Esconder imagen de combo
            _comboImage.Show(false);

            // Asignar un libro en función de la categoria
            int bookIndex = 0;
            switch (category) {
                case ("Tiempo"):
                    bookIndex = 0;
                    break;

                case ("Ciudadanía"):
                    bookIndex = 1;
                    break;

                case ("Espacio"):
                    bookIndex = 2;
                    break;
            }

            GameObject book = Instantiate(_bookPrefs[bookIndex], _comboFloor);

            // Mover al fondo
            book.transform.localPosition = new Vector3(0, _bookVerticalSeparation * _comboBooks.Count, 0);
            _comboBooks.Add(book);

            // Mover barra para rellenar
            // Primer nivel
            float pct = 0f;
            if (_level == 0) {
                pct = ((float)_combo / (_comboForNextLevel[0] - 1));
            }
            // Segundo o tercer nivel (combo actual - combo para nivel anterior) / combo para este nivel
            else if (_level < _comboMeterSprites.Length) {
                pct = (_level + 1) * (((float)_combo - (float)_comboForNextLevel[_level - 1]) / _comboForNextLevel[_level]);
            }
            else {
                pct = 1;
            }

            // Barra llena
            if (pct == 1f)
                _comboMeterAnimator.SetTrigger("Shake");

            _comboMeterFluid.fillAmount = pct;

        }
        else {
            PlayFx(_fxFail);

            // Reaparecer imagen de combo
            _comboImage.Hide(false);

            // Sacar todos los libros
            for (int i = 0; i < _comboBooks.Count; i++) {
                _comboBooks[i].GetComponent<CTriviaBook>().Fail();
            }
            _comboBooks = new List<GameObject>();

            // Desaparecer temporizador
            _comboMeterAnimator.SetTrigger("Renew");

            // Resetear sprite de forma
            _comboMeter.sprite = _comboMeterSprites[0];
            _comboMeterFluid.fillAmount = 0f;
        }

        CheckLevel();
    }

    // Anade efecto visual de subir nivel
    private void LevelUpFeedback() {
        // Animación de level up en el texto
        _levelText.GetComponent<Animator>().SetTrigger("level_up");
        _levelText.text = "" + (_level + 1);

        // Sonido
        PlayFx(_fxLevelUp);

        // Partículas
        _partConfetti.Play();

        // Sacar todos los libros
        for (int i = 0; i < _comboBooks.Count; i++) {
            _comboBooks[i].GetComponent<CTriviaBook>().Fail();
        }
        _comboBooks = new List<GameObject>();

        // Desaparecer temporizador
        _comboMeterAnimator.SetTrigger("Renew");

        // Si no has llegado al ultimo nivel
        if (_level < _comboMeterSprites.Length) {
            // Resetear sprite de forma
            _comboMeter.sprite = _comboMeterSprites[_level];
            _comboMeterFluid.fillAmount = 0f;
        }
        
    }

    // Mostrar panel de preguntas
    public void ShowQuestionPanel() {
        _currentMenu.Hide(false);
        _question.Show(false);
        _currentMenu = _question;

        // Acabo de spinear la ruleta
        SetCanSpin(false);
    }

    // Mostrar panel de seleccion de categorias
    public void ShowCatSelect() {
        _currentMenu.Hide(false);
        _catSelect.Show(false);
        _currentMenu = _catSelect;

        // Ya puedo girar la ruleta
        SetCanSpin(true);
    }

    // Asignar pregunta aleatoria
    public void SetQuestion(int aCat) {
        PlayFx(_fxWheelSpin);

        CTriviaData.Question[] questions = _data.categories[aCat].questions;
        CTriviaData.Question question = null;
        for (int i = 0; i < _triesUntilGivingUpFindingQuestion; i++) {
            question = questions[Random.Range(0, questions.Length)];

            // Hayar pregunta no usada y que no sea la anterior en orden
            if (!question.used && question.question != _lastQuestion) {
                _lastQuestion = question.question;
                question.used = true;
                break;
            }
        }

        // Si no he encontrado una pregunta con el bucle anterior, muestro una repetida
        if (question == null) {
            question = questions[Random.Range(0, questions.Length)];
            _lastQuestion = question.question;
            question.used = true;
        }

        _questionPanel.CreateQuestion(question, _data.categories[aCat]);
    }

    // Resetear preguntas
    public void ResetQuestions() {
        for (int i = 0; i < NumCategories(); i++) {
            foreach (CTriviaData.Question question in _data.categories[i].questions)
                question.used = false;
        }
    }

    // Cambiar record
    private void UpdateRecord() {
        _newRecordText.SetActive(true);
        _record = _combo;
        _recordText.text = "" + _record;

        // Guardar record
        SaveData.Inst.SetTriviaRecord(_record);
        SaveData.Save();
    }

    // Cargar el record
    private void LoadRecord() {
        _newRecordText.SetActive(false);

        // Cargar de datos guardados
        _record = SaveData.Inst.GetTriviaRecord();

        // Si no hay record en el juaguete
        if (_record == 0)
            _record = 3;

        _recordText.text = "" + _record;
    }

    // Reproducir fx
    public void PlayFx(AudioClip fx) {
        audiosource.clip = fx;
        audiosource.Play();
    }

    // Mostrar el menu de confirmación antes de volver
    public void ConfirmGoBack() {
        _confirmMenu.Show(_confirmMsg, GoBack, "Sí", "No", false);
    }

    public void GoBack(bool aVal) {
        if (aVal) {
            GlobalValues.LoadMainMenu();
        }
    }

    // Singleton
    public static CTriviaManager Inst { get; private set; }

    public bool GetCanSpin() {
        return _canSpin;
    }

    public void SetCanSpin(bool value) {
        _canSpin = value;
    }
}
