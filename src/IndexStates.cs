/*
 * Keeps exactly one of three screen objects active; each Show method enables its own object and
 * disables the other two.
 */
using UnityEngine;

public class IndexStates : MonoBehaviour
{
    public GameObject indexObject;
    public GameObject panelObject;
    public GameObject settingsObject;
    /// <summary>
    /// Start forces the index view, whatever state the objects had in the scene.
    /// </summary>
    private void Start() {
        ShowIndex();
    }
    public void ShowIndex() {
        indexObject.SetActive(true);
        panelObject.SetActive(false);
        settingsObject.SetActive(false);
    }
    public void ShowPanel() {
        indexObject.SetActive(false);
        panelObject.SetActive(true);
        settingsObject.SetActive(false);
    }
    public void ShowSettings() {
        indexObject.SetActive(false);
        panelObject.SetActive(false);
        settingsObject.SetActive(true);
    }
}
