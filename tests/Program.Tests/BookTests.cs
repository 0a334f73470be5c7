using System;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BookTests
{
	// The "Book" scene: the book with its paginator and page scroll, the menus, the narration player, and the
	// page prefabs with the page elements that XMLTagData maps the page HTML's tags to.
	internal static void BookScene()
	{
		GameObject tRoot = Scenes.Ui("Book", null, typeof(Canvas), typeof(CanvasScaler));
		tRoot.SetActive(false);
		tRoot.GetComponent<Canvas>().worldCamera = new GameObject("UICamera", typeof(Camera)).GetComponent<Camera>();
		Transform tPrefabs = Scenes.Ui("Prefabs", tRoot.transform).transform;
		tPrefabs.gameObject.SetActive(false);

		CPaginator tPaginator = Scenes.Ui("Paginator", tRoot.transform).AddComponent<CPaginator>();
		tPaginator.isSparkActive = ScriptableObject.CreateInstance<BoolVariable>();
		tPaginator.sparkBackground = Scenes.Ui("SparkBackground", tRoot.transform);
		Scenes.Ui("Blocker", tPaginator.sparkBackground.transform);
		Scenes.Button("Close", tPaginator.sparkBackground.transform, null);
		tRoot.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
		((RectTransform)tPaginator.transform).sizeDelta = new Vector2(Screen.width * 2, Screen.height * 2);
		tPaginator.Set("_content", (RectTransform)Scenes.Ui("Content", tPaginator.transform).transform);

		ScrollControl tScroll = Scenes.Ui("PageScroll", tRoot.transform).AddComponent<ScrollControl>();
		ScrollRect tScrollRect = tScroll.gameObject.AddComponent<ScrollRect>();
		tScrollRect.content = (RectTransform)Scenes.Ui("Icons", tScroll.transform).transform;
		tScrollRect.viewport = (RectTransform)tScroll.transform;
		tScroll.Set("_scaleCurve", new AnimationCurve()).Set("_scroll", tScrollRect).Set("_grid", tScrollRect.content.gameObject.AddComponent<GridLayoutGroup>());
		CPageScrollController tPageScroll = tScroll.gameObject.AddComponent<CPageScrollController>();
		tPageScroll.Set("_control", tScroll).Set("_pageIconPref", Scenes.Button("PageIcon", tPrefabs, null).gameObject);

		CBookMenu tMenu = Scenes.Ui("BookMenu", tRoot.transform).AddComponent<CBookMenu>();
		tMenu.Set("_menuButton", Scenes.Button("MenuButton", tMenu.transform, null));
		string[] tTypes = { "teacher_guide", "curiosity", "deepen", "dialogue" };
		tMenu.Set("_buttons", Array.ConvertAll(tTypes, t => new CBookMenu.TypeButton { type = t, button = Scenes.Ui(t, tMenu.transform).AddComponent<CBookMenuButton>() }));
		ActivityButtons tActivity = Scenes.Ui("ActivityButtons", tRoot.transform).AddComponent<ActivityButtons>();
		tActivity.Set("_helpElement", Scenes.Ui("Help", tActivity.transform).AddComponent<UIElement>()).Set("_vocabUI", Scenes.Ui("Vocabulary", tActivity.transform).AddComponent<UIElement>());
		((UIElement)tActivity.Get("_vocabUI")).Hide(true);
		tActivity.Set("_helpTitle", Scenes.Text("HelpTitle", tActivity.transform)).Set("_helpText", Scenes.Text("HelpText", tActivity.transform));
		tActivity.Set("_buttonData", Array.ConvertAll(tTypes, t => new ActivityButtons.ButtonData { tag = t, type = ActivityButtons.Type.PopupText }));
		tActivity.Set("_vocabulary", VocabularyExercise(tActivity.Get("_vocabUI") as UIElement, tPrefabs));
		Scenes.Ui("DragCanvas", tRoot.transform).AddComponent<CDragAndDropCanvasOld>();

		DropMenu tDrop = Scenes.Ui("DropMenu", tRoot.transform).AddComponent<DropMenu>();
		CBookSectionButton tSection = Scenes.Ui("Section", tPrefabs, typeof(Image)).AddComponent<CBookSectionButton>();
		tSection.Set("_text", Scenes.Text("Text", tSection.transform)).Set("_image", tSection.GetComponent<Image>());
		tSection.Set("_currentProgressFont", ScriptableObject.CreateInstance<FontData>()).Set("_disabledProgressFont", ScriptableObject.CreateInstance<FontData>());
		tDrop.Set("_sectionButtonPref", tSection).Set("_sectionsRoot", Scenes.Ui("Sections", tDrop.transform).transform).Set("_infoTexts", new[] { Scenes.Text("Info", tDrop.transform) });
		((TextMeshProUGUI[])tDrop.Get("_infoTexts"))[0].text = "[UNIT_NUM]-[PAGE_NUM]: [PAGE_TITLE]";
		tDrop.Set("_index", Scenes.Ui("Index", tDrop.transform));
		tDrop.suggestionPopup = Scenes.Ui("SuggestionPopup", tRoot.transform).AddComponent<SuggestionPopup>();
		tDrop.suggestionPopup.Set("_text", Scenes.Ui("Text", tDrop.suggestionPopup.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>()).Hide();

		NarrationPlayer tNarration = Scenes.Ui("NarrationPlayer", tRoot.transform, typeof(Animator), typeof(UIElement)).AddComponent<NarrationPlayer>();
		Scenes.Ui("Source", tNarration.transform, typeof(AudioSource));
		tNarration.playBtn = Scenes.Button("Play", tNarration.transform, null);
		tNarration.stopBtn = Scenes.Button("Stop", tNarration.transform, null);
		tNarration.BGAnimator = tNarration.GetComponent<Animator>();
		tNarration.buttonsUIElement = tNarration.GetComponent<UIElement>();

		CBook tBook = Scenes.Ui("BookUI", tRoot.transform, typeof(Animator)).AddComponent<CBook>();
		tBook.paginator = tPaginator;
		tBook.Set("_previous", Scenes.Ui("Previous", tBook.transform, typeof(UIElement)).GetComponent<UIElement>());
		tBook.Set("_next", Scenes.Button("Next", tBook.transform, tBook.OnNext).gameObject.AddComponent<UIElement>());
		tBook.Set("_prefabs", PagePrefabs(tPrefabs, tPaginator.isSparkActive)).Set("_bookUI", tBook.gameObject).Set("_shadowAnimator", tBook.GetComponent<Animator>());
		tBook.Set("_pageScroll", tPageScroll).Set("_narrationPlayer", tNarration).Set("_loadingMsgText", Scenes.Text("LoadingText", tBook.transform));
		foreach (string f in new[] { "_loadingMsg", "_closeMenu", "_lastPageHomeButton", "_afterSearchPanel" }) tBook.Set(f, Scenes.Ui(f, tBook.transform).AddComponent<UIElement>());
		tBook.Set("standaloneArrows", new[] { (RectTransform)Scenes.Ui("Left", tBook.transform).transform, (RectTransform)Scenes.Ui("Right", tBook.transform).transform });
		tPaginator.Set("_onChangePage", new UnityEngine.Events.UnityEvent());
		((UnityEngine.Events.UnityEvent)tPaginator.Get("_onChangePage")).AddListener(tBook.OnChangePage);

		Scenes.Ui("Start", tRoot.transform).AddComponent<StartSequencer>().Set("_objects", new[] { tPaginator.gameObject, tDrop.gameObject, tBook.gameObject });
		tRoot.SetActive(true);
	}

	// The in-page word complete: the text with its gaps, and the words to drag into them.
	private static CDNDExerciseOld VocabularyExercise(UIElement aPanel, Transform aPrefabs)
	{
		GameObject tGo = TestScene.Inactive("Exercise", aPanel.transform);
		CDNDExerciseOld tExercise = tGo.AddComponent<CDNDExerciseOld>();
		TextMeshProUGUI tText = Scenes.Text("Text", tExercise.transform);
		tExercise.Set("_text", tText).Set("_textContainer", tText.transform).Set("_description", Scenes.Text("Description", tExercise.transform)).Set("_descriptionContainer", Scenes.Ui("DescriptionBox", tExercise.transform));
		tExercise.Set("loadingObject", Scenes.Ui("Loading", tExercise.transform)).Set("_audioSource", tGo.AddComponent<AudioSource>()).Set("_audioButton", Scenes.Ui("Audio", tExercise.transform)).Set("_optionsRoot", Scenes.Ui("Options", tExercise.transform, typeof(GridLayoutGroup)).transform);
		CTextDraggableOld tWord = Scenes.Ui("Word", aPrefabs, typeof(LayoutElement), typeof(CanvasGroup)).AddComponent<CTextDraggableOld>();
		tWord.Set("_text", Scenes.Text("Text", tWord.transform));
		tExercise.Set("_draggablePref", tWord).Set("_dropZonePref", Scenes.Ui("Gap", aPrefabs, typeof(Image), typeof(Animator)).AddComponent<CTextDropZoneOld>()).Set("_startDropZonePref", Scenes.Ui("Start", aPrefabs).AddComponent<CDropZoneOld>());
		tGo.SetActive(true);
		return tExercise;
	}

	private static T Element<T>(string aTag, Transform aPrefabs, params Type[] aComponents) where T : TextElement
	{
		GameObject tGo = Scenes.Ui(aTag, aPrefabs, aComponents);
		return tGo.AddComponent<T>();
	}

	// The page prefabs, with the XMLTagData asset pointing the tags at the element prefabs.
	private static TemplatePrefabs PagePrefabs(Transform aPrefabs, BoolVariable aSparkActive)
	{
		XMLTagData tTags = Scenes.Asset<XMLTagData>("XMLTagData");
		// The content font asset that GlobalValues reapplies when the reader's options change.
		FontData tFont = ((FontData[])GlobalValues.Inst.Get("_contentFontDatas")).FirstOrDefault();
		if (tFont == null)
		{
			tFont = ScriptableObject.CreateInstance<FontData>();
			tFont.useSavedConfig = tFont.useSavedColor = tFont.useSavedFontSize = tFont.useNightColor = tFont.richText = true;
			GlobalValues.Inst.Set("_contentFontDatas", new[] { tFont });
		}
		GameObject[] tElements = new GameObject[tTags.textTags.Length];
		for (int i = 0; i < tTags.textTags.Length; i++)
		{
			string t = tTags.textTags[i];
			TextElement tElement;
			switch (t)
			{
				case "img":
				case "touch":
					ImageElement tImage = t == "img" ? Element<ImageElement>(t, aPrefabs, typeof(AspectRatioFitter)) : Element<CTouchElement>(t, aPrefabs, typeof(AspectRatioFitter));
					tImage.Set("_image", Scenes.Ui("Image", tImage.transform, typeof(Image)).GetComponent<Image>()).Set("_fitter", tImage.GetComponent<AspectRatioFitter>()).Set("_loading", Scenes.Ui("Loading", tImage.transform));
					if (t == "touch") tImage.Set("_buttonPref", Scenes.Button("Hotspot", aPrefabs, null)).Set("_touchTutorial", Scenes.Ui("Tutorial", aPrefabs));
					tElement = tImage;
					break;
				case "tabs":
					tElement = Element<CTabbedSpriteElement>(t, aPrefabs);
					CTabSprite tTab = Scenes.Button("Tab", aPrefabs, null).gameObject.AddComponent<CTabSprite>();
					tTab.Set("_text", tTab.GetComponentInChildren<TextMeshProUGUI>(true)).Set("_image", tTab.GetComponent<Image>());
					tElement.Set("_image", Scenes.Ui("Image", tElement.transform, typeof(Image)).GetComponent<Image>()).Set("_buttonsGrid", Scenes.Ui("Grid", tElement.transform, typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>()).Set("_buttonPref", tTab);
					break;
				case "sequence":
					tElement = Element<CSequenceElement>(t, aPrefabs);
					tElement.Set("_top", Scenes.Ui("Top", tElement.transform, typeof(Image)).GetComponent<Image>()).Set("_bottom", Scenes.Ui("Bottom", tElement.transform, typeof(Image)).GetComponent<Image>()).Set("_loading", Scenes.Ui("Loading", tElement.transform));
					tElement.Set("_pointerPref", Scenes.Ui("Pointer", aPrefabs, typeof(Image)).GetComponent<Image>()).Set("_pointersRoot", Scenes.Ui("Pointers", tElement.transform).transform).Set("_slider", Scenes.Ui("Slider", tElement.transform, typeof(Slider)).GetComponent<Slider>()).Set("wheel", Scenes.Ui("Wheel", tElement.transform, typeof(Image)).AddComponent<Wheel>());
					((Wheel)tElement.Get("wheel")).UI_Element = ((Wheel)tElement.Get("wheel")).GetComponent<Image>();
					tElement.Set("_pointerSprite", Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero)).Set("_pointerSpriteSelected", Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero));
					break;
				case "animation":
					tElement = Element<CAnimationElement>(t, aPrefabs);
					tElement.Set("_fadeCurve", new AnimationCurve()).Set("_frame1", Scenes.Ui("Frame1", tElement.transform, typeof(Image)).GetComponent<Image>()).Set("_frame2", Scenes.Ui("Frame2", tElement.transform, typeof(Image)).GetComponent<Image>()).Set("_bufferingElement", Scenes.Ui("Buffering", tElement.transform, typeof(UIElement)).GetComponent<UIElement>());
					break;
				case "narration":
					tElement = Element<NarrationElement>(t, aPrefabs, typeof(AudioSource));
					tElement.Set("audiosource", tElement.GetComponent<AudioSource>());
					break;
				case "spark":
					tElement = Element<SparkElement>(t, aPrefabs, typeof(Animator), typeof(Canvas), typeof(TextMeshProUGUI));
					((SparkElement)tElement).isSparkActive = aSparkActive;
					tElement.Set("textContainer", Scenes.Ui("Text", tElement.transform, typeof(UIElement)).GetComponent<UIElement>()).Set("critterAnimator", tElement.GetComponent<Animator>()).Set("blocker", Scenes.Ui("Blocker", tElement.transform, typeof(Image)).GetComponent<Image>());
					tElement.Set("container", tElement.GetComponent<Canvas>()).Set("mask", Scenes.Ui("Mask", tElement.transform, typeof(Canvas)).GetComponent<Canvas>());
					break;
				case "wordcomplete":
					tElement = Element<CWordCompleteElement>(t, aPrefabs);
					break;
				default:
					tElement = Element<TextElement>(t, aPrefabs, typeof(TextMeshProUGUI), typeof(LinkOpener), typeof(TMProLinkInterpreter));
					if (t == "url") tElement.Set("_activateOnShow", true);
					tElement.Set("_tmp", tElement.GetComponent<TextMeshProUGUI>()).Set("_fontLandscape", tFont);
					break;
			}
			tElements[i] = tElement.gameObject;
		}
		tTags.textPrefab = tElements;

		BasicContent tPage = Scenes.Ui("BasicPage", aPrefabs, typeof(Canvas), typeof(Image)).AddComponent<BasicContent>();
		tPage.gameObject.AddComponent<NightMode>().Set("nightModeColor", Color.black).component = NightMode.ThingToAffect.image;
		tPage.gameObject.AddComponent<XMLInterpreter>().Set("_xmlData", tTags);
		GameObject tAlt = Scenes.Ui("AltSquare", tPage.transform, typeof(HorizontalLayoutGroup));
		tPage.Set("_tmpTitle", Scenes.Text("Title", tPage.transform)).Set("_textRoot", (RectTransform)Scenes.Ui("TextRoot", tPage.transform).transform);
		tPage.Set("_fullImagePanel", Scenes.Ui("FullImage", tPage.transform, typeof(UIElement)).GetComponent<UIElement>()).Set("_fullscreenImage", Scenes.Ui("FullImage", tPage.transform, typeof(Image)).GetComponent<Image>());
		tPage.Set("_altImgSquare", tAlt).Set("_altImgText", Scenes.Text("AltText", tAlt.transform)).Set("_scrollReachControl", Scenes.Ui("Scroll", tPage.transform, typeof(ScrollRect)).AddComponent<ScrollReachControl>());
		ScrollRect tPageScroll = tAlt.transform.parent.Find("Scroll").GetComponent<ScrollRect>();
		tPageScroll.content = (RectTransform)tPage.Get("_textRoot");
		tPageScroll.viewport = (RectTransform)tPageScroll.transform;
		tPage.Set("_bottomSpace", Scenes.Ui("BottomSpace", aPrefabs)).Set("_audioButton", Scenes.Ui("AudioButton", tPage.transform, typeof(Image)));
		CUnitCover tCover = Scenes.Ui("Cover", aPrefabs).AddComponent<CUnitCover>();
		tCover.Set("_image", new[] { Scenes.Ui("Image", tCover.transform, typeof(Image)).GetComponent<Image>() }).Set("_loading", new[] { Scenes.Ui("Loading", tCover.transform) });
		tPage.Set("_coverPrefab", tCover).Set("_coverTimelapsePrefab", tCover);

		TemplatePrefabs tPrefabs = ScriptableObject.CreateInstance<TemplatePrefabs>();
		tPrefabs.basicPage = tPage;
		tPrefabs.gamesPage = Scenes.Ui("GamesPage", aPrefabs, typeof(Canvas)).AddComponent<GameContent>();
		tPrefabs.gamesPage.Set("_image", Scenes.Ui("Image", tPrefabs.gamesPage.transform, typeof(Image)).GetComponent<Image>()).Set("_content", (RectTransform)Scenes.Ui("Content", tPrefabs.gamesPage.transform).transform);
		// The games page lists the unit's games with a button each; each game type names its scene's build index.
		GameButton tGameButton = Scenes.Button("GameButton", aPrefabs, null).gameObject.AddComponent<GameButton>();
		tGameButton.Set("_text", tGameButton.GetComponentInChildren<TextMeshProUGUI>(true)).Set("_stars", new[] { Scenes.Ui("Star", tGameButton.transform, typeof(Image)).GetComponent<Image>() });
		Scenes.Ui("GamesList", tPrefabs.gamesPage.transform, typeof(ScrollRect)).AddComponent<GamesStartMenu>().Set("_root", (RectTransform)Scenes.Ui("Buttons", tPrefabs.gamesPage.transform).transform)
			.Set("_gameButton", tGameButton.gameObject).Set("_unitStars", new Image[0]).Set("_scrollView", tPrefabs.gamesPage.GetComponentInChildren<ScrollRect>());
		tPrefabs.games = new[] { "fill", "multiplechoice", "multiplechoice2", "memory", "classification", "wordcomplete", "draganddrop", "dnd1", "dnd2", "dnd3", "truefalse", "balloons", "puzzle", "cat" }
			.Select(t => new TemplatePrefabs.GameName { name = t, publicName = t, scene = Array.IndexOf(Scenes.BuildOrder, ScenesManagement.GetActivitySceneName(t)) }).ToArray();
		return tPrefabs;
	}

	// A page of the reader's own: h2; p with a page link in nested spans, bold and italic; an image, and one that does not exist;
	// three tabs; an animation without frames; a word complete; a touch image with one hotspot; a narration without a clip.
	internal const string OwnPage = "<h2>Mi página</h2><p><span>Vuelve a <span><a href=\"pag:1\">la portada</a></span></span> con <strong>negrita</strong> y <em>cursiva</em>.</p><img src=\"u1_portada.png\"/><img src=\"no_existe.png\"/>"
		+ "<tabs><button src=\"u1_tab_dia.png\">Uno</button><button src=\"u1_tab_noche.png\">Dos</button><button src=\"u1_tab_dia.png\">Tres</button></tabs><animation images=\"u1_anim_1.png,u1_anim_2.png\"></animation>"
		+ "<wordcomplete extra=\"perro\">El [gato] duerme.</wordcomplete><touch src=\"u1_granja.png\"><button text=\"El gato\" x=\"8\" y=\"8\" width=\"4\" height=\"4\">u1_gato.png</button></touch><narration></narration>";

	// What the app logs as thrown since the book was asked for.
	private static readonly List<string> s_Thrown = new List<string>();

	static BookTests()
	{
		Application.logMessageReceived += (m, t, k) => { if (k == LogType.Exception) s_Thrown.Add(m + "\n" + t); };
	}

	// The book of the course's first unit. With aPage, the course lists another unit before it and the unit's second
	// page is aPage, where the book opens (as it does back from a game or, with aFromSearch, a search).
	internal static CBook OpenBook(string aPage = null, bool aFromSearch = false)
	{
		CCourse tCourse = TestScene.LoadedCourse();
		GlobalValues.afterSearchButtons = aFromSearch;
		if (aPage != null)
		{
			tCourse.units = new[] { new CCourse.Unit(null), GlobalValues.currentUnit };
			GlobalValues.currentUnit.pages[1].text = aPage;
			GlobalValues.startInPage = true;
			GlobalValues.bookPage = 1;
		}
		s_Thrown.Clear();
		SceneManager.builders[ScenesManagement.nameUnitScene] = BookScene;
		GlobalValues.LoadBook(GlobalValues.currentUnit, GlobalValues.currentCourse);
		Assert.True(EngineLoop.StepUntil(() => CBook.Inst != null && CBook.Inst.GetCurrentPage() != null && !GlobalValues.LoadingScreen.gameObject.activeSelf, 30f));
		return CBook.Inst;
	}

	[Fact]
	public void TheUnitsBookOpensOnItsFirstPageBuiltFromThePageHtmlAndTurnsPages()
	{
		CBook tBook = OpenBook();
		TemplateBase tPage = tBook.GetCurrentPage();
		Assert.Equal("Los animales de la granja", tPage.pageTitle);
		XMLInterpreter tHtml = tPage.GetComponent<XMLInterpreter>();
		Assert.Equal(new[] { "h1", "p", "img", "narration", "spark", "url" }, tHtml.Elements.ConvertAll(e => e.name.Replace("(Clone)", "")));
		Assert.Equal("A-1: Los animales de la granja", ((TextMeshProUGUI[])DropMenu.Inst.Get("_infoTexts"))[0].text);

		// The book menu holds the page's extra contents; one opens its text and holds the pages still.
		Transform tMenu = CBookMenu.Inst.transform;
		string[] tTypes = { "teacher_guide", "curiosity", "deepen", "dialogue" };
		Assert.Equal(new[] { true, true, false, false }, tTypes.Select(t => tMenu.Find(t).gameObject.activeSelf));
		CBookMenu.Inst.GetButton("curiosity").Action();
		Assert.StartsWith("Las vacas tienen mejores amigas", ((TextMeshProUGUI)ActivityButtons.Inst.Get("_helpText")).text);
		Assert.False(tBook.paginator.IsRunning());
		ActivityButtons.Inst.HideHelp();

		tBook.OnNext();
		Assert.True(EngineLoop.StepUntil(() => tBook.GetCurrentPage() != tPage && !tBook.PageIsMoving()));
		Assert.Equal("Mira y escucha", tBook.GetCurrentPage().pageTitle);
		// Only the popup kinds get a button: the dialogue, which opens none, gets none.
		Assert.Equal(new[] { false, false, true, false }, tTypes.Select(t => tMenu.Find(t).gameObject.activeSelf));
		// A suggestion about the page goes out by mail with the course, unit and page.
		DropMenu.Inst.SendSuggestion();
		Assert.True(DropMenu.Inst.suggestionPopup.gameObject.activeSelf);
		((TMP_InputField)DropMenu.Inst.suggestionPopup.Get("_text")).text = "Faltan los patos";
		string tMail = OpenedUrl(DropMenu.Inst.suggestionPopup.Send);
		Assert.StartsWith("mailto:suggestions@localhost?subject=FEEDBACK&body=", tMail);
		Assert.Contains("Curso: 1 Unidad: 1 Página: 1", Uri.UnescapeDataString(tMail));
		Assert.False(DropMenu.Inst.suggestionPopup.gameObject.activeSelf);
		// Back on the first page, its link emerges again: it grows from nothing to its full height.
		Transform tLink = tHtml.Elements[5].transform;
		tBook.OnPrevious();
		Assert.True(EngineLoop.StepUntil(() => tLink.gameObject.activeSelf && tLink.localScale.y < 1f));
		Assert.True(EngineLoop.StepUntil(() => tLink.localScale == Vector3.one));
		tBook.OnNext();
		Assert.True(EngineLoop.StepUntil(() => tBook.GetCurrentPage() != tPage && !tBook.PageIsMoving()));

		// The time spent on the first page reaches the server's page stats.
		using (System.Net.Http.HttpClient tClient = new System.Net.Http.HttpClient())
		{
			tClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", CConnection.Token.access_token);
			string tUrl = "http://127.0.0.1:" + TestScene.Port + "/api/v1/profiles/" + CConnection.UserProfile.id + "/unit_page_stats/";
			Assert.True(EngineLoop.StepUntil(() => Newtonsoft.Json.Linq.JArray.Parse(tClient.GetStringAsync(tUrl).Result).Any(s => (int)s["unit"] == 1 && (int)s["page"] == 1 && (int)s["time_spent"] > 0)));
		}
	}

	// A swipe of a fifth of the screen springs back; one of two fifths turns the page (on a 1280x720 screen with the
	// 1920x1080 reference, the swipe counts in reference units from its first step).
	[Theory]
	[InlineData(0.2f, 0)]
	[InlineData(0.4f, 1)]
	public void ASwipeTurnsThePageOnlyPastItsThreshold(float aWidths, int aPage)
	{
		CBook tBook = OpenBook();
		Input.mousePosition = new Vector3(Screen.width * 0.5f, 0);
		Input.SetMouseButton(0, true);
		EngineLoop.Step(2);
		Input.mousePosition = new Vector3(Screen.width * (0.5f - aWidths), 0);
		EngineLoop.Step(20);
		Input.SetMouseButton(0, false);
		EngineLoop.Step(1);
		Assert.True(EngineLoop.StepUntil(() => !tBook.PageIsMoving()));
		Assert.Equal(aPage, tBook.paginator.currentPage);
	}

	private static T Element<T>(CBook aBook) where T : Component
	{
		CBook.Inst.OnNext();
		Assert.True(EngineLoop.StepUntil(() => !aBook.PageIsMoving() && aBook.GetCurrentPage().DoneLoading));
		return aBook.GetCurrentPage().GetComponentInChildren<T>();
	}

	[Fact]
	public void PageElementsPlayNarrationAndAudioOpenLinksAdvanceFramesAndSwitchTabs()
	{
		CBook tBook = OpenBook();
		TMP_Text tParagraph = tBook.GetCurrentPage().GetComponent<XMLInterpreter>().Elements[1].GetComponent<TMP_Text>();
		Assert.Equal("https://example.org/granja", OpenedUrl(() => tParagraph.GetComponent<LinkOpener>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { position = LinkPoint(tParagraph) })));

		// The spark's tip holds the pages until its background is touched; the cursor resting on it leaves it open,
		// and left with the page and opened again it closes with one touch.
		SparkElement tSpark = tBook.GetCurrentPage().GetComponentInChildren<SparkElement>();
		tSpark.OnClick();
		GameObject tMask = Scenes.Ui("Hit", ((Canvas)tSpark.Get("mask")).transform).AddComponent<SparkMask>().gameObject;
		EngineLoop.Step(1);
		tMask.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
		for (int i = 0; i < 3; i++) tMask.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
		Assert.True(((Dictionary<int, bool>)tSpark.Get("critterAnimator").Get("m_Bools"))[Animator.StringToHash("show")]);
		tBook.GetCurrentPage().GetComponent<XMLInterpreter>().SendMsg("OnPageLeave");
		tSpark.OnClick();
		tBook.OnNext();
		EngineLoop.Step(30);
		Assert.Equal(0, tBook.paginator.currentPage);
		tBook.paginator.sparkBackground.GetComponentInChildren<Button>().onClick.Invoke();
		Assert.False(tBook.paginator.isSparkActive.Value);

		// The narration's clip comes after the page is shown: the player shows it when the page is shown again.
		tBook.OnNext();
		Assert.True(EngineLoop.StepUntil(() => !tBook.PageIsMoving()));
		tBook.OnPrevious();
		NarrationPlayer tNarration = tBook.narrationPlayer;
		Assert.True(EngineLoop.StepUntil(() => !tBook.PageIsMoving() && tNarration.buttonsUIElement.isVisible));
		tNarration.playBtn.onClick.Invoke();
		Assert.True(tNarration.isPlaying);
		Assert.True(EngineLoop.StepUntil(() => !tNarration.isPlaying));

		CTouchElement tTouch = Element<CTouchElement>(tBook);
		object tCow = ((Array)tTouch.Get("_buttons")).GetValue(1);
		Assert.True(EngineLoop.StepUntil(() => tCow.Get("audioclip") != null));
		((Image)tTouch.Get("_image")).GetComponentsInChildren<Button>()[1].onClick.Invoke();
		AudioSource tSource = (AudioSource)tTouch.Get("_audioSource");
		Assert.True(tSource.isPlaying);
		Assert.Same(tCow.Get("audioclip"), tSource.clip);

		CAnimationElement tAnimation = tBook.GetCurrentPage().GetComponentInChildren<CAnimationElement>();
		Image tFrame = (Image)tAnimation.Get("_frame1");
		Sprite tFirst = tFrame.sprite;
		tAnimation.TogglePlay();
		Assert.True(EngineLoop.StepUntil(() => tFrame.sprite != tFirst));
		Assert.Equal(1, (int)tAnimation.Get("_curFrameNum"));

		CTabbedSpriteElement tTabs = Element<CTabbedSpriteElement>(tBook);
		CTabSprite[] tButtons = tTabs.GetComponentsInChildren<CTabSprite>();
		tButtons[1].Action();
		Assert.Same(((Sprite[])tTabs.Get("_sprites"))[2], ((Image)tTabs.Get("_image")).sprite);
		Assert.NotNull(((Image)tTabs.Get("_image")).sprite);

		// The page's word complete opens the vocabulary exercise with a gap for its word; the word dropped in it is right.
		tBook.GetCurrentPage().GetComponentInChildren<CWordCompleteElement>().Show();
		CDNDExerciseOld tExercise = CDNDExerciseOld.Inst;
		Assert.True(EngineLoop.StepUntil(() => ((UIElement)ActivityButtons.Inst.Get("_vocabUI")).isVisible && !((GameObject)tExercise.Get("loadingObject")).activeSelf));
		Assert.Equal(1, tExercise.GetNumFields());
		CTextDraggableOld tWord = tExercise.GetComponentsInChildren<CTextDraggableOld>().Single(w => w.ItemText == "gato");
		UnityEngine.EventSystems.PointerEventData tDrag = new UnityEngine.EventSystems.PointerEventData(null) { pointerDrag = tWord.gameObject };
		tWord.OnBeginDrag(tDrag);
		tExercise.GetComponentInChildren<CTextDropZoneOld>().OnDrop(tDrag);
		tWord.OnEndDrag(tDrag);
		tExercise.CheckValidityWordCompleteBook();
		Assert.Equal(1, tExercise.GetCorrects());
		// One without clause or description hides the description box; the page's, opened again, shows it.
		GameObject tDescription = (GameObject)tExercise.Get("_descriptionContainer");
		ActivityButtons.Inst.ShowVocabulary(new Vocabulary.BaseData { Text = "El [gato] duerme." });
		Assert.False(tDescription.activeSelf);
		tBook.GetCurrentPage().GetComponentInChildren<CWordCompleteElement>().Show();
		Assert.True(tDescription.activeSelf);
		Assert.Empty(s_Thrown);
	}

	// The book opens on a page of the reader's own though its narration has no clip, and builds each element without a
	// fault: the touch image has its own hotspot only, three tabs take two rows, a missing image shows the placeholder,
	// the animations without frames or with frames that do not parse show each image for the default time, and a wide
	// first frame sets the height, as a wide base image does for tabs and a wide first image for a sequence; a color
	// within a color keeps both. Its page link turns to the page it names.
	[Fact]
	public void APageOfTheReadersOwnShowsEachElementAndItsLinkTurnsToThePageItNames()
	{
		TestScene.Reset();
		System.IO.Directory.CreateDirectory(Application.streamingAssetsPath + "/assets");
		System.IO.File.WriteAllBytes(Application.streamingAssetsPath + "/assets/u1_ancho.png", new Texture2D(16, 8).EncodeToPNG());
		CBook tBook = OpenBook(OwnPage + "<animation images=\"u1_ancho.png,u1_anim_1.png\" frames=\"x\"></animation><tabs src=\"u1_ancho.png\"><button src=\"u1_tab_dia.png\">Uno</button></tabs><sequence images=\"u1_ancho.png,u1_anim_1.png\"></sequence><p><font color=\"#0000aa\">Azul <font color=\"#aa0000\">y rojo</font></font></p>");
		TemplateBase tPage = tBook.GetCurrentPage();
		Assert.Equal(1, tBook.paginator.currentPage);
		Assert.Single((Array)tPage.GetComponentInChildren<CTouchElement>().Get("_buttons"));
		GridLayoutGroup tGrid = (GridLayoutGroup)tPage.GetComponentInChildren<CTabbedSpriteElement>().Get("_buttonsGrid");
		Assert.Equal(2 * tGrid.cellSize.y + tGrid.spacing.y, ((RectTransform)tGrid.transform).sizeDelta.y);
		Assert.Empty(s_Thrown);
		// The image that does not exist shows the missing-image art.
		Sprite tMissing = ((Image)tPage.GetComponentsInChildren<ImageElement>()[1].Get("_image")).sprite;
		Assert.NotNull(tMissing);
		Assert.Same(GlobalValues.MissingImage, tMissing);

		CAnimationElement[] tAnimations = tPage.GetComponentsInChildren<CAnimationElement>();
		foreach (CAnimationElement tAnimation in tAnimations)
		{
			tAnimation.TogglePlay();
			float tStart = Time.time;
			Assert.True(EngineLoop.StepUntil(() => (int)tAnimation.Get("_curFrameNum") == 1));
			Assert.InRange(Time.time - tStart, 0.041f, 0.1f);
		}
		Assert.Equal(8f, ((RectTransform)tAnimations[1].transform).sizeDelta.y);
		CTabbedSpriteElement tWideTabs = tPage.GetComponentsInChildren<CTabbedSpriteElement>()[1];
		Assert.Equal(8f + tGrid.cellSize.y, ((RectTransform)tWideTabs.transform).sizeDelta.y);
		Assert.Equal(8f, ((RectTransform)tPage.GetComponentInChildren<CSequenceElement>().transform).sizeDelta.y);
		Assert.Equal("<color=#0000aa>Azul <color=#aa0000>y rojo</color></color>", tPage.GetComponent<XMLInterpreter>().Elements.Last().Content);

		Input.mousePosition = LinkPoint(tPage.GetComponent<XMLInterpreter>().Elements[1].GetComponent<TMP_Text>());
		Input.SetMouseButton(0, true);
		EngineLoop.Step(1);
		Input.SetMouseButton(0, false);
		Assert.True(EngineLoop.StepUntil(() => tBook.paginator.currentPage == 0 && !tBook.PageIsMoving()));
	}

	// Arrived from a search, the reader stays on the page: its time counts again.
	[Fact]
	public void ArrivedFromASearchTheReaderStaysOnThePageAndItsTimeCounts()
	{
		CBook tBook = OpenBook(OwnPage, true);
		Assert.True(EngineLoop.StepUntil(() => !tBook.paginator.IsRunning()));
		tBook.StayFromSearch();
		TemplateBase tPage = tBook.GetCurrentPage();
		float tSpent = (float)tPage.Get("_timeSpent");
		EngineLoop.Step(10);
		Assert.True((float)tPage.Get("_timeSpent") > tSpent);
	}

	// A URL button whose text is a TextMeshPro text opens the URL it shows.
	[Fact]
	public void AUrlButtonWithATextMeshProTextOpensItsUrl()
	{
		EngineLoop.Reset();
		TextUrlButton tButton = Scenes.Ui("Url", null, typeof(TextMeshProUGUI)).AddComponent<TextUrlButton>();
		tButton.GetComponent<TextMeshProUGUI>().text = "https://example.org/granja";
		Assert.Equal("https://example.org/granja", OpenedUrl(tButton.GoTo));
	}

	// The URL that the app opens while aAction runs, or null.
	private static string OpenedUrl(Action aAction)
	{
		string tOpened = null;
		Application.LogCallback tLog = (m, t, k) => { if (m.StartsWith("OpenURL: ")) tOpened = m.Substring(9); };
		Application.logMessageReceived += tLog;
		aAction();
		Application.logMessageReceived -= tLog;
		return tOpened;
	}

	// The screen point of the middle of a text's first link.
	private static Vector3 LinkPoint(TMP_Text aText)
	{
		aText.ForceMeshUpdate();
		TMP_CharacterInfo tChar = aText.textInfo.characterInfo[aText.textInfo.linkInfo[0].linkTextfirstCharacterIndex];
		return aText.transform.TransformPoint((tChar.bottomLeft + tChar.topRight) / 2);
	}

	// The unit's last page is its games page: playing it asks for the first game's scene and stops the book.
	[Fact]
	public void TheGamesPagePlaysTheUnitsFirstGameInItsScene()
	{
		CBook tBook = OpenBook();
		tBook.GoToProgression(2, true, true);
		Assert.True(EngineLoop.StepUntil(() => tBook.GetCurrentPage() is GameContent && !tBook.PageIsMoving()));
		((GameContent)tBook.GetCurrentPage()).Play();
		Assert.True(EngineLoop.StepUntil(() => SceneManager.GetSceneByName(ScenesManagement.nameActivityTrueFalseScene).IsValid()));
		Assert.True(GlobalValues.loadGames);
		Assert.Equal(0, GlobalValues.currentGame);
	}

	// A game's button on the games page opens that game's scene, found by its build index.
	[Fact]
	public void TheGamesPageListsTheUnitsGamesAndAGamesButtonOpensItsScene()
	{
		CBook tBook = OpenBook();
		tBook.GoToProgression(2, true, true);
		Assert.True(EngineLoop.StepUntil(() => tBook.GetCurrentPage() is GameContent && !tBook.PageIsMoving()));
		Assert.True(EngineLoop.StepUntil(() => tBook.GetCurrentPage().GetComponentsInChildren<GameButton>().Length == GlobalValues.currentUnit.games.Length));
		GameButton[] tButtons = tBook.GetCurrentPage().GetComponentsInChildren<GameButton>();
		tButtons[1].GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => SceneManager.GetSceneByName(ScenesManagement.GetActivitySceneName(GlobalValues.currentUnit.games[1].type)).IsValid()));
		Assert.Equal(1, GlobalValues.currentGame);
	}

	// The reader's options reach the page's texts at once: night colours, a larger font, small caps.
	[Fact]
	public void NightModeFontSizeAndSmallCapsReachThePagesTexts()
	{
		CBook tBook = OpenBook();
		TMP_Text tParagraph = tBook.GetCurrentPage().GetComponent<XMLInterpreter>().Elements[1].GetComponent<TMP_Text>();
		Image tBackground = tBook.GetCurrentPage().GetComponent<Image>();
		Assert.Equal((Color.black, Color.white, 12f, FontStyles.Normal), (tParagraph.color, tBackground.color, tParagraph.fontSize, tParagraph.fontStyle));
		GlobalValues.SetNightMode(true);
		GlobalValues.ModifyFontSize(2);
		GlobalValues.SetSmallCaps(true);
		Assert.Equal((Color.white, Color.black, 14f, FontStyles.SmallCaps), (tParagraph.color, tBackground.color, tParagraph.fontSize, tParagraph.fontStyle));
		// A text element whose text is not set in its prefab finds its own and takes the font at once.
		GameObject tText = TestScene.Inactive("Text");
		TextMeshProUGUI tTmp = tText.AddComponent<TextMeshProUGUI>();
		tText.AddComponent<TextElement>().Set("_fontLandscape", ((FontData[])GlobalValues.Inst.Get("_contentFontDatas"))[0]);
		tText.SetActive(true);
		Assert.Equal(14f, tTmp.fontSize);
	}

	// Releasing the sequence's slider snaps it to the nearest image and lights the pointers up to it.
	[Fact]
	public void TheSequenceSliderSnapsToTheNearestImageAndLightsThePointersUpToIt()
	{
		CSequenceElement tSequence = Element<CSequenceElement>(OpenBook());
		Assert.True(EngineLoop.StepUntil(() => tSequence.DoneLoading));
		Slider tSlider = (Slider)tSequence.Get("_slider");
		tSequence.StopPagination();
		tSlider.value = 0.6f;
		tSequence.OnPointerUp();
		tSequence.ResumePagination();
		Assert.Equal(0.5f, tSlider.value);
		Assert.Same(((Sprite[])tSequence.Get("_sprites"))[1], ((Image)tSequence.Get("_top")).sprite);
		Sprite tLit = (Sprite)tSequence.Get("_pointerSpriteSelected");
		Assert.Equal(new[] { true, true, false }, ((Image[])tSequence.Get("_pointers")).Select(p => p.sprite == tLit));
	}

	// The sequence's wheel, pressed at its top and dragged to its right, turns a quarter round; pressed and let go
	// without a drag, it is let go too.
	[Fact]
	public void TheSequenceWheelDraggedFromItsTopToItsRightTurnsAQuarter()
	{
		Wheel tWheel = (Wheel)Element<CSequenceElement>(OpenBook()).Get("wheel");
		Vector2 tCenter = tWheel.transform.position;
		tWheel.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = tCenter + Vector2.up * 100 });
		UnityEngine.EventSystems.PointerEventData tDrag = new UnityEngine.EventSystems.PointerEventData(null) { position = tCenter + Vector2.right * 100 };
		tWheel.OnDrag(tDrag);
		// On release the engine sends pointer up, and end drag after a drag, to the handlers the wheel has.
		foreach (UnityEngine.EventSystems.IPointerUpHandler h in tWheel.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>()) h.OnPointerUp(tDrag);
		foreach (UnityEngine.EventSystems.IEndDragHandler h in tWheel.GetComponents<UnityEngine.EventSystems.IEndDragHandler>()) h.OnEndDrag(tDrag);
		Assert.Equal(90f, tWheel.GetAngle(), 3);

		tWheel.OnPointerDown(tDrag);
		foreach (UnityEngine.EventSystems.IPointerUpHandler h in tWheel.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>()) h.OnPointerUp(tDrag);
		Assert.False((bool)tWheel.Get("wheelBeingHeld"));
	}

	// The page's GIF (three frames of 0.2 s) plays its frames in turn and starts over.
	[Fact]
	public void TheGifAnimationPlaysItsFramesInTurnAndStartsOver()
	{
		CBook tBook = OpenBook();
		Element<CAnimationElement>(tBook);
		CAnimationElement tGif = tBook.GetCurrentPage().GetComponentsInChildren<CAnimationElement>()[1];
		Assert.True(EngineLoop.StepUntil(() => tGif.DoneLoading));
		Assert.Equal(3, ((Array)tGif.Get("_frames")).Length);
		tGif.TogglePlay();
		float tStart = Time.time;
		Assert.True(EngineLoop.StepUntil(() => (int)tGif.Get("_curFrameNum") == 2));
		Assert.InRange(Time.time - tStart, 0.35f, 0.5f);
		Assert.True(EngineLoop.StepUntil(() => (int)tGif.Get("_curFrameNum") == 0));
		Assert.Same(((Array)tGif.Get("_frames")).GetValue(0).Get("sprite"), ((Image)tGif.Get("_frame1")).sprite);
	}
}
