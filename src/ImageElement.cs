/*
 * Loads a picture from a node's src, sizes the element to the picture's aspect ratio within screen
 * limits, and opens it fullscreen with its alt text when clicked. Loading starts a frame after
 * SetText, and OnLoadImage completes the work; subclasses override OnLoadImage to add their own
 * content once the sprite is known.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageElement : TextElement {
    [SerializeField]
    protected Image _image;
    [SerializeField]
    private AspectRatioFitter _fitter;
    [SerializeField]
    private GameObject _loading;
    [SerializeField]
    private GameObject _zoomButton;
    [SerializeField]
    private float heightDifference = 100;

    [SerializeField]
    private float _minHeightForZoom = 400;
    [SerializeField]
    private float _minWidthForZoom = 300;

    string _altText;

    bool canZoom;
    Animator zoomButtonAnim;

    protected override void Start()
    {
        _loading.SetActive(true);
        if(_zoomButton!=null)
        {
            zoomButtonAnim = _zoomButton.GetComponent<Animator>();
        }
        base.Start();
    }

    public override void SetText(HtmlAgilityPack.HtmlNode aNode, XMLInterpreter aInterpreter)
    {
        // The src attribute is required; the same path is stored as Content and used for loading.
        ContentType = Type.Image;
        Content = aNode.Attributes["src"].Value;

        DoneLoading = false;
		// The load starts one frame later rather than inside SetText.
		GlobalValues.ExecuteNextFrame(() => {
			StartCoroutine(GlobalValues.GetImageRoutine(Content, OnLoadImage, false));
		}, 1);
		
        var tAttrib = aNode.Attributes["alt"];
        if (tAttrib != null)
        {
            _altText = tAttrib.Value;
        }
        else
        {
            _altText = "";
        }
    }

    protected virtual void OnLoadImage(Sprite aSprite)
    {
        if (_image == null)
            return;

        _image.sprite = aSprite;

        if (_image.sprite != null)
        {
            // Height is the usable width divided by the aspect ratio, where the width is capped by
            // the screen height and by the sprite's own width so small images are not enlarged.
            // Example: width 600, screen 1000 at scale 1 and a 400x200 sprite give 400 / 2 = 200.
            float tRatio = _image.sprite.rect.width / _image.sprite.rect.height;

            float tVal = _transform.rect.width;

            if (Screen.height / _canvas.scaleFactor < tVal)
                tVal = Screen.height / _canvas.scaleFactor;

            if (_image.sprite.rect.width < tVal)
                tVal = _image.sprite.rect.width;

            _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, tVal / tRatio);

            // Only when the result is taller than the screen is heightDifference taken off.
            if (_transform.sizeDelta.y > Screen.height)
            {
                _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, _transform.sizeDelta.y - heightDifference);
            }

            _fitter.aspectRatio = tRatio;

            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);


            // Zoom is allowed only for pictures at least _minWidthForZoom wide and
            // _minHeightForZoom tall, 300 by 400 by default.
            if (_image.sprite.rect.height < _minHeightForZoom || _image.sprite.rect.width < _minWidthForZoom)
            {
                canZoom = false;
                if(_zoomButton!=null)
                {
                    _zoomButton.SetActive(false);
                }
            }
            else
            {
                canZoom = true;
            }
        }
        else
        {
            // A failed load shows the missing-image sprite and hides zoom, while canZoom stays
            // unchanged.
            _image.sprite = GlobalValues.MissingImage;

            if(_zoomButton!=null)
            {
                _zoomButton.SetActive(false);
            }
        }

        _loading.SetActive(false);
        DoneLoading = true;
    }

    public virtual void OnClick()
    {
        if (_container != null)
        {
            _container.FullscreenImage(_image.sprite, _altText, null);
        }
    }

    public void HighlightZoom()
    {
        if (canZoom)
        {
            zoomButtonAnim.SetTrigger("jump");
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
