/*
 * Word-complete exercise: the words between brackets in a text become gaps (CTextDropZone) laid
 * over blank space in the text, and those words plus the extra ones become labels (CTextDraggable)
 * shuffled in the options grid. The check button shows once every gap holds a label; checking
 * marks each placed label right or wrong.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CDNDExercise : MonoBehaviour
{
	/// <summary>
	/// Matches a bracketed run of word characters, whitespace and ; . , : marks. In "The [red cat]
	/// sat", it matches "[red cat]". Empty brackets do not match.
	/// </summary>
	private const string PATTERN = @"\[[\w\s\;\.\,\:]+\]";
	private const string SPRITE_TEXT_FORMAT = "I<space={0}px>I";
	private const string WHITE_COLOR_WRAP = "<color=\"white\">{0}</color>";

	public static CDNDExercise Inst { get; private set; }

	public GameObject checkButton;

	[SerializeField] private TextMeshProUGUI _text;
	[SerializeField] private RectTransform _textContainer;
	[SerializeField] private TextMeshProUGUI _description;
	[SerializeField] private GameObject _descriptionContainer;
	[SerializeField] private AudioSource _audioSource;
	[SerializeField] private GameObject _audioButton;
	[SerializeField] private Transform _optionsRoot;
	[SerializeField] private CTextDraggable _draggablePref;
	[SerializeField] private CTextDropZone _dropZonePref;
	[SerializeField] private CDropZone _startDropZonePref;
	[SerializeField] private Color _labelColor = Color.white;
	[SerializeField] private Color _correctColor = Color.green;
	[SerializeField] private Color _incorrectColor = Color.red;
	//Margin of the fields with the text around them.
	[SerializeField] private float _maxFieldMargin = 5;
	//Minimum field width.
	[SerializeField] private float _minFieldWidth = 50;

	private string _excerciseText;
	/// <summary>
	/// Gaps in text order. For i below _fields.Count, _draggables[i] holds the word of _fields[i].
	/// </summary>
	private List<FieldInfo> _fields = new List<FieldInfo>();
	private CTextDraggable[] _draggables = new CTextDraggable[0];
	private List<CTextDropZone> _dropzones = new List<CTextDropZone>();
	private GridLayoutGroup _optionsGrid;
	private string _spriteText;
	private float _maxFieldWidth;
	private float _maxFieldHeight;

	private void Awake()
	{
		Inst = this;
		_optionsGrid = _optionsRoot.GetComponent<GridLayoutGroup>();
	}

	/// <summary>
	/// The steps run in this order because each one needs the one before. FindFields fills _fields,
	/// CreateDraggables measures the labels into _maxFieldWidth, AddSpacesToText sizes the gaps
	/// from that width, and LocateDropZones reads the rewritten text.
	/// </summary>
	public void SetData(string aText, string aDescription, string aAudio, string[] aExtra)
	{
		_excerciseText = aText;
		_description.text = aDescription;
		_descriptionContainer.SetActive(aDescription != null && aDescription.Trim() != "");

		_audioButton.SetActive(false);
		if (aAudio != null && aAudio.Trim() != "")
		{
			// The clip arrives later, and the audio button shows only once it has arrived.
			StartCoroutine(GlobalValues.GetAudioRoutine(aAudio, (clip) =>
			{
				_audioSource.clip = clip;
				_audioButton.SetActive(true);
			}));
		}

		// Drop zones of the previous text are destroyed before the list is cleared.
		foreach (FieldInfo tField in _fields)
		{
			if (tField.dropZone != null)
				Destroy(tField.dropZone.gameObject);
		}
		_fields.Clear();

		FindFields(_excerciseText);
		CreateDraggables(aExtra);
		AddSpacesToText();
		StartCoroutine(LocateDropZones());
		CheckEmptyFields();
	}

	private void FindFields(string aText)
	{
		Match tMatch = new Regex(PATTERN, RegexOptions.IgnoreCase).Match(aText);
		while (tMatch.Success)
		{
			_fields.Add(new FieldInfo { field = tMatch.Value.Replace("[", "").Replace("]", "") });
			tMatch = tMatch.NextMatch();
		}
	}

	private void CreateDraggables(string[] aExtra)
	{
		// Destroy takes effect at the end of the frame, so these children stay in place while the
		// loop indexes them.
		for (int i = 0; i < _optionsRoot.childCount; i++)
			Destroy(_optionsRoot.GetChild(i).gameObject);

		// aExtra has to be non-null. With 3 gaps and 2 extras there are 5 labels, and only the
		// first 3 get a drop zone.
		_draggables = new CTextDraggable[_fields.Count + aExtra.Length];
		_dropzones.Clear();

		_maxFieldWidth = _minFieldWidth;
		// The height starts at 1.3 times the font size, and only extra labels can raise it. Widths
		// of all labels count.
		_maxFieldHeight = _text.fontSize * 1.3f;
		for (int i = 0; i < _draggables.Length; i++)
		{
			bool tIsField = i < _fields.Count;
			CTextDraggable tDraggable = CreateDraggable(tIsField ? _fields[i].field : aExtra[i - _fields.Count]);
			// The width is the largest label width, with _minFieldWidth as the floor. With a floor
			// of 50 and labels of 40 and 72, it is 72.
			_maxFieldWidth = Mathf.Max(_maxFieldWidth, tDraggable.GetWidth());
			if (!tIsField)
				_maxFieldHeight = Mathf.Max(_maxFieldHeight, tDraggable.GetHeight());
			_draggables[i] = tDraggable;

			if (tIsField)
			{
				CTextDropZone tDropZone = Instantiate(_dropZonePref, _text.transform, false);
				tDropZone.SetText(_fields[i].field);
				_dropzones.Add(tDropZone);
				_fields[i].dropZone = tDropZone;
			}
		}

		// Grid cells, gaps and labels all get one size, so any label fits any gap and any cell.
		_optionsGrid.cellSize = new Vector2(_maxFieldWidth, _maxFieldHeight);

		foreach (FieldInfo tField in _fields)
			tField.dropZone.GetRectTransform.sizeDelta = new Vector2(_maxFieldWidth, _maxFieldHeight);

		foreach (CTextDraggable tDraggable in _draggables)
			tDraggable.SetSize(_maxFieldWidth, _maxFieldHeight);
	}

	private CTextDraggable CreateDraggable(string aText)
	{
		CDropZone tDropZone = Instantiate(_startDropZonePref, _optionsRoot, false);
		CTextDraggable tDraggable = Instantiate(_draggablePref, tDropZone.transform, false);
		tDraggable.SetText(aText);
		tDraggable.SetBackground(_labelColor);
		tDraggable.SetFailedGraphics(false);
		// Forces layout now, so GetWidth and GetHeight measure the text just set.
		LayoutRebuilder.ForceRebuildLayoutImmediate(tDraggable.GetRectTransform);

		// Each new option takes a random sibling index, which shuffles the grid.
		tDropZone.transform.SetSiblingIndex(Random.Range(0, _optionsRoot.childCount));
		return tDraggable;
	}

	private void AddSpacesToText()
	{
		// For example, a width of 72 with a margin of 5 gives "I<space=57px>I".
		_spriteText = string.Format(SPRITE_TEXT_FORMAT, (_maxFieldWidth + _maxFieldMargin) - 20);
		string tSprites = string.Format(WHITE_COLOR_WRAP, _spriteText);
		// Every bracketed word becomes the same string, so each gap gets one width.
		_text.text = new Regex(PATTERN, RegexOptions.IgnoreCase).Replace(_excerciseText, tSprites);
	}

	private IEnumerator LocateDropZones()
	{
		// The mesh and layout are rebuilt, and one frame passes, so textInfo holds the final
		// character positions.
		_text.ForceMeshUpdate();
		LayoutRebuilder.ForceRebuildLayoutImmediate(_textContainer);
		yield return null;

		TMP_TextInfo tInfo = _text.textInfo;
		int tNextIndex = 0;
		foreach (FieldInfo tField in _fields)
		{
			// Each search starts past the previous match, so the nth gap in the text goes to the
			// nth field.
			int tIndex = _text.text.IndexOf(_spriteText, tNextIndex);
			tNextIndex = tIndex + _spriteText.Length;

			Vector3 tTopLeft = GetInfoByIndex(tInfo, tIndex).topLeft;
			Vector3 tBottomRight = GetInfoByIndex(tInfo, tNextIndex - 1).bottomRight;
			// The drop zone is a child of the text, so text-space corners work as its local
			// position.
			tField.dropZone.transform.localPosition = (tTopLeft + tBottomRight) * 0.5f;
		}
	}

	private TMP_CharacterInfo GetInfoByIndex(TMP_TextInfo aInfo, int aIndex)
	{
		foreach (TMP_CharacterInfo tItem in aInfo.characterInfo)
		{
			if (tItem.index == aIndex)
				return tItem;
		}
		return default(TMP_CharacterInfo);
	}

	// Marks the labels in the gaps right or wrong; true when every gap holds its word.
	public bool CheckValidity()
	{
		bool rIsCorrect = true;
		foreach (FieldInfo tField in _fields)
		{
			CTextDraggable tDraggable = tField.dropZone.currentSelected as CTextDraggable;
			// A gap counts as right only when its label's text equals the gap's word. An empty gap
			// is wrong, and only placed labels are coloured.
			tField.correct = tDraggable != null && tDraggable.ItemText == tField.dropZone.ItemText;
			if (tDraggable != null)
			{
				tDraggable.SetBackground(tField.correct ? _correctColor : _incorrectColor);
				tDraggable.SetFailedGraphics(!tField.correct);
			}
			// &= keeps the loop going, so every gap is marked rather than stopping at the first
			// wrong one.
			rIsCorrect &= tField.correct;
		}
		return rIsCorrect;
	}

	public int GetNumFields()
	{
		return _fields.Count;
	}

	/// <summary>
	/// Counts the result of the last CheckValidity.
	/// </summary>
	public int GetCorrects()
	{
		int rCorrects = 0;
		foreach (FieldInfo tField in _fields)
		{
			if (tField.correct)
				rCorrects++;
		}
		return rCorrects;
	}

	public void ShakeDropzones(bool aValue)
	{
		foreach (CTextDropZone tDropzone in _dropzones)
			tDropzone.Shake(aValue);
	}

	// The check button shows only when every gap holds a label.
	public void CheckEmptyFields()
	{
		bool tAllFilled = true;
		foreach (FieldInfo tField in _fields)
			tAllFilled &= tField.dropZone.currentSelected != null;
		checkButton.SetActive(tAllFilled);
	}

	// A label moved to another gap (or back to the options) loses the marks of the last check.
	public void CheckAllLabelsStates()
	{
		foreach (CTextDraggable tDraggable in _draggables)
		{
			tDraggable.parent = tDraggable.transform.parent.GetComponent<CTextDropZone>();
			// IndexOf gives -1 when the label is not in one of this exercise's gaps.
			int tIndex = _dropzones.IndexOf(tDraggable.parent);
			if (tIndex != tDraggable.lastDropZoneIndex)
			{
				tDraggable.lastDropZoneIndex = tIndex;
				tDraggable.SetBackground(_labelColor);
				tDraggable.SetFailedGraphics(false);
			}
		}
	}

	/// <summary>
	/// One gap: its word, its drop zone and the result of the last check.
	/// </summary>
	private class FieldInfo
	{
		public string field;
		public CTextDropZone dropZone;
		public bool correct;
	}
}
