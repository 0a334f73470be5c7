/*
 * Keeps a static reference to the first instance to wake, the canvas CDraggableOld moves items
 * under while they are dragged; any later copy destroys its own GameObject.
 */
using UnityEngine;

public class CDragAndDropCanvasOld : MonoBehaviour
{
    public static CDragAndDropCanvasOld _instance;

    /// <summary>
    /// Check for a single instance.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(this.gameObject);
        }
    }
}
