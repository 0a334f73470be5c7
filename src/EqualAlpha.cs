/*
 * Keeps this graphic's alpha equal to the target graphic's alpha while leaving this graphic's own
 * RGB unchanged. The colour is applied again only when the target's full colour differs from the
 * cached one.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MaskableGraphic))]
public class EqualAlpha : MonoBehaviour
{
    [SerializeField] private MaskableGraphic _target;
    private MaskableGraphic _graphic;
    private Color _targetColor;

    private void Awake()
    {
        _graphic = GetComponent<MaskableGraphic>();
        ApplyColor();
    }

    // Update is called once per frame
    void Update()
    {
        if (_target.color != _targetColor)
        {
            ApplyColor();
        }
    }

    void ApplyColor()
    {
        _targetColor = _target.color;
        var tmpGraphicColor = _graphic.color;
        tmpGraphicColor.a = _targetColor.a;
        _graphic.color = tmpGraphicColor;
    }
}
