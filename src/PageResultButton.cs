/*
 * Fills one search-result row with a page's title, snippet and tag, and opens the book at that
 * page when clicked. SetData must run before GoToPage, because it stores the unit, course and page
 * number that GoToPage passes on.
 */
using TMPro;
using UnityEngine;

public class PageResultButton : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI pageTitleMesh;
    [SerializeField]
    private TextMeshProUGUI pageSnippetMesh;
    [SerializeField]
    private TextMeshProUGUI pageTagMesh;
    [SerializeField]
    private string defaultTagText = "Etiquetado bajo <b>";
    [SerializeField]
    private float heightLossWithoutTag = 30f;

    private CCourse _course;
    private CCourse.Unit _unit;
    private int _pageNumber;

    public void SetData(int pageNumber, string pageTitle, string pageSnippet, string pageTag, CCourse course, CCourse.Unit unit)
    {
        _pageNumber = pageNumber;
        // Page numbers are stored zero-based and shown one-based, padded to two digits: page 4
        // shows as 05 and page 11 as 12.
        string showPageNumber = (_pageNumber + 1).ToString();
        if (showPageNumber.Length == 1)
            showPageNumber = "0" + showPageNumber;
        pageTitleMesh.text = "<b>" + pageTitle + " - </b>Pág. " + showPageNumber;
        // A tag of three characters or fewer is hidden, and the row's bottom edge is raised by
        // heightLossWithoutTag, which makes the row shorter.
        if (pageTag.Length > 3)
            pageTagMesh.text = defaultTagText + pageTag;
        else
        {
            pageTagMesh.gameObject.SetActive(false);
            RectTransform tRect = (RectTransform)transform;
            tRect.offsetMin = new Vector2(tRect.offsetMin.x, tRect.offsetMin.y + heightLossWithoutTag);
        }
        pageSnippetMesh.text = pageSnippet;
        _course = course;
        _unit = unit;
    }

    public void GoToPage()
    {
        LoadBookFromSearch(_unit, _course, _pageNumber);
    }

    /// <summary>
    /// Sets the same search flags and page as MainMenu.LoadBookFromSearch but skips SetUnit, so
    /// MainMenu's unit and course are left as they were.
    /// </summary>
    public void LoadBookFromSearch(CCourse.Unit aUnit, CCourse aCourse, int aPageNumber = -1)
    {
        aUnit.SetSectionNames(IndexPopup.GetDefaultSectionNames());
        GlobalValues.afterSearchButtons = true;
        GlobalValues.startUnitAtPart = false;


        if (aPageNumber != -1)
        {
            GlobalValues.bookPage = aPageNumber;
            GlobalValues.startInPage = true;
        }
        GlobalValues.ExecuteNextFrame(() =>
        {
            GlobalValues.LoadBook(aUnit, aCourse);
        });
    }
}
