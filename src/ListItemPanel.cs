/*
 * Writes one list row's texts. SetName puts the surname first, then the first name in the regular
 * font through a TextMeshPro font tag, for example Surname, <font=...>Name.
 */
using UnityEngine;
using TMPro;

public class ListItemPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameField;
    [SerializeField] private TextMeshProUGUI infoField;
    [SerializeField] private TextMeshProUGUI starsAmount;

    private const string tMProPattern = "<font=\"OpenSans-Regular SDF\">";


    public void SetName(string name, string surname) {
        nameField.text = surname + ", " + tMProPattern + name;
    }

    public void SetInfo(string year, string course)
    {
        infoField.text = year+" - "+course ;
    }

    public void SetStars(int amount)
    {
        starsAmount.text = amount.ToString();
    }
}
