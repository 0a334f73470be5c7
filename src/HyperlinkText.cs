/*
 * Turns a text object into a clickable link: it turns blue on hover, black on exit, and opens its
 * URL on click.
 */
using UnityEngine;
using TMPro;

public class HyperlinkText : MonoBehaviour
{
	[SerializeField] private string url;

	private TextMeshProUGUI text;

	// Use this for initialization
	void Start()
	{
		text = GetComponent<TextMeshProUGUI>();
	}

	/// <summary>
	/// Unity sends these mouse messages only to objects with a collider.
	/// </summary>
	void OnMouseEnter ()
	{
		text.color = Color.blue;
	}

	void OnMouseExit ()
	{
		text.color = Color.black;
	}

	void OnMouseDown()
	{
		OpenLink();
	}

	public void OpenLink()
	{
		print("Abriendo url: " + url);
		Application.OpenURL(url);
	}
}
