/*
 * A quiz answer that holds its text and whether it is the right one. Clicks are forwarded to
 * CatGameManager.Game.TryOption. Correct and Wrong spawn the matching particle effect over it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CatGameOption : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI _text;
    [SerializeField]
    GameObject particleCorrect;
    [SerializeField]
    GameObject particleWrong;
    [SerializeField]
    float particlePosition = -1f;

    bool correct;

    public void SetText(string text, bool correct)
    {
        _text.text = text;
        this.correct = correct;
    }

    public void Click()
    {
        CatGameManager.Game.TryOption(this);
    }

    public bool IsCorrect() { return correct; }

    public void Correct()
    {
        // Keeps the option's x and y but places the effect at the fixed depth particlePosition.
        Vector3 spawnPos = new Vector3(transform.position.x, transform.position.y, particlePosition);
        Instantiate(particleCorrect, spawnPos, Quaternion.identity);
    }

    public void Wrong()
    {
        Vector3 spawnPos = new Vector3(transform.position.x, transform.position.y, particlePosition);
        Instantiate(particleWrong, spawnPos, Quaternion.identity);
    }
}
