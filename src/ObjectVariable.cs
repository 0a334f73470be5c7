using UnityEngine;

////this scriptable object is a variable used to in our classes to pass
//game objects as parameters in different method calls
[CreateAssetMenu(fileName = "newObject", menuName = "ObteLin/Variables/GameObject")]
public class ObjectVariable : ScriptableObject
{
    public GameObject Value;
}
