/*
 * Holds a logo sprite on an object that must carry an Image; its Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class TorbevanLogoSwitcher : MonoBehaviour
{
	public Sprite torbevanLogo;
	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
