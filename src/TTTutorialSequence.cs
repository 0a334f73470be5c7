/*
 * Shows or hides a tutorial object when the scene loads. In deck mode it shows only the first time
 * and saves that. In game mode it only reads ttGameTutorialSeen, which TTGame.Start sets after
 * this Awake. Start also forces the tutorial on when an assigned hasBeenPlayed is still false.
 */
using UnityEngine;

public class TTTutorialSequence : MonoBehaviour
{
    [SerializeField][Tooltip("Otherwise it's game sequence")]
    private bool _deckSequence;
    [SerializeField]
    private GameObject _tutorial;
    [Header("One Time Tutorial")]
    public BoolVariable hasBeenPlayed;
    void Awake()
    {
        if (_deckSequence)
        {
            if (!SaveData.Inst.deckTutorialSeen)
            {
                _tutorial.SetActive(true);
                SaveData.Inst.deckTutorialSeen = true;
                SaveData.Save();
            }
            else 
            {
                _tutorial.SetActive(false); 
            }
        }
        else
        {
            //this one is handled in TTGame.Start()
            if (!SaveData.Inst.ttGameTutorialSeen)
            {
                _tutorial.SetActive(true);
            }
            else
            {
                _tutorial.SetActive(false);
            }
        }
    }

    void Start()
    {
        if (hasBeenPlayed != null && !hasBeenPlayed.Value)
        {
            _tutorial.SetActive(true);
            hasBeenPlayed.ChangeState(true, true);
        }
    }
}
