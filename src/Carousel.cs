using UnityEngine;

//our parent class that is used by diferent types of carousel
//(not heavy using potential) this is a parent class with 
//basic functionality of contain content, shifting content to one extreme to the other,
//get units, set first unit in the carousel
public class Carousel : MonoBehaviour
{
    public AllCourses allCourses;
    public GameObject unit;
    public GameObject carousel;

    public int childIndex;
    protected CCourse course;
    protected Transform[] unitsTransform;
    protected UnitsID firstUnitID;
    public virtual void Start()
    {
        UpdateChildIndex();
    }
    //we are using the sibling index in some different loop action
    //so we need to refresh it meanwhile we change our number of childs
    protected void UpdateChildIndex() {
        childIndex = transform.GetSiblingIndex();
    }
    //basic actions instantiate the unit at the last one
    public virtual void FirstToLast(int unitID)
    {
        var section = allCourses.FindUnit(new UnitsID(course.id, unitID));
        var instantiated = Instantiate(unit, carousel.transform, false);
        instantiated.GetComponent<UnitContentCarousel>().SetUnitContent(section, course.id);
    }

    ////basic actions instantiate the unit at the firts one
    public virtual void LastToFirst(int unitID)
    {
        var section = allCourses.FindUnit(new UnitsID(course.id, unitID));
        var instantiated = Instantiate(unit, carousel.transform, false);
        instantiated.transform.SetSiblingIndex(0);
        instantiated.GetComponent<UnitContentCarousel>().SetUnitContent(section, course.id);
    }
    //destroys the first child unit
    public void DeleteFirstUnit()
    {
        Destroy(carousel.transform.GetChild(0).gameObject);
    }
    //destroys the last child unit
    public void DeleteLastUnit()
    {
        Destroy(carousel.transform.GetChild(carousel.transform.childCount - 1).gameObject);

    }
    //gets the transform list in our carousel
    public virtual Transform[] GetUnits()
    {
        unitsTransform = new Transform[carousel.transform.childCount];

        for (int i = 0; i < unitsTransform.Length ; i++) {
            unitsTransform[i] = carousel.transform.GetChild(i).transform;
        }
        return unitsTransform;
    }
    //sets the first child in the carousel
    public virtual UnitsID SetFirstUnitID()
    {
        return unitsTransform[0].GetComponent<UnitContentCarousel>().GetBothIDS();
    }


    public UnitsID GetFirstUnitID()
    {
        return firstUnitID;
    }


}
