/*
 * Shows the question for a matched memory pair and places the correct answer at a random button
 * among shuffled wrong answers. SetData fills the buttons. Update waits for a tap on an option
 * while the card is shown, and reports the result to MemoryManager.Game.Chosen after a short
 * delay.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class QuestionCard : CardObject
{

    [SerializeField]
    private SpriteRenderer _image;
    [SerializeField]
    private OptionButton[] _options;
    [SerializeField]
    private TextMeshPro _question;

    int _correctOption;

    public void SetData(MemoryManager.CardData aData)
    {
        _image.sprite = aData.image;

        // The first entry of options is the correct answer. The rest are distractors collected
        // here.
        List<string> aList = new List<string>();
        for (int i = 1; i < aData.options.Length; i++)
        {
            aList.Add(aData.options[i]);
        }
        var tListSize = aList.Count;

        // The int overload of Random.Range excludes the upper bound, so the correct slot is
        // anywhere from 0 to the number of distractors. With 3 options there are 2 distractors and
        // the slot is 0, 1 or 2. A slot of 1 puts a distractor in button 0, the answer in button 1
        // and a distractor in button 2, and hides buttons 3 and above.
        _correctOption = Random.Range(0, tListSize+1);

        for (int i = 0; i < _correctOption; i++)
        {
            var tButton = _options[i];
            tButton.gameObject.SetActive(true);
            // Each distractor is removed once used, so none appears twice. Together the two loops
            // use up every distractor.
            var tIndex = Random.Range(0, aList.Count);
            tButton.SetText(aList[tIndex]);
            aList.RemoveAt(tIndex);
        }

        var tcOption = _options[_correctOption];
        tcOption.gameObject.SetActive(true);
        tcOption.SetText(aData.options[0]);
        
        for (int i = _correctOption + 1; i < tListSize+1; i++)
        {
            var tButton = _options[i];
            tButton.gameObject.SetActive(true);
            var tIndex = Random.Range(0, aList.Count);
            tButton.SetText(aList[tIndex]);
            aList.RemoveAt(tIndex);
        }

        // Requires at least as many buttons as options. Unused buttons are hidden.
        for (int i = tListSize+1; i < _options.Length; i++)
        {
            _options[i].gameObject.SetActive(false);
        }

        _question.text = aData.text;
    }

    protected override void Update()
    {
        base.Update();
        if (_state == State.Shown)
        {
            if (CTouchInputControl.GetOneTouchDown())
            {
                Vector2 aInputPos = Camera.main.ScreenToWorldPoint(CTouchInputControl.GetOneTouchPos());
                int tOpt = GetClickedOption(aInputPos);
                if (tOpt >= 0)
                {
                    _options[tOpt].SetActive();
                    // The tapped button is highlighted at once, and the result is passed on 0.2
                    // seconds later.
                    GlobalValues.ExecuteAfterTime(() =>
                    {
                        MemoryManager.Game.Chosen(tOpt == _correctOption);
                    }, 0.2f);
                }
            }
        }
    }

    public int GetClickedOption(Vector2 aPos)
    {
        for (int i = 0; i < _options.Length; i++)
        {
            if (_options[i].OverlapPoint(aPos))
            {
                return i;
            }
        }
        return -1;
    }
}
