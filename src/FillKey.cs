/*
 * An on-screen keyboard key for FillGame. Clicking an enabled key while the game is running
 * disables it, blanks and greys it, and asks the game to place it in the next empty slot. Assign
 * does the same for clue placements into a given slot, and Restore re-enables the key when its
 * slot is cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class FillKey : MonoBehaviour
{
	[NonSerialized]
	public FillGame Game;

    public TextMeshProUGUI Text;
    public Image background;
    public Color inactiveColor;

    [SerializeField]
    private AudioEvent _onClickAudio;

    string letter = "";
    Color activeColor;
    public string Letter
    {
        get
        {
            return letter;
        }
        set
        {
            letter = value;
            Text.text = value;
        }
    }

    /// <summary>
    /// Cleared when the key is placed into a slot; Restore sets it again.
    /// </summary>
    public bool Enabled { get; private set; }

    public void Restore ()
    {
        Enabled = true;
        Text.text = letter;
        background.color = activeColor;
    }

    /// <summary>
    /// The background colour at start is kept so Restore can undo the inactive colour.
    /// </summary>
    private void Start()
    {
        Enabled = true;
        activeColor = background.color;
    }

    public void OnClick()
    {
        // Already-used keys and clicks during the end-of-word pause are ignored.
        if (!Enabled || Game.Stopped ())
        {
            return;
        }
        Enabled = false;

        // Only the label is blanked; Letter keeps its value so the slot can read it and Restore
        // can show it again.
        Text.text = "";
        Game.KeyClicked (this);
        background.color = inactiveColor;
        RhoTools.Audio.AudioManager.PlayFX(_onClickAudio, false);
    }

    public void Assign (FillLetter aLetter, bool fromHint = false)
    {
        if( !Enabled )
            return;

        Enabled = false;

        Text.text = "";
        background.color = inactiveColor;

        aLetter.AssignKey (this, fromHint);
    }
}
