/*
 * Search-result form of the unit button that lists the matching pages of one unit as child
 * PageResultButtons and grows to fit them. SetData stores the unit, the course and the parallel
 * page lists, and Activate then uses them to build the labels, the child rows and the size. Its
 * own visibility check also swaps preset sprites in and out, and the title colour follows night
 * mode.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitSearchButton : UnitButton
{

    [SerializeField]
    private RectTransform unitTransform;

    [SerializeField]
    private Transform resultsParent;

    [SerializeField]
    private PageResultButton pageResultPrefab;

    [SerializeField]
    private Image [] _images;

    [SerializeField]
    private Sprite[] _sprites;

    private string _gradeText;

    private List<RectTransform> children;

    private List<string> _pageTitles, _pageSnippets, _pageTags;
    private List<int> _pageNumbers;

    /// <summary>
    /// Replaces the base Awake, so content is not hidden here; it also subscribes to night mode and
    /// applies the current setting at once.
    /// </summary>
    protected override void Awake()
    {
        _transform = this.transform as RectTransform;
        _visible = false;

        _pageTitles = new List<string>();
        _pageSnippets = new List<string>();
        _pageTags = new List<string>();
        _pageNumbers = new List<int>();


        children = new List<RectTransform>();
        GlobalValues.AddNightModeCallback(OnNightMode);
        OnNightMode(SaveData.Inst.nightMode);
    }

    /// <summary>
    /// Left empty so a search result does not open the unit index.
    /// </summary>
    public override void ShowIndex()
    {
    }

    public void SetData(int aNumber, CCourse.Unit aUnit, List<string> pageTitles, List<string> pageSnippets, List<string> pageTags, List<int> pageNumbers, CCourse course)
    {
        _unit = aUnit;
        _course = course;
        _unitNum = aNumber;
        _gradeText = course.grade.title + " " + course.title;
        _pageTitles = pageTitles;
        _pageSnippets = pageSnippets;
        _pageTags = pageTags;
        _pageNumbers = pageNumbers;
    }

    /// <summary>
    /// Copies references, so both buttons share the same page lists.
    /// </summary>
    public void SetData(UnitSearchButton other)
    {
        _unit = other._unit;
        _course = other._course;
        _gradeText = other._gradeText;
        _unitNum = other._unitNum;
        _pageTitles = other._pageTitles;
        _pageSnippets = other._pageSnippets;
        _pageTags = other._pageTags;
        _pageNumbers = other._pageNumbers;
    }

    public void Activate()
    {

        _title.text = _unit.title;
        _unitNumber.text = UnitButton.GetUnitNumber(_unitNum) + ".";
        _grade.text = _gradeText;

        // The four page lists are read in parallel by index, and the loop length comes from the
        // page numbers list.
        for (int i = 0; i < _pageNumbers.Count; i++)
        {
            PageResultButton pageResult = Instantiate(pageResultPrefab, resultsParent);
            pageResult.SetData(_pageNumbers[i], _pageTitles[i], _pageSnippets[i], _pageTags[i], _course, _unit);
            children.Add(pageResult.gameObject.transform as RectTransform);
        }
        SetSize();
        GlobalValues.ExecuteNextFrame(CheckIfVisible);
    }

    private void SetSize()
    {
        RectTransform parent = this.gameObject.transform as RectTransform;
        float childrenHeight = 0f;
        foreach (RectTransform r in children)
        {
            childrenHeight += r.sizeDelta.y;
        }

        // Height is the unit header plus every result row: a header of 100 with three rows of 60
        // gives 280.
        float parentHeight = unitTransform.sizeDelta.y + childrenHeight;
        parent.sizeDelta = new Vector2(parent.sizeDelta.x, parentHeight);
    }

    public int PageResultCount()
    {
        return _pageTitles.Count;
    }

    public override void CheckIfVisible()
    {
        if (this._visible)
        {
            if (!this.RectOverlaps())
            {
                // Leaving the mask clears the image sprites once a sprite has been applied.
                foreach (Image i in _images)
                {
                    if (_spriteApplied && i != null && i.sprite != null)
                    {
                        i.sprite = null;
                    }
                }
                    
                this._visible = false;
                _content.SetActive(false);
            }
        }
        else if (this.RectOverlaps())
        {

            foreach (Image i in _images)
            {
                if (_course != null && i != null)
                {
                    // _sprites is matched to _images by index.
                    for (int k = 0; k < _images.Length;k++)
                    {
                        _images[k].sprite = _sprites[k];
                    }
                }
            }

            this._visible = true;
            _spriteApplied = true;
            _content.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        GlobalValues.RemoveNightModeCallback(OnNightMode);
    }

    private void OnNightMode(bool aVal)
    {
        // White text in night mode and black otherwise, keeping the title's current alpha.
        Color c = aVal ? Color.white : Color.black;
        c.a = _title.color.a;
        _title.color = c;
    }
}
