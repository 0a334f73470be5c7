/*
 * Fills one subject entry with the course's subject title and one unit entry per unit of that
 * course, then hides the template prefab.
 */
using TMPro;
using UnityEngine;

public class UIIndexSubject : MonoBehaviour
{
    public GameObject UnitPrefab;
    public TextMeshProUGUI Name;
    public RectTransform UnitContainer;
    public void Initialize(CCourse course)
    {
        Name.text = course.subject.title;
        foreach (CCourse.Unit unit in course.units)
        {

            UIIndexUnit ui_unit = Instantiate(UnitPrefab).GetComponent<UIIndexUnit>();
            ui_unit.Initialize(unit, course);
            ui_unit.transform.SetParent(UnitContainer, false);
        }
        UnitPrefab.gameObject.SetActive(false);
    }
}
