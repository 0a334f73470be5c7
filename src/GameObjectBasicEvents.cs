using UnityEngine;

//this component shows or hides a target object,
//used as a response to UI events
public class GameObjectBasicEvents : MonoBehaviour
{
    public GameObject target;

    public void Show() {
        target.SetActive(true);
    }

    public void Hide() {
        target.SetActive(false);
    }
}
