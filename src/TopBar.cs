/*
 * Shows the icon and public name of the current game's activity in the top bar, found by matching
 * the game's type to an entry id, and the first match wins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TopBar : MonoBehaviour
{
    [System.Serializable]
    public struct ActivityIcon
    {
        public string id;
        public string publicName;
        public Sprite icon;
    };

    public TextMeshProUGUI activityName;
    public Image activityIcon;

    public ActivityIcon[] activitiesIcons;

    private CCourse.Game currentGame;

    // Use this for initialization
    void Start()
    {
        // Any exception while finding the current game is swallowed and leaves currentGame null,
        // with the icon and name unchanged; no matching id also leaves them unchanged.
        try
        {
            currentGame = GlobalValues.currentUnit.games[GlobalValues.currentGame];

            for (int i = 0; i < activitiesIcons.Length; i++)
            {
                if (activitiesIcons[i].id == currentGame.type)
                {
                    activityIcon.sprite = activitiesIcons[i].icon;
                    activityName.text = activitiesIcons[i].publicName;
                    break;
                }
            }
        }
        catch (Exception)
        {
            currentGame = null;
        }
    }
}
