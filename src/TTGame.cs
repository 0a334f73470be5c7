/*
 * Runs a card match on a grid of BoardSlots between the human deck (Deck1, player 0) and a bot
 * deck (Deck2, player 1). Start builds the card pool, fills both hands from the save data and the
 * selected boss, links slot neighbours and hooks drag-and-drop events. Turns switch through
 * PauseAndResumePlayers. A card reaches PlaceCard either by a drop or from the bot. PlaceCard
 * compares it with its neighbours, converts weaker enemy cards and counts plays. When the board is
 * full, a single game ends; in duel mode (_victoriesToEnd other than 1) the round is scored and
 * either another round starts or the match ends. End decides the winner and records unlocks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Edu;
using UnityEngine.UI;
using TMPro;

public class TTGame : MonoBehaviour
{
    [SerializeField]
    public CardData CardData;
    [SerializeField]
    public int handSize = 5;
    public List<BoardSlot> boardSlots = new List<BoardSlot>();
    [SerializeField]
    private ConfirmMenu _confirmMenu;
    [SerializeField]
    [TextArea]
    private string _confirmCloseText = "Estás seguro de que deseas salir";
    [SerializeField]
    private string _confirmYesText = "Sí";
    [SerializeField]
    private string _confirmNoText = "No";
    /// <summary>
    /// A value of 1 means one game decided by board majority. Any other value is the number of
    /// round wins a side needs in duel mode.
    /// </summary>
    [SerializeField]
    private int _victoriesToEnd = 1;
    [SerializeField]
    private int _roundsToEnd = 5;
    [SerializeField]
    private float _afterTurnDelay = 2f;
    [SerializeField]
    private float _endGameDelay = 1f;
    /// <summary>
    /// When set, every occupied slot re-challenges its neighbours after each placement, not only
    /// the placed card.
    /// </summary>
    [SerializeField]
    private bool _evaluateAllWhenPlacing;
    /// <summary>
    /// Per-effect stagger: each side effect waits this many seconds times the number of effects
    /// scheduled before it.
    /// </summary>
    [SerializeField]
    private float influenceArrowWaitTime = 0.5f;
    [SerializeField]
    private float influenceCardWaitTime = 1f;
    [SerializeField]
    [Header("Prefabs")]
    private GameObject arrowInfluenceAnim, winInfluenceAnim, failInfluenceAnim;
    public GameObject CardPrefab;
    public GameObject DeckHolderPrefab;
    public GameObject BoardSlotPrefab;
    public GameObject Board;
    /// <summary>
    /// Used to replace the saved deck when it holds fewer than 5 non-zero card ids.
    /// </summary>
    [SerializeField]
    private int[] defaultDeck = new int[5] { 1, 2, 6, 7, 8 };

    public TTEndGame EndGame;
    public BossData BossData;
    public Image BossAvatar;
    public TMPro.TextMeshProUGUI BossName;
    public DoozyUI.UIElement YourTurn;
    public TextMeshProUGUI[] Scores;
    public TTPlayer Deck1, Deck2;
    private DragAndDrop dnd;
    private List<TTPlayer> players = new List<TTPlayer>();

    private bool isPaused=false;
    public bool IsPaused
    {
        get { return isPaused;}
        set { isPaused = value; }
    }

    private int round = 1;
    public bool isDuel => (_victoriesToEnd != 1);

    //-------------------------------------------------------------
    private int elementsInfluencedCount = 0;
    //animated images
    public DoozyUI.UIElement PlayerTurnImage;
    public DoozyUI.UIElement AITurnImage;
    
    private UnityEngine.UI.Button buttonHelp;

    /// <summary>
    /// Inst is assigned here so other components can reach the game before Start runs. The scene
    /// needs an active object named ButtonHelp, or GetComponent is called on null and throws.
    /// </summary>
    private void Awake()
    {
        Inst = this;
        buttonHelp = GameObject.Find("ButtonHelp").GetComponent<UnityEngine.UI.Button>();
    }
    public CardData.CardType GetType(int aType)
    {
        return CardData.types[aType];
    }

    /// <summary>
    /// Player 0 gets pointImage1; any other number gets pointImage2.
    /// </summary>
    public Sprite GetPointImage(int aPlayer)
    {
        if (aPlayer == 0)
        {
            return CardData.pointImage1;
        }
        return CardData.pointImage2;
    }
    private List<CardData.Card> _cards;
    /// <summary>
    /// Draws a random card from _cards and removes it, so no card is drawn twice. Returns null once
    /// the pool is empty. _cards is filled in Start.
    /// </summary>
    public CardData.Card PopCard()
    {
        if (_cards.Count > 0)
        {
            int tRandom = Random.Range(0, _cards.Count);
            CardData.Card tCard = _cards[tRandom];
            _cards.RemoveAt(tRandom);
            return tCard;
        }
        else
        {
            return null;
        }
    }
    public CardData.Card CardById(int id)
    {
        return CardData.CardById(id);
    }
    /// <summary>
    /// The setup runs as a coroutine, yielding a frame between the deck, boss, board and final
    /// steps. Drag-and-drop events are only hooked after the board exists, so no drop can reach
    /// PlaceCard before slot neighbours are linked.
    /// </summary>
    IEnumerator Start()
    {
        // Counts the non-zero ids in the saved deck; with fewer than 5, the default deck is saved
        // in its place.
        if(CGameSave.Inst.ttData.Deck.Where(a=>a!=0).Count() < 5)
        {
            CGameSave.Inst.ttData.Deck = defaultDeck;
            CGameSave.Save();
        }

        _cards = new List<CardData.Card>();
        for (int i = 0; i < CardData.pool.Length; i++)
        {
            _cards.Add(CardData.pool[i]);
        }
        dnd = GetComponent<DragAndDrop>();
        Deck1.Game = this;
        Deck2.Game = this;
        Deck1.playerNum = 0;
        Deck2.playerNum = 1;
        points = new int[2];
        // The human hand comes from saved ids. The bot hand comes from the boss deck with the bot
        // flag set, which hides its cards.
        Deck1.CreateCards(this, CGameSave.Inst.ttData.Deck);
        yield return null;

        BossData.Boss tBoss = BossData.bosses[CGameSave.Inst.ttData.SelectedBoss];
        BossAvatar.sprite = tBoss.profile;
        BossName.text = tBoss.name;
        Deck2.CreateCards(this,tBoss.deck,true);
        yield return null;

        CreateBoard();
        yield return null;

        dnd.OnDrop += OnDrop;
        dnd.OnRelease += OnRelease;
        players.Add(Deck1);
        players.Add(Deck2);
        // The human (player 0) always takes the first turn of a match.
        SetPlayers();

        // On the first play both players are paused and the seen flag is saved. TTTutorialSequence
        // reads the same flag in Awake, which runs before this Start, so the tutorial still shows
        // this time.
        if (!SaveData.Inst.ttGameTutorialSeen)
        {
            IsPaused = true;
            players[currentPlayer].Pause();
            players[otherPlayer].Pause();
            SaveData.Inst.ttGameTutorialSeen = true;
            SaveData.Save();
        }
        for (int i = 0; i < Scores.Length; i++)
        {
            // Score panels appear only in duel mode.
            Scores[i].transform.parent.gameObject.SetActive(_victoriesToEnd != 1);
        }
        SetScores();
        yield return null;
        DataCollection.BossAttempt(CGameSave.Inst.ttData.SelectedBoss);
        LoadingScreen.DoneLoading();
    }

    /// <summary>
    /// The menu is activated first and filled one frame later. Only a yes answer loads the map
    /// scene; no does nothing.
    /// </summary>
    public void Exit()
    {
        _confirmMenu.gameObject.SetActive(true);
        GlobalValues.ExecuteNextFrame(() =>
        {
            _confirmMenu.Show(_confirmCloseText, (bool aState) =>
            {
                if (aState)
                {
                    LoadingScreen.Load("TripleTriad Map");
                }
            }, _confirmYesText, _confirmNoText);
        });
    }

    //_________________________________________________________________
    private int currentPlayer;
    /// <summary>
    /// Alternates between 0 and 1.
    /// </summary>
    private int otherPlayer => (currentPlayer + 1) % 2;
    /// <summary>
    /// Resumes the current player and pauses the other. The plain YourTurn label is used only when
    /// no PlayerTurnImage is assigned, and ended stops it from showing at the end of a match. The
    /// influence counter is reset here as well.
    /// </summary>
    public void PauseAndResumePlayers(bool ended=false)
    {
        players[currentPlayer].Resume();
        players[otherPlayer].Pause();
        //your turn text
        if (PlayerTurnImage==null)
        {
            if (currentPlayer != 0)
            {
                YourTurn.Hide();
            }
            else if(currentPlayer==0 && !ended)
            {
                YourTurn.Show(); 
            }
        }
        
        //animated ui
        elementsInfluencedCount = 0;
        if(PlayerTurnImage != null)
        {
            if(currentPlayer != 0)
            {
                PlayerTurnImage.Hide();
            }
            else
            {
                PlayerTurnImage.Show();
            }
        }
        if (AITurnImage != null)
        {
            if (currentPlayer != 0)
            {
                AITurnImage.Show();
            }
            else
            {
                AITurnImage.Hide();
            }
        }
    }
    private void SetPlayers()
    {
        currentPlayer = 0;
        PauseAndResumePlayers();
    }

    /// <summary>
    /// Treats boardSlots as a row-major grid three slots wide. Example with 9 slots: slot 4 gets up
    /// 1, left 3, right 5 and down 7, while slot 2 gets only left 1 and down 5.
    /// </summary>
    private void CreateBoard()
    {
        for (int i = 0; i < boardSlots.Count; i++) 
        {
            BoardSlot tSlot = boardSlots[i];
            dnd.AddDrop(tSlot.GetComponent<Drop>());

            //[0] up
            //[3] left
            //[1] right
            //[2] down
            if(i > 2)
            {
                tSlot.Adyacent[0] = boardSlots[i-3];
            }
            if(i % 3 != 0)
            {
                tSlot.Adyacent[3] = boardSlots[i - 1];
            }
            if(boardSlots.Count > i+1 && i % 3 != 2)
            {
                tSlot.Adyacent[1] = boardSlots[i + 1];
            }
            if(boardSlots.Count > i+3 && i < 6)
            {
                tSlot.Adyacent[2] = boardSlots[i + 3];
            }
            
        }
    }

    /// <summary>
    /// A released card is put back into the drop it last sat in.
    /// </summary>
    void OnRelease(Drag drag)
    {
        drag.LastDrop.SetDrag(drag);
    }

    /// <summary>
    /// Duel-mode challenge on one side, resolved at once with no delay. An edge, an empty neighbour
    /// or a neighbour with the same owner does nothing. Only a strictly higher value converts the
    /// neighbour, so a tie counts as a failed challenge.
    /// </summary>
    void ConvertDuel(BoardSlot slot, TTCard card, int side)
    {
        
        BoardSlot adyacentSlot = slot.Adyacent[side];
        if(!adyacentSlot)
        {
            return;
        }
        TTCard adyacentCard = adyacentSlot.Card;
        if(!adyacentCard)
        {
            return;
        }
        if(adyacentCard.Owner == card.Owner)
        {
            return;
        }
        //distinto color: gana el más alto
        int inverseSide = (side + 2) % 4;
        if (adyacentCard.Get() < card.Get())
        {
            adyacentCard.Convert(card.Owner);
            InfluenceParticles(winInfluenceAnim, adyacentSlot, side);
        }
        else
        {
            InfluenceParticles(failInfluenceAnim, adyacentSlot,side);
        }
    }

    /// <summary>
    /// Single-game challenge on one side, with animation. StartCoroutine runs this synchronously up
    /// to the first yield, so the delay uses the counter as it stands at the call. A missing
    /// neighbour cancels the increment PlaceCard makes next. Example for a corner slot with no up
    /// or left neighbour: right waits 0, down waits one stagger step, and the counter ends at 2,
    /// the number of real neighbours.
    /// </summary>
    IEnumerator ConvertAdyacent(BoardSlot slot, TTCard card, int side)
    {
        
        BoardSlot adyacentSlot = slot.Adyacent[side];
        if (!adyacentSlot)
        {
            elementsInfluencedCount--;
            yield return null;
        }
        else
        {
            // Realtime waits ignore Time.timeScale.
            yield return new WaitForSecondsRealtime(influenceArrowWaitTime*elementsInfluencedCount);
            InfluenceParticles(arrowInfluenceAnim, adyacentSlot,side);
            TTCard adyacentCard = adyacentSlot.Card;
            if (!adyacentCard)
            {
                yield return null;
            }
            else if (adyacentCard.Owner == card.Owner)
            {
                yield return null;
            }
            else
            {
                //distinto color: gana el más alto
                int inverseSide = (side + 2) % 4;
                // The arrow plays first; the result shows influenceCardWaitTime later. A tie still
                // counts as a failed challenge.
                yield return new WaitForSecondsRealtime(influenceCardWaitTime);
                if (adyacentCard.Get() < card.Get())
                {
                    adyacentCard.Convert(card.Owner);
                    InfluenceParticles(winInfluenceAnim, adyacentSlot, side);
                }
                else
                {
                    InfluenceParticles(failInfluenceAnim, adyacentSlot, side);
                }
            }
        }
            
    }

    /// <summary>
    /// The effect is parented to the slot and turned -90 degrees per side index, so right (1) turns
    /// -90 and left (3) turns -270.
    /// </summary>
    private void InfluenceParticles(GameObject prefab, BoardSlot slot, int side=0)
    {
        var tmp = GameObject.Instantiate(prefab, slot.transform, false);
        tmp.transform.Rotate(0f, 0f, 90f * -side);
    }
    /// <summary>
    /// Called only when the board is full, so every slot holds a card to hide. Drags and the play
    /// count are reset, and the round number goes up.
    /// </summary>
    private void NewRound()
    {
        Debug.Log("new round");
        this.buttonHelp.interactable = true;
        for (int i = 0; i < boardSlots.Count; i++)
        {

            boardSlots[i].Card.Hide(true);
            
        }
        dnd.ResetDrags();
        playedCards = 0;
        round++;
    }
    /// <summary>
    /// Resets both hands, the points and the round. Play resumes one second later with the human's
    /// turn.
    /// </summary>
    public void Restart()
    {
        Debug.Log("restart");
        //clean dragAndDrops

        dnd.ResetDrags();

        playedCards = 0;

        Deck1.Restart();
        Deck2.Restart();
        round = 1;
        points = new int[2];

        for (int i = 0; i < Scores.Length; i++)
        {
            Scores[i].transform.parent.gameObject.SetActive(_victoriesToEnd != 1);
        }

        //avoid errors while reseting
        SetScores();
        YourTurn.Hide();
        GlobalValues.ExecuteAfterTime(()=>
        {
            IsPaused = false;
            //Game setting
            SetPlayers();
        }, 1f);
        
    }

    //____________________________________
    bool CheckUnlockBoss()
    {
        // The next boss and its gift card are unlocked only when the beaten boss is the highest
        // one unlocked so far. Beating an earlier boss changes nothing but still saves.
        Debug.Log("checkunlokboss");
        bool tUnlockedBoss = false;
        BossData.Boss tBoss = BossData.bosses[CGameSave.Inst.ttData.SelectedBoss];
        if(CGameSave.Inst.ttData.SelectedBoss == CGameSave.Inst.ttData.UnlockedBoss)
        {
            CGameSave.Inst.ttData.UnlockedBoss++;
            CGameSave.Save();
            //Unlock card
            CGameSave.Inst.ttData.UnlockedCardIndex[tBoss.cardGift] = true;
            tUnlockedBoss = true;
        }
        if (tUnlockedBoss)
        {
            SaveData.Inst.newCardNotificationSeen = false;
        }
        CGameSave.Save();
        SaveData.Save();
        return tUnlockedBoss;
    }

    /// <summary>
    /// Counts the slots owned by Deck1 and returns 1 for more than half, -1 for fewer, and 0 for
    /// exactly half. With 9 slots the half is 4.5, so 5 gives 1, 4 gives -1, and a tie cannot
    /// happen. Every slot must hold a card.
    /// </summary>
    int CheckVictory()
    {
        int tCount = boardSlots.Sum(slot => slot.Card.Owner == Deck1 ? 1 : 0);
        int tPlayer = 0;
        if (tCount > (boardSlots.Count/2f))
        {
            tPlayer = 1;
        }
        else if (tCount < (boardSlots.Count / 2f))
        {
            tPlayer = -1;
        }
        return tPlayer;
    }
    /// <summary>
    /// In a single game the board majority decides. In a duel the human wins only with strictly
    /// more points, so a points tie is a loss. Only a human win records the victory and checks
    /// unlocks.
    /// </summary>
    IEnumerator End()
    {
        yield return new WaitForSeconds(_endGameDelay);
        BossData.Boss tBoss = BossData.bosses[CGameSave.Inst.ttData.SelectedBoss];
        int tWinnerId = 0;
        bool tUnlock = false;
        if (_victoriesToEnd == 1)
        {
            tWinnerId = CheckVictory();
        }
        else
        {
            if (points[0] > points[1])
                tWinnerId = 1;
        }

        if(tWinnerId == 1)
        {
            DataCollection.BossVictory(CGameSave.Inst.ttData.SelectedBoss);
            tUnlock = CheckUnlockBoss();
        }

        EndGame.gameObject.SetActive(true);
        EndGame.End(tWinnerId == 1, tBoss, CGameSave.Inst.ttData.SelectedBoss, BossData.bosses.Length, tUnlock);
    }
    public void PlaceCard(BoardSlot holder, TTCard card)
    {
        print("PlaceCard");
        this.buttonHelp.interactable = false;
        // Disabling the Drag stops a placed card from being moved again.
        card.GetComponent<Drag>().enabled = false;
        card.GetComponent<Drag>().Log.Add("disabling because placing");
        string debug = "";
        for (int i = 0; i < 4; i++)
        {
            debug += $"{card.Get()} ";
        }

        // Reset before scheduling, so the counter ends as the number of effects this placement
        // queued. That number sizes the turn delays below.
        elementsInfluencedCount = 0;


        if (_evaluateAllWhenPlacing)
        {
            for (int i = 0; i < boardSlots.Count; i++)
            {
                //if there is something there
                TTCard boardCard = boardSlots[i].Card;
                if (boardCard != null)
                {
                    //convert affected card
                    for (int j = 0; j < 4; j++)
                    {
                        // Single games use the animated coroutine; duels convert at once.
                        if (_victoriesToEnd == 1)
                        {
                            StartCoroutine(ConvertAdyacent(boardSlots[i], boardCard, j));
                        }
                        else
                        {
                            ConvertDuel(boardSlots[i], boardCard, j);
                        }
                        elementsInfluencedCount++;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                if (_victoriesToEnd == 1)
                {
                    StartCoroutine(ConvertAdyacent(holder, card, i));
                }
                else
                {
                    ConvertDuel(holder, card, i);
                }
                elementsInfluencedCount++;
            }
        }

        bool tEnded = false;
        //check victory 
        playedCards++;
        // The board is full after one placement per slot.
        if (playedCards >= boardSlots.Count)
        {
            if(_victoriesToEnd != 1)
            {
                int tWinner = CheckVictory();
                if (tWinner > 0)
                {
                    // points[0] is the human's round wins and points[1] the bot's. A drawn round
                    // scores nobody.
                    points[0]++;
                }
                else if (tWinner < 0)
                {
                    points[1]++;
                }
                SetScores();
                // The match also ends when the round number reaches _roundsToEnd, whatever the
                // score.
                if (points[0] >= _victoriesToEnd || points[1] >= _victoriesToEnd || round==_roundsToEnd)
                {
                    tEnded = true;
                    GlobalValues.ExecuteAfterTime(() =>
                    {
                        StartCoroutine(End());
                        IsPaused = true;
                        players[currentPlayer].Pause();
                        players[otherPlayer].Pause();
                    }, _afterTurnDelay + influenceArrowWaitTime * elementsInfluencedCount);

                }
                else
                {
                    // The round winner starts the next round; after a draw the turn simply
                    // alternates.
                    if (tWinner > 0)
                    {
                        currentPlayer = 0;
                    }
                    else if(tWinner < 0)
                    {
                        currentPlayer = 1;
                    }
                    else
                    {
                        currentPlayer = otherPlayer;
                    }
                    GlobalValues.ExecuteAfterTime(NewRound, _afterTurnDelay + influenceArrowWaitTime * elementsInfluencedCount);
                }
            }
            else
            {
                tEnded = true;
                GlobalValues.ExecuteAfterTime(() =>
                {
                    StartCoroutine(End());
                    IsPaused = true;
                    players[currentPlayer].Pause();
                    players[otherPlayer].Pause();
                }, _afterTurnDelay + influenceArrowWaitTime*elementsInfluencedCount);
                
            }
        }

        // In a single game the turn always flips, even on the last card, with tEnded keeping the
        // turn label hidden. In a duel it flips only while the board still has room; a finished
        // round keeps the currentPlayer set above.
        if (_victoriesToEnd == 1 || (playedCards < boardSlots.Count && _victoriesToEnd!=1))
        {
            currentPlayer = otherPlayer;
            // The bot is resumed at once because its Play coroutine adds its own wait.
            if (currentPlayer == 0) // if is player, add delay so the card can be seen
            {
                GlobalValues.ExecuteAfterTime(() => 
                {
                    PauseAndResumePlayers(tEnded);
                }, _afterTurnDelay + influenceArrowWaitTime * elementsInfluencedCount);
                
            }
            else
            {
                
                PauseAndResumePlayers(tEnded);
            }
        }
        else
        {
            PauseAndResumePlayers(tEnded);
        }
    }
    private int[] points;
    /// <summary>
    /// Scores must have no more entries than points, which has 2.
    /// </summary>
    private void SetScores()
    {
        for (int i = 0; i < Scores.Length; i++)
        {
            Scores[i].text = points[i].ToString();
        }
    }
    private int playedCards;
    /// <summary>
    /// Drops on anything but a BoardSlot, such as hand holders, are ignored.
    /// </summary>
    void OnDrop(Drag drag, Drop drop)
    {
        BoardSlot slot = drop.GetComponent<BoardSlot>();
        if(!slot)
        {
            return;
        }
        TTCard card = drag.GetComponent<TTCard>();
        PlaceCard(slot, card);
    }
    public static TTGame Inst{get; private set;}
}
