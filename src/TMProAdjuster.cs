/*
 * Keeps a TextMeshPro's rect as wide as its rendered text and stretches a set of renderers to the
 * same width, in edit mode as well. Update acts only when the text differs from the last handled
 * text. It forces a mesh update first so that renderedWidth reflects the new string.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshPro))]
[ExecuteInEditMode]
public class TMProAdjuster : MonoBehaviour
{
    [SerializeField]
    Renderer[] _targets;

    string _textCache;

    TextMeshPro _tmp;
    RectTransform rectTransform
    {
        get
        {
            if (_transform == null)
            {
                _transform = GetComponent<RectTransform>();
            }

            return _transform;
        }
    }
    RectTransform _transform;

    void Awake()
    {
        _tmp = GetComponent<TextMeshPro>();
    }

    void Update()
    {

        if (_textCache != _tmp.text)
        {
            Vector3 target = rectTransform.sizeDelta;
            _tmp.ForceMeshUpdate();

            // With no rendered width, the targets' x scale is reset to 1 and the rect width is
            // left as it was.
            if (_tmp.renderedWidth == 0)
            {
                for (int i = 0; i < _targets.Length; i++)
                {
                    Renderer r = _targets[i];
                    target = r.transform.localScale;

                    target.x = 1;

                    r.transform.localScale = target;
                }
            }
            else
            {
                target.x = _tmp.renderedWidth;
                rectTransform.sizeDelta = target;

                for (int i = 0; i < _targets.Length; i++)
                {
                    Renderer r = _targets[i];

                    target = r.transform.localScale;

                    // The bounds width divided by the current x scale gives the renderer's
                    // unscaled width, so the scale is the text width over that: 6 of text on a
                    // renderer 2 wide at scale 1 gives a scale of 3.
                    target.x = _tmp.renderedWidth / ((r.bounds.extents.x * 2) / r.transform.localScale.x);

                    r.transform.localScale = target;
                }
            }

            _textCache = _tmp.text;
        }

    }
}
