/*
 * Holds one side's hand and runs its turns. CreateCards builds a card and a hand holder for each
 * deck entry, registers them with DragAndDrop and hides the bot's cards. When deck is null, it
 * uses handSize cards drawn from TTGame.PopCard instead. Resume lets a human drag unplaced cards,
 * or starts the bot's Play coroutine. Play scores every free slot for every hand card, animates
 * the best card with iTween and calls TTGame.PlaceCard when the animation completes. Pause
 * disables all drags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Edu;
using System.Linq;
using TMPro;
using UnityEngine.UI;
using CollectionExtensions;

public class TTPlayer : MonoBehaviour
{
    public int playerNum;
    public Color Color;
    public TextMeshProUGUI TurnText;
    public string PlayerName;
    public TextMeshProUGUI PlayerNameText;
    public GameObject CardPanel;
    private List<Drag> drags=new List<Drag>();
    private bool bot;
    private List<Drag> randomDrags;
    public TTGame Game;

    
    private UnityEngine.UI.Button buttonHelp;


    private void Awake()
    {
        buttonHelp = GameObject.Find("ButtonHelp").GetComponent<UnityEngine.UI.Button>();
    }
    //------------------------------
    public void CreateCards(TTGame game, int[] deck=null, bool bot=false)
    {
        this.bot = bot;
        DragAndDrop dnd = game.GetComponent<DragAndDrop>();
        // Counts the positive ids, then reads that many entries from the start of deck. Example:
        // {1, 2, 6, 7, 8} gives 5 cards.
        int tLength = deck!= null? deck.Count(c => c > 0) : game.handSize;

        for (int i = 0; i < tLength; i++)
        {
            
            
            var cardObject = GameObject.Instantiate(game.CardPrefab);
            Drag drag = cardObject.GetComponent<Drag>();
            drags.Add(drag);
            TTCard card = cardObject.GetComponent<TTCard>();
            GameObject cardHolder = GameObject.Instantiate(game.DeckHolderPrefab);
            Drop onDropDrag = cardHolder.GetComponent<Drop>();
            card.OriginalHolder = onDropDrag;
            CardData.Card tCardData = deck!=null ? game.CardById(deck[i]) : game.PopCard();
            if(bot)
                tCardData.newCard = false;
            card.SetData(tCardData);
            card.Convert(this,false);
            cardHolder.transform.SetParent(CardPanel.transform,false);
            // The hand holder takes the drag first; the card's rect is then stretched to fill the
            // holder.
            onDropDrag.SetDrag(drag);
            RectTransform tRect = cardObject.transform as RectTransform;
            tRect.SetParent(cardHolder.transform, false);
            tRect.anchorMin = Vector2.zero;
            tRect.anchorMax = Vector2.one;
            tRect.offsetMin = Vector2.zero;
            tRect.offsetMax = Vector2.zero;
            dnd.AddDrag(drag);
            if(bot)
                card.Hide(false);
        }
        // The bot picks from this shuffled copy and removes cards as it plays them.
        randomDrags = new List<Drag>(drags.Shuffle());

        PlayerNameText.text = PlayerName;

    }
    /// <summary>
    /// Puts every card back under this player's ownership in its original holder, reshuffling the
    /// bot's order. Human cards are shown and bot cards hidden.
    /// </summary>
    public void Restart()
    {
        randomDrags = new List<Drag>(drags.Shuffle());
        foreach (var drag in drags)
        {
            TTCard card = drag.GetComponent<TTCard>();
            card.Convert(this,false);
            card.OriginalHolder.SetDrag(drag);
            if (!bot)
            {
                card.Reveal();
            }
            else
            {
                card.Hide(false);
            }
        }
    }

    //__________________________________
    //AI
    private int GetSideDifference(BoardSlot slot, TTCard card, int side)
    {
        // Positive only when this card beats an enemy neighbour. Edges, empty slots and own cards
        // give 0.
        BoardSlot adyacentSlot = slot.Adyacent[side];
        if (!adyacentSlot)
        {
            //out of board convertion ( always zero)
            return 0;
        }
        TTCard adyacentCard = adyacentSlot.Card;
        if (!adyacentCard)
        {
            //nothing to convert
            return 0;
        }
        if (adyacentCard.Owner == this)
        {
            //same owner
            return 0;
        }

        //distinto color: gana el más alto
        int inverseSide = (side + 2) % 4;
        return card.Get() - adyacentCard.Get();
    }
    struct Move
    {
        public BoardSlot slot;
        public TTCard card;
        public float score;
    }

    /// <summary>
    /// Each winning side adds 4 / difference, so narrow wins score more (difference 1 gives 4,
    /// difference 4 gives 1). Every winning side after the first adds 4 more. Example: differences
    /// 1 and 2 give 4 + 2 + 4 = 10.
    /// </summary>
    Move EvaluateMove(BoardSlot slot, TTCard card)
    {
        Move move = new Move();
        move.slot = slot;
        move.card = card;
        move.score = 0f;
        bool oldVictimSideCover = false;
        for (int i = 0; i < 4; i++)
        {
            int tDifference = GetSideDifference(slot, card,i);
            if (tDifference > 0)
            {
                move.score += 4f / tDifference;
                if (oldVictimSideCover)
                    move.score += 4f;
                oldVictimSideCover = true;
            }
            
        }
        return move;
    }
    IEnumerator Play()
    {
        // The min and max are equal ints, so the wait is always 5 seconds. If the game is paused
        // by then, the turn is skipped.
        yield return new WaitForSeconds(Random.Range(5, 5));
        if (!Game.IsPaused)
        {
            List<Move> moves = new List<Move>();

            //if not posible moves, just pass turn
            while (moves.Count == 0)
            {
                foreach (var d in randomDrags)
                {
                    TTCard card = d.GetComponent<TTCard>();

                    if (Game.isDuel)
                    {
                        Debug.Log("DUEL AI");
                        Debug.Log($"[0] is empty {Game.boardSlots[0].Card == null}");
                        Debug.Log($"[1] is empty {Game.boardSlots[1].Card == null}");
                        // In a duel, slot 1 is evaluated an extra time per card when empty, so it
                        // can appear twice in the list.
                        BoardSlot slotD = Game.boardSlots[1];
                        if (slotD.Card == null)
                        {
                            moves.Add(EvaluateMove(slotD, card));
                        }
                    }
                    foreach (var s in Game.boardSlots)
                    {
                        if (s.Card == null)
                        {
                            //only holes are posible moves
                            moves.Add(EvaluateMove(s, card));
                        }
                    }


                }
                Debug.Log($"posible moves: {moves.Count}");
                if (moves.Count == 0)
                {
                    Debug.Log("AI is waiting for available moves... ");
                    yield return new WaitForSeconds(0.25f);
                }
            }
            // Sorted ascending by score, so the last move has the highest score.
            moves.Sort((a, b) => a.score.CompareTo(b.score));
            Move tMove = moves.Last();
            Drag drag = tMove.card.GetComponent<Drag>();
            randomDrags.Remove(drag);
            
            AnimateCardToDestination(tMove);

            tMove.card.Reveal();
        }
    }

    /// <summary>
    /// iTween calls this by name on this gameObject and passes the Move. The slot takes the drag
    /// before PlaceCard so the board sees the card there.
    /// </summary>
    private void MoveCardToSlotComplete(Move move)
    {
        //Remove card from hand
        move.slot.GetComponent<Drop>().SetDrag(move.card.GetComponent<Drag>());
        Game.PlaceCard(move.slot, move.card);
        
    }

    private void AnimateCardToDestination(Move move)
    {
        var hash = new Hashtable();
        hash["position"] = move.slot.transform.position;
        // The card moves in 0.2 seconds.
        hash["time"] = 0.2;
        hash["easetype"] = iTween.EaseType.easeInOutQuad;
        hash["oncomplete"] = "MoveCardToSlotComplete";
        hash["oncompletetarget"] = gameObject;
        hash["oncompleteparams"] = move;

        iTween.MoveTo(move.card.gameObject, hash);
    }


    //-Control
    public void Resume()
    {
        // For a human, only cards not resting in a BoardSlot become draggable again. For the bot,
        // Play starts instead.
        if (!bot)
        {
            
            //set draggables component
            foreach (var drag in drags)
            {
                Drop lastDrop = drag.LastDrop;
                if (!lastDrop || lastDrop.CurrentDrag != drag || !lastDrop.GetComponent<BoardSlot>())
                {
                    drag.enabled = true;
                }
            }

            // Looked up again if the reference from Awake is missing.
            if(buttonHelp==null)
                buttonHelp = GameObject.Find("ButtonHelp").GetComponent<UnityEngine.UI.Button>();
            this.buttonHelp.interactable = true;

        }
        else
        {
            //for delay purposes
            StartCoroutine(Play());
        }

        TurnText.text = "Tu Turno";
    }

    /// <summary>
    /// Blanks the turn label and stops all of this player's cards from being dragged.
    /// </summary>
    public void Pause()
    {
        TurnText.text = " ";
        foreach (var drag in drags)
        {
            drag.enabled = false;
        }
    }

    
}
