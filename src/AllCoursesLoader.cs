using UnityEngine;

//calls the class who is responsable for get the content
//from our json file returns the first values in ou all courses object(personalized)
//and loads it correctly in our ui
public class AllCoursesLoader : MonoBehaviour
{
    //we use this class in our index that is responsable to control
    //our ui groups of content
    public UIUnitListManager listGroup;

    //not used, this is to simulate multiple courser without connection
    //to the api
    public bool useFakeData;

    //our scriptable object reference that allows us to save the data
    //between diferent scripts
    public AllCourses allCoursesShower;

    //the grade that users have as max grade, 8, 5, etc
    //this allows us to know wich grades are permited for this user
    public IntVariable gradeDifficulty;

    private void Awake()
    {
    }

    void Start()
    {
        //here we load the grade we can access
        GlobalValues.maxGameLevel = gradeDifficulty.Value;
        //we load every course in our local data and adding to our
        //ui
        var courses = allCoursesShower.Value = CCourseRetriever.GetLocalCourses();

        for (var i = 0; i < courses.Length; i++) {
            listGroup.AddList(courses[i]);
        }
        listGroup.AddList("Mi Curso");
    }

}
