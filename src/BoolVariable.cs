using UnityEngine;


//this class is a scriptable object used in our project to handle events
//in the UI to pass variables to other objects
//example, when selecting the 'Compartidos' button on the menu below,
//this changes a bool variable to active the CarouselCompartidos, without
//knowing the object that handles the event, changing the variable
//but not knowing the object is listening to it.
[CreateAssetMenu(fileName = "newVariable", menuName = "ObteLin/Variables/Bool")]
public class BoolVariable : ScriptableObject
{
    public bool Value;

    //if we save the variable state, we persist this event into our local device
    [Header("Persistance")]
    [SerializeField] private bool dataIsPersistant = false;
    private void OnEnable() {

    //if we need to persist the data, we check if there's anything saved
    //in the device, this is, if the app has been open before, if so, 
    //we take the last state of our scriptable object
        if (PlayerPrefs.HasKey(name)) {
            int saver = PlayerPrefs.GetInt(name);

            Value = saver == 0 ? false : true;
        }
    }
    //if we want to change the booleans state, we call this function in order to set the state
    //and save it if we need to
    public void ChangeState(bool state, bool persistData = false) {
        dataIsPersistant = persistData;
        Value = state;

        if (dataIsPersistant == true) {
            SaveState();
        }
    }
    //this method save the state to our local device, this way we can persist the data
    private void SaveState() {
        int intState = Value ? 1 : 0; 

        PlayerPrefs.SetInt(name, intState);
        PlayerPrefs.Save();
    }
    //this third function is used to reset or delete the saved state in our local device
    public void ResetDataStored() {
        Value = false;
        if (PlayerPrefs.HasKey(name)) {
            PlayerPrefs.SetInt(name, 0);
        }
    }
}
