using UnityEngine;

//herda la clase carousel
//esta clase tiene como propiedad poder modificarse con el tiempo pudiendo
//añadir o eliminar contenido desde el modulo de detalles, modificando su
//estado en base a esas acciones recargando el carousel a traves del metodo 
//que es llamado al activarse, LoadUnits();
public class CompartidosCarousel : Carousel
{
    public GameObject addContentIMG;
    public CompartidosCourses courses;

    //overriding and calling perent method
    public override void Start()
    {
        LoadUnits();
        base.Start();
    }

    //load units from a course
    public void LoadUnits()
    {
        //first clean the carousel in case of some instance is currently exist
        //the gameobject view
        foreach (Transform item in carousel.transform)
        {
            Destroy(item.gameObject);
        }

        //in our collection we check every unitID stored in our scriptable object
        //'CompartidosCourses' and from the script allCourses we look for all 
        //the compartidos units in our local storage
        foreach (var unitID in courses.Value)
        {
            var instantiated = Instantiate(unit, carousel.transform, false);
            var courseOfSection = allCourses.FindUnit(unitID);
            instantiated.GetComponent<UnitContentCarousel>().SetUnitContent(courseOfSection, allCourses.FindCourse(unitID.course).id);
        }

        //if we have no unit, we instantiate the gameoject that send to the IA-request panel
        if (courses.Value.Count > 0)
        {
            firstUnitID = SetFirstUnitID();
        }
        else {
            Instantiate(addContentIMG, carousel.transform, false);
        }

    }
    //override the method since the units in this carousel can belong
    //to diferent courses, so we take the course from the unit
    public override void FirstToLast(int unitID)
    {
        course = carousel.transform.GetChild(0).GetComponent<UnitContentCarousel>().GetCourse();
        base.FirstToLast(unitID);
    }

    //same with this method
    public override void LastToFirst(int unitID)
    {
        course = carousel.transform.GetChild(carousel.transform.childCount - 1).GetComponent<UnitContentCarousel>().GetCourse();
        base.LastToFirst(unitID);
    }

    //we need to override this method since we need to set our first unit on
    //screen, if we try to iterate a potential next course and back to the first
    //until we find a coincidence of this first UnitID we need to load the button
    //since user is not in his first visible unit (se diagrama para el flujo logico de los 
    //carruseles)
    public override UnitsID SetFirstUnitID()
    {
        return new UnitsID(courses.Value[0].course, courses.Value[0].unit);
    }


}
