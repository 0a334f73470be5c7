/*
 * Fills one course-unit entry with the unit title and one "- " line per temario entry. When the
 * entry is chosen, it resets the shared unit-start flags and opens the fullscreen wheel loader.
 * The unit is entered only after the loader's intro animation has finished.
 */
using UnityEngine;
using TMPro;

public class UIIndexUnit : MonoBehaviour {

    public TextMeshProUGUI Name;
    public GameObject TagPrefab;
    private CCourse.Unit unit;
    private CCourse     course;

    public void Initialize(CCourse.Unit unit,CCourse course)
    {
        this.unit = unit;
        this.course = course;

        Name.text = unit.title;

        Debug.Log("unit temario "+(unit.temario == null));
        if(unit.temario != null)
        {
            foreach (string tag in unit.temario)
            {
                TextMeshProUGUI t = GameObject.Instantiate(TagPrefab).GetComponent<TextMeshProUGUI>();
                t.text = "- "+tag; 
                t.transform.SetParent(transform,false);
            }
        }
        
        // Switched off only after the loop, so the clones made from it stay active.
        TagPrefab.gameObject.SetActive(false);
        
        
    }


    public void LoadUnit()
    {
        GlobalValues.unitProgression = -1;
        GlobalValues.startUnitAtPart = false;
        GlobalValues.afterSearchButtons = false;
        UILoader.Start(UILoaderComponents.PanelType.Fullscreen,UILoaderComponents.ContentType.Wheel,OnLoadUnitLoadScreenStart);
        UILoader.UpdateText("Cargando Unidad.");
    }

    private void OnLoadUnitLoadScreenStart()
    {
        ScenesManagement.Instance.GoToUnit(unit,course);
    }
}
