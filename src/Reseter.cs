/*
 * Resets the stored state of every listed BoolVariable with one button call.
 */
using UnityEngine;

public class Reseter : MonoBehaviour
{
    public BoolVariable[] boolObjectsToReset;
    System.Action call;

    //called by the button
    public void ResetAll() {
        // The delegate stays null before Start runs or when the array is empty.
        if (call != null) {
            call();
        }
    }
    private void Start() {
        foreach (var BoolObject in boolObjectsToReset)
        {
            call += BoolObject.ResetDataStored;
        }
    }
}
