/*
 * Runs a timed multiple-choice quiz: a highlight steps through four options of the current item
 * and the player clicks to pick the highlighted one. LoadDataCoroutine converts the course items,
 * shuffles them into a queue and sets the maximum score; the Start state then begins initGame,
 * which shows one item and cycles until OnClick records a choice. Wrongly answered items go back
 * to the end of the queue marked as tried, and the game ends when the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using CollectionExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using RhoTools.Audio;

public class MultipleChoiceGame : GameManager {
    [SerializeField] private Color _highlightColor = Color.white;
    [SerializeField] private Color _rightColor = Color.green;
    [SerializeField] private Color _wrongColor = Color.red;
    [SerializeField] private float _choiceTime = 0.4f;

    [SerializeField] private AudioEvent _onClickAudio;
    public TMPro.TextMeshProUGUI Text;

    private List<ItemData> availableItems = new List<ItemData>();
    private ItemData currentItem;
    public ItemData[] Data;
    public MultipleChoiceOption[] Options;

    private int currentChoice;
    private bool choiceSelected;
	
    int correctChoices;
    int totalChoices;

    public override IEnumerator LoadDataCoroutine()
    {
        Data = new ItemData[_data.items.Length];
        for (int i = 0; i < Data.Length; i++)
        {
            CCourse.GameItem tData = _data.items[i];
            // With no correct entry the first option counts as correct.
            int tCont = 0;
            if(tData.correct.Length != 0)
            {
                tCont = tData.correct[0] - 1;//data format has index 1
            }
            ItemData tItem = new ItemData()
            {
                Text = tData.text,
                Options = tData.options,
                Correct = tCont,
                tried = false
            };

            Data[i] = tItem;
        }
        availableItems.Clear();

        availableItems.AddRange(Data);
        availableItems.ShuffleInPlace();
        
        StartCoroutine(StartGame());

        // Counted before any retries are queued, so the maximum score equals the number of items.
        totalChoices = availableItems.Count;
        SetMaxScore(totalChoices);
        correctChoices = 0;

        yield break;
    }

    IEnumerator StartGame()
    {
        yield return new WaitForSeconds(0.1f);
        SetState(State.HelpScreen);
    }

    private IEnumerator initGame() {
        currentItem = availableItems[0];
        availableItems.RemoveAt(0);

        Text.text = currentItem.Text;
        // Exactly four options are used here, so Options and every item's option list need at
        // least four entries.
        for (int i = 0; i < 4; i++) {
            Options[i].Text = currentItem.Options[i];
        }
		
        choiceSelected = false;
        // currentChoice carries over from the previous item, and after a click the loop only ends
        // once the current wait finishes, up to _choiceTime seconds later.
        while (!choiceSelected) {
            int tLast = currentChoice;
            currentChoice = (currentChoice + 1) % 4;
			
            Options[tLast].Restore();
            Options[currentChoice].Highlight(_highlightColor);

            yield return new WaitForSeconds(_choiceTime);
        }

        if(availableItems.Count == 0)
        {
            SetState(State.EndGame);
        }
        else
        {
            // Each item starts a new coroutine, and this one then ends.
            StartCoroutine(initGame());
        }
    }
    protected override void SetState(State aState)
    {
        base.SetState(aState);
    }
    protected override void Update() {
        base.Update();
        switch(_state)
        {
            case State.Start:
                SetState(State.Playing);
                StartCoroutine(initGame());
                break;
            

        }
    }

    public void OnClick () {
        if(choiceSelected)
        {
            return;
        }

        AudioManager.PlayFX(_onClickAudio);

        choiceSelected = true;
        if (currentChoice == currentItem.Correct)
        {
            Options[currentChoice].Highlight(_rightColor);
            correctChoices++;
            // tried means the item was answered wrongly before, so its eventual right answer is
            // registered as a retry.
            if (currentItem.tried)
            {
                RegisterRetryAnswer();
            }
            else
            {
                RegisterRightAnswer();
            }
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);
        }
        else {
            Options[currentChoice].Highlight(_wrongColor);
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
            // Re-queued at the end, so the queue only empties once every item has been answered
            // right.
            availableItems.Add(currentItem);
            currentItem.tried = true;
            RegisterWrongAnswer();
        }
    }

    public class ItemData {
        public string Text;
        public string[] Options;
        public int Correct;
        public bool tried;
    }
}
