/*
 * Runs a word-completion exercise. Each data item is copied into a local record, the play order is
 * shuffled, and one item at a time is fed to a shared vocabulary exercise component. Verify scores
 * the player's current answer against the best score kept for that item, and flags the item for
 * retry while any field is still wrong. Continue then moves to the next position or ends the game.
 * LoadExercise must run for each position: it is started once at the end of loading, and
 * afterwards runs through Refresh.
 */
using System.Collections;
using System.Collections.Generic;
using static CCourse;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DoozyUI;

public class CWordComplete : GameManager
{
    /// <summary>
    /// Local copy of one data item; image is set only when the image callback runs, so it can still
    /// be null right after loading.
    /// </summary>
    private class ItemData
    {
        public string text;
        public string description;
        public string[] extra;
        public string audio;
        public Sprite image;
    }

    [SerializeField]
    private CDNDExercise _vocabulary;

    [SerializeField]
    private GameObject _continuePanel;
    
    [SerializeField]
    private float _loadingTime = .5f;

    [SerializeField]
    private UIElement _loadingPanel;

    private ItemData[] _items;

    /// <summary>
    /// Best count of correct fields reached so far, indexed by item, not by play position.
    /// </summary>
    private int[] _scores;
    private int _curItem;

    private List<int> _order;
    /// <summary>
    /// Maps the play position to an item index through the shuffled order; e.g. with _order {2,0,1}
    /// and _curItem 1 the current item is 0.
    /// </summary>
    private int CurItem
    {
        get
        {
            return _order[_curItem];
        }
    }

    /// <summary>
    /// Marks items whose check left wrong fields, so later gains count as retries and their max
    /// score is not added twice.
    /// </summary>
    private bool[] _retry;

    public override IEnumerator LoadDataCoroutine()
    {
        _items = new ItemData[_data.items.Length];
        _scores = new int[_items.Length];
        _order = new List<int>();
        _retry = new bool[_items.Length];

        List<int> indices = new List<int>();
        for(int i=0; i < _data.items.Length; i++)
        {
            indices.Add(i);
        }

        for (int i = 0; i < _data.items.Length; i++)
        {
            GameItem item = _data.items[i];
            ItemData newItem = new ItemData();
            newItem.description = item.description;
            newItem.text = item.text;
            newItem.audio = item.audio;
            GlobalValues.GetImage(item.image, sprite =>
             {
                 newItem.image = sprite;
             }, false);

            if (item.options != null)
            {
                newItem.extra = item.options;
            }
            else
            {
                newItem.extra = new string[0];
            }

            _items[i] = newItem;
            _scores[i] = 0;
            // Picking a random remaining index and removing it makes _order a permutation that
            // holds each item exactly once.
            int index = Random.Range(0, indices.Count);
            _order.Add(indices[index]);
            indices.RemoveAt(index);
            yield return null;
        }

        _curItem = 0;
        StartCoroutine(LoadExercise());
    }

    IEnumerator LoadExercise()
    {
        ItemData item = _items[CurItem];
        _vocabulary.SetData(item.text, item.description, item.audio, item.extra);
        yield return null;
        // Max score grows by the item's field count only on the first load; a reload after a
        // failed check finds the retry flag set and adds nothing.
        if(!_retry[CurItem])
            AddMaxScore(_vocabulary.GetNumFields());

        // The first item waits behind the help screen; later items hide the loading panel after
        // _loadingTime.
        if (_curItem == 0)
            SetState(State.HelpScreen);
        else
        {
            GlobalValues.ExecuteAfterTime(() =>
            {
                _loadingPanel.Hide(false);
            }, _loadingTime);
        }
    }
    
    public void Verify()
    { 
        bool rightAgain = _vocabulary.CheckValidity();
        int curItem = CurItem;
        int prevScore = _scores[curItem];
        int score = _vocabulary.GetCorrects();
        // Only new corrects are registered: with 2 kept and 4 now correct, 2 answers are
        // registered, while a lower score gives a negative gain and registers none.
        int gainedScore = score - prevScore;
        if (_retry[curItem])
        {
            for (int i = 0; i < gainedScore; i++)
            {
                RegisterRetryAnswer();
            }
        }
        else
        {
            for (int i = 0; i < gainedScore; i++)
            {
                RegisterRightAnswer();
            }            
        }

        if (score < _vocabulary.GetNumFields())
        {
            _retry[curItem] = true;
        }
        // The stored score only rises, so a worse later check cannot re-award fields gained
        // before.
        if (score > prevScore)
        {
            _scores[curItem] = score;
        }
        
        if (GameUI.Inst.feedbackSystem != null)
        {
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(rightAgain);
        }
        if (rightAgain)
        {
            ShowContinue();
        }
    }

    /// <summary>
    /// Does not load the next item itself; past the last position it ends the game, otherwise it
    /// shows the loading panel, and the item at the new position loads when Refresh runs.
    /// </summary>
    public void Continue()
    {
         _continuePanel.SetActive(false);
        _curItem++;
        if (_curItem >= _order.Count)
        {
            SetState(State.EndGame);
            return;
        }
        _loadingPanel.gameObject.SetActive(true);
        _loadingPanel.Show(false);
    }

    public void ShowContinue()
    {
        CDNDExercise.Inst.checkButton.SetActive(false);
        _continuePanel.SetActive(true);
        _continuePanel.GetComponent<CanvasGroup>().alpha = 0;
        _continuePanel.GetComponent<Animator>().Play("Appear", 0, 0);
    }

    public void Refresh()
    {
        StartCoroutine(LoadExercise());
    }

    protected override void Update()
    {
        base.Update();

        // Start needs no setup here, so it moves straight to Playing.
        switch (_state)
        {
            case State.Start:

                SetState(State.Playing);
                break;
        }
    }
}
