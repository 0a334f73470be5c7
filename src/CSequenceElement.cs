/*
 * Shows a sequence of images that the reader scrubs with a slider or spins with a wheel,
 * cross-fading two stacked Images between neighbouring frames. SetText reads the comma-separated
 * image list and starts GetImagesRoutine, which loads one image at a time and adds a pointer
 * marker for each. Start must run after SetText, because it sizes the wheel from _sprites. When
 * every sprite is present, DoneLoadingSequence shows frame 0, lights the first pointer and, one
 * frame later, resizes the element from the images' widths. From then on slider release or wheel
 * rotation drives SetValue or WheelUpdateImage, and both repaint the pointers through OnPointerUp.
 */

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HtmlAgilityPack;

public class CSequenceElement : TextElement
{
    public const string IMAGE_LIST = "images";
    public const string CUMULATIVE = "cumulative";

    [Header("Sequence")]
    [SerializeField]
    private Image _top;
    [SerializeField]
    private Image _bottom;

    [SerializeField]
    private GameObject _loading;

    [SerializeField]
    private float _heightFactor = 140f;
    [SerializeField]
    private float _barHeight = 20f;

    [Header("Pointers")]
    [SerializeField]
    private Sprite _pointerSprite;
    [SerializeField]
    private Sprite _pointerSpriteSelected;
    [SerializeField]
    private Image _pointerPref;
    [SerializeField]
    private Transform _pointersRoot;

    [Header("Slider")]
    [SerializeField]
    private Slider _slider;

    [Header("Wheel")]
    [SerializeField]
    private Wheel wheel;

    [SerializeField]
    private bool _usesWheel;

    /// <summary>
    /// One slot per image name, filled in list order by GetImagesRoutine, with the missing-image
    /// sprite standing in for a failed load.
    /// </summary>
    private Sprite[] _sprites;
    private int _loaded;

    private Image[] _pointers;
    /// <summary>
    /// Index of the frame the wheel is on, written by WheelUpdateImage and read by OnPointerUp in
    /// wheel mode.
    /// </summary>
    private int _activePointer;
    private bool _cumulative;

    /// <summary>
    /// Index of the next image GetImagesRoutine will request; it survives between the chained
    /// coroutines and drives the sequential loading.
    /// </summary>
    int _loadedCount;

    protected override void Start()
    {
        _loading.SetActive(true);
        // Relies on SetText having already allocated _sprites, so the wheel gets one discrete
        // state per image.
        wheel.DiscreteStates = _sprites.Length;
        _activePointer = 0;
        DoneLoading = false;
        base.Start();
    }

    public void Update()
    {
        if (_usesWheel && DoneLoading) {
            WheelUpdateImage();
        }

        // Polls until every slot is non-null, as a second route to DoneLoadingSequence besides the
        // last load callback.
        if (!DoneLoading) {
            int loaded = 0;
            foreach (Sprite sp in _sprites) {
                if (sp != null)
                    loaded++;
            }

            if (loaded == _sprites.Length)
                DoneLoadingSequence();
        }
    }

    void DoneLoadingSequence () {
        SetValue(0);
        OnPointerUp();

        // The height is computed a frame later, presumably so the RectTransform width has been
        // laid out.
        GlobalValues.ExecuteNextFrame(() =>
        {
            AdjustHeight();
        }, 1);

        _loading.SetActive(false);
        DoneLoading = true;
    }

    public override void SetText(HtmlNode aNode, XMLInterpreter aInterpreter)
    {
        DoneLoading = false;

        // The images attribute is required here; its value is split on commas with no trimming, so
        // each piece is used as given.
        string[] tmpSprites = aNode.Attributes[IMAGE_LIST].Value.Split(',');
        _sprites = new Sprite[tmpSprites.Length];
        _pointers = new Image[tmpSprites.Length];

        HtmlAttribute tAttrib = aNode.Attributes[CUMULATIVE];

        // Cumulative mode keeps every pointer up to the current one highlighted instead of just
        // the current one.
        _cumulative = tAttrib != null && tAttrib.Value.ToLower() == "true";

        StartCoroutine(GetImagesRoutine(tmpSprites));
    }

    /// <summary>
    /// Requests only the image at _loadedCount; its callback starts a new run of this routine for the
    /// next index, so the images load strictly one after another and keep their list order.
    /// </summary>
    System.Collections.IEnumerator GetImagesRoutine (string[] aSprites) {
        if (_loadedCount < aSprites.Length)
        {
            StartCoroutine(GlobalValues.GetImageRoutine(aSprites[_loadedCount], (Sprite aSprite) =>
            {
                _sprites[_loadedCount] = aSprite;
                if (_sprites[_loadedCount] == null)
                    _sprites[_loadedCount] = GlobalValues.MissingImage;

                Image tPointer = Instantiate(_pointerPref, _pointersRoot, false);
                tPointer.sprite = _pointerSprite;
                tPointer.SetNativeSize();

                RectTransform tRect = tPointer.transform as RectTransform;

                // Spreads the markers evenly along the bar at mid height: with 5 images, index 2
                // gets anchor (0.5, 0.5) and index 4 gets (1, 0.5).
                Vector2 tPos = (Vector2.right * _loadedCount) / (aSprites.Length - 1) + (Vector2.up / 2);
                tRect.anchorMin = tPos;
                tRect.anchorMax = tPos;
                tRect.anchoredPosition = Vector2.zero;

                _pointers[_loadedCount] = tPointer;

                _loadedCount++;

                if (_loadedCount == aSprites.Length)
                    DoneLoadingSequence();
                else 
                    try {
                        StartCoroutine(GetImagesRoutine(aSprites));
                    }
                    catch (NullReferenceException) {
                        StopAllCoroutines();
                    }
            }, false));

            yield return null;
        }
    }

    /// <summary>
    /// Height is the narrowest usable width divided by that image's aspect ratio. Example: width
    /// 600, screen 800 at scale 1, bar 20 gives 580; a 400x300 sprite lowers it to 400 with ratio
    /// 1.33, so the height becomes 300.
    /// </summary>
    void AdjustHeight()
    {
        float tMinWidth = _transform.rect.width;

        if (Screen.height / _canvas.scaleFactor < tMinWidth)
            tMinWidth = Screen.height / _canvas.scaleFactor;

        float tRatio = -1;

        tMinWidth -= _barHeight;

        for (int i = 0; i < _sprites.Length; i++) {
            Sprite item = _sprites[i];
            if (item != null) {
                if (item.rect.width < tMinWidth) {
                    tMinWidth = item.rect.width;
                    tRatio = item.rect.width / item.rect.height;
                }
                else if (tRatio < 0) {
                    tRatio = item.rect.width / item.rect.height;
                }
            }
        }

        // Falls back to a square when no sprite supplied a ratio.
        if (tRatio <= 0)
            tRatio = 1;

        _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, tMinWidth/tRatio);

        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
    }

    /// <summary>
    /// Maps 0..1 onto the frames and blends the next frame in on top. Example with 4 sprites and
    /// 0.5: 0.5 x 3 = 1.5, so frame 1 is opaque and frame 2 is drawn at alpha 0.5.
    /// </summary>
    public void SetValue(float aValue)
    {
        if (aValue < 0)
            aValue = 0;
        else if (aValue > 1)
            aValue = 1;

        int spritecount = _sprites.Length - 1;
        int sprite1index = Mathf.FloorToInt(aValue * spritecount);
        int sprite2index = sprite1index + 1;
        float blend = aValue * spritecount - sprite1index;

        _top.sprite = _sprites[sprite1index];
        _top.color = Color.white;

        // At 1 the lower index is the last frame and there is no next one, so the second image is
        // hidden.
        if (sprite2index < _sprites.Length)
        {
            _bottom.sprite = _sprites[sprite2index];
            _bottom.color = new Color(1,1,1,blend);
        }
        else
        {
            _bottom.color = Color.clear;
        }
    }

    // For the canvas pointerdown/up events
    public void StopPagination()
    {
        CBook.Inst.StopPagination();
    }

    public void ResumePagination()
    {
        CBook.Inst.ResumePagination();
    }

    public void OnPointerUp() {
        if (!_usesWheel) { //slider 
            // Snaps the slider to the nearest frame: with 5 sprites, 0.6 x 4 = 2.4 rounds to 2, so
            // the slider is set back to 0.5.
            int tInd = Mathf.RoundToInt(_slider.value * (_sprites.Length - 1));

            for (int i = 0; i < tInd; i++) {
                if (_cumulative)
                    _pointers[i].sprite = _pointerSpriteSelected;
                else
                    _pointers[i].sprite = _pointerSprite;
            }

            _pointers[tInd].sprite = _pointerSpriteSelected;

            for (int i = tInd + 1; i < _pointers.Length; i++) {
                _pointers[i].sprite = _pointerSprite;
            }

            float val = (float)tInd / (_sprites.Length - 1);
            _slider.value = val;
            SetValue(val);
            return;
        }

        // Wheel
        for (int i = 0; i < _activePointer; i++) {
            if (_cumulative)
                _pointers[i].sprite = _pointerSpriteSelected;
            else
                _pointers[i].sprite = _pointerSprite;
        }

        _pointers[_activePointer].sprite = _pointerSpriteSelected;

        for (int i = _activePointer + 1; i < _pointers.Length; i++) {
            if (_pointers[i] != null)
                _pointers[i].sprite = _pointerSprite;
        }
    }

    void WheelUpdateImage () {
        int tCount = _sprites.Length;

        // Normalises any angle, including negative or multi-turn values, into 0..1.
        float tAngle = Mathf.Repeat(wheel.GetAngle(), 360f) / 360f;

        int tInd = Mathf.FloorToInt(tAngle * tCount);
        // The modulo wraps the last frame back to the first, so the wheel blends continuously.
        // Example with 4 sprites at 315°: 0.875 x 4 = 3.5, so frames 3 and 0 are blended at 0.5.
        int tOtherInd = (tInd + 1) % tCount;

        // In wheel mode the roles swap: _bottom holds the current frame and fades out while _top
        // holds the next one and fades in.
        _bottom.sprite = _sprites[tInd];
        _top.sprite = _sprites[tOtherInd];

        float blend = tAngle * tCount - tInd;
        Color tTopColor = _top.color;
        tTopColor.a = blend;
        _top.color = tTopColor;

        Color tBottomColor = _bottom.color;
        tBottomColor.a = 1 - blend;
        _bottom.color = tBottomColor;

        // Updates the pointer markers every frame while the wheel is active.
        _activePointer = tInd;
        OnPointerUp();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
