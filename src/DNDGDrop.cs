/*
 * Colors a drop target with the right or wrong color and can restore its starting color.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DNDGDrop : MonoBehaviour
{
    [SerializeField]
    Color _rightColor = Color.green;
	[SerializeField]
	Color _wrongColor = Color.red;
    
    Color _regularColor;
	Image image;
	public int Answer;
	public TextMeshProUGUI Text;

	void Start()
	{
		// Caches the starting color, which Restore returns to.
		image = GetComponent<Image>();
		_regularColor = image.color;
	}

	public void SetContent(string content)
	{
		Text.text = content;
	}

	public void Correct()
	{
		image.color = _rightColor;
	}

	public void Wrong()
	{
		image.color = _wrongColor;
	}
	
	public void Restore()
	{
		image.color = _regularColor;
	}
}
