/*
 * An answer button that shows its text and sends itself, carrying its answer index in Value, to
 * the puzzle manager's TryOption.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PuzzleOption : MonoBehaviour
{
    public int Value { get => index; set => index = value; }

    private int index;

    [SerializeField] TextMeshProUGUI text;

    public void SetText(string text)
    {
        this.text.text = text;
    }

    public void TryOption()
    {
        PuzzleGameManager.Game.TryOption(this);
    }
}
