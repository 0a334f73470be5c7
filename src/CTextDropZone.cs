/*
 * A text-aware drop zone that links a dropped tile back to itself through the tile's parent field
 * and plays shake or reset animations on request.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class CTextDropZone : CDropZone
{
	private Animator anim;

	public string ItemText { get; private set; }

	private RectTransform _rectTransform;

	public RectTransform GetRectTransform
	{
		get
		{
			if (_rectTransform == null)
				_rectTransform = transform as RectTransform;
			return _rectTransform;
		}
	}

	public override void OnDrop(PointerEventData _eventData)
	{
		// After the base drop, currentSelected is the tile just dropped, so the back link points
		// at the right item.
		base.OnDrop(_eventData);
		(currentSelected as CTextDraggable).parent = this;

	}

	public void SetText(string aText)
	{
		ItemText = aText;
	}

	
	private void Awake()
	{
		anim = GetComponent<Animator>();
	}

	/// <summary>
	/// Needs an Animator on the same object, which Awake caches.
	/// </summary>
	public void Shake(bool value)
	{
		if (value)
			anim.SetTrigger("shake");
		else
			anim.SetTrigger("reset");
	}
}
