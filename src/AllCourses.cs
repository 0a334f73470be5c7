using UnityEngine;

//this scriptable object class is the representation of json data in our project 
//where we can consult our all our courses and find the course we need (ex, literature, maths)
//courses, this have multiple child units 
[CreateAssetMenu(fileName = "newVariable", menuName = "ObteLin/Data/AllCourses")]
public class AllCourses : ScriptableObject {
    //json data is stored in this unit, where we need to serialize the data
    //into this object
    public CCourse[] Value;

    //resets all our values(not used since scriptable objects persist)
    public void ResetValues() {
        Value = null;
    }
    //based in a integer id we find the unit we need looking trough every course units
    public CCourse.Unit FindUnit(UnitsID IDs) {
        CCourse.Unit unitToReturn = null;

        foreach (var item in FindCourse(IDs.course).units) {
            if (item.id == IDs.unit) {
                unitToReturn = item;
                break;
            }
        }
        return unitToReturn;
    } 
    //find a course in our collection based in it's integer id
    public CCourse FindCourse(int ID) {
        CCourse course = null;
        foreach (var item in Value) {
            if (item.id == ID) {
                course = item;
                break;
            }
        }
        return course;
    }
    //this method returns the first units based in the max grade students have
    //ex, if students are 5th grade, they can see only the first 5 units of each course
    //avoiding harder content
    public CCourse[] ReturnOrderedCoursesUpTo(int maxCourse) {
        CCourse[] coursesOrdered;
        int courses;

        if (maxCourse > Value.Length) {
            courses = Value.Length;
        } else {
            courses = maxCourse;
        }

        coursesOrdered = new CCourse[courses];
        for (int i = 0; i < coursesOrdered.Length; i++) {
            coursesOrdered[i] = Value[i];
        }
            
        return coursesOrdered;
    }
    //sets every unit with their own section names when we open a book
    public void SetSectionNames() {
        foreach (var course in Value) {
            foreach (var item in course.units) {
                var combinedSectionNames = new[] { "Introducción", "Experimento", "Para pensar","Actividades","Desafíos" };
                item.SetSectionNames(combinedSectionNames);
            }
        }
    }
}
