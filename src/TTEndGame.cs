/*
 * Builds the end screen after a match. End shows the sign and UIManager panels for a win, a loss
 * or a final-boss win, and clamps the boss index. On a win it gives the chosen island image's
 * material two textures from IslandVersions, picked by how far the player has come through the
 * bosses. When unlock is true, it spawns the boss's gift card in a holder where it cannot be
 * dragged, and fades the material's _Alpha in after half a second. Otherwise it shows the
 * repeat-win text and hides the card holders. The remaining methods are button handlers that
 * restart the match, load the map or deck scene, or go back to the main menu.
 */
using DG.Tweening;
using DoozyUI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Manages the visual side of the End Screen that appears when someone wins/losses the game 
/// </summary>
public class TTEndGame : MonoBehaviour
{
    public TTGame Game;
    [SerializeField] [TextArea] string winAgainString = "<b>¡Buen trabajo!</b>\n¡Venciste al Rey nuevamente!";
    public TextMeshProUGUI WinText;
    public TextMeshProUGUI FinalText;
    public GameObject WinSign;
    public GameObject LoseSign;
    public GameObject FinalSign;
    public GameObject WinCardsButton;
    public RectTransform CardHolder;
    public RectTransform FinalCardHolder;
    public GameObject RetryButton;
    public Image IslandTop;
    public Image IslandFinal;
    public Sprite[] IslandVersions;

    private Image currentIsland;

    // Start is called before the first frame update
    public void Start()
    {
        WinSign.SetActive(false);
        LoseSign.SetActive(false);
        FinalSign.SetActive(false);
        WinCardsButton.SetActive(false);
    }

    IEnumerator StartCrossFade()
    {
        yield return new WaitForSeconds(.5f);
        // The getter always returns 0, and the setter writes each step into _Alpha, so the value
        // runs from 0 to 1 over four seconds.
        DOTween.To(() => 0f, a => currentIsland.material.SetFloat("_Alpha", a), 1f, 4f);
    }

    public void End(bool win, BossData.Boss boss, int bossIndex, int totalBosses, bool unlock)
    {
        LoseSign.SetActive(!win);
        // The win-cards button appears only on a loss.
        WinCardsButton.SetActive(!win);
        UIManager.ShowUiElement("TTEndGame");

        // An index past the last boss is clamped, so with totalBosses 5 a bossIndex of 7 becomes 4
        // and final is true.
        if(bossIndex > totalBosses - 1)
        {
            bossIndex = totalBosses - 1;
        }
        bool final = bossIndex >= totalBosses - 1;

        if (win)
        {
            if(final)
            {
                WinSign.SetActive(false);
                FinalSign.SetActive(true);
                currentIsland = IslandFinal;
                UIManager.ShowUiElement("EndGameFinal");
                final = true;
            }
            else
            {
                WinSign.SetActive(true);
                FinalSign.SetActive(false);
                currentIsland = IslandTop;
                UIManager.ShowUiElement("EndGameVictory");
            }
        }
        else
        {
            UIManager.ShowUiElement("EndGameDefeat");
        }

        UIManager.ShowUiElement("EndGameButtons");

        // The retry button is shown only after a loss.
        RetryButton.SetActive(!win);

        // currentIsland is set only in the win branch above, so all of the island work stays
        // inside this check.
        if (win)
        {
            // With bossIndex 2, totalBosses 5 and 4 versions, 2/5*4 = 1.6 floors to 1 and the next
            // index is 2. For the last boss, 4/5*4 = 3.2 gives 3 and a next index of 4.
            int index = Mathf.FloorToInt((bossIndex / (float)totalBosses) * IslandVersions.Length);
            int nextIndex = Mathf.Clamp(index + 1,0, IslandVersions.Length);
            currentIsland.material.SetTexture("_MainTex", IslandVersions[index].texture);
            // nextIndex can equal the array length, as in the last-boss case, and then the second
            // texture reuses the first.
            if (nextIndex < IslandVersions.Length)
            {
                currentIsland.material.SetTexture("_SecondTex", IslandVersions[nextIndex].texture);
            }
            else
            {
                currentIsland.material.SetTexture("_SecondTex", IslandVersions[index].texture);
            }
            if (unlock)
            {
                TTCard card = Instantiate(Game.CardPrefab).GetComponent<TTCard>();
                RectTransform rect = card.GetComponent<RectTransform>();
                rect.anchorMin = Vector3.zero;
                rect.anchorMax = Vector3.one;
                rect.offsetMin = Vector3.zero;
                rect.offsetMax = Vector3.one;
                // First throws InvalidOperationException if no card in the pool has an id equal to
                // boss.cardGift.
                card.SetData(Game.CardData.pool.First(c => c.id == boss.cardGift), true);

                // FinalCardHolder may be unassigned, and in that case even the final gift goes to
                // CardHolder.
                if (final && FinalCardHolder != null)
                {
                    card.transform.SetParent(FinalCardHolder, false);
                }
                else
                {
                    card.transform.SetParent(CardHolder, false);
                }

                card.GetComponent<Canvas>().sortingOrder = 13;
                card.GetComponentInChildren<Drag>().enabled = false;

                // _Alpha starts at 0 so the island begins hidden until the delayed fade runs.
                currentIsland.material.SetFloat("_Alpha", 0f);

                StartCoroutine(StartCrossFade());
            }
            else
            {
                WinText.text = winAgainString;
                FinalText.text = winAgainString;

                CardHolder.gameObject.SetActive(false);
                if (FinalCardHolder != null)
                {
                    FinalCardHolder.gameObject.SetActive(false);
                }

                // With no new card, the island shows fully at once and is moved to x = 0, keeping
                // its y and z.
                currentIsland.material.SetFloat("_Alpha", 1f);
                currentIsland.rectTransform.position = new Vector3(0, currentIsland.rectTransform.position.y, currentIsland.rectTransform.position.z);
            }
        }
    }

    /// <summary>
    /// Restarts the match through Game and then hides every end-screen panel.
    /// </summary>
    public void PlayAgain()
    {
        Game.Restart();
        UIManager.HideUiElement("TTEndGame");
        UIManager.HideUiElement("EndGameVictory");
        UIManager.HideUiElement("EndGameDefeat");
        UIManager.HideUiElement("EndGameButtons");
        UIManager.HideUiElement("TTEndGame");
    }

    public void GoBack()
    {
        LoadingScreen.Load("TripleTriad Map", true, null);
    }

    public void GoToDeck()
    {
        LoadingScreen.Load("TripleTriad Deck", true, null);
    }

    /// <summary>
    /// InCardGame is cleared before leaving for the main menu.
    /// </summary>
    public void WinCards()
    {
        GlobalValues.Inst.InCardGame = false;
        ScenesManagement.Instance.GoToMainMenu();
    }
}
