/*
 * Holds an index and an image for a drag-and-drop option.
 */
using UnityEngine;
using UnityEngine.UI;

public class DNDGOption : MonoBehaviour
{
	public int Index;
	public Image Image;
    
	public void SetContent(string content)
	{
	}
}
