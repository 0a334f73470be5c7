/*
 * Shows a help panel and a vocabulary panel over the book, and tells the book to stop paging while
 * either panel is opening and to resume when it closes. Awake publishes the instance and copies
 * each configured button's tag into a static list. Help content is matched to its button entry by
 * comparing the content's type string with those tags. The entry's title replaces the content's
 * title when that title is empty or is "Guía docente". On every screen size change, paging is
 * resumed and, if the vocabulary panel is visible, its data is reloaded.
 */
using TMPro;
using UnityEngine;

public class ActivityButtons : MonoBehaviour
{
	#region Parametros despregables

	[System.Serializable]
	public class ButtonData
	{
		public Type type;
		public string tag;
		/// <summary>
		/// When true, CanUseButton allows this button only while GlobalValues.TeacherMode is on.
		/// </summary>
		public bool onlyTeacher;

		public bool autoShow;

		/// <summary>
		/// Fallback heading for the help panel, used when the help content has no usable title of
		/// its own.
		/// </summary>
		public string title;
	}

	public enum Type
	{
		Dialogue,
		PopupText
	}

	#endregion

	#region Variables

	/// <summary>
	/// Set in Awake, so it holds the most recently woken instance.
	/// </summary>
	public static ActivityButtons Inst { get; private set; }

	// Secciones del libro
	private const string CHARS = "characters";
	private const string TEXTS = "texts";
	private const string COLORS = "colors";
	public const string HELP = "help";
	private const string AUDIO = "audio";
	private const string BACKGROUND = "background";

	[Header("Help panel")] [SerializeField] private DoozyUI.UIElement _helpElement;

	[SerializeField] private TextMeshProUGUI _helpTitle;
	[SerializeField] private TextMeshProUGUI _helpText;
	[SerializeField] private AudioSource _audioSource;
	[SerializeField] private GameObject _audioButton;

	[Header("Vocabulary")] [SerializeField]
	private CDNDExerciseOld _vocabulary;

	[SerializeField] private DoozyUI.UIElement _vocabUI;

	[SerializeField] private string _vocabularyTitle;

	[SerializeField] [Header("Menu")] private ButtonData[] _buttonData;

	/// <summary>
	/// Static so GetTagList works without an instance; it keeps the order of _buttonData and stays
	/// null until some instance has run Awake.
	/// </summary>
	private static string[] _taglist;

	#endregion

	#region Builtin

	private void Awake()
	{
		Inst = this;
		_taglist = new string[_buttonData.Length];
		for (int i = 0; i < _buttonData.Length; i++)
		{
			_taglist[i] = _buttonData[i].tag;
		}
	}

	// Use this for initialization
	void Start()
	{
		// Subscribes for later size changes and runs the handler once now, so the start state
		// matches the current screen.
		MobileEvents.AddOnScreenSizeChange(OnScreenSizeChange);
		OnScreenSizeChange();
		// Both panel objects are activated here; HideHelp and HideVocabulary only hide a panel
		// whose object is active.
		_helpElement.gameObject.SetActive(true);
		_vocabUI.gameObject.SetActive(true);
	}

	void OnDestroy()
	{
		MobileEvents.RemoveOnScreenSizeChange(OnScreenSizeChange);
	}

	#endregion

	#region Behaviour

	private void OnScreenSizeChange()
	{
		CBook.Inst.ResumePagination();
		if (_vocabUI.isVisible)
		{
			_vocabulary.ReloadData();
		}

		CalculateStandaloneMargins();
	}

	/// <summary>
	/// Linear search that returns the first entry whose tag equals aTag exactly; when nothing
	/// matches it prints a message and returns null.
	/// </summary>
	private ButtonData GetButtonData(string aTag)
	{
		for (int i = 0; i < _buttonData.Length; i++)
		{
			ButtonData bData = _buttonData[i];
			if (bData.tag == aTag)
				return bData;
		}

		print("ButtonData is null");
		return null;
	}

	#endregion

	#region Public methods

	public static string[] GetTagList()
	{
		return _taglist;
	}

	public bool CanUseButton(string aTag)
	{
		// An entry flagged onlyTeacher passes only in teacher mode; every other entry passes
		// regardless of mode.
		return !GetButtonData(aTag).onlyTeacher || GlobalValues.TeacherMode;
	}

	public void CalculateStandaloneMargins()
	{
	}

	public void ShowHelp(CCourse.ExtraContent aData)
	{
		
		// Text and title both go through XMLInterpreter.ReplaceLinks before display.
		_helpText.text = XMLInterpreter.ReplaceLinks(aData.text);
		ButtonData bData = GetButtonData(aData.type);

		_helpTitle.text = XMLInterpreter.ReplaceLinks(aData.title);
		// The test uses the raw title, not the rewritten one.
		if (aData.title == string.Empty || aData.title == "Guía docente")
			_helpTitle.text = bData.title;
		_helpElement.Show(false);
		CBook.Inst.StopPagination();
	}

	public void HideHelp()
	{
		// Resumes paging even when the panel was not showing.
		CBook.Inst.ResumePagination();
		if (_helpElement.gameObject.activeSelf && _helpElement.isVisible)
			_helpElement.Hide(false);
	}

	public void PlayAudio()
	{
		_audioSource.Play();
	}
	#endregion

	void Link(Vector3 aPos)
	{
		// Finds the link under aPos in the help text using the parent canvas camera; a negative
		// index means no link was hit, and a link with empty text opens nothing.
		int linkIndex = TMP_TextUtilities.FindIntersectingLink(_helpText, aPos,
			GetComponentInParent<Canvas>().worldCamera);
		if (linkIndex >= 0)
		{
			TMP_LinkInfo linkInfo = _helpText.textInfo.linkInfo[linkIndex];

			string url = "";
			url += linkInfo.GetLinkText();

			if (url.Length > 0)
			{
				Application.OpenURL(url);
			}
		}
	}

    public void ShowVocabulary(Vocabulary.BaseData aData)
    {
        CBook.Inst.StopPagination();
        // Overwrites the caller's Title with the configured vocabulary heading.
        aData.Title = _vocabularyTitle;
        string clauseAndDescription = aData.Clause + "\n" + aData.Description;
        _vocabulary.SetData(aData.Text, clauseAndDescription, aData.Audio, aData.extra.ToArray());
        // The panel is shown through GlobalValues.ExecuteNextFrame, after SetData has been given
        // the text, joined clause and description, audio and extras.
        GlobalValues.ExecuteNextFrame(delegate { _vocabUI.Show(false); }, 1);
    }

    public void HideVocabulary()
    {
        CBook.Inst.ResumePagination();
        if (_vocabUI.gameObject.activeSelf && _vocabUI.isVisible)
        {
            // Hiding is deferred the same way; paging has already been resumed.
            GlobalValues.ExecuteNextFrame(delegate { _vocabUI.Hide(false); }, 1);
        }
    }
}
