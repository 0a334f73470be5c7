using UnityEngine;

//this scriptable object is a variable used to in our classes to pass
//integers as parameters in different method calls
[CreateAssetMenu(fileName = "newVariable", menuName = "ObteLin/Variables/int")]
public class IntVariable : ScriptableObject
{
   public int Value;
}
