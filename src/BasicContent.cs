/*
 * A book page that lays out its text through the XMLInterpreter found among its parents and, on
 * page 0, builds a cover from the images named in that text. One image gives a single cover; two
 * give a timelapse cover whose sprites are loaded one after the other; more than two leave the
 * cover to the interpreter output, one child of which is moved the next frame to fill the page.
 * The page also opens a fullscreen image panel with optional alt text and audio, stopping book
 * pagination while it is open. It exports its text and image elements to a PDF.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using RhoTools.Audio;
using UnityEngine.EventSystems;

public class BasicContent : TemplateBase
{
	protected const string ANIMATION = "animation";
	private const string V_IMAGE = "imagenVertical";

	
	#region Variables

	[Header("Basic content")] [SerializeField]
	private RectTransform _textRoot;

	[SerializeField] private DoozyUI.UIElement _fullImagePanel;
	[SerializeField] private Image _fullscreenImage;
	[SerializeField] private TextMeshProUGUI _altImgText;
	[SerializeField] private GameObject _altImgSquare;

	[SerializeField] private ScrollReachControl _scrollReachControl;

	[SerializeField] private GameObject _bottomSpace;

	[SerializeField] private CUnitCover _coverPrefab;
	[SerializeField] private CUnitCover _coverTimelapsePrefab;

	[SerializeField] [Header("Audio")] private GameObject _audioButton;
	[SerializeField] private Sprite _audioPlayImg;
	[SerializeField] private Sprite _audioStopImg;

	public bool showingFullscreen { get; private set; }

	protected XMLInterpreter _interpreter;
	protected Sprite _horizontalImage;

	private AudioSource _audioSource;

	private AudioClip _audioClip;
	private Image _audioButtonImage;
	private Vector2 originalSize;
	private RectTransform _altTf;
	private RectTransform _altTextTf;
	/// <summary>
	/// Vertical padding of the alt box's layout group, cached in Awake and added to the text height
	/// whenever the box is sized.
	/// </summary>
	private float verticalPadding;

	#endregion

	public override bool DoneLoading
	{
		// Reads come from the interpreter, while writes go to the base property.
		get { return _interpreter.DoneLoading; }
		protected set { base.DoneLoading = value; }
	}

	#region Builtin

	protected override void Awake()
	{
		// Expects an XMLInterpreter on this object or a parent; Load, DoneLoading and CreatePDF
		// all use it.
		_interpreter = GetComponentInParent<XMLInterpreter>();
		_fullImagePanel.gameObject.SetActive(true);
		_altTf = _altImgSquare.transform as RectTransform;
		_altTextTf = _altImgText.transform as RectTransform;
		var layoutGroup = _altTf.GetComponent<HorizontalLayoutGroup>();
		verticalPadding = layoutGroup.padding.vertical;
		// Cleared so that the first RebuildLayout call does its work.
		rebuiltLayoutAlready = false;
		base.Awake();
	}

	private void Start()
	{
		Debug.Log("start");
	}

	public override void ApiUpdate()
	{
		base.ApiUpdate();
	}

	#endregion

	#region Overridable

	public override void Load(int aPage, CCourse.Page aData, int aProgression)
	{
		base.Load(aPage, aData, aProgression);
		// Stays true unless page 0 names more than two images.
		bool isSingleCompActivity = true;
		if (aPage == 0)
		{
			// portada (componente de la actividad)
			_tmpTitle.gameObject.SetActive(false);
			List<string> tImages = new List<string>();
			// Fills tImages with the image references found in the page text.
			CCourseRetriever.GetImages(_data.text, ref tImages);
			if (tImages.Count == 1)
			{
				// es una sola portada
				CUnitCover tCover = Instantiate(_coverPrefab, transform, false);
				StartCoroutine(
					GlobalValues.GetImageRoutine(tImages[0], (Sprite aSprite) => { tCover.SetImage(aSprite, this); }));
			}
			else if (tImages.Count == 2)
			{
				// son dos portadas (timelapse)
				CUnitCover tCover = Instantiate(_coverTimelapsePrefab, transform, false);
				List<Sprite> sprites = new List<Sprite>();
				// The second image is requested only after the first arrives, so the list is
				// always [first, second] when SetImage runs.
				StartCoroutine(
					GlobalValues.GetImageRoutine(tImages[0], (Sprite aSprite) =>
					{ 
						sprites.Add(aSprite);
						StartCoroutine(GlobalValues.GetImageRoutine(tImages[1], (Sprite bSprite) =>
						{
							sprites.Add(bSprite);
							tCover.SetImage(sprites, this);
						})); 
					}));
			}
			else if (tImages.Count > 2)
			{
				isSingleCompActivity = false;
			}

			// Moved last so the fullscreen panel draws above any cover.
			_fullImagePanel.transform.SetAsLastSibling();
		}

		DoneLoading = false;
		// The interpreter builds the text UI under _textRoot; DoneLoading is cleared just before
		// this call.
		_interpreter.ReadText(_data.text, _textRoot, this);
		if (!isSingleCompActivity)
		{
			GlobalValues.ExecuteNextFrame(() =>
			{
				// Runs one frame later, after the interpreter output exists.
				// GetComponentsInChildren lists _textRoot itself first, so index 2 is a
				// descendant. It is reparented to this page and stretched to fill it, leaving 72
				// units free at the bottom.
				RectTransform imageHolder = _textRoot.transform.GetComponentsInChildren<RectTransform>()[2];
				imageHolder.parent = transform;
				imageHolder.anchorMin = new Vector2(0f, 0f);
				imageHolder.anchorMax = new Vector2(1f, 1f);
				imageHolder.offsetMax = new Vector2(0f, 0f);
				imageHolder.offsetMin = new Vector2(0f, 72f);
                imageHolder.SetAsLastSibling();
				_tmpTitle.gameObject.SetActive(false);
				_fullImagePanel.transform.SetAsLastSibling();
			}, 1);
		}

		// Spacer placed after the interpreter's content under the text root.
		GameObject bottomSpace = Instantiate(_bottomSpace, _textRoot, false);

		// The unreduced size is kept, so repeated margin calculations always subtract from the
		// same width instead of compounding.
		originalSize = _textRoot.sizeDelta;
		CalculateStandaloneMargins();
	}

	public override void OnScreenSizeChange()
	{
		CalculateStandaloneMargins();
		base.OnScreenSizeChange();
	}

	public void DoneLoadingCover()
	{
		DoneLoading = true;
	}

	public void CalculateStandaloneMargins()
	{
		// Example: original width 1000, screen width 1920 and a margin of 5 percent give 1000 - 96
		// = 904; the height is left as it was.
		_textRoot.sizeDelta = new Vector2(originalSize.x - Screen.width * GlobalValues.Inst._standaloneMarginPercent / 100.0f, originalSize.y);
	}

	public void FullscreenImage(Sprite aSprite, string aAltText, AudioClip aAudio = null)
	{
		// Ignored while the book page is turning.
		if (CBook.Inst.PageIsMoving()) return;
		_altImgText.text = aAltText;
		if (aAltText != string.Empty)
		{
			_altImgSquare.SetActive(true);
		}
		else
		{
			_altImgSquare.SetActive(false);
		}

		// The alt box height is the text height plus the cached padding, e.g. 120 + 20 = 140.
		_altTf.sizeDelta = new Vector2(_altTf.sizeDelta.x, _altTextTf.sizeDelta.y + verticalPadding);
		_fullscreenImage.sprite = aSprite;
		_fullImagePanel.Show(false);
		// The audio button appears only when a clip is given; the clip is kept for
		// AudioButtonTouch.
		_audioButton.SetActive(aAudio != null);
		_audioButtonImage = _audioButton.GetComponent<Image>();
		_audioClip = aAudio;
		showingFullscreen = true;
		CBook.Inst.StopPagination();
	}

	public void HideFullscreenImage()
	{
		if (_audioSource != null)
		{
			_audioSource.Stop();
		}

		showingFullscreen = false;
		_fullImagePanel.Hide(false);
		CBook.Inst.ResumePagination();
	}

	private void Update()
	{
		// Once the started playback finishes, the button is put back to its play sprite every
		// frame.
		if (_audioSource != null && !_audioSource.isPlaying)
		{
			ResetAudioButton();
		}
	}

	public void AudioButtonTouch()
	{
		// Acts as a toggle: when nothing is playing it starts the clip through AudioManager.PlayFX
		// and shows the stop sprite; otherwise it stops playback and shows the play sprite.
		if (_audioSource == null || !_audioSource.isPlaying)
		{
			_audioSource = AudioManager.PlayFX(_audioClip);
			_audioButtonImage.sprite = _audioStopImg;
		}
		else
		{
			_audioSource.Stop();
			_audioButtonImage.sprite = _audioPlayImg;
		}
	}

	public void ResetAudioButton()
	{
		if (_audioSource != null)
		{
			_audioSource.Stop();
			if (_audioButtonImage.sprite != _audioPlayImg)
				_audioButtonImage.sprite = _audioPlayImg;
		}
	}

	public override void RebuildLayout()
	{
		// Only the first call after Awake rebuilds the layout; later calls do nothing.
		if (!rebuiltLayoutAlready)
		{
			base.RebuildLayout();
			LayoutRebuilder.ForceRebuildLayoutImmediate(_textRoot);
			rebuiltLayoutAlready = true;
		}
	}
	
	public override void OnShow()
	{
		base.OnShow();

		// When the scroll control reports Contained, the shadow is hidden; otherwise it shows
		// until the bottom has been reached.
		if (_scrollReachControl.Contained)
		{
			HideBottomShadow();
			return;
		}

		if (!_scrollReachControl.Bottom)
			ShowBottomShadow();
		else if (_scrollReachControl.Bottom)
			HideBottomShadow();
	}

	public override void OnLeave()
	{
		base.OnLeave();
		ResetAudioButton();
	}

	public override PDFCreator CreatePDF(PDFCreator aCreator)
	{
		//Tien que llamar a este chisme
		PDFCreator pdfCreator = base.CreatePDF(aCreator);
		// The title comes first; then, in interpreter element order, Text elements become
		// paragraphs and Image elements become images, and any other type is skipped.
		pdfCreator.AddTitle(pageTitle);
		//Aqui incluye el contenido que estime oportuno
		for (int i = 0; i < _interpreter.Elements.Count; ++i)
		{
			TextElement element = _interpreter.Elements[i];
			if(element.ContentType == TextElement.Type.Text)
			{
				pdfCreator.AddParagraph(element.Content);
			}
			else if(element.ContentType == TextElement.Type.Image)
			{
				pdfCreator.AddImage(element.Content);
			}
		}
		
		return pdfCreator;
	}

	#endregion
}
