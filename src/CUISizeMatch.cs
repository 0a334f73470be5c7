/*
 * Runs in edit mode and play mode, and every frame copies the target's sizeDelta width, height or
 * both onto this RectTransform when they differ.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CUISizeMatch : MonoBehaviour
{
    [SerializeField] private RectTransform _target;
    [SerializeField] private bool _matchWidth;
    [SerializeField] private bool _matchHeight;

    private RectTransform _transform;

    private RectTransform Transform
    {
        get {
            if(_transform == null)
            {
                _transform = transform as RectTransform;
            }
            return _transform;
        }
    }

    void Update ()
    {
        if (_target == null)
        {
            return;
        }

        // sizeDelta, not the rect size, is compared and copied. With stretched anchors it is the
        // offset from the anchor rect that is matched, not the visible size.
        if (_matchWidth && _target.sizeDelta.x != Transform.sizeDelta.x)
        {
            var tmpSize = Transform.sizeDelta;
            tmpSize.x = _target.sizeDelta.x;
            Transform.sizeDelta = tmpSize;
        }
        if (_matchHeight && _target.sizeDelta.y != Transform.sizeDelta.y)
        {
            var tmpSize = Transform.sizeDelta;
            tmpSize.y = _target.sizeDelta.y;
            Transform.sizeDelta = tmpSize;
        }
    }
}
