using UnityEngine;


//this scriptable object is a variable used to in our classes to pass
//floats as parameters in different method calls
[CreateAssetMenu(fileName = "newVariable", menuName = "ObteLin/Variables/float")]
public class FloatVariable : ScriptableObject
{
    public float Value;
}
