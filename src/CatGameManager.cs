/*
 * Runs a quiz in which wrong answers push a cat toward falling. LoadDataCoroutine builds a
 * shuffled question list and sets the max score to its length. Entering Start resets the cat and
 * shows the first question. TryOption locks all options. A right answer scores and moves on after
 * timeAfterAnswer. A wrong answer sends the question to the back of the list and adds a random
 * amount of danger through ShakeCat and DoAfterShake. The cat falls and the game ends once the
 * total danger reaches 1. catgameState gates clicks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CatGameManager : GameManager
{
    [SerializeField]
    float gameoverTime = 2.0f;
    [SerializeField]
    float shakeInterval = 0.05f;

    [SerializeField]
    float minDanger = 0.1f;
    [SerializeField]
    float maxDanger = 0.9f;
    [SerializeField]
    float timeAfterAnswer = 1.0f;

    [SerializeField, Header("CatGame")]
    TextMeshProUGUI questionText;
    [SerializeField]
    RectTransform answerParent;
    [SerializeField]
    CatGameOption answerPrefab;

    [SerializeField, Header("Variables de juego")]
    Vector2 catFallThreshold;
    [SerializeField]
    GameObject catObject;
    [SerializeField]
    Animator catAnim;
    [SerializeField]
    Image catImage;
    [SerializeField]
    Sprite[] catSprites;
    /// <summary>
    /// Paired by index with catSprites, so catSprites needs at least as many entries.
    /// </summary>
    [SerializeField]
    float[] catDangerThresholds;
    /// <summary>
    /// Option objects of the current question, used to lock their buttons and to destroy them on
    /// the next question.
    /// </summary>
    List<GameObject> optionsToDestroy;
    [SerializeField]
    DoozyUI.UIElement gameoverElement;

    [SerializeField, Header("Audio")]
    AudioClip clipWrong;
    [SerializeField]
    AudioClip clipNextQuestion;
    [SerializeField]
    AudioClip clipCatFall;
    [SerializeField]
    AudioClip clipStart;
    [SerializeField]
    AudioClip clipPantallaGameOver;

    RectTransform catTf;
    Vector2 catInitialPos;

    /// <summary>
    /// Danger accumulated from wrong answers.
    /// </summary>
    float catDangerValue;
    /// <summary>
    /// Danger for the current wrong answer, drawn between minDanger and maxDanger.
    /// </summary>
    float randomDanger;

    int failedAnswers;

    private static CatGameManager _game;
    public static CatGameManager Game
    {
        get
        {
            if (_game == null) _game = Inst as CatGameManager;
            return _game;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        gameoverElement.gameObject.SetActive(true);
        optionsToDestroy = new List<GameObject>();

        catTf = catObject.transform as RectTransform;
        catInitialPos = catTf.anchoredPosition;
    }

    protected enum CatGameState { Start, Playing, Waiting, EndGame}
    /// <summary>
    /// TryOption acts only in Playing. EndGame plays the fall animation, then shows the game-over
    /// element and sound after gameoverTime seconds. Start runs the full reset, which ends by
    /// switching to Playing.
    /// </summary>
    private void SetCatGameState(CatGameState state)
    {
        catgameState = state;
        if(state == CatGameState.EndGame)
        {
            catAnim.SetTrigger("fall");

            GlobalValues.ExecuteAfterTime(() =>
            {
                gameoverElement.Show(false);
                RhoTools.Audio.AudioManager.PlayFX(clipPantallaGameOver);
            }, gameoverTime);
        }
        else if(state == CatGameState.Start)
        {
            CatGameRestart();
        }
    }

    [System.Serializable]
    public class Question
    {
        public string title;
        public List<string> answers = new List<string>();
        /// <summary>
        /// Only the first entry is read, as the index of the right answer.
        /// </summary>
        public int[] correct;
    }

    List<Question> questions;
    int activeQuestion;

    CatGameState catgameState;

    private bool _finishedLoading;
    public override IEnumerator LoadDataCoroutine()
    {
        _finishedLoading = false;

        questions = new List<Question>();

        questionText.text = string.Empty;

        CCourse.GameItem[] items = _data.items;
        foreach (CCourse.GameItem gameItem in items)
        {
            Question gameQuestion = new Question()
            {
                title = gameItem.text,
                answers = new List<string>(gameItem.options),
                correct = gameItem.correct
            };

            questions.Add(gameQuestion);

            yield return null;
        }
        questions = questions.OrderBy(x => Random.value).ToList();

        SetMaxScore(questions.Count);
        SetState(State.HelpScreen);
        _finishedLoading = true;
    }

    protected override void SetState(GameManager.State aState)
    {
        base.SetState(aState);

        if (aState == State.Start)
        {
            SetCatGameState(CatGameState.Start);
            SetState(State.Playing);
        }
    }

    public void CatGameRestart()
    {
        gameoverElement.Hide(true);
        catAnim.ResetTrigger("shake");
        catAnim.SetTrigger("reset");
        catTf.anchoredPosition = catInitialPos;

        catDangerValue = 0.0f;
        catAnim.SetFloat("danger", catDangerValue);
        catImage.sprite = catSprites[0];
        failedAnswers = 0;

        // Set to -1 so that NextQuestion's increment lands on index 0.
        activeQuestion = -1;
        NextQuestion();
        RhoTools.Audio.AudioManager.PlayFX(clipStart);
        SetCatGameState(CatGameState.Playing);
    }

    void CreateQuestion(Question q)
    {
        // Destroy takes effect later, so without detaching, the old options would still be
        // children during the sibling shuffle below.
        answerParent.DetachChildren();
        foreach (var opt in optionsToDestroy)
        {
            Destroy(opt);
        }
        optionsToDestroy.Clear();

        questionText.text = q.title;

        for (int i = 0; i < q.answers.Count; i++)
        {
            CatGameOption option = Instantiate(answerPrefab, answerParent);
            option.SetText(q.answers[i], i == q.correct[0]);
            optionsToDestroy.Add(option.gameObject);
        }

        // Each option moves to sibling index 0, 1 or 2 (integer Random.Range excludes 3).
        foreach (RectTransform child in answerParent.transform)
        {
            child.SetSiblingIndex(Random.Range(0, 3));
        }
    }

    void NextQuestion()
    {
        activeQuestion++;
        // Past the last question, the score is (question count - failures) * RightAnswerPoints, so
        // 5 questions with 2 failures give 3 times the points. Misses don't change the count,
        // because they only move a question.
        if (activeQuestion >= questions.Count)
        {
            _score = (questions.Count - failedAnswers) * GlobalValues.RightAnswerPoints;
            GlobalValues.ExecuteAfterTime(() =>
            {
                SetState(State.EndGame);
            }, _waitTimeBeforeStart);
        }
        else
        {
            catAnim.SetTrigger("jump");
            RhoTools.Audio.AudioManager.PlayFX(clipNextQuestion);
            CreateQuestion(questions[activeQuestion]);
        }
    }

    public void TryOption(CatGameOption option)
    {
        if (catgameState == CatGameState.Playing)
        {
            // All options stay locked until the next question builds new ones.
            foreach (var opt in optionsToDestroy)
            {
                opt.GetComponent<Button>().interactable = false;
            }

            if (option.IsCorrect())
            {
                AnswerFeedback(true, option);
            }
            else
            {
                failedAnswers++;
                randomDanger = Random.Range(minDanger, maxDanger);
                // The missed question moves to the end, and the index steps back so the next
                // increment lands on the question that slid into its slot. For example, [A,B,C]
                // missed at A becomes [B,C,A] with index -1, and B is shown next. A missed last
                // question is asked again at once.
                questions.Add(questions[activeQuestion]);
                questions.RemoveAt(activeQuestion);
                activeQuestion--;
                AnswerFeedback(false, option);
            }
        }
    }

    void AnswerFeedback(bool correct, CatGameOption option)
    {
        if (correct)
        {
            option.Correct();
            RegisterRightAnswer();
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);

            GlobalValues.ExecuteAfterTime(() =>
            {
                NextQuestion();
            }, timeAfterAnswer);
        }
        else
        {
            option.Wrong();
            RegisterWrongAnswer();
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
            RhoTools.Audio.AudioManager.PlayFX(clipWrong);
            catAnim.SetTrigger("shake");
            StartCoroutine(ShakeCat());
        }
    }

    void DoAfterShake()
    {
        catAnim.ResetTrigger("shake");
        catAnim.SetTrigger("reset");
        // Later matches overwrite earlier ones, so the sprite shown belongs to the highest index
        // whose threshold the new total reaches.
        for (int i = 0; i < catDangerThresholds.Length; i++)
        {
            if (catDangerValue + randomDanger >= catDangerThresholds[i])
            {
                catImage.sprite = catSprites[i];
            }
        }

        // The total is checked before it is stored. At 0.5 danger, a draw of 0.6 reaches 1.1 and
        // ends the game, leaving catDangerValue at 0.5.
        if (catDangerValue + randomDanger >= 1)
        {
            SetCatGameState(CatGameState.EndGame);
            RhoTools.Audio.AudioManager.PlayFX(clipCatFall);
        }
        else
        {
            catDangerValue += randomDanger;
            catAnim.SetFloat("danger", catDangerValue);
            NextQuestion();
            SetCatGameState(CatGameState.Playing);
        }
    }

    IEnumerator ShakeCat()
    {
        // Waiting blocks clicks during the shake.
        SetCatGameState(CatGameState.Waiting);
        // Steps from the old danger to the new one by shakeInterval. Each step pulls the cat
        // toward catFallThreshold by the step's value, so higher danger pulls harder. Danger 0.2
        // with a 0.3 draw and interval 0.05 gives about six steps of 0.05 s each.
        for (float i = catDangerValue; i < catDangerValue + randomDanger; i += shakeInterval)
        {
            catTf.anchoredPosition = Vector2.Lerp(catTf.anchoredPosition, catFallThreshold, i);
            yield return new WaitForSeconds(shakeInterval);
        }

        DoAfterShake();
    }
}
