/*
 * A numbered answer marker: it shows or hides a selection object, tints a set of graphics, and
 * switches one image between a selected and an unselected colour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class CAnswerObj : MonoBehaviour {
    [SerializeField] private Color _selectedColor = Color.white;
    [SerializeField] private Color _unselectedColor = Color.gray;

    [SerializeField] private GameObject _selectedObj;
    [SerializeField] private Graphic[] _coloredObjs;
    [SerializeField] private TextMeshProUGUI _num;
    [SerializeField] private Graphic _image;

    bool _dirty;
    public bool IsDirty { get { return _dirty; } }

    /// <summary>
    /// Any call, with true or false, sets the dirty flag, and nothing in this class clears it.
    /// </summary>
    public void Toggle(bool aValue) {
        _selectedObj.SetActive(aValue);
        _dirty = true;
    }

    public void SetColor(Color aColor) {
        for(int i = 0; i < _coloredObjs.Length; i++) {
            _coloredObjs[i].color = aColor;
        }
    }

    public void SetNum(int aNum) {
        _num.text = aNum.ToString();
    }

    public void SetSelected(bool aValue) {
        _image.color = aValue ? _selectedColor : _unselectedColor;
    }
}
