/*
 * Popup in the book where the reader writes a suggestion about the page being read. Show opens it
 * empty; its send button mails the text with the course, unit and page, and its close button hides it.
 */
using TMPro;
using UnityEngine;

public class SuggestionPopup : MonoBehaviour
{
    [SerializeField] private TMP_InputField _text;

    public void Show()
    {
        _text.text = "";
        gameObject.SetActive(true);
    }

    public void Send()
    {
        CConnection.SendSuggestion(GlobalValues.currentCourse.id, GlobalValues.currentUnit.id, GlobalValues.bookPage, _text.text);
        Hide();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
