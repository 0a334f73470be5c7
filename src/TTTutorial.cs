/*
 * Ends the loading screen on start; the back button loads the deck scene.
 */
using UnityEngine;

public class TTTutorial : MonoBehaviour
{
    private void Start()
    {
        LoadingScreen.DoneLoading();
    }
    public void OnBackClick()
    {
        LoadingScreen.Load("TripleTriad Deck");
    }
}
