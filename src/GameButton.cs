/*
 * Sets up one entry in the list of a unit's games. Load shows the game's display name, fills star
 * images from the saved score for that game in the current unit, records the game index, picks an
 * icon from the game's type string, and hooks the click. Clicking defers to
 * GlobalValues.ExecuteNextFrame, which stores the index as the current game, sets loadGames so the
 * activity loads the shared game data rather than its backup, and opens the activity scene for
 * that game's type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField]
    private Image[] _stars;
    [SerializeField]
    private Sprite _emptyStar;
    [SerializeField]
    private Sprite _wholeStar;
    [SerializeField]
    private Image _gameIcon;
    /// <summary>
    /// Index of this game within the current unit, used as the current game on click.
    /// </summary>
    private int _game;
    [SerializeField]
    private GameObject LoadingAnimation;


    [Header("Game specific")]
    [SerializeField]
    private Sprite icoMemory;
    [SerializeField]
    private Sprite icoWordsearch;
    [SerializeField]
    private Sprite icoDragNDrop;
    [SerializeField]
    private Sprite icoTrueFalse;
    [SerializeField]
    private Sprite icoCategory;
    [SerializeField]
    private Sprite icoMultipleChoice;
    [SerializeField]
    private Sprite icoBalloons;
    [SerializeField]
    private Sprite icoPuzzle;
    [SerializeField]
    private Sprite icoCatgame;

    public void Load(CCourse.Game aGame, int aIndex)
    {
        string gameName = GlobalValues.GetGameName(aGame.type);
        int starCount = CGameSave.Inst.GameScore(GlobalValues.currentUnit.id, GlobalValues.currentUnit.games[aIndex].id);
        // Caps the stars at the number of star images: a saved score of 5 with 3 images shows 3
        // full stars.
        starCount = Mathf.Min(starCount, _stars.Length);

        // The first starCount images are full and the rest empty, so every image is reset on each
        // Load.
        for (int i = 0; i < starCount; i++)
        {
            _stars[i].sprite = _wholeStar;
        }
        for (int i = starCount; i < _stars.Length; i++)
        {
            _stars[i].sprite = _emptyStar;
        }
        _text.text = gameName;
        _game = aIndex;

        // The click handler is attached only when a Button sits on the same object.
        var btn = GetComponent<Button>();
        if( btn != null )
        {
            btn.onClick.AddListener (OnClick);
        }

        if (_gameIcon != null)
        {
            // Several type strings share one icon, "fill" uses the word-search icon, and an
            // unknown type keeps whatever sprite is already set.
            switch (aGame.type)
            {
                case "truefalse":
                    _gameIcon.sprite = icoTrueFalse;
                    break;
                case "fill":
                    _gameIcon.sprite = icoWordsearch;
                    break;
                case "draganddrop":
                case "dnd1":
                case "dnd2":
                    _gameIcon.sprite = icoDragNDrop;
                    break;
                case "multiplechoice":
                case "multiplechoice2":
                    _gameIcon.sprite = icoMultipleChoice;
                    break;
                case "balloons":
                    _gameIcon.sprite = icoBalloons;
                    break;
                case "cat":
                    _gameIcon.sprite = icoCatgame;
                    break;
                case "puzzle":
                    _gameIcon.sprite = icoPuzzle;
                    break;
                case "memory":
                    _gameIcon.sprite = icoMemory;
                    break;
                default:
                    break;
            }
        }
    }

    void OnClick ()
    {
        GlobalValues.ExecuteNextFrame (() =>
        {
            GlobalValues.currentGame = _game;
            // The scene change happens only when the stored index is within the game count.
            if( GlobalValues.currentGame < GlobalValues.GamesLength )
            {
                GlobalValues.loadGames = true;
                ScenesManagement.Instance.GoToActivity(GlobalValues.GameData.type);
            }
        }, 1);
    }

    void OnLoadActivityStarts ()
    {
        ScenesManagement.Instance.GoToActivity(GlobalValues.GameData.type);
    }
}
