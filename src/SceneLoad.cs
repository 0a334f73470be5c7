/*
 * Switches to a Unity scene by name when LoadScene is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoad : MonoBehaviour
{

    public string scene;

   
    public void LoadScene(string scene)
    {
        
        SceneManager.LoadScene(scene);
        
    }
}
