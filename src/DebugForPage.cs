/*
 * Sets hasFoundChilds once the object has any child, checking every frame; nothing clears it
 * afterwards.
 */
using UnityEngine;

public class DebugForPage : MonoBehaviour {
    
    public bool hasFoundChilds;

	private void Start () {
		
	}
	
	private void Update () {
        if (transform.childCount > 0)
        {
            hasFoundChilds = true;
        }
		
	}
}
