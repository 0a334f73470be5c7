/*
 * Drives the visuals of one card: its image, an owner-coloured background, the per-side counter
 * pips, the face-up or hidden state, the glow, and the ownership flip. Awake gathers the child
 * Images of the four counter groups into _counters, indexed by TOP, RIGHT, BOTTOM and LEFT. Set
 * and SetBackground read _counters, so Awake must run before SetData. SetData stores the card,
 * shows value pips on every side and chooses the background from the owner's playerNum. Convert
 * changes Owner and then either repaints at once or turns the card while repainting it at the
 * midpoint.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class TTCard : MonoBehaviour
{
    [SerializeField] private Image _background;
    [SerializeField] private Image _cardImage;
    
    [SerializeField] private GameObject _topCounters;
    [SerializeField] private GameObject _rightCounters;
    [SerializeField] private GameObject _leftCounters;
    [SerializeField] private GameObject _bottomCounters;
    
    public Image HiddenSide;
    public GameObject Front;
    public TTPlayer Owner;
    public Drop OriginalHolder;

    /// <summary>
    /// These side constants index the _counters array that Awake builds.
    /// </summary>
    public const int TOP = 0;
    public const int RIGHT = 1;
    public const int BOTTOM = 2;
    public const int LEFT = 3;
    
    private int value;
    private CardData.Card _card;
    private CardData.CardType _type;
    
    public GameObject GlowEffect;

    private Animator anim;

    /// <summary>
    /// This jagged array holds one array of pip images per side, in child order.
    /// </summary>
    private Image[][] _counters;
    
    public void SetData(CardData.Card aCard, bool isNew = false)
    {
        _card = aCard;
        _type = _card.cardType;
        _cardImage.sprite = _card.image;
        if (isNew)
        {
            // isNew only sets the flag and never clears it, so a card that is already new stays
            // new until Glow runs.
            _card.newCard = true;
        }
        Set(_card.value);
        SetBackground();
        if(_card.newCard)
        {
            // The "new" animation keeps playing until Glow clears the flag and fires "reset".
            anim.SetTrigger("new");
        }
    }

    public void Glow()
    {
        GlowEffect.SetActive(true);
        if (_card.newCard)
        {
            _card.newCard = false;
            anim.SetTrigger("reset");
        }
    }

    public void UnGlow()
    {
        GlowEffect.SetActive(false);
    }

    /// <summary>
    /// When value is true the face is shown and the hidden side is hidden. When value is false the
    /// hidden side is shown, unless invisible is true, in which case nothing is visible.
    /// </summary>
    private void SetVisible(bool value, bool invisible)
    {
        if (!invisible)
            HiddenSide.gameObject.SetActive(!value);
        else HiddenSide.gameObject.SetActive(false);
        _background.gameObject.SetActive(value);
        _leftCounters.gameObject.SetActive(value);
        _rightCounters.gameObject.SetActive(value);
        _topCounters.gameObject.SetActive(value);
        _cardImage.gameObject.SetActive(value);
        _bottomCounters.gameObject.SetActive(value);
    }
    
    public void Hide(bool invisible = false)
    {
        SetVisible(false, invisible);
    }

    public void Reveal()
    {
        SetVisible(true, false);
    }


    /// <summary>
    /// The same value applies to all four sides. With value 3 and five pips per side, pips 0 to 2
    /// turn on and pips 3 to 4 turn off in each group. The value must not exceed any side's pip
    /// count.
    /// </summary>
    public void Set(int value)
    {
        this.value = value;

        foreach (Image[] card in _counters)
        {
            for (int i = 0; i < value; i++)
            {
                card[i].gameObject.SetActive(true);
            }
            for (int i = value; i < card.Length; i++)
            {
                card[i].gameObject.SetActive(false);
            }
        }
    }

    public int Get()
    {
        return this.value;
    }

    public void Awake()
    {
        anim = GetComponent<Animator>();

        _counters = new Image[4][];

        _counters[TOP] = _topCounters.GetComponentsInChildren<Image>();
        _counters[RIGHT] = _rightCounters.GetComponentsInChildren<Image>();
        _counters[BOTTOM] = _bottomCounters.GetComponentsInChildren<Image>();
        _counters[LEFT] = _leftCounters.GetComponentsInChildren<Image>();
    }

    public void SetBackground()
    {
        int index = 0;
        // A card with no Owner uses index 0 and gets the player 1 look.
        if (Owner != null)
        {
            index = Owner.playerNum;
        }

        if (index == 0)
            _background.sprite = _type.player1;
        else
            _background.sprite = _type.player2;
        

        // Without a TTGame instance only the background changes, and the pips keep their current
        // sprite.
        if(TTGame.Inst == null)
        {
            return;
        }
        Sprite pointImage = TTGame.Inst.GetPointImage(index);
        for (int i = 0; i < _counters.Length; i++)
        {
            foreach (Image count in _counters[i])
            {
                count.sprite = pointImage;
            }
        }
    }

    public void Convert(TTPlayer player, bool animate = false)
    {
        Owner = player;
        if(!animate)
        {
            SetBackground();
        }
        if (animate)
        {
            ConvertAnimation();
        }
    }

    /// <summary>
    /// This runs when the first tween completes, at 90 degrees, when the face is edge-on and the
    /// background swap is hard to see. The turns add up to 90 + 180 + 90 = 360 degrees, so the card
    /// ends in its starting orientation with the new background.
    /// </summary>
    void OnMidRotation()
    {
        SetBackground();
        transform.Rotate(new Vector3(0, 180, 0));
        iTween.RotateAdd(gameObject, iTween.Hash("y", 90, "time", 0.2, "name", "SideWays", "easetype", iTween.EaseType.easeInQuad));
    }

    void ConvertAnimation()
    {
        // iTween calls OnMidRotation by name on this gameObject once the 0.2 second quarter turn
        // finishes.
        iTween.RotateAdd(gameObject, iTween.Hash("y", 90,  "time", 0.2, "name", "SideWays", "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnMidRotation", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Passing true plays the shake animation, and passing false returns it to the reset state.
    /// </summary>
    public void Shake(bool aBool)
    {
        if(aBool)
        {
            anim.SetTrigger("shake");
        }
        else
        {
            anim.SetTrigger("reset");
        }
    }
}
