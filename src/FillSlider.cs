/*
 * Fills an Image from where a single touch lands inside _fillArea, either smoothly or in
 * _divisions steps. In discrete mode value holds the step count from 0 to _divisions, and in
 * continuous mode it holds the fill fraction.
 */
using UnityEngine;
using UnityEngine.UI;

public class FillSlider : MonoBehaviour
{
    [SerializeField] private RectTransform _fillArea;
    [SerializeField] private Image _fillImage;
    [SerializeField] private bool _discrete;
    [SerializeField] private float _value;
    [SerializeField] private Camera _cam;
    [SerializeField] private int _divisions = 4;

    public float value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            if (_discrete)
            {
                _value = Mathf.Round(_value);
                _fillImage.fillAmount = _value / (float)_divisions;
            }
            else
            {
                _fillImage.fillAmount = _value;
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (_cam == null)
        {
            // Uses the parent canvas's world camera and falls back to Camera.main when that camera
            // is unset.
            _cam = GetComponentInParent<Canvas>().worldCamera;

            if (_cam == null)
            {
                _cam = Camera.main;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (CTouchInputControl.GetOneTouch())
        {
            Vector2 tmpTouchPos = CTouchInputControl.GetOneTouchPos();

            if (RectTransformUtility.RectangleContainsScreenPoint(_fillArea, tmpTouchPos, _cam))
            {
                Vector2 tmpLocalPos = _fillArea.rect.size * 0.5f;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_fillArea, tmpTouchPos, _cam, out tmpLocalPos);
                // Adding width times pivot.x moves the origin to the left edge. For example, a
                // width of 200, a pivot of 0.5 and a local x of 50 give (50 + 100) / 200 = 0.75.
                float tmpValue = tmpLocalPos.x + _fillArea.rect.width * _fillArea.pivot.x;
                tmpValue /= _fillArea.rect.width;
                if (_discrete)
                {
                    // In discrete mode 0.75 with 4 divisions rounds to step 3, which gives a fill
                    // of 0.75.
                    tmpValue = Mathf.Round(tmpValue * _divisions);
                    _fillImage.fillAmount = tmpValue / (float)_divisions;
                }
                else
                {
                    _fillImage.fillAmount = tmpValue;
                }
                value = tmpValue;
            }
        }
    }
}
