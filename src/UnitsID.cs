using UnityEngine;

//this class is used many times in our memory, since
//it has a integer value for a course and an value of 
//an unit the combination of this values regarding our
//collection id allows us to keep track independently
//of a unit and and a course for the diferent actions in our
//game and data
[System.Serializable]
public class UnitsID
{
    public int course;
    public int unit;

    public UnitsID() {
        course = 0;
        unit = 0;
    }

    public UnitsID(int course,int unit) { 
        this.course = course;
        this.unit = unit;
    }

}
