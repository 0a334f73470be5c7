/*
 * Drives a singleton page menu. ApiStart creates one section button per section of the current
 * unit. SetPage records the page, highlights its section through SetProgression, and refills each
 * info text from its original template. Awake saves the original texts because each SetPage fills
 * in the placeholders again from those templates, not from text that has already been substituted.
 * A bracketed key such as [PAGE_NUM] is replaced with a value drawn from the page or from
 * GlobalValues.
 */
using UnityEngine;
using TMPro;
using System.Text.RegularExpressions;

public class DropMenu : MonoBehaviour
{
    private const float CLOSED_ANGLE = 0;
    private const float OPEN_ANGLE = -180;
    /// <summary>
    /// Matches the shortest bracketed span, so each [KEY] in a template is replaced separately.
    /// </summary>
    private const string REGEX = @"\[((\s*?.*?)*?)\]";

    private const string PAGE_NUM = "PAGE_NUM";
    private const string PAGE_TITLE = "PAGE_TITLE";

    private const string UNIT_NUM = "UNIT_NUM";
    private const string UNIT_TITLE = "UNIT_TITLE";
    private const string UNIT_DESC = "UNIT_DESC";
    private const string UNIT_SUBJECT = "UNIT_SUBJECT";
    private const string UNIT_GRADE = "UNIT_GRADE";

    [SerializeField] private CBookSectionButton _sectionButtonPref;
    [SerializeField] private Transform _sectionsRoot;
    [SerializeField] private TextMeshProUGUI[] _infoTexts;
    [SerializeField] private UnitStars _starCounter;
    [SerializeField] private GameObject _index;

    public SuggestionPopup suggestionPopup;

    private string[] _infoStrings;

    private TemplateBase _currentPage;
    private CBookSectionButton[] _buttons;

    /// <summary>
    /// Set to whichever instance ran Awake last.
    /// </summary>
    public static DropMenu Inst { get; private set; }

    private void Awake()
    {
        Inst = this;
        _infoStrings = new string[_infoTexts.Length];
        for (int i = 0; i < _infoTexts.Length; i++)
        {
            _infoStrings[i] = _infoTexts[i].text;
        }
    }

    private void ApiStart()
    {
        _buttons = new CBookSectionButton[GlobalValues.currentUnit.sections.Length];

        for (int i = 0; i < _buttons.Length; i++)
        {
            var tmpButton = Instantiate(_sectionButtonPref, _sectionsRoot, false);
            tmpButton.SetSection(i);
            _buttons[i] = tmpButton;
        }
    }

    /// <summary>
    /// SetProgression needs _buttons to have been built by ApiStart. It clamps the index into
    /// range, then sets every earlier button to (true, false), the chosen button to (true, true)
    /// and every later button to (false, false).
    /// </summary>
    public void SetProgression(int aValue)
    {
        if (aValue < 0)
        {
            aValue = 0;
        }
        else if (aValue >= _buttons.Length)
        {
            aValue = _buttons.Length - 1;
        }

        for (int i = 0; i < aValue; i++)
        {
            _buttons[i].SetActive(true, false);
        }

        _buttons[aValue].SetActive(true, true);

        for (int i = aValue + 1; i < _buttons.Length; i++)
        {
            _buttons[i].SetActive(false, false);
        }
    }

    public void SetPage(TemplateBase aPage)
    {
        _currentPage = aPage;

        int tmpProgression = GlobalValues.currentUnit.GetProgression(aPage.Page);

        // A negative progression leaves the section buttons as they were.
        if (tmpProgression >= 0)
        {
            SetProgression(tmpProgression);
        }

        for (var i = 0; i < _infoTexts.Length; i++)
        {
            _infoTexts[i].text = Regex.Replace(_infoStrings[i], REGEX, Replace);
        }
    }

    private string Replace(Match tMatch)
    {
        // Strips the outer brackets, so "[PAGE_NUM]" becomes the key "PAGE_NUM".
        var tmpString = tMatch.Value.Substring(1, tMatch.Value.Length - 2);
        return GetText(tmpString);
    }

    private string GetText(string aKey)
    {
        if (aKey == PAGE_NUM)
        {
            // Page is zero-based, so page index 4 displays as "5".
            return (_currentPage.Page + 1).ToString();
        }
        else if (aKey == PAGE_TITLE)
        {
            // Line breaks in the title become " - " so that it fits on one line.
            return _currentPage.pageTitle.Replace("\n", " - ");
        }
        else if (aKey == UNIT_NUM)
        {
            return GlobalValues.GetUnitNumber();
        }
        else if (aKey == UNIT_TITLE)
        {
            return "Unidad " + GlobalValues.GetUnitNumber();
        }
        else if (aKey == UNIT_DESC)
        {
            return GlobalValues.currentUnit.title;
        }
        else if (aKey == UNIT_GRADE)
        {
            return GlobalValues.currentCourse.grade.title;
        }
        else if (aKey == UNIT_SUBJECT)
        {
            return GlobalValues.currentCourse.title;
        }

        // Unknown keys are replaced by an empty string.
        return "";
    }

    public void HideIndex()
    {
        _index.SetActive(false);
        _starCounter.gameObject.SetActive(false);
    }

    public void SendSuggestion()
    {
        suggestionPopup.Show();
    }
}
