using UnityEngine;
using UnityEngine.UI;

//This should fix the bug for ContentSizeFitter not working right on the first frames of the scene.
//Apparently its some Unity sh*t, but it works for now.

[RequireComponent (typeof(ContentSizeFitter))]
public class ContentSizeFitterFix : MonoBehaviour {
	private float elapsed;
	private ContentSizeFitter csf;
    
    void Start () {
		csf = GetComponent<ContentSizeFitter>();
	}
	
	void Update () {
		//if the CSF is enabled, wait 1 second and then disable it
		//if the CSF is disabled, wait 0,2 seconds and then enable it
		//repeat
		elapsed += Time.deltaTime;
		if (csf.enabled && elapsed > 1f){
			csf.enabled = false;
			elapsed = 0;
		}
		else if (!csf.enabled && elapsed > 0.2f){
			csf.enabled = true;
			elapsed = 0;
		}
	}
}
