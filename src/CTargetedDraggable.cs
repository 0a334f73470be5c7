/*
 * Holds one CDragAndDropGame1 option: its target drop zone, its displayed size, and the tried and
 * correct flags that stop CheckState from scoring it twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CTargetedDraggable : MonoBehaviour
{
	[SerializeField]
	Image _image;

	CDropZone _targetDrop;

	RectTransform _transform;
	LayoutElement _layoutElement;

	bool _tried;
	bool _correct;

	CDragAndDropGame1 _gameManager;

	private void Awake()
	{
		_transform = transform as RectTransform;
		_layoutElement = GetComponent<LayoutElement>();
	}

	public void SetData(CDropZone aTarget, Sprite aImage, Vector2 aSize)
	{
		_targetDrop = aTarget;
		_image.sprite = aImage;
		_layoutElement.preferredHeight = aSize.y;
		_layoutElement.preferredWidth = aSize.x;
		_transform.sizeDelta = aSize;
		_tried = false;
		_gameManager = GameManager.Inst as CDragAndDropGame1;
	}

	public bool IsInTarget()
	{
		// Compares the parent's CDropZone with the target. With no target, any parent that is not
		// one of the game's drop zones counts as correct.
		CDropZone lDrop = transform.parent.GetComponent<CDropZone>();
		if(_targetDrop == null)
		{
			return !_gameManager.IsDropZone(lDrop);
		}
		return lDrop == _targetDrop;
	}

	public bool HasTried()
	{
		return _tried;
	}

	public void Tried()
	{
		_tried = true;
	}

	public bool WasCorrect()
	{
		return _correct;
	}

	public void SetCorrect()
	{
		_correct = true;
	}

	/// <summary>
	/// Also destroys the option's own drop zone, which is how ClearData removes drop zones.
	/// </summary>
	public void Clear()
	{
		if(_targetDrop != null)
		{
			Destroy(_targetDrop.gameObject);
		}
		Destroy(gameObject);
	}
}
