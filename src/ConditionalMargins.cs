/*
 * Insets this RectTransform's edges by the height or width of the optional margin rects plus the
 * extra _offsetMin and _offsetMax amounts. Start applies all four edges once, and Update keeps
 * only the top edge in sync with the top margin.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ConditionalMargins : MonoBehaviour
{
    [SerializeField] private Vector2 _offsetMax;
    [SerializeField] private Vector2 _offsetMin;
    [SerializeField] private RectTransform _topMargin;
    [SerializeField] private RectTransform _leftMargin;
    [SerializeField] private RectTransform _rightMargin;
    [SerializeField] private RectTransform _bottomMargin;

    private RectTransform _transform;


    private void Awake()
    {
        _transform = GetComponent<RectTransform>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (_topMargin != null)
        {
            var tmpValue = _topMargin.rect.height + _offsetMax.y;
            // The top and right edges are measured inward from the upper-right anchors, so their
            // offsets are negative. For example, an 80-high top margin with _offsetMax.y 10 gives
            // offsetMax.y = -90.
            _transform.offsetMax = new Vector2(_transform.offsetMax.x, -tmpValue);
        }
        if (_rightMargin != null)
        {
            var tmpValue = _rightMargin.rect.width + _offsetMax.x;
            _transform.offsetMax = new Vector2(-tmpValue, _transform.offsetMax.y);
        }
        if (_bottomMargin != null)
        {
            var tmpValue = _bottomMargin.rect.height + _offsetMin.y;
            // The bottom and left offsets are positive because they count up and right from the
            // lower-left anchors.
            _transform.offsetMin = new Vector2(_transform.offsetMin.x, tmpValue);
        }
        if (_leftMargin != null)
        {
            var tmpValue = _leftMargin.rect.width + _offsetMin.x;
            _transform.offsetMin = new Vector2(tmpValue, _transform.offsetMin.y);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_topMargin != null)
        {
            // Only the top margin is tracked after Start, and it is written only when the value
            // has changed.
            float tmpValue = _topMargin.rect.height + _offsetMax.y;
            tmpValue *= -1;
            if (_transform.offsetMax.y != tmpValue)
            {
                _transform.offsetMax = new Vector2(_transform.offsetMax.x, tmpValue);
            }
        }
    }
}
