/*
 * Question over the screen with a "yes" and a "no" button. Show writes the message and the button
 * labels, hides the "no" button when one answer is enough, and opens the panel; a button press closes
 * it and answers the callback, if any, with true for "yes" and false for "no".
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmMenu : MonoBehaviour
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private TextMeshProUGUI _message;
    [SerializeField] private Button _yesButton;
    [SerializeField] private TextMeshProUGUI _yesText;
    [SerializeField] private Button _noButton;
    [SerializeField] private TextMeshProUGUI _noText;

    private Action<bool> _onAnswer;

    private void Awake()
    {
        _yesButton.onClick.AddListener(() => Answer(true));
        _noButton.onClick.AddListener(() => Answer(false));
    }

    public void Show(string aMessage, Action<bool> aOnAnswer, string aYes, string aNo, bool aSingleButton = false)
    {
        _message.text = aMessage;
        _yesText.text = aYes;
        _noText.text = aNo;
        _noButton.gameObject.SetActive(!aSingleButton);
        _onAnswer = aOnAnswer;
        gameObject.SetActive(true);
        _panel.SetActive(true);
    }

    private void Answer(bool aValue)
    {
        _panel.SetActive(false);
        Action<bool> tOnAnswer = _onAnswer;
        _onAnswer = null;
        if (tOnAnswer != null)
        {
            tOnAnswer(aValue);
        }
    }
}
