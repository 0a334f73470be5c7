/*
 * Runs a true-or-false quiz in which each question's options appear one at a time and the player
 * judges each one. LoadDataCoroutine shuffles the questions and waits for their images;
 * LoadOptions then spawns shuffled option cards and numbered answer markers. SetCurrentOptionValue
 * scores the shown card and, through animation callbacks, ShowNextOption moves to the next
 * unanswered card, with NextQuestion advancing or ending the game once all are answered. Input is
 * gated by _blockAnswer and by buttonsEnabled, which the cards switch during their animations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CollectionExtensions;
using DG.Tweening;
using System.Linq;
using DoozyUI;
using UnityEngine.UI;


public class CMultipleChoice2Manager : GameManager {
    private class QuestionData {
        public string question;
        public string[] options;
        public int[] answers;
        public Sprite image;
    }

    public static CMultipleChoice2Manager Game { get; private set; }

    [SerializeField] private float _loadingTime = 0.5f;
    [SerializeField] private float _waitTimeAfterAnswer = 1.5f;
    [SerializeField] private Transform _optionsRoot;
    [SerializeField] private CMultipleChoiceOption _optionPref;
    [SerializeField] private TextMeshProUGUI[] _questionTexts;
    [SerializeField] private Image[] _images;

    [SerializeField] private CAnswerObj _answerPref;
    [SerializeField] private Transform _answersRoot;
    [SerializeField] private UIElement _loadingPanel;

    const string OPTIONS = "options";
    const string ANSWERS = "correct";

    private CMultipleChoiceOption[] _options;
    private CAnswerObj[] _answers;
    private List<int> _answered;
    private int _currentOption;
    /// <summary>
    /// Set while a verdict is being handled, so repeated input is ignored until ShowNextOption
    /// clears it.
    /// </summary>
    private bool _blockAnswer;
    public GameObject cameraToReset;
    public bool buttonsEnabled = false;

    private List<QuestionData> _questions;
    private int _currentQuestion;

    protected override void Awake() {
        Game = this;
        base.Awake();
    }
    protected override void Update() {
        base.Update();
        switch (_state) {
            case State.Start:
                SetState(State.Playing);
                break;


        }
    }

    public override IEnumerator LoadDataCoroutine() {
        // Counts image callbacks that have returned; the loop below waits until it matches the
        // item count.
        int tLoaded = 0;
        List<QuestionData> aQuestions = new List<QuestionData>();
        // Sum of every question's option count, used as the maximum score; e.g. three questions
        // with 4 options each give 12.
        int tMax = 0;

        foreach (var dataItem in _data.items) {
            var tData = new QuestionData {
                question = dataItem.text,
                options = dataItem.options,
                answers = dataItem.correct
            };
            // The callback may run later, so it fills tData after the item has been listed.
            GlobalValues.GetImage(dataItem.image, aSprite => {
                tData.image = aSprite;
                tLoaded++;
            });
            tMax += tData.options.Length;
            aQuestions.Add(tData);
        }
        _questions = new List<QuestionData>();
        int tTotal = aQuestions.Count;
        // Draws a random remaining question each pass and removes it, so every question appears
        // once in random order.
        for(int i= 0; i < tTotal; i++) {
            int tPos = UnityEngine.Random.Range(0, aQuestions.Count);
            _questions.Add(aQuestions[tPos]);
            aQuestions.RemoveAt(tPos);
        }

        while (tLoaded < _data.items.Length)
            yield return null;
		
        _currentQuestion = 0;
        LoadOptions();

        SetMaxScore(tMax);
        SetState(State.HelpScreen);
    }

    private void LoadOptions() {
        QuestionData tQuestion = _questions[_currentQuestion];

        for (int i = 0; i < _questionTexts.Length; i++) {
            _questionTexts[i].text = tQuestion.question;
        }
        if(tQuestion.image != null)
        {
            for (int i = 0; i < _images.Length; i++) {
                _images[i].gameObject.SetActive(true);
                _images[i].sprite = tQuestion.image;
            }
        }
        else {
            for (int i = 0; i < _images.Length; i++) {
                _images[i].gameObject.SetActive(false);
            }
        }

        if (_options != null) {
            for (int i = 0; i < _options.Length; i++) {
                Destroy(_options[i].gameObject);
            }
        }

        if (_answers != null) {
            for (int i = 0; i < _answers.Length; i++) {
                Destroy(_answers[i].gameObject);
            }
        }

        _options = new CMultipleChoiceOption[tQuestion.options.Length];
        _answers = new CAnswerObj[tQuestion.options.Length];
        List<int> tOrder = new List<int>();
        for (int i = 0; i < tQuestion.options.Length; i++) {
            tOrder.Add(i);
        }
        // Takes option indices from tOrder at random without repeats, so slot i shows original
        // option tOption while correctness is still looked up by that original index.
        for (int i = 0; i < tQuestion.options.Length; i++) {
            int tPos = UnityEngine.Random.Range(0, tOrder.Count);
            int tOption = tOrder[tPos];
            tOrder.RemoveAt(tPos);

            CAnswerObj tAnswer = Instantiate(_answerPref, _answersRoot, false);
            tAnswer.SetNum(i + 1);
            tAnswer.Toggle(false);
            _answers[i] = tAnswer;

            // The prefab is deactivated first so each clone starts hidden until PlayShow activates
            // it.
            _optionPref.gameObject.SetActive(false);
            CMultipleChoiceOption tOptionObj = Instantiate(_optionPref, _optionsRoot, false);
            tOptionObj.SetData(tQuestion.options[tOption], IsAnswer(tQuestion.answers, tOption), i + 1);
            tOptionObj.name = "Option " + i;
            _options[i] = tOptionObj;
        }

        // Only the first card is revealed; the rest appear through ShowNextOption.
        _options[0].PlayShow(0, null);

        _currentOption = 0;
        _answered = new List<int>();

        _blockAnswer = false;
    }

    /// <summary>
    /// Matches the zero-based original option index against the listed answer values; e.g. answers
    /// {0, 2} mark options 0 and 2 correct.
    /// </summary>
    public bool IsAnswer(int[] aAnswers, int aIndex) {
        for (int i = 0; i < aAnswers.Length; i++) {
            if (aAnswers[i] == aIndex)
                return true;
        }
        return false;
    }

    public void NextQuestion() {
        _currentQuestion++;
        if (_currentQuestion < _questions.Count) {
            Debug.Log("NEXT QUESTION");
            _loadingPanel.gameObject.SetActive(true);
            _loadingPanel.Show();
        }
        else {
            SetState(State.EndGame);
        }
    }

    /// <summary>
    /// Rebuilds the current question's cards at once and hides the loading panel after _loadingTime
    /// seconds.
    /// </summary>
    public void Refresh() {
        LoadOptions();
        GlobalValues.ExecuteAfterTime(() => {
            _loadingPanel.Hide();
        }, _loadingTime);
    }

    public void ShowSelected(int aSelected) {
        for (int i = 0; i < aSelected; i++) {
            _answers[i].SetSelected(false);
        }
        _answers[aSelected].SetSelected(true);
        for (int i = aSelected + 1; i < _answers.Length; i++) {
            _answers[i].SetSelected(false);
        }
    }

    /// <summary>
    /// aValue is the player's verdict on the shown card; it counts as right when it equals the
    /// card's correctness, so pressing false on a wrong option scores.
    /// </summary>
    public void SetCurrentOptionValue(bool aValue) {
        if (_blockAnswer) return;
        _blockAnswer = true;
        GlobalValues.ExecuteNextFrame(() => {
            CMultipleChoiceOption tOption = _options[_currentOption];
            if (tOption.IsCorrect() == aValue) {
                if (GameUI.Inst.feedbackSystem != null)
                {
                    GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);
                }

                // A card judged wrongly before is registered as a retry answer instead of a right
                // one.
                if (tOption.IsRetry()) {
                    RegisterRetryAnswer();
                }
                else {
                    RegisterRightAnswer();
                }
                // Only rightly judged cards are recorded, so ShowNextOption never returns to them.
                _answered.Add(_currentOption);

                UIFeedbackVFX.instance.VFXPlayBigOK(tOption.GetComponent<RectTransform>());

                tOption.PlaySuccess(0.5f, () => {
                    ShowNextOption();
                });
            }
            else {
                if (GameUI.Inst.feedbackSystem != null)
                {
                    GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
                }
                UIFeedbackVFX.instance.VFXPlayBigFail(tOption.GetComponent<RectTransform>());
                tOption.PlayFail(0.5f, () => {
                    tOption.PlayHide(0.1f, () => {
                        ShowNextOption();
                    });
                });
                // Runs at once, before the fail animation's callbacks; the card stays unanswered
                // and comes around again.
                tOption.SetRetry();
            }
        });
    }

    public bool ShowNextOption() {
        // Walks the cards circularly, starting after the current one and ending at it; e.g. with 4
        // cards and current 2 it checks 3, 0, 1, then 2, so a card judged wrongly is reshown if it
        // is the only one left.
        for (int i = 1; i <= _options.Length; i++) {
            int tPos = _currentOption + i;
            if (tPos >= _options.Length) {
                tPos -= _options.Length;
            }
            if (!_answered.Contains(tPos)) {
                _options[tPos].PlayShow(0, null);
                _currentOption = tPos;
                _blockAnswer = false;
                return true;
            }
        }
        // Every card is answered, so input stays blocked while the next question loads or the game
        // ends.
        _blockAnswer = true;
        NextQuestion();
        return false;
    }

    /// <summary>
    /// Hides the current card without judging it; it stays unanswered and returns later in the
    /// cycle.
    /// </summary>
    public void SkipOption() {
        _options[_currentOption].PlayHide(0.1f, () => {
            ShowNextOption();
        });
    }
    /// <summary>
    /// Ignored while buttonsEnabled is false, which the cards set during their show, hide, success
    /// and fail animations.
    /// </summary>
    public void ButtonNext()
    {
        if(!buttonsEnabled)
        {
            return;
        }
        SkipOption();
    }
    public void ButtonOption(bool isTrue)
    {
        if(!buttonsEnabled)
        {
            return;
        }
        SetCurrentOptionValue(isTrue);
    }

    #region CameraTurnOnOff
    public void RefreshCamera()
    {
        StartCoroutine(TurnOnAndOffCamera());
    }
    public IEnumerator TurnOnAndOffCamera()
    {
        cameraToReset.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        cameraToReset.SetActive(true);
    }
    #endregion
}
