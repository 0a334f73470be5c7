using TMPro;
using UnityEngine;

//this class is specified to our content that appears behind
//the first carousel showing different content added
//this content is added by user ex detecting that the unit
//contains new action or unit, we show one above the other
//as a pile of content, so user can see more interests material
public class AddedCarousel : Carousel
{
    //this text is used to the content title
    public TextMeshProUGUI sectionText;

    //this is to know at wich child we need to start to count this content
    public IntVariable detailsChildNum;

    //we override this function in order to not use it
    public override void Start()
    {
    }

    //loads the specified content to our carousel
    public void LoadContent(CCourse courseToLoad) {
        course = courseToLoad;
        sectionText.text = "Contenido extra de " +  course.title;
        var length = courseToLoad.units.Length;

        unitsTransform = new Transform[length];

        for (int i = 0; i < length; i++) {
            var instantiated = Instantiate(unit, carousel.transform, false);
            instantiated.GetComponent<UnitContentCarousel>().SetUnitContent(course.units[i], course.id);
            unitsTransform[i] = instantiated.transform;
        }
        
        firstUnitID = SetFirstUnitID();
    }
    void Update()
    {

    }
}
