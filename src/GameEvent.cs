using System.Collections.Generic;
using UnityEngine;


//this class is a scriptable object used in our project to handle events
//in the UI, it calls every listener registered to it
//without knowing the objects that handle the event
[CreateAssetMenu(fileName = "newEvent", menuName = "ObteLin/utils/GameEvent")]
public class GameEvent : ScriptableObject
{
    List<GameEventListener> listeners = new List<GameEventListener>();


    //called every time we need to call a method grom all listeners
    public void Raise()
    {
        //the order is back to front so we don't have problems if we delete some objects 
        //th emethod Raise is used in methods that changes the state of booleans and others
        //so it's better to know the order myself
        for (int i = listeners.Count - 1; i >= 0; i--)
            listeners[i].OnEventRaised();
    }

    //this method adds a listener to our listener list
    public void RegisterListener(GameEventListener listener)
    {
        listeners.Add(listener);
    }
    //this method deletes a listener to our listener list
    public void UnregisterListener(GameEventListener listener)
    {
        listeners.Remove(listener);
    }
}
