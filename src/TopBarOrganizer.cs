/*
 * Sizes and places two text boxes between a left and a right anchor every frame, also in the
 * editor. It leaves a _middleWidth gap between the boxes and a _margin at each anchor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TopBarOrganizer : MonoBehaviour
{
    [SerializeField] private RectTransform _textLeft;
    [SerializeField] private Transform _anchorLeft;
    [SerializeField] private RectTransform _textRight;
    [SerializeField] private Transform _anchorRight;
    [SerializeField] private float _middleWidth;
    [SerializeField] private float _margin;
    private float _textWidth;

    // Update is called once per frame
    void Update()
    {
        if (_textLeft == null || _textRight == null || _anchorLeft == null || _anchorRight == null)
        {
            return;
        }

        // Each box gets half of the anchor span minus the middle gap, less the margin. Anchors 10
        // apart, a middle of 2 and a margin of 0.5 give a width of 3.5, with each box centred 2.25
        // in from its anchor.
        float width = (Mathf.Abs(_anchorLeft.position.x - _anchorRight.position.x) - _middleWidth) * 0.5f - _margin;
        if (width != _textWidth)
        {
            _textWidth = width;
            _textLeft.sizeDelta = new Vector2(_textWidth, _anchorLeft.localScale.y);
            _textLeft.position = _anchorLeft.position + Vector3.right * (_textWidth * 0.5f + _margin);
            _textRight.sizeDelta = new Vector2(_textWidth, _anchorLeft.localScale.y);
            _textRight.position = _anchorRight.position - Vector3.right * (_textWidth * 0.5f + _margin);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (_anchorLeft == null || _anchorRight == null)
        {
            return;
        }
        // Draws the line between the inner ends of the two text widths.
        Debug.DrawLine(_anchorLeft.position + Vector3.right * _textWidth, _anchorRight.position - Vector3.right * _textWidth, Color.blue);
    }
}
