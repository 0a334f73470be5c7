/*
 * An answer slot for one letter of the word. It shows the letter of its assigned key and counts as
 * empty when no key is assigned. Clicking it returns the key to the keyboard unless a clue placed
 * it, and every change updates the highlight of the next slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FillLetter : MonoBehaviour
{
	public FillGame Game;
    public TextMeshProUGUI Text;

    public Image background;

    /// <summary>
    /// Set when a clue filled the slot, so the player cannot remove that letter.
    /// </summary>
    bool locked;

    public FillKey AssignedKey { get; private set; }

    public bool Empty
    {
        get
        {
            return !AssignedKey;
        }
    }

    public void AssignKey (FillKey key, bool fromHint = false)
    {
        AssignedKey = key;
        Text.text = key.Letter;
        locked = fromHint;
        background.gameObject.SetActive (false);
		Game.CheckNextActiveSlot();
    }

    public void OnClick()
    {
        if( !locked )
        {
            Clear ();
        }
    }

    /// <summary>
    /// Ignored while the game is stopped, so answers stay fixed during the feedback pause.
    /// </summary>
    public void Clear ()
    {
        if (Empty || Game.Stopped())
            return;
        Text.text = "";
        AssignedKey.Restore ();
        AssignedKey = null;
        Game.CheckNextActiveSlot ();
    }
}
