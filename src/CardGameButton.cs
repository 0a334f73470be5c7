/*
 * Passes a click on to MainMenu.Inst.LoadGame.
 */
using UnityEngine;

public class CardGameButton : MonoBehaviour
{
    public void Click()
    {
        MainMenu.Inst.LoadGame();
    }
}
