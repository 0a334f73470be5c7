/*
 * Tab button for CTabbedSpriteElement: it holds its slot index and colour, reports presses to the
 * parent's Show, and dims itself when another tab is active.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CTabSprite : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _text;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Color _offTint = Color.gray;

    private int _index;
    private CTabbedSpriteElement _parent;
    private Color _color;

    public void SetText (string aText, int aIndex, Color aColor, CTabbedSpriteElement aParent)
    {
        _index = aIndex;
        _parent = aParent;
        _text.text = aText;
        _image.color = aColor;
        _color = aColor;
    }

    public void Action()
    {
        _parent.Show(_index);
    }

    public void SetOff (bool aValue) {
        // Off multiplies the stored colour by the tint, so the base colour is kept for switching
        // back on.
        _image.color = _color * (aValue ? _offTint : Color.white);
    }
}
