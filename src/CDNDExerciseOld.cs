/*
 * Builds a drag-and-drop fill-in exercise from text in which every bracketed phrase, such as "[red
 * car]", becomes a blank. SetData and ReloadData run the same steps in a fixed order. FindFields
 * collects the bracket contents into _fields. CreateDraggables makes a shuffled option and a drop
 * zone for each field, adds options for the extra words, and gives them all one size.
 * AddSpacesToText replaces each bracket with a spacer of that width. LocateDropZones then waits a
 * frame, reads where TextMeshPro placed each spacer and centres the matching drop zone on it.
 * CheckValidity and its variant compare the option dropped in each zone with that zone's expected
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CDNDExerciseOld : MonoBehaviour
{
    /// <summary>
    /// Matches a bracketed run of word characters, whitespace, semicolons, periods, commas and
    /// colons, e.g. "[red car]"; a bracket holding any other character, such as a hyphen, is not
    /// matched and stays as plain text.
    /// </summary>
    private const string PATTERN = @"\[[\w\s\;\.\,\:]+\]";
    private const string SPRITE_TEXT_FORMAT = "I<space={0}px>I";
    private const string WHITE_COLOR_WRAP = "<color=\"white\">{0}</color>";

    [SerializeField] private GameObject loadingObject;

    [SerializeField]
    private TextMeshProUGUI _text;

    [SerializeField]
    private RectTransform _textContainer;

    [SerializeField]
    private TextMeshProUGUI _description;

    [SerializeField]
    private GameObject _descriptionContainer;

    [SerializeField]
    private AudioSource _audioSource;

    [SerializeField]
    private GameObject _audioButton;

    [SerializeField]
    private Transform _optionsRoot;

    [SerializeField]
    private CTextDraggableOld _draggablePref;

    [SerializeField]
    private CTextDropZoneOld _dropZonePref;

    [SerializeField]
    private CDropZoneOld _startDropZonePref;

    [SerializeField]
    private Color _correctColor = Color.green;

    [SerializeField]
    private Color _incorrectColor = Color.red;

    //Margin of the fields with the text around them. Setup in editor.
    [SerializeField]
    private float _maxFieldMargin = 5;

    [SerializeField]
    private int _topMarginStandalone = 80;

    [SerializeField]
    [Header("Standalone")]
    private VerticalLayoutGroup contentVerticalLayout;

    //minimum field width. Increase to provide more margin. Setup in editor.
    [SerializeField]
    private float _minFieldWidth = 50;

    //Change if the exercise is a standalone
    [SerializeField]
    private bool _isActivity;

    private string _excerciseText;
    /// <summary>
    /// One entry per bracket match, in text order; UpdateDropLocations relies on that order to pair
    /// the nth spacer with the nth field.
    /// </summary>
    private List<FieldInfo> _fields;
    private CTextDraggableOld[] _draggables;
    /// <summary>
    /// Drop zones made by the last CreateDraggables, used by ShakeDropzones.
    /// </summary>
    private List<CTextDropZoneOld> dropzones;
    private GridLayoutGroup _optionsGrid;
    /// <summary>
    /// The spacer string without the colour tag, searched for in the rendered text to locate each
    /// blank.
    /// </summary>
    private string _spriteText;
    /// <summary>
    /// Width shared by every option, drop zone and spacer: the widest option, and at least
    /// _minFieldWidth whenever there is one field or more.
    /// </summary>
    private float _maxFieldWidth;
    private float _maxFieldHeight;
    /// <summary>
    /// Extra words from SetData, kept so ReloadData can rebuild the same options.
    /// </summary>
    private string[] extra;
    /// <summary>
    /// Font size read from _text in Start; the blank height is derived from it.
    /// </summary>
    private float fontSize;

    public void Start()
    {
        fontSize = _text.fontSize;
    }

    /// <summary>
    /// Holds the last instance to run Awake; CTextDraggableOld reaches ShakeDropzones through it.
    /// </summary>
    public static CDNDExerciseOld Inst { get; private set; }

    /// <summary>
    /// Seconds passed to GlobalValues.ExecuteAfterTime along with the ReloadData call in SetData.
    /// </summary>
    [SerializeField] private float loadingTime = 1;

    /// <summary>
    /// Setup the component.
    /// </summary>
    private void Awake()
    {
        //Set as instance
        Inst = this;

        //Gets the option grid layout
        _optionsGrid = _optionsRoot.GetComponent<GridLayoutGroup>();

        //Setup the standalone padding
        if (_isActivity)
        {
            contentVerticalLayout.padding.top = _topMarginStandalone;
        }

    }

    /// <summary>
    /// Appends and does not clear, so callers empty _fields first. PATTERN has no capture groups,
    /// so each match has only group 0 with one capture and adds one FieldInfo, e.g. "[red car]"
    /// gives field "red car".
    /// </summary>
    private void FindFields(string aText, ref List<FieldInfo> aList)
    {
        Regex tRegex = new Regex(PATTERN, RegexOptions.IgnoreCase);
        Match tMatch = tRegex.Match(aText);
        while (tMatch.Success)
        {
            foreach (Group tGroup in tMatch.Groups)
            {
                foreach (Capture tCapture in tGroup.Captures)
                {
                    aList.Add(new FieldInfo { field = tCapture.Value.Replace("[", "").Replace("]", "") });
                }
            }
            tMatch = tMatch.NextMatch();
        }
    }

    private void CreateDraggables(string[] aExtra)
    {
        for (int i = 0; i < _optionsRoot.childCount; i++)
        {
            Destroy(_optionsRoot.GetChild(i).gameObject);
        }

        // Options for fields take indices 0 to _fields.Count - 1 and extras follow, e.g. 3 fields
        // and 2 extras fill indices 0-2, then 3-4.
        _draggables = new CTextDraggableOld[_fields.Count + aExtra.Length];

        if (dropzones == null)
        {
            dropzones = new List<CTextDropZoneOld>();
        }
        else
        {
            dropzones.Clear(); //Clear if already instatiated
        }

        _maxFieldWidth = 0;
        _maxFieldHeight = 0;
        for (int i = 0; i < _fields.Count; i++) //Create fields ara answers
        {
            FieldInfo tField = _fields[i];

            CTextDraggableOld tDraggable = CreateDraggable(tField.field, _optionsRoot);
            // Drop zones are children of _text, so the character corners from its textInfo, which
            // LocateDropZones assigns to localPosition, share its local space.
            var newDropzone = Instantiate(_dropZonePref, _text.transform, false);
            newDropzone.SetText(tField.field);
            dropzones.Add(newDropzone);

            _maxFieldWidth = Mathf.Max(_maxFieldWidth, tDraggable.GetWidth());
            // Blank height is set to 1.3 times the font size, e.g. 36 gives 46.8; the field
            // options' own heights are not used, and the extras loop below can only raise the
            // value.
            _maxFieldHeight = fontSize * 1.3f;

            if (_maxFieldWidth < _minFieldWidth)
            {
                _maxFieldWidth = _minFieldWidth;
            }

            _draggables[i] = tDraggable;

            tField.dropZone = newDropzone;
        }

        // Extra words get an option but no drop zone or FieldInfo, so no check ever looks at them.
        for (int i = _fields.Count; i < _fields.Count + aExtra.Length; i++) //Create extra fields
        {
            CTextDraggableOld tDragabble = CreateDraggable(aExtra[i - _fields.Count], _optionsRoot);

            _maxFieldHeight = Mathf.Max(_maxFieldHeight, tDragabble.GetHeight());
            _maxFieldWidth = Mathf.Max(_maxFieldWidth, tDragabble.GetWidth());

            _draggables[i] = tDragabble;
        }

        // Every grid cell, drop zone and option gets the one size computed above.
        _optionsGrid.cellSize = new Vector2(_maxFieldWidth, _maxFieldHeight); //Set size of elements

        foreach (FieldInfo tField in _fields) //Set size of dropzones
        {
            tField.dropZone.GetRectTransform.sizeDelta = new Vector2(_maxFieldWidth, _maxFieldHeight);
        }

        foreach (CTextDraggableOld tDraggable in _draggables) //Set size of draggables
        {
            tDraggable.SetSize(_maxFieldWidth, _maxFieldHeight);
        }
    }

    private CTextDraggableOld CreateDraggable(string aText, Transform aParent)
    {
        // Each option sits inside its own starting drop zone under the options grid, and that zone
        // is what gets a random sibling index.
        CDropZoneOld tDropZone = Instantiate(_startDropZonePref, aParent, false);

        CTextDraggableOld tDraggable = Instantiate(_draggablePref, tDropZone.transform, false);

        tDraggable.SetText(aText);

        // Random.Range with ints excludes the upper bound, so with 4 children the index is 0 to 3;
        // this shuffles the options out of text order.
        tDropZone.transform.SetSiblingIndex(UnityEngine.Random.Range(0, tDropZone.transform.parent.childCount));

        return tDraggable;
    }

    private void AddSpacesToText()
    {
        Regex tRegex = new Regex(PATTERN, RegexOptions.IgnoreCase);

        // Spacer width is _maxFieldWidth plus _maxFieldMargin minus 20, e.g. 120 + 5 - 20 gives
        // "I<space=105px>I".
        _spriteText = string.Format(SPRITE_TEXT_FORMAT, (_maxFieldWidth + _maxFieldMargin) - 20);
        string tSprites = string.Format(WHITE_COLOR_WRAP, _spriteText);

        // Every bracket gets the same spacer, so all blanks in the rendered text are the same
        // width.
        string tText = tRegex.Replace(_excerciseText, tSprites);

        _text.text = tText;
    }

    private IEnumerator UpdateDropLocations()
    {
        int tNextIndex = 0;

        TMP_TextInfo tInfo = _text.textInfo;

        // The mesh update, the layout rebuild and the one-frame wait below let TextMeshPro lay out
        // the new text before its character positions are read.
        _text.ForceMeshUpdate();

        LayoutRebuilder.ForceRebuildLayoutImmediate(_textContainer);

        yield return null;

        foreach (FieldInfo tField in _fields)
        {
            int tIndex = _text.text.IndexOf(_spriteText, tNextIndex);

            tField.index = tIndex;

            tNextIndex = tIndex + _spriteText.Length;

            TMP_CharacterInfo tFirst = GetInfoByIndex(tInfo, tIndex);
            TMP_CharacterInfo tSecond = GetInfoByIndex(tInfo, tNextIndex - 1);

            tField.topLeft = tFirst.topLeft;
            tField.bottomRight = tSecond.bottomRight;
        }
    }

    private IEnumerator LocateDropZones(bool hideLoading)
    {
        // Runs UpdateDropLocations to completion, then centres each drop zone on the midpoint of
        // its spacer, e.g. corners (100, 20) and (210, -10) give (155, 5).
        yield return StartCoroutine(UpdateDropLocations());

        foreach (FieldInfo tField in _fields)
        {
            tField.dropZone.transform.localPosition = (tField.topLeft + tField.bottomRight) * 0.5f;
        }

        // With hideLoading false, as in the first pass from SetData, the loading object stays
        // shown; with true, from ReloadData, it is hidden; in activity mode it is left alone.
        if (!_isActivity)
        {
            loadingObject.SetActive(!hideLoading);
        }
    }

    /// <summary>
    /// Linear search over all character entries; when no entry has that index it returns a zeroed
    /// struct, which puts the corners at the origin.
    /// </summary>
    private TMP_CharacterInfo GetInfoByIndex(TMP_TextInfo info, int index)
    {
        foreach (var item in info.characterInfo)
        {
            if (item.index == index)
            {
                return item;
            }
        }

        return default(TMP_CharacterInfo);
    }

    /// <summary>
    /// Set the data of the exercise.
    /// </summary>
    /// <param name="aText"></param>
    public void SetData(string aText, string aDescription, string aAudio, string[] aExtra)
    {
        if (!_isActivity)
        {
            loadingObject.SetActive(true);
        }
        _excerciseText = aText;
        _description.text = aDescription;
        // The description container shows only when the description has text other than
        // whitespace.
        _descriptionContainer.SetActive(aDescription != null && aDescription.Trim() != "");

        // The button stays hidden unless audio is requested and the callback below receives a
        // clip.
        _audioButton.SetActive(false);
        if (aAudio != null && aAudio.Trim() != "")
        {
            
            StartCoroutine(GlobalValues.GetAudioRoutine(aAudio, (clip)=> {
                _audioSource.clip = clip;
                 _audioButton.SetActive(true);
            }));
        }

        extra = aExtra;

        if (_fields == null)
        {
            _fields = new List<FieldInfo>();
        }
        else
        {
            // Drop zones of the previous exercise are destroyed here; their options are removed
            // later by CreateDraggables.
            foreach (FieldInfo field in _fields)
            {
                if(field.dropZone != null)
                {
                    Destroy(field.dropZone.gameObject);
                    Debug.Log("dropzone " + field.bottomRight);
                }
            }
            _fields.Clear(); //Clear if already instatiated
        }

        // These four steps must stay in this order: sizes come from the options, the spacer width
        // comes from those sizes, and drop zone positions come from the rendered spacers.
        FindFields(_excerciseText, ref _fields);

        CreateDraggables(extra);

        AddSpacesToText();

        StartCoroutine(LocateDropZones(false));

        // The whole build runs again through ReloadData, and that pass is the one that hides the
        // loading object.
        GlobalValues.ExecuteAfterTime(() =>
        {
            ReloadData();
        } , loadingTime);
        
    }

    public void ReloadData()
    {
        
        // There is nothing to rebuild until SetData has stored a text.
        if (_excerciseText == null)
        {
            return;
        }

        if (!_isActivity)
        {
            loadingObject.SetActive(true);
        }
        
        if (_fields == null)
        {
            _fields = new List<FieldInfo>();
        }
        else
        {
            foreach (FieldInfo field in _fields)
            {
                if (field.dropZone != null)
                {
                    Destroy(field.dropZone.gameObject);
                }
            }
            _fields.Clear(); //Clear if already instatiated
        }

        FindFields(_excerciseText, ref _fields);

        CreateDraggables(extra);

        AddSpacesToText();

        StartCoroutine(LocateDropZones(true));
    }
    /// <summary>
    /// Check if the drop zones have the correct option in it.
    /// </summary>
    /// <returns></returns>
    public bool CheckValidity()
    {
        // Starts true and becomes false on any empty or wrong zone, so the result is true only
        // when every blank holds its own word, or when there are no fields.
        bool rIsCorrect = true;

        foreach (FieldInfo tField in _fields)
        {
            Graphic tGraphic = tField.dropZone.GetComponent<Graphic>();
           
            // An empty zone counts as wrong.
            if (tField.dropZone.currentSelected != null)
            {
                // The comparison is by text, so two blanks with the same word accept each other's
                // option.
                if (tField.dropZone.ItemText == (tField.dropZone.currentSelected as CTextDraggableOld).ItemText)
                {
                    tField.correct = true;
                    tGraphic.color = _correctColor;
                }
                else
                {
                    tField.correct = false;
                    tGraphic.color = _incorrectColor;
                    rIsCorrect = false;
                }
            }
            else
            {
                tField.correct = false;
                tGraphic.color = _incorrectColor;
                rIsCorrect = false;
            }
        }

        return rIsCorrect;
    }

    /// <summary>
    /// Marks and colours every field just as CheckValidity does, but returns no overall result.
    /// </summary>
    public void CheckValidityWordCompleteBook()
    {
     

        foreach (FieldInfo tField in _fields)
        {
            Graphic tGraphic = tField.dropZone.GetComponent<Graphic>();

            if (tField.dropZone.currentSelected != null)
            {
                if (tField.dropZone.ItemText == (tField.dropZone.currentSelected as CTextDraggableOld).ItemText)
                {
                    tField.correct = true;
                    tGraphic.color = _correctColor;
                }
                else
                {
                    tField.correct = false;
                    tGraphic.color = _incorrectColor;
                    
                }
            }
            else
            {
                tField.correct = false;
                tGraphic.color = _incorrectColor;
                
            }
        }

     
    }

    public int GetNumFields()
    {
        return _fields.Count;
    }

    /// <summary>
    /// Counts the flags set by the last check; before any check, every field counts as wrong.
    /// </summary>
    public int GetCorrects()
    {
        int result = 0;

        for (int i = 0; i < _fields.Count; i++)
        {
            if (_fields[i].correct)
            {
                result++;
            }
        }

        return result;
    }

    /// <summary>
    /// Information from the dragable fields.
    /// </summary>
    private class FieldInfo
    {
        /// <summary>
        /// Bracket contents without the brackets, which is also the drop zone's expected text.
        /// </summary>
        public string field;
        /// <summary>
        /// Start of this field's spacer in _text.text.
        /// </summary>
        public int index;
        /// <summary>
        /// Spacer corners in the text's local space, set by UpdateDropLocations.
        /// </summary>
        public Vector3 topLeft;
        public Vector3 bottomRight;
        public CTextDropZoneOld dropZone;
        /// <summary>
        /// Result of the last CheckValidity or CheckValidityWordCompleteBook.
        /// </summary>
        public bool correct;
    }

    /// <summary>
    /// Starts or stops the shake animation on every drop zone of the current build;
    /// CTextDraggableOld calls it when a drag begins and when it ends.
    /// </summary>
    public void ShakeDropzones(bool value)
    {
        foreach (CTextDropZoneOld dropzone in dropzones) 
        {
            dropzone.Shake(value);
        }
    }
}
