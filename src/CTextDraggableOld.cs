using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CTextDraggableOld : CDraggableOld
{
	[SerializeField]
	[Header("Text")]
	private TextMeshProUGUI _text;

	public string ItemText { get; private set; }

    private RectTransform _rectTransform;

    public RectTransform GetRectTransform 
    { 
        get 
        { 
            if(_rectTransform == null)
            {
                _rectTransform = transform as RectTransform;
            }
            return _rectTransform;
        } 
    }

    /// <summary>
    /// Set the text of the draggable.
    /// </summary>
    /// <param name="aText"></param>
    public void SetText(string aText)
	{
		_text.text = aText;
        _text.ForceMeshUpdate();

        ItemText = aText;

        LayoutRebuilder.ForceRebuildLayoutImmediate(_text.transform.parent as RectTransform);
    }

    /// <summary>
    /// Set the size of the element.
    /// </summary>
    /// <param name="aWidth"></param>
    /// <param name="aHeight"></param>
    public void SetSize(float aWidth, float aHeight)
    {
        _layOutElement.preferredWidth = aWidth;
        _layOutElement.preferredHeight = aHeight;
    }

    /// <summary>
    /// Get the width of the component.
    /// </summary>
    /// <returns></returns>
    public float GetWidth()
    {
        return (_text.transform as RectTransform).rect.width;
    }

    /// <summary>
    /// Get the height of the component.
    /// </summary>
    /// <returns></returns>
    public float GetHeight()
    {
        return (_text.transform as RectTransform).rect.height;
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData _eventData)
    {
        base.OnBeginDrag(_eventData);
        CDNDExerciseOld.Inst.ShakeDropzones(true);

        if (anim != null)
        {
            anim.SetTrigger("drag");
        }
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData _eventData)
    {
        base.OnEndDrag(_eventData);
        CDNDExerciseOld.Inst.ShakeDropzones(false);

        if (anim != null)
        {
            anim.SetTrigger("reset");
        }
    }
}
