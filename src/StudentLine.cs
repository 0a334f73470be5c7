/*
 * Fills one student row with a name, an activity count and a star bar from a profile, and passes
 * that profile to StudentsMenu when its next button is clicked.
 */
using System;
using TMPro;
using UnityEngine;

public class StudentLine : MonoBehaviour
{
    CConnection.Profile profile;

    public TextMeshProUGUI Name;
    public TextMeshProUGUI Score;
    public RectTransform StarFullMask;
    string textTemplate;

    public StudentsMenu StudentsMenu;

    bool initialized = false;

    Vector2 startDelta;

    private void Awake()
    {
        initialize();    
    }

    /// <summary>
    /// Guarded so SetData works even before Awake, capturing the full mask size and the name
    /// template only once.
    /// </summary>
    private void initialize()
    {
        if (initialized)
        {
            return;
        }

        startDelta = StarFullMask.sizeDelta;

        textTemplate = Name.text;

        initialized = true;
    }

    public void SetData(CConnection.Profile profile)
    {
        initialize();

        // Three stars per activity: a total_stars of 30 shows as activities_played/10.
        Score.text = profile.activities_played + "/" + (profile.total_stars / 3);
        StarFullMask.sizeDelta = new Vector2(startDelta.x, startDelta.y * ((float)profile.earned_stars / profile.total_stars));
        this.profile = profile;
        Name.text = textTemplate.Replace("<nombre>", profile.first_name).Replace("<apellido>", profile.last_name);
    }

    public void OnNextClick()
    {
        StudentsMenu.OnNextClick(profile);
    }
}
