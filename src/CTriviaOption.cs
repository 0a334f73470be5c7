using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Script de cada opción de la pregunta
public class CTriviaOption : MonoBehaviour
{
    // Texto de la opción
    [SerializeField] private TextMeshProUGUI _text;

    // Si la respuesta es la correcta
    private bool _correct;

    // Asignar nueva opción
    public void SetOption(string aOption, bool aCorrect) {
        _text.text = aOption;
        _correct = aCorrect;
    }

    // Opción selecionada
    public void Select() {
        CQuestionPanel.Inst.Select(_correct);
    }
}
