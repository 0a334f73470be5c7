using System.Collections.Generic;
using UnityEngine;

//this class is a special unit collection, where it's not 
//possible to have a course no longer in our list using any unit
//(it only keeps each unit and the course where they are)
//this special collection is for units in the 'Compartidos' course
//where we can have shared units inside
[CreateAssetMenu(fileName = "newVariable",menuName = "ObteLin/Data/CompartidosUnits")]
public class CompartidosCourses : ScriptableObject
{
    public List<UnitsID> Value;

    //adds unit to our list
    public void AddUnit(UnitsID unitID) {
        Value.Add(unitID);
    }

    //look for a unit and remove if it's active
    public void RemoveUnit(UnitsID unitID) {
        RemoveFromFavs(unitID);
    }
    //check if an unit is currently in our list
    public bool IsUnitInCompartidos(UnitsID unitID) {
        var isCurrent = false;

        foreach (var item in Value) {
            if (item.course == unitID.course && item.unit == unitID.unit) {
                isCurrent = true;
                break;
            }
        }

        return isCurrent; 
    }
    //look for an unit in our list and delete it if its active
    public void RemoveFromFavs(UnitsID unitID) {
        foreach (var item in Value) {
            if (item.course == unitID.course && item.unit == unitID.unit) {
                //delete the element
                Value.Remove(item);
                Debug.Log("equals");
                return;
            }
        }
    }
}
