/*
 * A draggable text tile for an exercise that reports drags to the CDNDExercise singleton. Starting
 * a drag makes the drop zones shake and clears the fail outline. Ending a drag stops the shaking
 * and asks the exercise to recheck empty fields and label states. It also exposes text, colour and
 * size setters that the exercise uses to build tiles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CTextDraggable : CDraggable
{
	[Header("Text")]
	[SerializeField] private TextMeshProUGUI _text;
	public CTextDropZone parent;
	private RectTransform _rectTransform;

	/// <summary>
	/// Holds the last string given to SetText, kept apart from the displayed component.
	/// </summary>
	public string ItemText { get; private set; }

	public RectTransform GetRectTransform
	{
		get
		{
			if (_rectTransform == null)
				_rectTransform = transform as RectTransform;
			return _rectTransform;
		}
	}

	public void SetText(string aText)
	{
		_text.text = aText;
		ItemText = aText;
	}

	public void SetBackground(Color color, Sprite background = null)
	{
		transform.Find("Background").GetComponent<Image>().color = color;
        if (background != null)
        {
            transform.Find("Background").GetComponent<Image>().sprite = background;
        }
	}

	public void SetSize(float aWidth, float aHeight)
	{
		// CreatePlaceHolder copies these preferred sizes, so a placeholder matches a tile sized
		// here.
		_layOutElement.preferredWidth = aWidth;
		_layOutElement.preferredHeight = aHeight;
	}

	public float GetWidth()
	{
		// Measures the text child's rect, not the tile's own rect.
		return (_text.transform as RectTransform).rect.width;
	}

	public float GetHeight()
	{
		return (_text.transform as RectTransform).rect.height;
	}

	public override void OnBeginDrag(PointerEventData _eventData)
	{
		base.OnBeginDrag(_eventData);
		// The base call runs first so the item is already out of its zone and the placeholder
		// exists before the exercise reacts.
		CDNDExercise.Inst.ShakeDropzones(true);
		SetFailedGraphics(false);

		if (anim != null)
			anim.SetTrigger("drag");
	}

	public override void OnEndDrag(PointerEventData _eventData)
	{
		base.OnEndDrag(_eventData);
		CDNDExercise.Inst.ShakeDropzones(false);
		CDNDExercise.Inst.CheckEmptyFields();
		CDNDExercise.Inst.CheckAllLabelsStates();

		// Rotation is reset once per frame for ten frames, so anything that rotates the tile in
		// that window is overwritten.
		StartCoroutine(fixRotation());

		if (anim != null)
			anim.SetTrigger("reset");
	}

	private System.Collections.IEnumerator fixRotation()
	{
		for (int i = 0; i < 10; ++i)
		{
			transform.rotation = Quaternion.identity;
			yield return null;
		}
	}

	public void SetFailedGraphics(bool set)
	{
		// The outline child must be named exactly FailOutline, or Find returns null.
		transform.Find("FailOutline").gameObject.SetActive(set);
	}

	public int lastDropZoneIndex = -1;
}
