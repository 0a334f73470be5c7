/*
 * Shows one unit's activity count, stars earned out of the total, and a name built from the course
 * title and the unit letter.
 */
using TMPro;
using UnityEngine;


public class StudentUnitCard : MonoBehaviour
{
    public TextMeshProUGUI ActivityCount;
    public TextMeshProUGUI Time;
    public TextMeshProUGUI UnitName;
    public TextMeshProUGUI StarCount;

    internal void SetData(int index, CCourse course, string unitTitle, int stars, int totalStars, int totalActivities)
    {
        
        ActivityCount.text = $"{totalActivities}";
        StarCount.text = $"{stars}/{totalStars}";

        if (course != null)
        {
            // Index 0 becomes letter A and index 26 becomes AA.
            UnitName.text = course.title + " " + UnitButton.GetUnitNumber(index);

        }
        else
        {
            UnitName.text = unitTitle;
        }
    }
}
