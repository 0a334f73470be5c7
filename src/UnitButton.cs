/*
 * Base list button for a course unit that shows or hides its content depending on whether it
 * overlaps a mask area on screen. The mask's screen rectangle is cached when Mask is set and
 * recomputed when the screen size changes. SetUnit or SetCourse fills the labels and then triggers
 * a visibility check. SetImage picks the unit picture from loaded section images, from fixed
 * course images, or through a coroutine search.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UnitButton : MonoBehaviour
{

    [SerializeField]
    protected TextMeshProUGUI _unitNumber, _grade, _title;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private Button _button;

    [SerializeField]
    protected GameObject _content;

    [SerializeField]
    private GameObject shade;

      

    public bool doneLoading = false;

    protected int _unitNum;
    protected CCourse.Unit _unit;
    protected CCourse _course;

    protected RectTransform _transform, _mask;
    /// <summary>
    /// Screen-space rectangle of the mask, with y measured down from the top of the screen.
    /// </summary>
    protected Rect maskRect;
    protected bool _spriteApplied, _visible;

    [SerializeField]
    private Mask maskComponent;

    public RectTransform Mask
    {
        set
        {
            this._mask = value;
            this.maskRect = RectTransformToScreenSpace(value);
        }
    }

    protected virtual void Awake()
    {
        _transform = this.transform as RectTransform;
        _visible = false;
        // Content starts hidden until a visibility check finds the button inside the mask.
        _content.SetActive(false);
    }

    void Start()
    {
        MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);
    }

    void OnDestroy()
    {
        MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
    }

    void OnScreenSizeChange()
    {
      
        if (_mask != null)
            Mask = _mask;
    }

    public void SetUnit(int aNumber, CCourse.Unit aUnit, CCourse aCourse)
    {
        this._unit = aUnit;
        this._course = aCourse;
        
        _title.text = aUnit.title;
        _unitNum = aNumber;
        _unitNumber.text = GetUnitNumber(_unitNum);
        _grade.text = aCourse == null ? "" : aCourse.title + " -";
        // The visibility check is deferred to the next frame through GlobalValues rather than run
        // now.
        GlobalValues.ExecuteNextFrame(CheckIfVisible);
    }

    public virtual void ShowIndex()
    {
        Index.Inst.ShowIndex(_unitNum, _unit, _course);
    }

    /// <summary>
    /// Toggles content only when the state changes, so repeated calls while still visible or still
    /// hidden do nothing.
    /// </summary>
    public virtual void CheckIfVisible()
    {
        

        if (_visible)
        {
            if (!this.RectOverlaps())
            {

                _visible = false;
                _content.SetActive(false);
            }
        }
        else if (this.RectOverlaps())
        {
            _visible = true;
            _content.SetActive(true);
        }
    
    }

    private void ApplySprite(Sprite aSprite)
    {
       
        if (_image != null)
        {
            _image.sprite = aSprite;
            _spriteApplied = true;
        }
        doneLoading = true;
    }

    public static Rect RectTransformToScreenSpace(RectTransform aTransform)
    {
        Vector2 size = Vector2.Scale(aTransform.rect.size, aTransform.lossyScale);
        // Unity positions measure y up from the bottom, so y is flipped to count from the top. The
        // pivot offsets then move x to the left edge and y to the top edge.
        Rect rect = new Rect(aTransform.position.x, Screen.height - aTransform.position.y, size.x, size.y);
        rect.x -= (aTransform.pivot.x * size.x);
        rect.y -= ((1.0f - aTransform.pivot.y) * size.y);
        return rect;
    }


    protected virtual bool RectOverlaps()
    {
        try
        {
            
            Vector2 size = Vector2.Scale(_transform.rect.size, this.transform.lossyScale);
            // Only the vertical axis is tested. With the mask at y 100 and height 500, a button at
            // y 580 with height 40 overlaps, since 620 > 100 and 580 < 600. Any exception counts
            // as no overlap.
            float y = Screen.height - _transform.position.y - ((1.0f - _transform.pivot.y) * size.y);

            return (y + size.y) > maskRect.y && y < (maskRect.y + maskRect.height);
        }
        catch (Exception e)
        {
        }

        return false;
    }

    public void SetCourse(CCourse aCourse)
    {
        _title.text = aCourse.grade.title + " - " + aCourse.title;
        this._course = aCourse;
        _unit = _course.units[0];
        CheckIfVisible();
    }

    public static string GetUnitNumber(int columnNumber)
    {
        // Spreadsheet-style letters from a zero-based index, where 0 is A and 25 is Z. For 26,
        // dividend 27 gives modulo 0 and A, then dividend 1 gives another A, so the result is AA.
        int dividend = columnNumber + 1;
        string columnName = "";
        int modulo;

        while (dividend > 0)
        {
            modulo = (dividend - 1) % 26;
            columnName = Convert.ToChar('A' + modulo).ToString() + columnName;
            dividend = (dividend - modulo) / 26;
        }

        return columnName;
    }

    public void SetImage(bool hide = false)
    {
        if (hide)
        {
            doneLoading = true;
            gameObject.SetActive(false);
        }
        else
        {
            if (_course != null && _image != null)
            {
                if (_unit.ImagesLoaded && _unit.section_image_names.Length > 0)
                {
                    GlobalValues.GetImage(_unit.section_image_names[0], ApplySprite);
                }
                else if (_course.grade.title[0] == '1' || _course.grade.title[0] == '2')
                {
                    if (_course.grade.title[0] == '1')
                    {
                        ApplySprite(Index.Inst.CCNNCourseImage(1));
                    }
                    else
                    {
                        ApplySprite(Index.Inst.CCNNCourseImage(2));
                    }
                    _title.gameObject.SetActive(false);
                    shade.SetActive(false);
                    maskComponent.GetComponent<Image>().enabled = false;
                    maskComponent.enabled = false;
                    _image.preserveAspect = true;                    
                }
                else
                {
                    // Otherwise a coroutine searches for the unit's first image, then loads it and
                    // marks the unit's images as loaded so later calls can take the first branch.
                    StartCoroutine(_unit.FindFirstImage((string aImg) =>
                    {
                        GlobalValues.GetImage(aImg, ApplySprite);
                        _unit.ImagesLoaded = true;
                    }));
                }
                _content.SetActive(true);
            }else if (_image == null)
            {
                doneLoading = true;
            }
                
        }
    }
}
