using UnityEngine;


//used to share when user selects some content
//this make possible to show the content in a detail menu
//and send to the content opener the interested content
//with this unit id we can find the content in our all courses
//collection
[CreateAssetMenu(fileName = "newIDs",menuName = "ObteLin/Data/IDs")]
public class IDsSelected : ScriptableObject
{
    public UnitsID Value;
}
