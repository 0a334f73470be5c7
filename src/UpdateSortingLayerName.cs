/*
 * Passes this object and newLayerName to UIManager.UpdateCanvases or UIManager.UpdateRenderers. An
 * inspector event or a script can use it to move this object's canvases or renderers onto the
 * named sorting layer, which defaults to UI.
 */
using DoozyUI;
using UnityEngine;

public class UpdateSortingLayerName : MonoBehaviour
{
    /// <summary> Value for new SortingLayerName that will be applied to the renderers found in the name of the game object </summary>
    public string newLayerName = "UI";

    /// <summary> Invoke this method to update the sorting layer name for this element's UI renderers </summary>
    public void UpdateCanvases()
    {
        UIManager.UpdateCanvases(gameObject, newLayerName);
    }

    /// <summary> Invoke this method to update the sorting layer name for this element's renderers </summary>
    public void UpdateRenderers()
    {
        UIManager.UpdateRenderers(gameObject, newLayerName);
    }
}
