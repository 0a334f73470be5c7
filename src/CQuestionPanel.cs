using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

// Clase que controla el contenido del panel de preguntas
public class CQuestionPanel : MonoBehaviour
{
    // Texto de la pregunta
    [SerializeField] private TextMeshProUGUI _questionText;

    // Prefab de una opción
    [SerializeField] private CTriviaOption _optionPrefab;

    // Contenedor de las opciones
    [SerializeField] private Transform _optionsRoot;

    // Imagen inicial de la pregunta
    [SerializeField] private Image _questionImage;

    // Marca de agua de la pregunta
    [SerializeField] private Image _questionWatermark;

    // Tiempo de espera despues de elegir opción
    [SerializeField] private float _timeAfterChoice = 2f;

    // Nobre de la categoría
    private string _category;

    // Lista de opciones
    private List<CTriviaOption> _options;

    private void Awake() {
        Inst = this;
    }

    // Elegida una opción
    public void Select(bool aCorrect) {
        for (int i = 0; i < _options.Count; i++)
            _options[i].GetComponentInChildren<Button>(true).interactable = false;

        if (aCorrect) {
            CTriviaManager.Inst.ChangeCombo(aCorrect, _category);
        }
        else {
            CTriviaManager.Inst.ChangeCombo(aCorrect);
        }

        CTriviaManager.Inst.Feedback.ShowCorrectFeedback(aCorrect);

        GlobalValues.ExecuteAfterTime(() => {
            CTriviaManager.Inst.ShowCatSelect();
        }, _timeAfterChoice);
    }

    // Crear una pregunta desde un dato de pregunta
    public void CreateQuestion(CTriviaData.Question aQuestion, CTriviaData.Category aCat) {
        _questionImage.sprite = aCat.questionSprite;
        _questionWatermark.sprite = aCat.watermarkSprite;

        // Instanciar todas las opciones necesarias
        if (_options == null)
            _options = new List<CTriviaOption>();

        for (int i = _options.Count; i < aQuestion.options.Length; i++) {
            _options.Add(Instantiate(_optionPrefab, _optionsRoot, false));
        }

        // Reasignar todas las opciones
        for (int i = 0; i < _options.Count; i++)
            _options[i].GetComponentInChildren<Button>(true).interactable = true;

        // Primera opción (correcta, que después se cambia el indice random)
        CTriviaOption mainOption = _options[0];
        mainOption.gameObject.SetActive(true);
        mainOption.SetOption(aQuestion.options[0], true);
        mainOption.transform.SetSiblingIndex(UnityEngine.Random.Range(0, aQuestion.options.Length));

        // Resto de opciones (son incorrectas)
        for (int i = 1; i < aQuestion.options.Length; i++) {
            CTriviaOption option = _options[i];
            option.gameObject.SetActive(true);
            option.SetOption(aQuestion.options[i], false);
            option.transform.SetSiblingIndex(UnityEngine.Random.Range(0, aQuestion.options.Length));
        }

        // Desactivar las no usadas
        for (int i = aQuestion.options.Length; i < _options.Count; i++) {
            _options[i].gameObject.SetActive(false);
        }   
        
        // Poner titulo
        _category = aCat.name;
        _questionText.text = aQuestion.question;
    }

    // Singleton
    public static CQuestionPanel Inst { get; private set; }
}
