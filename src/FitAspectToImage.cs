/*
 * Sets an AspectRatioFitter's ratio to the sprite's width over its height, for example 1920 x 1080
 * giving about 1.78. Both components are taken from the same object if unassigned. The ratio is
 * applied again whenever the Image's sprite reference changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FitAspectToImage : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private AspectRatioFitter _fitter;

    private Sprite _cachedSprite;

    private void Awake()
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }
        if (_fitter == null)
        {
            _fitter = GetComponent<AspectRatioFitter>();
        }
        FitSprite();
    }

    // Update is called once per frame
    void Update()
    {
        if (_cachedSprite != _image.sprite)
        {
            FitSprite();
        }
    }

    private void FitSprite()
    {
        // A null sprite leaves the ratio and the cached sprite unchanged.
        if (_image.sprite == null)
        {
            return;
        }

        _fitter.aspectRatio = _image.sprite.rect.width / _image.sprite.rect.height;
        _cachedSprite = _image.sprite;
    }
}
