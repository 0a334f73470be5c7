/*
 * Runs a fill-in-the-word activity in which each card's word must be spelled from a shuffled
 * keyboard. LoadDataCoroutine turns the loaded items into BaseData cards, waiting for each card's
 * sprite in turn, and queues them in availableItems. StartGame then builds the pooled slots and
 * keys and shows the first card. Each key click fills the first empty slot and starts
 * CheckEndGame, which waits until every visible slot is filled, scores the word, requeues wrong
 * cards, and after two seconds shows the next card or ends the game. Clues place correct keys into
 * random slots, and using them lowers a right answer to retry points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CollectionExtensions;

public class FillGame : GameManager
{
	/// <summary>
	/// The slot row and the keyboard are both built with this many entries, and each card's
	/// keyboard holds its word's letters plus random filler letters up to this count.
	/// </summary>
	private const int KEYCOUNT = 16;

    [SerializeField]
    private Button _clueButton;
    [SerializeField]
    private TextMeshProUGUI _cluesCounter;

    /// <summary>
    /// Maximum number of clues per card; the counter shows this minus the clues already used.
    /// </summary>
    [SerializeField]
    private int _cluesUse = 1;

    /// <summary>
    /// Share of the word revealed per clue, rounded up: a 7-letter word at 0.3 gets ceil(2.1) = 3
    /// letters.
    /// </summary>
    [SerializeField]
    private float _cluesFraction = 0.3f;
	public RectTransform LetterContainer;
    public RectTransform Keyboard;

    public RectTransform KeyboardTop;
    public RectTransform KeyboardBottom;

    public GameObject LetterPrefab;

    public GameObject KeyPrefab;

    public Image Image;
    public TextMeshProUGUI Text;
    
    /// <summary>
    /// Pools created once by CreateLetters and reused for every card.
    /// </summary>
    List<FillKey> keys = new List<FillKey>();
    List<FillLetter> letters = new List<FillLetter>();
    public BaseData[] Items;
    /// <summary>
    /// Cards still to play: CreateGame takes the front one, and a wrongly answered card is appended
    /// to the back, so play goes on until every card is spelled correctly.
    /// </summary>
    List<BaseData> availableItems = new List<BaseData>();

    BaseData currentCard;
    int correctEntries = 0;
    int totalEntries;
    /// <summary>
    /// Clues counted as used on the current card; starts at 1 for words of four or fewer letters.
    /// </summary>
    int _currentCluesUse = 0;
    /// <summary>
    /// Set once a word has been judged; keys and slots ignore clicks while it is set, and
    /// CreateGame clears it.
    /// </summary>
    bool _stop = false;

    /// <summary>
    /// Clue count the current card started with; only clues beyond it turn a right answer into
    /// retry points.
    /// </summary>
    int _currentMinClues = 0;

    Sprite defaultImage;

    /// <summary>
    /// Source of random filler keys; it has 27 letters including Ñ, so fillers may repeat letters
    /// of the word.
    /// </summary>
    string alphabet = "ABCDEFGHIJKLMNÑOPQRSTUVWXYZ";

    /// <summary>
    /// The Image's starting sprite is kept as the fallback for cards without a loaded sprite, saved
    /// before base.ApiStart enters Loading and starts loading data.
    /// </summary>
    protected override void ApiStart ()
    {
        defaultImage = Image.sprite;
        
        base.ApiStart ();

        GameUI.Inst.SetUIGame (GetComponent<RectTransform> ());
    }

	/// <summary>
	/// Instantiates KEYCOUNT slots and keys only while the lists hold fewer, so a Restart reuses
	/// the existing objects instead of adding more.
	/// </summary>
	void CreateLetters ()
	{
        if( letters == null || letters.Count < KEYCOUNT )
		{
			for (int i = 0; i < KEYCOUNT; i++)
			{
				var go = Instantiate(LetterPrefab);
				FillLetter c = go.GetComponent<FillLetter>();
				c.Game = this;
				letters.Add(c);
				go.transform.SetParent(LetterContainer, false);
			}
		}

		if (keys == null || keys.Count < KEYCOUNT)
		{
			for (int i = 0; i < KEYCOUNT; i++)
			{
				var go = Instantiate(KeyPrefab);
				FillKey k = go.GetComponent<FillKey>();
				k.Game = this;
				keys.Add(k);
				// Even indices go to the top row and odd ones to the bottom, giving 8 keys per
				// row.
				if (i % 2 == 0)
				{
					go.transform.SetParent(KeyboardTop, false);
				}
				else
				{
					go.transform.SetParent(KeyboardBottom, false);
				}
			}
		}
	}

    public override IEnumerator LoadDataCoroutine ()
    {
        Items = new BaseData [_data.items.Length];

        for( int i = 0; i < Items.Length; i++ )
        {
            var cGameItem = _data.items [i];
            var entry = new BaseData {
                word = cGameItem.title,
                text = cGameItem.text,
                image = cGameItem.image
            };
            Items [i] = entry;
            // Cleared so every card starts unpenalised when data is loaded again.
            entry.retry = false;
            // The coroutine waits on the image fetch before moving to the next item; the callback
            // stores the sprite on this card.
            yield return GlobalValues.GetImage (entry.image, (Sprite aSprite) => {
                entry.actualImage = aSprite;
            }, false);
        }

        availableItems.Clear ();
        availableItems.AddRange (Items);
        // The maximum score counts each card once, even though wrong cards come back for another
        // try.
        totalEntries = availableItems.Count;

        SetMaxScore (totalEntries);
        correctEntries = 0;

        StartCoroutine (StartGame ());
    }

    /// <summary>
    /// The 0.1 s wait runs before the help screen shows; the UI for the first card is built behind
    /// it, and the first empty slot is highlighted.
    /// </summary>
    IEnumerator StartGame ()
    {
        yield return new WaitForSeconds (0.1f);

        SetState (State.HelpScreen);
        CreateLetters ();
        CreateGame ();
        CheckNextActiveSlot ();
    }

    /// <summary>
    /// After a tap on the help screen the base class enters Start, and this game moves straight on
    /// to Playing.
    /// </summary>
    protected override void Update ()
    {
        base.Update ();

        switch( _state )
        {
            case State.Start:
                SetState (State.Playing);
                break;
        }
    }

    void InitKey (string letter)
    {
        var keyObj = Instantiate (KeyPrefab);
        var key = keyObj.GetComponent<FillKey> ();
        key.Game = this;
        keys.Add (key);
        key.Letter = letter ?? "";
    }

    void CreateGame ()
    {
        // Must be reset before the slots are cleared below, because FillLetter.Clear does nothing
        // while the game is stopped.
        _stop = false;
        _currentCluesUse = 0;
        _clueButton.interactable = true;

        // Takes the front card; the caller must make sure the queue is not empty.
        currentCard = availableItems [0];
        availableItems.RemoveAt (0);

        Text.text = currentCard.text;

        Image.sprite = currentCard.actualImage ? currentCard.actualImage : defaultImage;

        string word = currentCard.word;
        
        // Short words start with one clue already counted, so with _cluesUse at 1 the button is
        // disabled and the counter shows 0; because _currentMinClues matches, there is no retry
        // penalty.
        if( word.Length <= 4 )
        {
            _currentCluesUse = 1;
        }

        _currentMinClues = _currentCluesUse;

        _cluesCounter.text = (_cluesUse - _currentCluesUse).ToString ();
        _clueButton.interactable = _currentCluesUse < _cluesUse;

        //Prepare the letters
        List<String> letterKeys = new List<String>();
        for( int i = 0; i < letters.Count; i++ )
        {
            // Clearing returns each assigned key to the keyboard, and only the first word.Length
            // slots stay visible.
            letters [i].Clear ();
            letters [i].gameObject.SetActive (i < word.Length);
        }

        // Upper case here matches the comparison in CheckEndGame and the hint lookup in
        // AssignRandomKey.
        string wordInUpperCase = word.ToUpper();

        for( int j = 0; j < wordInUpperCase.Length; j++ )
        {
            char c = wordInUpperCase[j];
            letterKeys.Add(c.ToString() ?? "");
        }

        //Prepare the keyboard
        {
            int count = word.Length;
            // Fills the remaining keys with random letters: a 5-letter word gets 11 fillers for
            // the 16 keys.
            for( int i = 0; i < keys.Count - count; i++ )
            {
                char c = alphabet [UnityEngine.Random.Range (0, alphabet.Length)];
                letterKeys.Add(c.ToString () ?? "");
            }
        }
        
        // The shuffle spreads the word's letters among the fillers before they are written onto
        // the keys in order.
        letterKeys.ShuffleInPlace();
		for (int i = 0; i < keys.Count; i++)
		{
	        keys [i].Letter = letterKeys [i];
		}
	}
    

    /// <summary>
    /// Puts the key into the first empty slot in list order, then checks whether the word is
    /// complete.
    /// </summary>
    public void KeyClicked (FillKey key)
    {
        foreach (var letter in letters)
        {
            if (letter.Empty)
            {
                letter.AssignKey (key);
                StartCoroutine (CheckEndGame ());
                break;
            }
        }
    }

    /// <summary>
    /// Only the first empty slot shows its highlight background, marking where the next key will
    /// go.
    /// </summary>
    public void CheckNextActiveSlot ()
    {
        bool foundEmptySlot = false;
        foreach (var letter in letters)
        {
            letter.background.gameObject.SetActive (letter.Empty && !foundEmptySlot);
            if (letter.Empty)
            {
                foundEmptySlot = true;
            }
        }
    }

    /// <summary>
    /// Runs after every placement and exits at once while any visible slot is empty; otherwise it
    /// joins the assigned keys' letters and compares them to the upper-cased word.
    /// </summary>
    IEnumerator CheckEndGame ()
    {
        var assigned = letters.FindAll (l => l.gameObject.activeSelf);
        foreach (var c in assigned)
        {
            if (c.Empty)
            {
                yield break;
            }
        }

        string word = "";
        foreach (var l in assigned)
        {
            word += l.AssignedKey.Letter;
        }

        if (word == currentCard.word.ToUpper())
        {
            // A correct word earns retry points if extra clues were used or the card was failed
            // before; otherwise it earns full right-answer points.
            if( _currentCluesUse > _currentMinClues || currentCard.retry )
            {
                RegisterRetryAnswer ();
            }
            else
            {
                RegisterRightAnswer ();
            }
            correctEntries++;

            UIFeedbackVFX.instance.VFXPlayBigOK (Image.rectTransform);
        }
        else
        {
            // A wrong card is flagged as a retry and requeued at the back, so it returns after the
            // cards still waiting.
            RegisterWrongAnswer ();
            currentCard.retry = true;
            availableItems.Add (currentCard);

            UIFeedbackVFX.instance.VFXPlayBigFail (Image.rectTransform);
        }

        // Clicks stay blocked during the two-second feedback pause, until CreateGame builds the
        // next card.
        _stop = true;
        yield return new WaitForSeconds (2f);

        if (availableItems.Count > 0)
        {
            CreateGame ();
        }
        else
        {
            SetState (State.EndGame);
        }
    }

    public void UseClue ()
    {
        // Each clue reveals ceil(length × _cluesFraction) letters, and the button is disabled once
        // the limit is reached.
        if(_currentCluesUse < _cluesUse )
        {
            _currentCluesUse++;
            
            _cluesCounter.text = (_cluesUse - _currentCluesUse).ToString ();
            
            if( _currentCluesUse >= _cluesUse )
            {
                _clueButton.interactable = false;
            }
            
            int count = Mathf.CeilToInt (currentCard.word.Length * _cluesFraction);
            for( int i = 0; i < count; i++ )
            {
                AssignRandomKey ();
            }
        }
    }

    /// <summary>
    /// Starts at a random position and walks forward, wrapping to 0, through the word positions. At
    /// the first empty slot that has an enabled key with the expected letter, it places that key as
    /// a locked hint, checks for completion and returns. If no position qualifies, nothing is
    /// placed.
    /// </summary>
    void AssignRandomKey ()
    {
        int letterRandomStart = UnityEngine.Random.Range (0, currentCard.word.Length);
        for( int i = 0; i < currentCard.word.Length; i++ )
        {
            var letter = letters [letterRandomStart];
            if( letter.Empty )
            {
                // The letter the word expects at this position, upper-cased to match the key
                // labels.
                var letterStr = currentCard.word.ToUpper () [letterRandomStart].ToString ();
                for( int j = 0; j < keys.Count; j++ )
                {
                    FillKey k = keys [j];
                    if( k.Letter == letterStr && k.Enabled )
                    {
                        k.Assign (letter, true);
                        StartCoroutine (CheckEndGame ());
                        return;
                    }
                }
            }
            letterRandomStart++;
            if( letterRandomStart >= currentCard.word.Length )
            {
                letterRandomStart = 0;
            }
        }
    }

    /// <summary>
    /// Polled by FillKey and FillLetter to ignore input while a finished word is being shown.
    /// </summary>
    public bool Stopped ()
    {
        return _stop;
    }

    [Serializable]
	public class Content
    {
        public string title;
        public string description;

        public BaseData[] Items;
    }

    /// <summary>
    /// One card: the word to spell, its hint text, and the image path; actualImage is filled while
    /// loading, and retry marks a card that was answered wrongly before.
    /// </summary>
    [Serializable]
    public class BaseData
    {
        public string word;
        public string image;
        public string text;

        public Sprite actualImage;

        public bool retry = false;
    }
}
