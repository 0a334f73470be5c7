/*
 * Stacks the active children of this RectTransform in a row or column and resizes the container to
 * fit them. Fix chooses the anchors, pivot, direction and start point from _alignment, places each
 * active child after the previous one, and records every placed size and position. Update calls
 * Fix again when the number of children changes, or when an active child's position or size no
 * longer matches the recorded values. OnEnable lays the children out once and records the child
 * count.
 */
using UnityEngine;

public class CInLineLayout : MonoBehaviour
{
    [SerializeField] private bool _forceExpandWidth = true;
    [SerializeField] private bool _forceExpandHeight = true;
    [SerializeField] private bool _forceChildExpand = true;
    [SerializeField] private RectOffset _padding;
    [SerializeField] private TextAnchor _alignment;
    [SerializeField] private bool _horizontal;
    [SerializeField] private float _spacing;

    /// <summary>
    /// These hold the cached child count plus the sizes and positions written by the last Fix.
    /// Update compares against them to detect changes made elsewhere.
    /// </summary>
    int _childCount;
    Vector2[] _sizes;
    Vector2[] _positions;
    RectTransform _transformCache;

    public float spacing
    {
        get { return _spacing; }
    }

    public RectOffset padding
    {
        get { return _padding; }
    }

    /// <summary>
    /// Fetches the RectTransform on first use, so Fix works even if it is called before Awake.
    /// </summary>
    private RectTransform _transform
    {
        get
        {
            if (_transformCache == null)
            {
                _transformCache = GetComponent<RectTransform>();
            }
            return _transformCache;
        }
    }

    private void Awake()
    {
        _transformCache = GetComponent<RectTransform>();
    }

    private void OnEnable()
    {
        _childCount = _transform.childCount;
        Fix();
    }

    // Update is called once per frame
    void Update()
    {
        // A change in child count rebuilds the arrays before any index lookup, which keeps
        // _positions and _sizes the same length as the child list in the loop below.
        if (_transform.childCount != _childCount)
        {
            Fix();
            _childCount = _transform.childCount;
            return;
        }

        for (int i = 0; i < _transform.childCount; i++)
        {
            var tmpChild = _transform.GetChild(i) as RectTransform;
            // Inactive children are skipped here and in Fix, so their array entries stay at zero.
            if (tmpChild.gameObject.activeSelf)
            {
                if (tmpChild.anchoredPosition != _positions[i] || tmpChild.sizeDelta != _sizes[i])
                {
                    Fix();
                    return;
                }
            }
        }
    }


    public void Fix()
    {
        Vector2 anchorMax = Vector2.zero;
        Vector2 anchorMin = Vector2.zero;
        Vector2 pivot = Vector2.zero;
        // Unless an alignment below changes them, the stack runs right or up from the lower-left
        // corner, and LowerLeft relies on this.
        Vector2 dir = Vector2.one;
        Vector2 startPos = Vector2.zero;

        if (_horizontal)
        {
            dir = Vector2.right;
        }
        else
        {
            dir = Vector2.up;
        }

        // The middle and centre alignments overwrite the serialized _horizontal, so the size pass
        // below also follows the axis they force.
        if (_alignment == TextAnchor.UpperRight)
        {
            anchorMax = Vector2.one;
            anchorMin = Vector2.one;
            pivot = Vector2.one;
            dir *= -1;
            startPos = -Vector2.right * _padding.right - Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerRight)
        {
            anchorMax = Vector2.right;
            anchorMin = Vector2.right;
            pivot = Vector2.right;

            if (_horizontal)
                dir *= -1;

            startPos = -Vector2.right * _padding.right + Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleRight)
        {
            _horizontal = true;
            dir = -Vector2.right;
            anchorMax = Vector2.up * 0.5f + Vector2.right;
            anchorMin = Vector2.up * 0.5f + Vector2.right;
            pivot = Vector2.up * 0.5f + Vector2.right;
            startPos = -Vector2.right * _padding.right;
        }
        else if (_alignment == TextAnchor.UpperLeft)
        {
            anchorMax = Vector2.up;
            anchorMin = Vector2.up;
            pivot = Vector2.up;
            if (_horizontal == false)
                dir *= -1;

            Debug.Log(_padding);
            startPos = Vector2.right * _padding.left - Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerLeft)
        {
            startPos = Vector2.right * _padding.left + Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleLeft)
        {
            _horizontal = true;
            dir = Vector2.right;
            anchorMax = Vector2.up * 0.5f;
            anchorMin = Vector2.up * 0.5f;
            pivot = Vector2.up * 0.5f;
            startPos = Vector2.right * _padding.left;
        }
        else if (_alignment == TextAnchor.UpperCenter)
        {
            _horizontal = false;
            dir = -Vector2.up;
            // With _forceChildExpand, children stretch across the full top width, and their width
            // offset is zeroed in the loop.
            if (_forceChildExpand)
            {
                anchorMin = Vector2.up;
                anchorMax = Vector2.right + Vector2.up;
            }
            else
            {
                anchorMin = Vector2.right * 0.5f + Vector2.up;
                anchorMax = Vector2.right * 0.5f + Vector2.up;
            }
            pivot = Vector2.right * 0.5f + Vector2.up;
            startPos = -Vector2.up * _padding.top;
        }
        else if (_alignment == TextAnchor.LowerCenter)
        {
            _horizontal = false;
            dir = Vector2.up;
            anchorMax = Vector2.right * 0.5f;
            anchorMin = Vector2.right * 0.5f;
            pivot = Vector2.right * 0.5f;
            startPos = Vector2.up * _padding.bottom;
        }
        else if (_alignment == TextAnchor.MiddleCenter)
        {
            // MiddleCenter stacks leftward from the right edge with centred pivots, so each start
            // is moved by half the child's size both before and after the child is placed. For
            // example, with no right padding a 40-wide child sits at x = -20, and the next one
            // begins at -40 minus the spacing.
            _horizontal = true;
            dir = -Vector2.right;
            anchorMax = Vector2.up * 0.5f + Vector2.right;
            anchorMin = Vector2.up * 0.5f + Vector2.right;
            pivot = Vector2.one * 0.5f;
            startPos = -Vector2.right * _padding.right;
        }

        _sizes = new Vector2[_transform.childCount];
        _positions = new Vector2[_transform.childCount];
        int tShown = 0;

        for (int i = 0; i < _transform.childCount; i++)
        {
            var tmpChild = _transform.GetChild(i) as RectTransform;
            if (tmpChild.gameObject.activeSelf)
            {
                tmpChild.anchorMax = anchorMax;
                tmpChild.anchorMin = anchorMin;
                tmpChild.pivot = pivot;

                if (_forceChildExpand && _alignment == TextAnchor.UpperCenter)
                {
                    tmpChild.sizeDelta = Vector2.up * tmpChild.sizeDelta.y;
                }

                if (_alignment == TextAnchor.MiddleCenter)
                    startPos += Vector2.Scale(tmpChild.sizeDelta, dir * 0.5f);

                // The next start is this child's position plus its size along the axis plus the
                // spacing. For example, UpperLeft horizontal with left padding 10, widths 50 and
                // 30 and spacing 5 puts the children at 10 and 65.
                tmpChild.anchoredPosition = startPos;

                if (_alignment == TextAnchor.MiddleCenter)
                    startPos += Vector2.Scale(tmpChild.sizeDelta, dir * 0.5f) + dir * _spacing;
                else
                    startPos = tmpChild.anchoredPosition + Vector2.Scale(tmpChild.sizeDelta, dir) + dir * _spacing;

                _sizes[i] = tmpChild.sizeDelta;
                _positions[i] = tmpChild.anchoredPosition;
                tShown++;
            }
        }

        // The container size sums the main-axis sizes plus the spacing between shown children, and
        // takes the largest cross-axis size. Padding is not added. For example, widths 50 and 30
        // with spacing 5 give 85.
        Vector2 sizeDelta = Vector2.zero;
        if (_horizontal)
        {
            for (int i = 0; i < _sizes.Length; i++)
            {
                var tmpSize = _sizes[i];
                if (tmpSize.y > sizeDelta.y)
                    sizeDelta.y = tmpSize.y;
                sizeDelta.x += tmpSize.x;
            }

            sizeDelta.x += _spacing * (tShown - 1);
        }
        else
        {
            for (int i = 0; i < _sizes.Length; i++)
            {
                var tmpSize = _sizes[i];
                if (tmpSize.x > sizeDelta.x)
                    sizeDelta.x = tmpSize.x;
                sizeDelta.y += tmpSize.y;
            }

            sizeDelta.y += _spacing * (tShown - 1);
        }

        // Turning off a _forceExpand flag keeps the container's current size on that axis.
        if (_forceExpandHeight == false)
            sizeDelta.y = _transform.sizeDelta.y;

        if (_forceExpandWidth == false)
            sizeDelta.x = _transform.sizeDelta.x;

        _transform.sizeDelta = sizeDelta;
    }
}
