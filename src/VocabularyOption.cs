/*
 * Shows an option string on a TextMeshPro label and keeps the same string in Option, which only
 * SetOption can change.
 */
using TMPro;
using UnityEngine;

public class VocabularyOption : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public string Option { get; private set; }

    public void SetOption(string text)
    {
        Text.text = text;
        Option = text;
    }
}
