/*
 * Panel holding several content objects; ShowContent activates the panel and only the object at
 * the given index. Unless told to keep its structure, at Start it moves under the nearest
 * TemplateBase and stretches to fill it. It hides itself when the screen becomes landscape or
 * square.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ExtraContent : MonoBehaviour
{
	[SerializeField] private GameObject[] _content;

	[SerializeField] private bool _leaveStructureAsIs = false;

	void Start()
	{
		MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);
		if (!_leaveStructureAsIs)
		{
			RectTransform tf = GetComponent<RectTransform>();
			tf.SetParent(GetComponentInParent<TemplateBase>().transform);
			tf.anchorMax = Vector2.one;
			tf.anchorMin = Vector2.zero;
			tf.offsetMin = Vector2.zero;
			tf.offsetMax = Vector2.zero;
		}
	}

	void OnDestroy()
	{
		MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
	}

	public void ShowContent(int aIndex)
	{
		gameObject.SetActive(true);
		// Every other entry is deactivated; e.g. index 1 of 3 leaves only element 1 active.
		for (int i = 0; i < aIndex; i++)
			_content[i].SetActive(false);
		_content[aIndex].SetActive(true);
		for (int i = aIndex + 1; i < _content.Length; i++)
			_content[i].SetActive(false);
	}

	private void OnScreenSizeChange()
	{
		if (Screen.width >= Screen.height)
			gameObject.SetActive(false);
	}
}
