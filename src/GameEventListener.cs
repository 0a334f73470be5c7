using UnityEngine;
using UnityEngine.Events;

//this component listens to a game event and invokes its response
//when the event is raised, without the raising object knowing
//which objects are listening to it.
public class GameEventListener : MonoBehaviour
{
    //this is a file where the game listen to some call meanwhile is enable
    public GameEvent Event;
    //called when the call is invoke
    public UnityEvent Response;

    //when we start we set our place in the game event
    private void OnEnable() {
        Event.RegisterListener(this);
    }
    //when disable we quit our spot in the game event
    private void OnDisable() {
        Event.UnregisterListener(this);
    }

    //invokes our response when the event is raised
    public void OnEventRaised() {
        Response.Invoke();
    }
}
