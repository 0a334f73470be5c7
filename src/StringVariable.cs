using UnityEngine;


//this scriptable object is a variable used to in our classes to pass
//strings as parameters in different method calls
[CreateAssetMenu(fileName = "newVariable", menuName = "ObteLin/Variables/string")]
public class StringVariable : ScriptableObject
{
    public string Value;
}
