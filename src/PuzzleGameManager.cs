/*
 * Runs a picture-puzzle quiz: each loaded question becomes a grid of picture pieces turned away
 * from their solved angle, and once every piece is back at position 0 a multiple-choice popup asks
 * the question. LoadDataCoroutine builds and shuffles the questions, and SetState(Start) triggers
 * DoCreatePuzzle. Pieces report each finished turn through MayCheckResult, and popup options call
 * TryOption. A right answer advances through NextPuzzle after a delay, while a wrong one fires the
 * animator's clear trigger and counts a miss. currentQuestion, currentPuzzlePieces, options and
 * the grid spacing are shared by these methods and coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using DoozyUI;
using RhoTools.Audio;

public class PuzzleGameManager : GameManager
{
    #region singleton
    private static PuzzleGameManager _game;
    /// <summary>
    /// Caches GameManager.Inst cast to this type on first access; if the cast yields null, it is
    /// tried again on the next access.
    /// </summary>
    public static PuzzleGameManager Game
    {
        get
        {
            if(_game == null)
            {
                _game = GameManager.Inst as PuzzleGameManager;
            }
            return _game;
        }
    }
    #endregion

    [Header("Puzzle Manager")]
    [SerializeField] private PuzzlePiece puzzlePiecePrefab;
    [SerializeField] private Transform puzzlePieceParent;
    [SerializeField] private Animator anim;

    [Header("Question popup")]
    [SerializeField] private UIElement questionPopup;
    [SerializeField] private TextMeshProUGUI questionText;
    [SerializeField] private PuzzleOption optionPrefab;
    [SerializeField] private Transform optionParent;

    [Header("Audio")]
    [SerializeField] private AudioClip fxRotate;
    [SerializeField] private AudioClip fxCompletePuzzle;
    [SerializeField] private AudioClip fxShake;
    [SerializeField] private AudioClip fxShakeHit;

    private bool _finishedLoading;

    private List<PuzzlePiece> currentPuzzlePieces;
    private int currentQuestion;
    private GridLayoutGroup grid;
    [SerializeField] private float gridSpacing = 15;
    [SerializeField] private float spacingReductionTime = 1;
    private int wrongAnswers;

    [SerializeField] float timeBetweenQuestions = 2;
    [SerializeField] float timeBetweenPieces = 1;

    private List<Question> questions;
    private List<PuzzleOption> options;

    private AudioSource fxShakeSource;
    private AudioSource fxShakeHitSource;

    [SerializeField] private float fxShakeHitTimeFraction = .3f;

    [System.Serializable]
    public class Question
    {
        public string text;
        public List<string> answers = new List<string>();
        public int[] correct;
        public List<Sprite> images = new List<Sprite>();
    }


    #region Overrides
    protected override void Awake()
    {
        base.Awake();
        grid = puzzlePieceParent.GetComponent<GridLayoutGroup>();
        // The popup object is activated here, and SetState(Start) hides it when a round begins.
        questionPopup.gameObject.SetActive(true);
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);
        // Entering Start hides the question popup and builds the puzzle for currentQuestion.
        if(_state == State.Start)
        {
            questionPopup.Hide(true);
            StartCoroutine(DoCreatePuzzle());
        }
    }

    public override void Restart()
    {
        base.Restart();
        // Keeps the loaded questions and currentQuestion; ClearPuzzle needs currentPuzzlePieces,
        // which LoadDataCoroutine creates, so this must follow a load.
        wrongAnswers = 0;
        ClearPuzzle();
    }

    public override IEnumerator LoadDataCoroutine()
    {
        _finishedLoading = false;

        // Lists are created once and reused across reloads; old option objects are destroyed
        // before the option list is cleared.
        if(currentPuzzlePieces == null)
        {
            currentPuzzlePieces = new List<PuzzlePiece>();
        }

        if(questions == null)
        {
            questions = new List<Question>();
        }
        if (options == null)
        {
            options = new List<PuzzleOption>();
        }

        questions.Clear();
        foreach (var item in options)
        {
            Destroy(item.gameObject);
        }
        options.Clear();

        foreach (CCourse.GameItem tObj in _data.items)
        {
            string[] tAnswers = tObj.options;
            List<string> tAnswerStrings = new List<string>();
            for (int i = 0; i < tAnswers.Length; i++)
            {
                tAnswerStrings.Add(tAnswers[i]);
            }

            CCourse.GameItemImage[] tImgs = tObj.images;
            List<Sprite> tImages = new List<Sprite>();
            for (int i = 0; i < tImgs.Length; i++)
            {
                // Each image load is awaited before the next starts, and a sprite is added only
                // when the callback runs.
                yield return GlobalValues.GetImage(
                    tImgs[i].image,
                    aSprite => { tImages.Add(aSprite); },
                    false);
            }

            Question question = new Question
            {
                text = tObj.text,
                answers = tAnswerStrings,
                correct = tObj.correct,
                images = tImages
            };

            questions.Add(question);

            // One frame is yielded per item to spread loading over frames.
            yield return null;
        }

        // Shuffles by sorting on a random key; the max score equals the question count.
        questions = questions.OrderBy(x => Random.value).ToList();
        SetMaxScore(questions.Count);
        currentQuestion = 0;
        SetState(State.HelpScreen);
        _finishedLoading = true;
    }

    #endregion
    /// <summary>
    /// Clicks stay off until the entry animations, the option buttons and the question text are in
    /// place, then the grid spreads apart and play begins.
    /// </summary>
    IEnumerator DoCreatePuzzle()
    {
        ClearPuzzle();
        foreach (Sprite image in questions[currentQuestion].images)
        {
            PuzzlePiece p = Instantiate(puzzlePiecePrefab, puzzlePieceParent);
            p.Image.sprite = image;
            // Random.Range with int bounds excludes the upper one, giving 1, 2 or 3, so no piece
            // starts at the solved position 0.
            p.Position = Random.Range(1, 4);
            p.ClickEnabled = false;
            currentPuzzlePieces.Add(p);
            yield return null;
        }

        // Entry animations are staggered; with 4 pieces and timeBetweenPieces of 1, options are
        // built about 4 seconds later.
        foreach (PuzzlePiece p in currentPuzzlePieces)
        {
            p.AnimateEntry();
            yield return new WaitForSeconds(timeBetweenPieces);
        }

        foreach (PuzzleOption option in options)
        {
            Destroy(option.gameObject);
        }
        options.Clear();

        for (int i = 0; i < questions[currentQuestion].answers.Count; i++)
        {
            PuzzleOption p = Instantiate(optionPrefab, optionParent);
            // Value is the answer's index, which TryOption compares with correct[0].
            p.Value = i;
            p.SetText(questions[currentQuestion].answers[i]);
            options.Add(p);
        }
        questionText.text = questions[currentQuestion].text;

        yield return new WaitForSeconds(timeBetweenQuestions);

        EnableClick(true);
        StartCoroutine(AnimateImageBreaking());
        SetState(State.Playing);
    }

    /// <summary>
    /// Called by each piece after a turn; the completion animation starts only when every piece is
    /// at position 0, and with no pieces the check passes at once.
    /// </summary>
    public override void MayCheckResult()
    {
        bool canCheckComplete = true;
        foreach (PuzzlePiece p in currentPuzzlePieces)
        {
            if(p.Position != 0)
            {
                canCheckComplete = false;
                break;
            }
        }

        if (canCheckComplete)
        {
            StartCoroutine(AnimateImageCompleting());
        }
    }

    public void TryOption(PuzzleOption option)
    {
        questionPopup.Hide(false);
        // Only the first entry of correct is compared, and an empty correct array throws here.
        if(option.Value == questions[currentQuestion].correct[0])
        {
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);
            GlobalValues.ExecuteAfterTime(NextPuzzle, timeBetweenQuestions);
        }
        else
        {
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
            // currentQuestion stays the same, so a rebuild through CreatePuzzle shows this
            // question again.
            AnimateClearPuzzle();
            wrongAnswers++;
        }
    }
    /// <summary>
    /// Past the last question, the loop adds one per question, so tRightAnswers equals
    /// questions.Count; with 5 questions and 2 misses, 3 right answers are registered, and with
    /// misses at or above the count none are.
    /// </summary>
    void NextPuzzle()
    {
        currentQuestion++;
        if(currentQuestion < questions.Count)
        {
            AnimateClearPuzzle();
        }
        else
        {
            int tRightAnswers = 0;
            foreach (Question q in questions)
            {
                tRightAnswers += 1;
            }
            if (tRightAnswers > wrongAnswers)
            {
                tRightAnswers -= wrongAnswers;
                for (var i = 1; i <= tRightAnswers; i++)
                {
                    RegisterRightAnswer();
                }
            }

            // The end state follows after _waitTimeBeforeStart, a delay taken from the base class.
            GlobalValues.ExecuteAfterTime(() => { SetState(State.EndGame); }, _waitTimeBeforeStart);
        }
    }
    public void ClearPuzzle()
    {
        foreach (PuzzlePiece p in currentPuzzlePieces)
        {
            Destroy(p.gameObject);
        }
        currentPuzzlePieces.Clear();
        // Spacing returns to zero so the next picture starts joined.
        grid.spacing = Vector2.zero;
    }
    void EnableClick(bool enable)
    {
        foreach (PuzzlePiece p in currentPuzzlePieces)
        {
            p.ClickEnabled = enable;
        }
    }

    void AnimateClearPuzzle()
    {
        anim.SetTrigger("clear");
    }

    public void CreatePuzzle()
    {
        StartCoroutine(DoCreatePuzzle());
    }

    /// <summary>
    /// Widens grid spacing from 0 toward gridSpacing over spacingReductionTime while the looping
    /// shake sound plays. Because the Lerp feeds its own output back, the spacing eases out instead
    /// of moving linearly, and the final assignment snaps it to gridSpacing.
    /// </summary>
    IEnumerator AnimateImageBreaking()
    {
        fxShakeSource = AudioManager.PlayFX(fxShake, true);
        anim.SetTrigger("shake");
        float currentSpacing = 0;
        for (float i = 0; i <= spacingReductionTime; i += Time.deltaTime)
        {
            currentSpacing = Mathf.Lerp(currentSpacing, gridSpacing, i / spacingReductionTime);
            grid.spacing = new Vector2(currentSpacing, currentSpacing);
            yield return null;
        }
        grid.spacing = new Vector2(gridSpacing, gridSpacing);
        anim.SetTrigger("idle");
        fxShakeSource.Stop();
    }

    /// <summary>
    /// Closes the gaps in two passes, horizontal then vertical, each over spacingReductionTime,
    /// with clicks disabled first. In each pass a hit sound plays once elapsed time reaches
    /// fxShakeHitTimeFraction of the duration (0.3 seconds with the defaults), and the second hit
    /// also stops the shake loop. The question popup appears at the end.
    /// </summary>
    IEnumerator AnimateImageCompleting()
    {
        EnableClick(false);
        fxShakeSource = AudioManager.PlayFX(fxShake, true);
        fxShakeHitSource = null;
        anim.SetTrigger("shake");
        float currentSpacing = grid.spacing.x;

        for (float i = 0; i <= spacingReductionTime; i += Time.deltaTime)
        {
            currentSpacing = Mathf.Lerp(currentSpacing, 0, i / spacingReductionTime);
            grid.spacing = new Vector2(currentSpacing, grid.spacing.y);
            if(i >= spacingReductionTime * fxShakeHitTimeFraction && fxShakeHitSource == null)
            {
                fxShakeHitSource = AudioManager.PlayFX(fxShakeHit);
            }
            yield return null;
        }
        grid.spacing = new Vector2(0, grid.spacing.y);
        // Cleared so the vertical pass plays its own hit sound.
        fxShakeHitSource = null;

        currentSpacing = grid.spacing.y;
        anim.SetTrigger("idle");
        for (float i = 0; i <= spacingReductionTime; i += Time.deltaTime)
        {
            currentSpacing = Mathf.Lerp(currentSpacing, 0, i / spacingReductionTime);
            grid.spacing = new Vector2(0, currentSpacing);
            if (i >= spacingReductionTime * fxShakeHitTimeFraction && fxShakeHitSource == null)
            {
                fxShakeHitSource = AudioManager.PlayFX(fxShakeHit);
                fxShakeSource.Stop();
            }
            yield return null;
        }
        grid.spacing = Vector2.zero;

        questionPopup.Show(false);    
    }

    /// <summary>
    /// Starts the completion animation whatever the piece positions are.
    /// </summary>
    public void SolvePuzzle()
    {
        StartCoroutine(AnimateImageCompleting());
    }
}
