/*
 * Shows one boss entry in a boss selection list and decides whether it can be played. SetData
 * fills in the picture and name, and keeps the particle only on the boss whose index equals the
 * saved UnlockedBoss. It locks every boss past that index by tinting its picture and hiding its
 * name label. OnPlayClick then either shows the locked notice for three seconds, or counts the
 * filled deck slots and passes the stored index to Handler when there are at least five. SetData
 * must run before OnPlayClick so that index and locked are set, and Handler is assigned from
 * outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DoozyUI;
using System.Linq;

/// <summary>
/// Manages the visual side of each boss profile  
/// </summary>
public class TTBossProfile : MonoBehaviour
{
    [SerializeField] [TextArea] string lockedString = "¡Debes ganarle al jefe anterior!";
    [SerializeField] [TextArea] string cantPlayString = "¡Tu mazo debe contener 5 cartas!";
    [NonSerialized] public TTBossSelectorHandler Handler;
    public UIElement cantPlay;
    public TextMeshProUGUI Name;
    public Image ProfilePicture;
    private int index;

    [SerializeField] private Color lockedColor;
    [SerializeField] private TextMeshProUGUI notificationText;
    [SerializeField] private GameObject nameLabel;
    [SerializeField] private GameObject particle;
    private bool locked;
    

    // Start is called before the first frame update
    void Start()
    {

    }

    public void SetData(BossData.Boss data, int index)
    {
        ProfilePicture.sprite = data.profile;
        Name.text = data.name;
        this.index = index;

        // With UnlockedBoss 2, boss 2 keeps its particle while bosses 0, 1 and 3 switch it off.
        if (index != CGameSave.Inst.ttData.UnlockedBoss)
        {
            particle.SetActive(false);
        }

        // Bosses at or below UnlockedBoss are playable; with UnlockedBoss 2, index 3 and above are
        // locked.
        if (index > CGameSave.Inst.ttData.UnlockedBoss)
        {
            //Not unlocked yet
            SetLocked();
            return;
        }
        locked = false;
    }

    private void SetLocked()
    {
        locked = true;
        ProfilePicture.color = lockedColor;
        nameLabel.SetActive(false);
    }

    IEnumerator showCantPlay(string text)
    {
        notificationText.text = text;
        cantPlay.Show();
        yield return new WaitForSeconds(3f);
        cantPlay.Hide();
    }

    public void OnPlayClick()
    {
        if (locked)
        {
            // The isVisible check stops a second coroutine from starting while the notice is up,
            // so two three-second timers cannot overlap.
            if (!cantPlay.isVisible)
            {
                StartCoroutine(showCantPlay(lockedString));
            }
        }
        else
        {
            GlobalValues.ExecuteNextFrame(() =>
            {
                // A zero entry counts as an empty deck slot, so a deck of {3,0,7,1,4,9} counts 5
                // cards and may play.
                int amountCards = CGameSave.Inst.ttData.Deck.Where(a => a != 0).Count();
                if (amountCards >= 5)
                {
                    Handler.OnPlayClick(index);
                }
                else
                {
                    if (!cantPlay.isVisible)
                    {
                        StartCoroutine(showCantPlay(cantPlayString));
                    }
                }
            }, 1);
        }
    }
}
