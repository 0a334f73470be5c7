using UnityEngine;


//this object is made to pass information about an unit(content)
//from an object in our index to our 'book' the book is the object 
//where user can see all the content in the unit (the book open AT CONTENT(unit))
//this object is not used as a persistant data
[CreateAssetMenu(fileName = "newVariable", menuName = "ObteLin/Variables/Unit")]
public class UnitVariable : ScriptableObject
{
    public CCourse.Unit Value;
}
