/*
 * Searches the text of the current group's courses and lists the matching pages grouped by unit.
 * SearchCourses clears old results, drops short words, normalises accents and punctuation, and
 * starts the DoSearch coroutine; it stops any earlier run first, and hiding the panel also stops
 * it. After a delay, DoSearch compares each page's description and tag-stripped text with the
 * keywords and collects one UnitSearchButton data object per unit in _tempButtons. It then clones
 * the prefab for each into the scroll list and hooks every clone to scroll changes so it can check
 * its own visibility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using HtmlAgilityPack;
using System.Collections;

public class SearchMenu : MonoBehaviour {

    public UIPanel panelSearch;

    [SerializeField] [TextArea]
    private string errorText = "ERROR: la búsqueda debe tener al menos [X] caracteres.";
    [SerializeField] [TextArea]
    private string resultadosText = "Se encontraron [X] resultados.";
    [SerializeField] [TextArea]
    private string nadaText = "No se encontró ningún resultado.";

    [SerializeField] [Header("Textos")]
    TextMeshProUGUI textNotification;
    [SerializeField]
    private ScrollRect _scroll;
    [SerializeField]
    private TMP_InputField textInput;

    [SerializeField] [Header("Búsqueda")]
    private int _minWordSize = 3;
    [SerializeField]
    private int _wordsInSnippet = 10;
    [SerializeField]
    private int _maxTagsShown = 4;
    [SerializeField]
    private bool _helpOrthography = true;
    [SerializeField]
    private float startTime = 1f;

    [SerializeField]
    private UnitSearchButton _unitButtonPrefab;
    [SerializeField]
    private Transform _unitsRoot;
    [SerializeField]
    private GameObject loadingGameObject;
    /// <summary>
    /// Result data built by DoSearch before any prefab clone exists; InstantiateFoundUnitButtons
    /// copies each entry into a clone held in _buttons.
    /// </summary>
    private List<UnitSearchButton> _tempButtons;
    private List<UnitSearchButton> _buttons;

    private string lastInput;

    private Coroutine doSearchCoroutine;

    private void Start()
    {
        // A search still running is stopped when the panel hides. When returning from a
        // search-opened book, the stored query goes back into the input and runs again.
        panelSearch.OnHide.AddListener(CancelSearchCourses);
        loadingGameObject.SetActive(false);

        if (GlobalValues.afterSearchButtons)
        {
            textInput.text = GlobalValues.lastSearch;
            SearchCourses();
        }
    }

    public void SearchCourses()
    {
        ClearButtonList();

        string textToSearch = textInput.text.ToLower();
        // Example with _minWordSize 3: "El sol y la luna" becomes "el sol y la luna" and then "sol
        // luna".
        textToSearch = RemoveSmallWords(textToSearch, _minWordSize);

        // The length check runs on the simplified query with whitespace removed. A query made only
        // of short words or symbols shows the error, hides the loading indicator and stops here.
        if (SimplifyForOrthography(CStrings.RemoveWhitespaces(textToSearch)).Length < _minWordSize)
        {
            textNotification.text = errorText.Replace("[X]", _minWordSize.ToString());
            textNotification.gameObject.SetActive(true);
            loadingGameObject.SetActive(false);
            return;
        }

        // Stores the query before simplification, so restoring it gives back the lowercased words
        // with their accents.
        GlobalValues.lastSearch = textToSearch;
        textToSearch = SimplifyForOrthography(textToSearch);
        print("Searching for '" + textToSearch + "'...");


        CCourse[] courses = Session.Instance.GetGroupCurriculaCourses().ToArray();
        // Stops any earlier search so that two coroutines never add results to the same lists.
        if (doSearchCoroutine != null)
        {
            StopCoroutine(doSearchCoroutine);
            doSearchCoroutine = null;
        }
        doSearchCoroutine = StartCoroutine(DoSearch(courses, textToSearch));
    }

    private IEnumerator DoSearch(CCourse[] tCourses, string searchString)
    {
        yield return new WaitForSecondsRealtime(startTime);

        // Each page's description and text are lowercased and simplified like the query, and the
        // text is also stripped of markup, so matching is a plain substring test per keyword.
        string[] keywords = searchString.Split(' ');
        foreach (CCourse tCourse in tCourses)
        {
            Debug.Log("the course id " + tCourse.title);
            for (int i = 0; i < tCourse.units.Length; ++i)
            {
                List<int> tNumbers = new List<int>();
                List<string> tTitles = new List<string>();
                List<string> tTexts = new List<string>();
                List<string> tTags = new List<string>();
                for (int j = 0; j < tCourse.units[i].PageCount; ++j)
                {
                    CCourse.Page tPage = tCourse.units[i].pages[j];

                    string title = tPage.description.ToLower();
                    title = SimplifyForOrthography(title);

                    string text = tPage.text.ToLower();
                    text = TransformarTodasTags(text);
                    text = SimplifyForOrthography(text);

                    int matches = 0;
                    // A page matches when any keyword appears in its description, which records it
                    // and stops the loop, or when every keyword appears in its text. The break
                    // keeps the count below the keyword total, so a page is never added twice.
                    // Example: keywords sol and luna, both in the text and neither in the
                    // description, give matches 2, and the page is added once.
                    for (int k = 0; k < keywords.Length; ++k)
                    {
                        if (title.Contains(keywords[k]))
                        {
                            tNumbers.Add(j);
                            tTitles.Add(tPage.title);
                            tTexts.Add(SnipText(tPage.text, keywords, false));
                            tTags.Add(SnipText(tPage.description, keywords, true));

                            break;
                        }
                        if (text.Contains(keywords[k]))
                            matches++;

                    }
                    if (matches == keywords.Length)
                    {
                        tNumbers.Add(j);
                        tTitles.Add(tPage.title);
                        tTexts.Add(SnipText(tPage.text, keywords, false));
                        tTags.Add(SnipText(tPage.description, keywords, true));
                    }
                }
                // A unit gets result data only if at least one of its pages matched.
                if (tTitles.Count > 0)
                {
                    CreateUnitButton(i, tCourse.units[i], tNumbers, tTitles, tTexts, tTags, tCourse);
                }
            }
        }

        loadingGameObject.SetActive(false);

        // The total sums each unit's page results. The notification gets the count text but stays
        // hidden; with no results it is shown with the empty-result message instead.
        if (_tempButtons.Count > 0)
        {
            int resultados = 0;
            foreach (UnitSearchButton tUnit in _tempButtons)
                resultados += tUnit.PageResultCount();
            textNotification.text = resultadosText.Replace("[X]", resultados.ToString());
            textNotification.gameObject.SetActive(false);
            InstantiateFoundUnitButtons();
        }
        else
        {
            textNotification.gameObject.SetActive(true);
            textNotification.text = nadaText;
        }
        yield return null;
    }

    /// <summary>
    /// Crea un snippet de texto donde aparece la palabra buscada en el medio del texto [o del tag] pronunciada.
    /// </summary>
    /// <param name="text">Original.</param>
    /// <param name="keywords">List of keywords to search for.</param>
    /// <param name="isTag">If set to <c>true</c> is tag.</param>
    private string SnipText(string text, string[] keywords, bool isTag)
    {
        int tMatchIndex = 0;
        string tText = TransformarTodasTags(text);
        int toSnip = _wordsInSnippet;
        // Line breaks become spaces and a space is added after each period. Both arrays below are
        // split from this same string, and simplification never removes spaces, so index i names
        // the same word in each.
        tText = tText.Replace("\r\n", " ");
        tText = tText.Replace("\r", " ");
        tText = tText.Replace("\n", " ");
        tText = tText.Replace(".", ". ");

        tText = tText.Replace("  ", " ");
        string[] tTextArray = tText.Split(' ');
        string[] tOrthography = SimplifyForOrthography(tText.ToLower()).Split(' ');


        tText = "";
        // Every word whose simplified form contains a keyword is bolded, and tMatchIndex ends at
        // the last such word. When punctuation made the original longer, the closing tag goes at
        // the simplified length: "sol," becomes "<b>sol</b>,". For text snippets a match also
        // starts the result with an ellipsis; tags get none.
        for (int i = 0; i < tOrthography.Length; ++i)
        {
            for (int j = 0; j < keywords.Length; ++j)
            {
                if (tOrthography[i].Contains(keywords[j]))
                {
                    tMatchIndex = i;
                    if (tTextArray[i].Length == tOrthography[i].Length)
                        tTextArray[i] = "<b>" + tTextArray[i] + "</b>";
                    else
                    {
                        tTextArray[i] = tTextArray[i].Insert(tOrthography[i].Length, "</b>");
                        tTextArray[i] = "<b>" + tTextArray[i];
                    }
                    if (isTag)
                        break;
                    tText = "... ";
                    break;
                }
            }
        }
        // tMatchIndex stays 0 both when nothing matched and when only the first word did, so the
        // first word is checked here on its own.
        if (tMatchIndex == 0)
        {
            for (int j = 0; j < keywords.Length; ++j)
            {
                if (tOrthography[0].Contains(keywords[j]))
                {
                    tTextArray[0] = tTextArray[0].Insert(tOrthography[0].Length, "</b>");
                    tTextArray[0] = "<b>" + tTextArray[0];
                }
            }
        }

        if (isTag)
            toSnip = _maxTagsShown;

        // Copies up to half a window of words before the match, or every word before it when fewer
        // exist. Example: window 10, match at word 7, gives words 2 to 6.
        if (tMatchIndex - (toSnip / 2) >= 0)
        {
            //Antes
            for (int i = tMatchIndex - (toSnip / 2); i < tMatchIndex; ++i)
                tText = tText + tTextArray[i] + " ";
        }
        else
        {
            for (int i = 0; i < tMatchIndex; ++i)
                tText = tText + tTextArray[i] + " ";
        }

        // When half a window fits after the match and the match is near the start, the window is
        // filled while counting the pieces already taken. Example: window 10, text snippet, match
        // at word 3: tText holds the ellipsis and words 0 to 2, which split into 5 pieces, so
        // limit is 8 and words 3 to 7 are added. Otherwise the match and the next half window are
        // added.
        if (tMatchIndex + (toSnip / 2) < tTextArray.Length)
        {
            //Despues
            if (tMatchIndex - (toSnip / 2) <= 0)
            {
                string[] tArray = tText.Split(' ');
                int limit = tMatchIndex + toSnip - tArray.Length;
                if (limit < tTextArray.Length)
                {
                    for (int i = tMatchIndex; i < limit; ++i)
                        tText = tText + tTextArray[i] + " ";
                }
                else
                {
                    for (int i = tMatchIndex; i < tTextArray.Length; ++i)
                        tText = tText + tTextArray[i] + " ";
                }
            }
            else
            {
                for (int i = tMatchIndex; i < tMatchIndex + (toSnip / 2); ++i)
                    tText = tText + tTextArray[i] + " ";
            }
            if (!isTag)
                tText += "...";
        }
        else
        {
            // Near the end of the text, everything from the match onward is appended and the final
            // trailing space is cut off.
            for (int i = tMatchIndex; i < tTextArray.Length; ++i)
                tText = tText + tTextArray[i] + " ";
            tText = tText.Remove(tText.LastIndexOf(' '));
            if (isTag)
            {
                int comma = tText.LastIndexOf(',');
                if (comma > 0)
                    tText.Remove(comma);
            }
        }

        return tText;
    }

    /// <summary>
    /// Parses the string as HTML and walks the nodes breadth-first. Any element whose name is not
    /// in tags is replaced by its children; with the empty tags list every element is unwrapped and
    /// its text is kept. Null or empty input returns an empty string.
    /// </summary>
    internal static string RemoveUnwantedTags(string data)
    {
        if (string.IsNullOrEmpty(data)) return string.Empty;

        var document = new HtmlDocument();
        document.LoadHtml(data);

        string[] tags = { };

        var nodes = new Queue<HtmlNode>(document.DocumentNode.SelectNodes("./*|./text()"));
        while (nodes.Count > 0)
        {
            var node = nodes.Dequeue();
            var parentNode = node.ParentNode;

            if (!ListUtils.Contains(tags, node.Name) && node.Name != "#text")
            {
                var childNodes = node.SelectNodes("./*|./text()");

                if (childNodes != null)
                {
                    foreach (var child in childNodes)
                    {
                        nodes.Enqueue(child);
                        // Children move in front of the element in the same parent and are queued,
                        // so nested elements are unwrapped in later passes of the loop.
                        parentNode.InsertBefore(child, node);
                    }
                }
                parentNode.RemoveChild(node);
            }
        }

        return document.DocumentNode.InnerHtml;
    }

    /// <summary>
    /// Keeps the space-separated words of at least minWordSize characters, joined by single spaces;
    /// input made only of short words returns an empty string.
    /// </summary>
    private string RemoveSmallWords(string text, int minWordSize)
    {
        string[] tArray = text.Split(' ');
        string tString = "";
        for (int i = 0; i < tArray.Length; ++i)
        {
            if (tArray[i].Length >= minWordSize)
                tString += tArray[i] + " ";
        }
        int index = tString.LastIndexOf(' ');
        if (index > 0)
            tString = tString.Remove(index);
        return tString;
    }

    /// <summary>
    /// Folds accented vowels, ü and ñ to plain letters and v to b, so b and v spellings match each
    /// other. With specialCharacters, common punctuation is removed, and double quotes are turned
    /// into question marks first and removed with them. Example on already lowercased input:
    /// "¿vía?" becomes "bia".
    /// </summary>
    private string SimplifyForOrthography(string text, bool specialCharacters = true)
    {
        if (!_helpOrthography)
            return text;
        string tText = text;
        tText = tText.Replace('á', 'a');
        tText = tText.Replace('é', 'e');
        tText = tText.Replace('í', 'i');
        tText = tText.Replace('ó', 'o');
        tText = tText.Replace('ú', 'u');
        tText = tText.Replace('ü', 'u');
        tText = tText.Replace('ñ', 'n');
        tText = tText.Replace('v', 'b');
        if (specialCharacters)
        {
            tText = tText.Replace(",", "");
            tText = tText.Replace(".", "");
            tText = tText.Replace(";", "");
            tText = tText.Replace('"', '?');
            tText = tText.Replace("?", "");
            tText = tText.Replace("¿", "");
            tText = tText.Replace("!", "");
            tText = tText.Replace("¡", "");
            tText = tText.Replace("'", "");
            tText = tText.Replace("(", "");
            tText = tText.Replace(")", "");
            tText = tText.Replace("-", "");
            tText = tText.Replace("*", "");
        }


        return tText;
    }

    /// <summary>
    /// Removes touch and wordcomplete elements together with their content, drops img tags and the
    /// p and h2 tags, then unwraps whatever markup remains through RemoveUnwantedTags.
    /// </summary>
    private string TransformarTodasTags(string text)
    {
        text = ReplaceTag(text, "touch");
        text = ReplaceTag(text, "img", true);
        text = text.Replace("<p>", "");
        text = text.Replace("</p>", "");
        text = text.Replace("<h2>", "");
        text = text.Replace("</h2>", "");
        text = ReplaceTag(text, "wordcomplete");
        text = RemoveUnwantedTags(text);
        return text;
    }
    /// <summary>
    /// Cuts the span from the first opening tag to the first closing tag, or to the first '&gt;'
    /// when noClosingTag is set. It replaces every identical copy of that span and recurses while
    /// the opening tag still appears. When the computed length is not positive, the text is
    /// returned unchanged.
    /// </summary>
    private string ReplaceTag(string text, string tag, bool noClosingTag = false, string replaceWith = "")
    {
        string tTagOpen = "<" + tag;
        string tTagClose = "</" + tag + ">";
        if (!text.Contains(tTagOpen))
            return text;
        if (noClosingTag)
            tTagClose = ">";

        int tIndex = text.IndexOf(tTagOpen);
        int tLength = text.IndexOf(tTagClose) - tIndex + tTagClose.Length;
        string tTempTag = "";
        if (tLength > 0)
            tTempTag = text.Substring(tIndex, tLength);
        else
            return text;

        string tReplacedText = text.Replace(tTempTag, replaceWith);
        if (tReplacedText.Contains(tTagOpen))
            tReplacedText = ReplaceTag(tReplacedText, tag, noClosingTag, replaceWith);

        return tReplacedText;
    }

    private void ClearButtonList()
    {
        // Scroll listeners go first because each one refers to a clone that is destroyed next.
        // Both lists are then emptied of their objects, or created on first use.
        RemoveScrollListeners();
        if (_tempButtons != null)
        {
            foreach (UnitSearchButton tButton in _tempButtons)
                if (tButton != null && tButton.gameObject != null)
                    Destroy(tButton.gameObject);
            _tempButtons.Clear();
        }
        else
            _tempButtons = new List<UnitSearchButton>();

        if (_buttons != null)
        {
            foreach (UnitSearchButton tButton in _buttons)
                if (tButton != null && tButton.gameObject != null)
                    Destroy(tButton.gameObject);
            _buttons.Clear();
        }
        else
            _buttons = new List<UnitSearchButton>();
    }
    private void CreateUnitButton(int aUnitNumber, CCourse.Unit aUnit, List<int> aPageNumbers, List<string> aPageTitles, List<string> aPageSnips, List<string> aPageTags, CCourse aCourse)
    {
        // Holds one unit's matches as data; InstantiateFoundUnitButtons later copies it into a
        // prefab clone.
        UnitSearchButton tButton = new UnitSearchButton();
        tButton.SetData(aUnitNumber, aUnit, aPageTitles, aPageSnips, aPageTags, aPageNumbers, aCourse);
        _tempButtons.Add(tButton);
    }
    /// <summary>
    /// Each clone is parented to _unitsRoot, clipped against the scroll viewport and rechecks its
    /// visibility on every scroll change. The layout is rebuilt at once so the list sizes are up to
    /// date within the same frame.
    /// </summary>
    private void InstantiateFoundUnitButtons()
    {
        foreach (UnitSearchButton tButton in _tempButtons)
        {
            UnitSearchButton tClone = Instantiate(_unitButtonPrefab, _unitsRoot, false);
            tClone.Mask = _scroll.viewport;
            tClone.SetData(tButton);
            tClone.Activate();
            _buttons.Add(tClone);
            _scroll.onValueChanged.AddListener((Vector2 aPos) =>
            {
                tClone.CheckIfVisible();
            });
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(_unitsRoot as RectTransform);
    }

    private void RemoveScrollListeners()
    {
        _scroll.onValueChanged.RemoveAllListeners();
    }

    public void OnEditFinished()
    {

    }

    public void StartSearchCourses()
    {
        // Shows the loading indicator first. SearchCourses hides it again for a query that is too
        // short, and DoSearch hides it when scanning ends.
        loadingGameObject.SetActive(true);
        SearchCourses();
    }

    public void CancelSearchCourses()
    {
        // Stops a running search. Results already gathered stay in _tempButtons, and the loading
        // indicator is left as it is.
        if (doSearchCoroutine != null)
        {
            StopCoroutine(doSearchCoroutine);
            doSearchCoroutine = null;
        }
    }
}
