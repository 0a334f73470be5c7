/*
 * Builds in code the screens of the home scene, the main menu and the course carousels, then
 * drives them as a user would. It checks texts, panel visibility, locally stored courses, global
 * values and what the local test server records. Home and MainMenuScene wire components to child
 * objects through public fields, and through Set for private ones, under an inactive root. They
 * then activate the root and step frames, so the components start with their references already
 * filled. Each test starts from TestScene.LoadedCourse, builds a screen, and waits with
 * EngineLoop.StepUntil for image loads, server replies and scene loads. Played posts scores
 * straight to the server so that the teacher screens have data.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Scenes.Button is given no handler; the tests invoke onClick themselves. The button's own
	/// Image becomes its target graphic, so its state transitions have a graphic to act on.
	/// </summary>
	private static Button Btn(string aName, Transform aParent)
	{
		Button tButton = Scenes.Button(aName, aParent, null);
		tButton.targetGraphic = tButton.GetComponent<Image>();
		return tButton;
	}

	/// <summary>
	/// The cast holds because Scenes.Ui builds UI objects. Any extra component types are added
	/// along with the object.
	/// </summary>
	private static RectTransform Rect(string aName, Transform aParent, params System.Type[] aComponents)
	{
		return (RectTransform)Scenes.Ui(aName, aParent, aComponents).transform;
	}

	// The objects of the home scene Index_TalnotecFlix, built into it after the app loaded it: the panel controller
	// with the top bar over the home, index, search, settings and control panel screens that the top bar switches.
	internal static UIPanelController Home()
	{
		// Home first waits until ScenesManagement has finished loading. It then makes the home
		// scene active, because Unity places newly created objects in the active scene.
		Assert.True(EngineLoop.StepUntil(() => !(bool)ScenesManagement.Instance.Get("loadingScene")));
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(ScenesManagement.nameHomeScene));
		GlobalValues.afterSearchButtons = false; // a first start: TestScene.Reset leaves static values of earlier tests
		GameObject tRoot = TestScene.Inactive("Index_TalnotecFlix");
		// The templates hang under an inactive object, so their own components stay asleep. Only
		// the copies made from them take part.
		Transform tTemplates = TestScene.Inactive("Templates", tRoot.transform).transform;
		List<UIPanel> tPanels = new List<UIPanel>();
		// Each id is the panel's index in tPanels, so ids follow creation order: TopBar 0, Home 1,
		// Index 2, Search 3, Settings 4, ControlPanel 5, ControlPanelDetails 6.
		UIPanel Panel(string aName, int aLayer)
		{
			UIPanel tPanel = Scenes.Ui(aName, tRoot.transform).AddComponent<UIPanel>().Set("name", aName).Set("id", tPanels.Count).Set("layer", aLayer);
			tPanel.panelCanvas = Scenes.Ui("Canvas", tPanel.transform, typeof(Canvas)).GetComponent<Canvas>();
			tPanels.Add(tPanel);
			return tPanel;
		}

		UIPanel tTop = Panel("TopBar", 10);
		Transform tBar = tTop.panelCanvas.transform;
		UITopBar tTopBar = tTop.gameObject.AddComponent<UITopBar>();
		// Each top bar button sits inside its own holder object, while the group button is placed
		// directly on the bar.
		Button Bar(string aName) { return Btn(aName, Scenes.Ui(aName + "Holder", tBar).transform); }
		tTopBar.buttonHome = Bar("ButtonHome");
		tTopBar.buttonControlPanel = Bar("ButtonControlPanel");
		tTopBar.buttonPlay = Bar("ButtonPlay");
		tTopBar.buttonSettings = Bar("ButtonSettings");
		tTopBar.buttonExit = Bar("ButtonExit");
		tTopBar.buttonIndex = Bar("ButtonIndex");
		tTopBar.buttonGroup = Btn("ButtonGroup", tBar);
		// The group button and the user name panel carry text children with fixed names. The
		// teacher test reads TMPGroup by that name.
		Scenes.Text("TMPGroupName", tTopBar.buttonGroup.transform);
		Scenes.Text("TMPGroup", tTopBar.buttonGroup.transform);
		tTopBar.inputFieldSearch = Scenes.Ui("InputSearch", tBar, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
		tTopBar.userNameShowPanel = Scenes.Ui("UserName", tBar);
		Scenes.Text("TMPUserFullname", tTopBar.userNameShowPanel.transform);
		Scenes.Text("TMPGroup", tTopBar.userNameShowPanel.transform);
		tTopBar.menuGroups = Scenes.Ui("MenuGroups", tBar);
		// The button prefab for the groups menu lives inside the menu it fills, with a
		// TMPGroupName text child.
		tTopBar.prefabMenuGroupsGroupButton = Btn("GroupButton", tTopBar.menuGroups.transform).gameObject;
		Scenes.Text("TMPGroupName", tTopBar.prefabMenuGroupsGroupButton.transform);
		tTopBar.imgGroupsMenuButtonArrow = Scenes.Ui("Arrow", tBar, typeof(Image)).GetComponent<Image>();

		UIPanel tHomePanel = Panel("Home", 1);
		UIHome tHome = tHomePanel.gameObject.AddComponent<UIHome>();
		UIUnitListManager tLists = Scenes.Ui("Lists", tHomePanel.panelCanvas.transform).AddComponent<UIUnitListManager>();
		tHome.listsCoursesManager = tLists;
		tHome.buttonShowMore = Btn("ButtonShowMore", tHomePanel.panelCanvas.transform);
		tHome.ErrorPanel = Scenes.Ui("ErrorPanel", tHomePanel.panelCanvas.transform);
		// The list template is wired with every part a list uses before it becomes
		// tLists.prefabList. Unity remaps references inside a copied hierarchy, so each copy
		// points at its own viewport, content and buttons.
		tLists.rectContent = Rect("Content", tLists.transform);
		UIUnitList tList = Scenes.Ui("List", tTemplates).AddComponent<UIUnitList>();
		tList.EmptyText = Scenes.Text("EmptyText", tList.transform);
		tList.textListTitle = Scenes.Text("Title", tList.transform);
		tList.scrollRectContent = tList.gameObject.AddComponent<ScrollRect>();
		tList.rectViewport = Rect("Viewport", tList.transform);
		tList.rectContent = Rect("Content", tList.rectViewport, typeof(HorizontalLayoutGroup));
		tList.layoutGroupContent = tList.rectContent.GetComponent<HorizontalLayoutGroup>();
		// The empty placeholder and the thumbnail template both sit in the list's content, next to
		// where unit thumbnails are placed.
		tList.emptyUnitThumbnail = Scenes.Ui("Empty", tList.rectContent);
		tList.buttonScrollLeft = Btn("ButtonScrollLeft", tList.transform);
		tList.buttonScrollRight = Btn("ButtonScrollRight", tList.transform);
		tList.sourceListManager = tLists;
		UIUnitThumbnail tThumb = Scenes.Ui("Thumbnail", tList.rectContent).AddComponent<UIUnitThumbnail>();
		tThumb.rectContainer = (RectTransform)tThumb.transform;
		tThumb.imageThumbnail = Scenes.Ui("Image", tThumb.transform, typeof(Image)).GetComponent<Image>();
		tThumb.imageSelected = Scenes.Ui("Selected", tThumb.transform, typeof(Image)).GetComponent<Image>();
		tThumb.textTitle = Scenes.Text("Title", tThumb.transform);
		tThumb.buttonUnit = Btn("ButtonUnit", tThumb.transform);
		tThumb.sourceList = tList;
		tList.prefabUnitThumbnail = tThumb.gameObject;
		tLists.prefabList = tList.gameObject;
		// The expanded view sits in the manager's content rather than among the templates. This
		// single object shows the details of whichever unit was clicked.
		UIUnitListExpanded tExpanded = Scenes.Ui("Expanded", tLists.rectContent).AddComponent<UIUnitListExpanded>();
		tExpanded.textTitle = Scenes.Text("Title", tExpanded.transform);
		tExpanded.textTemario = Scenes.Text("Temario", tExpanded.transform);
		tExpanded.imageDifficulty = Scenes.Ui("Difficulty", tExpanded.transform, typeof(Image)).GetComponent<Image>();
		tExpanded.imageUnitBanner = Scenes.Ui("Banner", tExpanded.transform, typeof(Image)).GetComponent<Image>();
		// All three difficulty sprites stay null. The home test presses start button index 2 and
		// then expects startUnitAtPart to be set and unitProgression to be 1.
		tExpanded.spritesDifficultyLevels = new Sprite[3];
		tExpanded.buttonsUnitStart = Enumerable.Range(0, 6).Select(i => Btn("ButtonStart" + i, tExpanded.transform)).ToArray();
		tExpanded.buttonAddToCustomList = Btn("ButtonAdd", tExpanded.transform);
		tExpanded.buttonRemoveFromCustomList = Btn("ButtonRemove", tExpanded.transform);
		tExpanded.buttonsMove = Scenes.Ui("ButtonsMove", tExpanded.transform);
		tLists.expandedList = tExpanded;

		// The index nests three templates: a grade holds a subject, which holds a unit. Each
		// template is the prefab of the level above, and grades go straight into the scroll
		// content.
		UIPanel tIndexPanel = Panel("Index", 1);
		UIIndex tIndex = Scenes.Ui("UIIndex", tIndexPanel.panelCanvas.transform).AddComponent<UIIndex>();
		tIndex.controlPanel = tIndexPanel;
		tIndex.Scroller = tIndex.gameObject.AddComponent<ScrollRect>();
		tIndex.Scroller.viewport = Rect("Viewport", tIndex.transform);
		tIndex.ScrollContent = Rect("Content", tIndex.Scroller.viewport);
		tIndex.GradesContainer = tIndex.ScrollContent;
		UIIndexGrade tGrade = Scenes.Ui("Grade", tTemplates).AddComponent<UIIndexGrade>();
		tGrade.Name = Scenes.Text("Name", tGrade.transform);
		tGrade.SubjectContainer = Rect("Subjects", tGrade.transform);
		UIIndexSubject tSubject = Scenes.Ui("Subject", tGrade.SubjectContainer).AddComponent<UIIndexSubject>();
		tSubject.Name = Scenes.Text("Name", tSubject.transform);
		tSubject.UnitContainer = Rect("Units", tSubject.transform);
		UIIndexUnit tUnit = Scenes.Ui("Unit", tSubject.UnitContainer).AddComponent<UIIndexUnit>();
		tUnit.Name = Scenes.Text("Name", tUnit.transform);
		// The tag prefab is a text. The index test expects a unit's texts to be its title followed
		// by one "- " line per temario entry.
		tUnit.TagPrefab = Scenes.Text("Tag", tUnit.transform).gameObject;
		tSubject.UnitPrefab = tUnit.gameObject;
		tGrade.SubjectPrefab = tSubject.gameObject;
		tIndex.GradePrefab = tGrade.gameObject;

		UIPanel tSearchPanel = Panel("Search", 1);
		SearchMenu tSearch = tSearchPanel.gameObject.AddComponent<SearchMenu>();
		tSearch.panelSearch = tSearchPanel;
		// The search menu and the top bar are linked both ways. textInput is the top bar's search
		// field, so typing there drives the search screen.
		tTopBar.searchMenu = tSearch;
		ScrollRect tScroll = Scenes.Ui("Results", tSearchPanel.panelCanvas.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
		tScroll.viewport = Rect("Viewport", tScroll.transform);
		UnitSearchButton tFound = Scenes.Ui("UnitSearchButton", tTemplates).AddComponent<UnitSearchButton>();
		GameObject tContent = Scenes.Ui("Content", tFound.transform);
		tFound.Set("_unitNumber", Scenes.Text("Number", tContent.transform)).Set("_grade", Scenes.Text("Grade", tContent.transform)).Set("_title", Scenes.Text("Title", tContent.transform));
		tFound.Set("_content", tContent).Set("unitTransform", Rect("Unit", tFound.transform)).Set("resultsParent", Rect("Pages", tFound.transform));
		PageResultButton tPage = Scenes.Ui("PageResult", tTemplates).AddComponent<PageResultButton>();
		tPage.Set("pageTitleMesh", Scenes.Text("Title", tPage.transform)).Set("pageSnippetMesh", Scenes.Text("Snippet", tPage.transform)).Set("pageTagMesh", Scenes.Text("Tag", tPage.transform));
		// The result template starts with no icons. The search test gives it one image and one
		// sprite before it searches.
		tFound.Set("pageResultPrefab", tPage).Set("_images", new Image[0]).Set("_sprites", new Sprite[0]);
		tSearch.Set("textNotification", Scenes.Text("Notification", tSearchPanel.panelCanvas.transform)).Set("_scroll", tScroll).Set("textInput", tTopBar.inputFieldSearch);
		tSearch.Set("_unitButtonPrefab", tFound).Set("_unitsRoot", Rect("Content", tScroll.viewport)).Set("loadingGameObject", Scenes.Ui("Loading", tSearchPanel.panelCanvas.transform));

		UIPanel tSettingsPanel = Panel("Settings", 1);
		OptionsMenu tOptions = tSettingsPanel.gameObject.AddComponent<OptionsMenu>();
		Transform tSettings = tSettingsPanel.panelCanvas.transform;
		tOptions.buttonMuteMaster = Btn("ButtonMuteMaster", tSettings);
		tOptions.buttonMuteMusic = Btn("ButtonMuteMusic", tSettings);
		tOptions.buttonMuteSFX = Btn("ButtonMuteSFX", tSettings);
		tOptions.buttonLogOut = Btn("ButtonLogOut", tSettings);
		tOptions.buttonUpdateContents = Btn("ButtonUpdateContents", tSettings);
		tOptions.buttonDefaultSettings = Btn("ButtonDefaultSettings", tSettings);
		tOptions.buttonCredits = Btn("ButtonCredits", tSettings);
		tOptions.buttonPrivacyPolicy = Btn("ButtonPrivacyPolicy", tSettings);
		tOptions.buttonUserManual = Btn("ButtonUserManual", tSettings);
		tOptions.sliderMaster = Scenes.Ui("SliderMaster", tSettings, typeof(Slider)).GetComponent<Slider>();
		tOptions.sliderMusic = Scenes.Ui("SliderMusic", tSettings, typeof(Slider)).GetComponent<Slider>();
		tOptions.sliderSFX = Scenes.Ui("SliderSFX", tSettings, typeof(Slider)).GetComponent<Slider>();
		// Every settings control is wired, even though the tests press only the default settings
		// button.
		tOptions.Version = Scenes.Text("Version", tSettings);

		UIPanel tControlPanel = Panel("ControlPanel", 1);
		UIPanel tDetailsPanel = Panel("ControlPanelDetails", 1);
		UIControlPanel tControl = tControlPanel.gameObject.AddComponent<UIControlPanel>();
		UIControlPanelDetails tDetails = tDetailsPanel.gameObject.AddComponent<UIControlPanelDetails>();
		tControl.controlPanel = tControlPanel;
		// Both panels get the details component, and the details panel is set as its
		// controlPanelDetails, so the control panel can show the details screen.
		tControl.controlPanelDetails = tDetails;
		tControl.userList = Scenes.Ui("UserList", tControlPanel.panelCanvas.transform).AddComponent<UIUserList>();
		tControl.userList.listContainer = Rect("List", tControl.userList.transform);
		tControl.userList.scrollContent = tControl.userList.gameObject.AddComponent<ScrollRect>();
		// The user button template is the list container's first child and has a TMPName text
		// child. The teacher test expects two buttons under this container once the list is
		// loaded.
		tControl.userList.userPrefab = Btn("UserButton", tControl.userList.listContainer).gameObject;
		Scenes.Text("TMPName", tControl.userList.userPrefab.transform);
		Transform tDetailsCanvas = tDetailsPanel.panelCanvas.transform;
		tDetails.controlPanelDetails = tDetailsPanel;
		tDetails.tmpName = Scenes.Text("TMPName", tDetailsCanvas);
		// These texts are templates with <valN> markers. The teacher test expects "<val1> <val0>"
		// to become the name and then the surname, and "Grupo <val0>" to become "Grupo 3° A".
		tDetails.tmpName.text = "<val1> <val0>";
		tDetails.tmpGroup = Scenes.Text("TMPGroup", tDetailsCanvas);
		tDetails.tmpGroup.text = "Grupo <val0>";
		tDetails.tmpStars = Scenes.Text("TMPStars", tDetailsCanvas);
		tDetails.tmpStars.text = "<val0>/<val1>";
		tDetails.tmpUsedTime = Scenes.Text("TMPUsedTime", tDetailsCanvas);
		tDetails.tmpActivitiesFinished = Scenes.Text("TMPActivitiesFinished", tDetailsCanvas);
		tDetails.tmpActivitiesFinished.text = "<val0>";
		tDetails.rectContent = Scenes.Ui("Content", tDetailsCanvas, typeof(VerticalLayoutGroup), typeof(ContentSizeFitter)).GetComponent<VerticalLayoutGroup>();
		tDetails.rectContentFitter = tDetails.rectContent.GetComponent<ContentSizeFitter>();
		// The paths inside the detail box are Title/TMPHeader,
		// Data/Right/FinishedActivities/TMPFinishedActivities and Data/Left/Stars/TMPStars. The
		// teacher test finds its texts by exactly these paths.
		tDetails.prefabDetailBox = Scenes.Ui("DetailBox", tDetails.rectContent.transform);
		Scenes.Text("TMPHeader", Scenes.Ui("Title", tDetails.prefabDetailBox.transform).transform);
		Transform tData = Scenes.Ui("Data", tDetails.prefabDetailBox.transform).transform;
		Scenes.Text("TMPFinishedActivities", Scenes.Ui("FinishedActivities", Scenes.Ui("Right", tData).transform).transform);
		Scenes.Text("TMPStars", Scenes.Ui("Stars", Scenes.Ui("Left", tData).transform).transform);

		UIPanelController tController = tRoot.AddComponent<UIPanelController>();
		// The controller receives every panel in id order and starts with TopBar and Home shown.
		// The root is activated last, and two frames let the start-up finish before the controller
		// is returned.
		tController.listPanels = tPanels.ToArray();
		tController.listStartPanels = new[] { "TopBar", "Home" };
		tRoot.SetActive(true);
		EngineLoop.Step(2);
		return tController;
	}

	// The main menu of the DoozyUI screens with its bottom bar and question panel, started by a StartSequencer as
	// the scene starts its objects: 0 index, 1 work, 2 medals, 3 search, 4 more (the teacher's students).
	internal static MainMenu MainMenuScene()
	{
		GlobalValues.menu = 0; // a first start, as for afterSearchButtons in Home
		GameObject tRoot = TestScene.Inactive("MainMenuRoot");
		// Menu order decides each index: BottomMenu gets one icon, one selected sprite and one
		// label per menu. Its unselected sprites are left null, so the test can tell the selected
		// menu by the only icon that has a sprite.
		DoozyUI.UIElement[] tMenus = Enumerable.Range(0, 5).Select(i => Scenes.Ui("Menu" + i, tRoot.transform).AddComponent<DoozyUI.UIElement>()).ToArray();
		GameObject tNavBar = Scenes.Ui("NavBar", tRoot.transform);
		BottomMenu tBottom = tNavBar.AddComponent<BottomMenu>();
		Image[] tImages = tMenus.Select(m => Scenes.Ui("Icon", tNavBar.transform, typeof(Image)).GetComponent<Image>()).ToArray();
		Sprite[] tSelected = tMenus.Select(m => Sprite.Create(new Texture2D(1, 1), new UnityEngine.Rect(0, 0, 1, 1), Vector2.zero)).ToArray();
		tBottom.Set("_menues", tMenus).Set("_images", tImages).Set("_selectedSprites", tSelected).Set("_unselectedSprites", new Sprite[tMenus.Length]);
		tBottom.Set("_texts", tImages.Select(i => Scenes.Text("Label", i.transform)).ToArray()).Set("_colorSelected", Color.red).Set("_colorUnselected", Color.black);
		tBottom.Set("_shadowAnimator", tNavBar.AddComponent<Animator>()).Set("_teacherMenuButton", Scenes.Ui("TeacherButton", tNavBar.transform));

		GameObject tConfirm = Scenes.Ui("ConfirmMenu", tRoot.transform);
		// The confirm panel is a separate child of ConfirmMenu. The tests check this child's
		// activeSelf to see whether the question is showing.
		ConfirmMenu tConfirmMenu = tConfirm.AddComponent<ConfirmMenu>().Set("_panel", Scenes.Ui("Panel", tConfirm.transform)).Set("_message", Scenes.Text("Message", tConfirm.transform));
		Button tYes = Btn("ButtonYes", tConfirm.transform);
		Button tNo = Btn("ButtonNo", tConfirm.transform);
		// The yes and no texts are taken from each button's own text child, found even when
		// inactive.
		tConfirmMenu.Set("_yesButton", tYes).Set("_yesText", tYes.GetComponentInChildren<TextMeshProUGUI>(true)).Set("_noButton", tNo).Set("_noText", tNo.GetComponentInChildren<TextMeshProUGUI>(true));

		MainMenu tMenu = Scenes.Ui("MainMenu", tRoot.transform).AddComponent<MainMenu>();
		tMenu.confirmMenu = tConfirmMenu;
		tMenu.Set("_menues", tMenus).Set("_navBarObject", tNavBar).Set("_minimizeButton", Scenes.Ui("Minimize", tRoot.transform)).Set("_closeMenu", Scenes.Ui("CloseMenu", tRoot.transform).AddComponent<DoozyUI.UIElement>());
		tMenu.Set("_offlineSplash", Scenes.Ui("OfflineSplash", tRoot.transform).AddComponent<DoozyUI.UIElement>()).Set("credits", new[] { Scenes.Ui("Credits", tRoot.transform), Scenes.Ui("CreditsCCNN", tRoot.transform) });
		tMenu.Set("logoGameObject", Rect("Logo", tRoot.transform)).Set("unitList", Rect("UnitList", tRoot.transform));
		// Menu 0 gets the Index component with its vertical content, and menu 4 gets the teacher's
		// students view.
		Scenes.Ui("Index", tMenus[0].transform).AddComponent<Index>().Set("_content", Scenes.Ui("Content", tMenus[0].transform, typeof(VerticalLayoutGroup)).GetComponent<VerticalLayoutGroup>());
		StudentsMenu tStudents = tMenus[4].gameObject.AddComponent<StudentsMenu>();
		tStudents.List = Scenes.Ui("List", tMenus[4].transform).AddComponent<StudentsList>();
		// The students list and the single student view are also DoozyUI elements, so the students
		// menu can switch between them.
		tStudents.List.gameObject.AddComponent<DoozyUI.UIElement>();
		tStudents.List.LineContainer = Rect("Lines", tStudents.List.transform);
		tStudents.List.Set("_loading", Scenes.Ui("Loading", tStudents.List.transform)).Set("_btnStudents", Scenes.Ui("ButtonStudents", tRoot.transform));
		StudentLine tLine = Scenes.Ui("Line", TestScene.Inactive("Templates", tRoot.transform).transform).AddComponent<StudentLine>();
		tLine.Name = Scenes.Text("Name", tLine.transform);
		// The teacher's students test expects first_name, a space and last_name once these markers
		// are filled.
		tLine.Name.text = "<nombre> <apellido>";
		tLine.Score = Scenes.Text("Score", tLine.transform);
		tLine.StarFullMask = Rect("Stars", tLine.transform);
		tStudents.List.LinePrefab = tLine.gameObject;
		tStudents.Student = Scenes.Ui("Student", tMenus[4].transform).AddComponent<StudentMenu>();
		tStudents.Student.gameObject.AddComponent<DoozyUI.UIElement>();
		tStudents.Student.Name = Scenes.Text("Name", tStudents.Student.transform);
		tStudents.Student.Accomplishments = Scenes.Text("Accomplishments", tStudents.Student.transform);
		tStudents.Student.CardHolder = Rect("Cards", tStudents.Student.transform);
		tStudents.Student.Set("_loading", Scenes.Ui("Loading", tStudents.Student.transform));
		// The card template sits in the same inactive Templates object as the line template.
		StudentUnitCard tCard = Scenes.Ui("Card", tLine.transform.parent).AddComponent<StudentUnitCard>();
		tCard.ActivityCount = Scenes.Text("ActivityCount", tCard.transform);
		tCard.UnitName = Scenes.Text("UnitName", tCard.transform);
		tCard.StarCount = Scenes.Text("StarCount", tCard.transform);
		tStudents.Student.CardPrefab = tCard.gameObject;
		// The StartSequencer receives only the main menu object. The wait ends once menu 0 is
		// visible and menu 1 is not, which is the starting state.
		tRoot.AddComponent<StartSequencer>().Set("_objects", new[] { tMenu.gameObject });
		tRoot.SetActive(true);
		Assert.True(EngineLoop.StepUntil(() => tMenus[0].isVisible && !tMenus[1].isVisible));
		return tMenu;
	}

	// The carousels of the course lists: AllCoursesLoader first, then the filler that makes a carousel per course,
	// and the carousel of shared units; all read the same AllCourses asset.
	private static UIContentFiller Carousels(UIUnitListManager aLists, AllCourses aAll, CompartidosCourses aShared)
	{
		GameObject tRoot = TestScene.Inactive("Carousels");
		AllCoursesLoader tLoader = tRoot.AddComponent<AllCoursesLoader>();
		tLoader.listGroup = aLists;
		tLoader.allCoursesShower = aAll;
		// The loader fills the AllCourses asset given as aAll and the lists in aLists. The unit
		// template listens to a fresh GameEvent and shares one IntVariable for all three of its
		// child numbers.
		tLoader.gradeDifficulty = Scenes.Asset<IntVariable>("GradeDifficulty");
		Transform tTemplates = TestScene.Inactive("Templates", tRoot.transform).transform;
		GameObject tUnit = Scenes.Ui("Unit", tTemplates);
		tUnit.AddComponent<GameEventListener>().Event = ScriptableObject.CreateInstance<GameEvent>();
		UnitContentCarousel tUnitContent = tUnit.AddComponent<UnitContentCarousel>();
		tUnitContent.allcourses = aAll;
		tUnitContent.unitTitle = Scenes.Text("Title", tUnit.transform);
		tUnitContent.thumbnail = Scenes.Ui("Thumbnail", tUnit.transform, typeof(Image)).GetComponent<Image>();
		tUnitContent.IDsToSave = ScriptableObject.CreateInstance<IDsSelected>();
		tUnitContent.unitChildNumber = tUnitContent.newDetailsChildNumber = tUnitContent.DetailsChildNumber = ScriptableObject.CreateInstance<IntVariable>();
		// Every carousel reads the same course asset and copies the same unit template into its
		// own Units child.
		T Carousel<T>(string aName, Transform aParent) where T : Carousel
		{
			T tCarousel = Scenes.Ui(aName, aParent).AddComponent<T>();
			tCarousel.allCourses = aAll;
			tCarousel.unit = tUnit;
			tCarousel.carousel = Scenes.Ui("Units", tCarousel.transform);
			return tCarousel;
		}
		AddedCarousel tAdded = Carousel<AddedCarousel>("AddedCarousel", tTemplates);
		tAdded.sectionText = Scenes.Text("Section", tAdded.transform);
		ContentCarousel tContent = Carousel<ContentCarousel>("ContentCarousel", tTemplates);
		tContent.sectionText = Scenes.Text("Section", tContent.transform);
		// The content carousel template carries its added carousel template, which backs the
		// course's extra content section.
		tContent.addedCarousel = tAdded.gameObject;
		tContent.carouselStartingIndex = ScriptableObject.CreateInstance<IntVariable>();
		GameObject tScroll = Scenes.Ui("ScrollArea", tRoot.transform);
		// The shared carousel sits in the scroll area from the start. Content carousels are copied
		// from the ContentCarousel template into the same scroll area by the filler, where the
		// test later finds them.
		CompartidosCarousel tShared = Carousel<CompartidosCarousel>("Compartidos", tScroll.transform);
		tShared.courses = aShared;
		tShared.addContentIMG = Scenes.Ui("AddContent", tTemplates);
		UIContentFiller tFiller = tRoot.AddComponent<UIContentFiller>();
		tFiller.useDemo = true;
		tFiller.maxCoursesInOrder = 5;
		tFiller.allCourses = aAll;
		tFiller.firstSiblingIndex = ScriptableObject.CreateInstance<IntVariable>();
		tFiller.compartidos = aShared;
		tFiller.carouselPrefab = tContent.gameObject;
		tFiller.scrollArea = tScroll;
		// Two frames let the loader and the filler fill their carousels before the filler is
		// returned.
		tRoot.SetActive(true);
		EngineLoop.Step(2);
		return tFiller;
	}

	// The second student of the group plays games of the unit and the app posts each score under the student's own
	// token, which the signed-in teacher obtains for the student as the group screens do.
	private static void Played(int aStudent, int aUnit, params int[] aGamesAndStars)
	{
		// aGamesAndStars holds pairs of a game id and a star count. For example, (g0, 3, g1, 1)
		// posts two scores, 3 stars and 1 star, each with score 10, and the teacher tests then
		// expect 2 activities and 4 stars. An odd length throws on the last index.
		using (System.Net.Http.HttpClient tClient = new System.Net.Http.HttpClient { BaseAddress = new System.Uri("http://127.0.0.1:" + TestScene.Port) })
		{
			tClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", CConnection.Token.access_token);
			// The first request is sent under the teacher's token. Result blocks until the reply
			// comes, and the reply is parsed with the TokenData type the app itself uses.
			string tToken = JsonUtility.FromJson<CConnection.TokenData>(tClient.GetStringAsync(CConnection.ProfileOauthTokenUrl(aStudent)).Result).access_token;
			tClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", tToken);
			for (int i = 0; i < aGamesAndStars.Length; i += 2)
			{
				System.Net.Http.FormUrlEncodedContent tForm = new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string>
				{
					{ "unit", aUnit.ToString() }, { "game", aGamesAndStars[i].ToString() }, { "stars", aGamesAndStars[i + 1].ToString() }, { "score", "10" }
				});
				// Each score is posted under the student's token and must succeed, so a rejected
				// post fails the test here.
				Assert.True(tClient.PostAsync(CConnection.UpdateScoreUrl(aStudent), tForm).Result.IsSuccessStatusCode);
			}
		}
	}

	internal static T Screen<T>(string aPanel) where T : Component
	{
		// The search includes inactive objects, so components on panels the controller has hidden
		// are still found.
		return UIPanelController.Instance.GetPanelByName(aPanel).GetComponentInChildren<T>(true);
	}

	/// <summary>
	/// Only scenes that SceneManager currently holds are valid, so this is true once a scene load
	/// has started or finished.
	/// </summary>
	internal static bool Loaded(string aScene) { return SceneManager.GetSceneByName(aScene).IsValid(); }

	/// <summary>
	/// Before any popup source exists, the null check makes this false, so waiting on it does not
	/// throw.
	/// </summary>
	internal static bool PopUpIdle() { return (UIPopUpComponents.Instance.Get("source") as UIPopUp)?.State == UIPopUp.PopUpState.Idle; }

	[Fact]
	public void HomeListsTheCurriculaUnitsAndAUnitsSectionButtonOpensTheBookThere()
	{
		CCourse tCourse = TestScene.LoadedCourse();
		Home();
		UIUnitListManager tLists = Screen<UIUnitListManager>("Home");
		// The "Mi Curso" list comes first, followed by one list per subject of the loaded course.
		Assert.Equal(new[] { "Mi Curso", tCourse.subject.title }, tLists.rectContent.GetComponentsInChildren<UIUnitList>().Select(l => l.textListTitle.text));
		// Single makes the test fail unless the subject list holds exactly one thumbnail.
		UIUnitThumbnail tThumb = tLists.GetListByName(tCourse.subject.title).rectContent.GetComponentsInChildren<UIUnitThumbnail>().Single();
		Assert.Equal(tCourse.units[0].title, tThumb.textTitle.text);
		// The thumbnail image loads over later frames, so the test waits for the sprite.
		Assert.True(EngineLoop.StepUntil(() => tThumb.imageThumbnail.sprite != null));

		tThumb.ClickUnit();
		Assert.True(tLists.expandedList.gameObject.activeSelf);
		Assert.Equal(tCourse.units[0].title, tLists.expandedList.textTitle.text);
		Assert.True(EngineLoop.StepUntil(() => tLists.expandedList.imageUnitBanner.sprite != null));
		// A unit whose first page holds no image gets its thumbnail, and the details drop the last unit's banner.
		CCourse.Unit tPlain = new CCourse.Unit(null) { id = 99, title = "Sin imagen", temario = new string[0], pages = new[] { new CCourse.Page(null) { text = "<p>Texto</p>" } } };
		// The extra unit has id 99, no temario and one page of text only, so it has no image to
		// take a thumbnail or banner from.
		tLists.AddUnitToList(tPlain, tCourse, "Mi Curso");
		Assert.Equal("Sin imagen", tLists.GetListByName("Mi Curso").rectContent.GetComponentInChildren<UIUnitThumbnail>().textTitle.text);
		tLists.expandedList.SetUnitExpandedInfo(tPlain, tCourse);
		Assert.Null(tLists.expandedList.imageUnitBanner.sprite);
		tLists.expandedList.SetUnitExpandedInfo(tCourse.units[0], tCourse);
		// The real unit is shown again, and currentUnit is cleared so the later assert sees only
		// the value set by the start button.
		GlobalValues.currentUnit = null;
		tLists.expandedList.buttonsUnitStart[2].onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => Loaded(ScenesManagement.nameUnitScene)));
		Assert.Equal(tCourse.units[0].id, GlobalValues.currentUnit.id);
		Assert.True(GlobalValues.startUnitAtPart);
		Assert.Equal(1, GlobalValues.unitProgression);
	}

	[Fact]
	public void SearchFieldShowsThePagesFoundAndAPageOpensTheBookAtIt()
	{
		CCourse tCourse = TestScene.LoadedCourse();
		UITopBar tBar = Home().GetComponentInChildren<UITopBar>();
		// Two characters are below the three the search needs, so the notice shows an error.
		// Typing alone brings up the search panel.
		tBar.inputFieldSearch.text = "la";
		Assert.True(UIPanelController.Instance.GetPanelByName("Search").Showing);
		TextMeshProUGUI tNotice = (TextMeshProUGUI)Screen<SearchMenu>("Search").Get("textNotification");
		Assert.True(tNotice.gameObject.activeInHierarchy);
		Assert.Equal("ERROR: la búsqueda debe tener al menos 3 caracteres.", tNotice.text);
		UnitSearchButton tPrefab = (UnitSearchButton)Screen<SearchMenu>("Search").Get("_unitButtonPrefab");
		Sprite tIcon = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
		// The result template now has one image on its content and one shared sprite, which the
		// result should show as its icon.
		tPrefab.Set("_images", new[] { ((GameObject)tPrefab.Get("_content")).AddComponent<Image>() }).Set("_sprites", new[] { tIcon });
		tBar.inputFieldSearch.text = "granja";
		Assert.True(EngineLoop.StepUntil(() => Screen<PageResultButton>("Search") != null && Screen<PageResultButton>("Search").gameObject.activeInHierarchy));
		Assert.Equal("Se encontraron 1 resultados.", tNotice.text);
		PageResultButton[] tPages = Screen<SearchMenu>("Search").GetComponentsInChildren<PageResultButton>();
		// The title is the page title in bold followed by the page number. Page index 0 is shown
		// as 01, and opening it later sets bookPage to 0.
		Assert.Equal(new[] { "<b>" + tCourse.units[0].pages[0].title + " - </b>Pág. 01" }, tPages.Select(p => ((TextMeshProUGUI)p.Get("pageTitleMesh")).text));
		// The page's last words, the link's address ending in the word found, close the snippet.
		Assert.Equal("... busca la palabra <b>granja</b>. https://example. <b>org/granja</b>", ((TextMeshProUGUI)tPages[0].Get("pageSnippetMesh")).text);
		// The result scrolled out of view and back shows its icon again: hiding leaves the shared icon's texture alone.
		UnitSearchButton tResult = Screen<SearchMenu>("Search").GetComponentInChildren<UnitSearchButton>();
		Image tIconImage = ((Image[])tResult.Get("_images"))[0];
		Assert.True(EngineLoop.StepUntil(() => tIconImage.sprite == tIcon));
		ScrollRect tResults = (ScrollRect)Screen<SearchMenu>("Search").Get("_scroll");
		Vector3 tShown = tResult.transform.position;
		// Moving the result 10000 units down takes it out of view. Invoking onValueChanged makes
		// the screen check again without any real scrolling.
		tResult.transform.position = tShown - Vector3.up * 10000;
		tResults.onValueChanged.Invoke(Vector2.zero);
		Assert.Null(tIconImage.sprite);
		// One frame passes while the result is hidden before it is moved back and checked again.
		EngineLoop.Step(1);
		tResult.transform.position = tShown;
		tResults.onValueChanged.Invoke(Vector2.zero);
		Assert.True(tIconImage.sprite != null && tIconImage.sprite.texture != null);

		tPages[0].GoToPage();
		Assert.True(EngineLoop.StepUntil(() => Loaded(ScenesManagement.nameUnitScene)));
		Assert.True(GlobalValues.startInPage);
		Assert.Equal(0, GlobalValues.bookPage);
	}

	[Fact]
	public void TeacherTopBarOpensTheControlPanelWithTheGroupsStudentsAndAStudentsDetails()
	{
		CCourse tCourse = TestScene.LoadedCourse("profesora", "profe123");
		// Student 4 plays two games of the first unit, one with 3 stars and one with 1 star. This
		// gives the 2 activities and 3 + 1 = 4 stars checked below, with three stars possible per
		// game.
		Played(4, tCourse.units[0].id, tCourse.units[0].games[0].id, 3, tCourse.units[0].games[1].id, 1);
		UITopBar tBar = Home().GetComponentInChildren<UITopBar>();
		Assert.Equal("Docente", tBar.userNameShowPanel.transform.Find("TMPGroup").GetComponent<TextMeshProUGUI>().text);
		tBar.buttonControlPanel.onClick.Invoke();
		Assert.True(UIPanelController.Instance.GetPanelByName("ControlPanel").Showing);
		Assert.False(UIPanelController.Instance.GetPanelByName("Home").Showing);
		UIUserList tUsers = Screen<UIUserList>("ControlPanel");
		Assert.True(EngineLoop.StepUntil(() => (bool)tUsers.Get("loaded")));
		Button[] tButtons = tUsers.listContainer.GetComponentsInChildren<Button>();
		// The group has two students. Button 1 belongs to the second student, who is the one that
		// played.
		Assert.Equal(2, tButtons.Length);

		tButtons[1].onClick.Invoke();
		UIControlPanelDetails tDetails = UIPanelController.Instance.GetPanelByName("ControlPanelDetails").GetComponent<UIControlPanelDetails>();
		Assert.True(tDetails.controlPanelDetails.Showing);
		Assert.True(EngineLoop.StepUntil(() => tDetails.tmpName.gameObject.activeSelf));
		Assert.Equal(tUsers.userList[1].name + " " + tUsers.userList[1].surname, tDetails.tmpName.text);
		Assert.Equal("Grupo 3° A", tDetails.tmpGroup.text);
		Transform tBox = tDetails.rectContent.transform.Cast<Transform>().Single(t => t.gameObject.activeSelf);
		Assert.Equal("Unidad A. " + tCourse.units[0].title, tBox.Find("Title/TMPHeader").GetComponent<TextMeshProUGUI>().text);
		Assert.Equal("2/" + tCourse.units[0].games.Length, tBox.Find("Data/Right/FinishedActivities/TMPFinishedActivities").GetComponent<TextMeshProUGUI>().text);
		// The star total is compared with three stars per game of the unit.
		Assert.Equal("4/" + tCourse.units[0].games.Length * 3, tBox.Find("Data/Left/Stars/TMPStars").GetComponent<TextMeshProUGUI>().text);

		// Without a group the students are not asked for: the error is reported.
		CConnection.UserProfile.groups_as_teacher = CConnection.UserProfile.groups_as_student = new int[0];
		bool tError = false;
		Session.Instance.GetUsersOnSelectedGroup(u => { }, () => tError = true);
		Assert.True(tError);
	}

	[Fact]
	public void DefaultSettingsAskFirstAndOnYesRemoveTheCoursesAndReturnToLogin()
	{
		TestScene.LoadedCourse();
		UITopBar tBar = Home().GetComponentInChildren<UITopBar>();
		tBar.buttonSettings.onClick.Invoke();
		OptionsMenu tOptions = UIPanelController.Instance.GetPanelByName("Settings").GetComponent<OptionsMenu>();
		Assert.True(UIPanelController.Instance.GetPanelByName("Settings").Showing);

		tOptions.buttonDefaultSettings.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(PopUpIdle));
		Assert.StartsWith("Configuración por Defecto: Se cerrará su sesión", TestScene.PopUpText("OptionPopUp"));
		// The negative answer is followed by 200 frames, enough time for any removal or scene
		// change to have happened. The courses and the login scene show that neither did.
		GameObject.Find("UIPopUp/Container/Content/OptionPopUp/ContainerButtons/ButtonNegative").GetComponent<Button>().onClick.Invoke();
		EngineLoop.Step(200);
		Assert.NotEmpty(CCourseRetriever.GetLocalCourses());
		Assert.False(Loaded(ScenesManagement.nameLoginScene));

		tOptions.buttonDefaultSettings.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(PopUpIdle));
		// The positive answer must remove the local courses, end the session and load the login
		// scene.
		GameObject.Find("UIPopUp/Container/Content/OptionPopUp/ContainerButtons/ButtonPositive").GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => Loaded(ScenesManagement.nameLoginScene)));
		Assert.Empty(CCourseRetriever.GetLocalCourses());
		Assert.False(CConnection.LoggedIn);
	}

	[Fact]
	public void MainMenuSwitchesMenusFromTheBottomBarAndActsOnTheConfirmMenusAnswer()
	{
		TestScene.LoadedCourse();
		Assert.True(EngineLoop.StepUntil(() => !(bool)ScenesManagement.Instance.Get("loadingScene")));
		MainMenu tMenu = MainMenuScene();
		DoozyUI.UIElement[] tMenus = (DoozyUI.UIElement[])tMenu.Get("_menues");
		// Menu 3 is the search menu. After two frames only its element is visible, it is the
		// current menu, and only its icon has a selected sprite.
		BottomMenu.Inst.ShowMenu(3);
		EngineLoop.Step(2);
		Assert.Equal(new[] { false, false, false, true, false }, tMenus.Select(m => m.isVisible));
		Assert.Same(tMenus[3], tMenu.CurrentMenu);
		Assert.Equal(new[] { false, false, false, true, false }, ((Image[])BottomMenu.Inst.Get("_images")).Select(i => i.sprite != null));

		GameObject tPanel = (GameObject)tMenu.confirmMenu.Get("_panel");
		tMenu.ConfirmRemoveData();
		Assert.True(tPanel.activeSelf);
		Assert.StartsWith("¿Estás seguro?", ((TextMeshProUGUI)tMenu.confirmMenu.Get("_message")).text);
		((Button)tMenu.confirmMenu.Get("_noButton")).onClick.Invoke();
		Assert.False(tPanel.activeSelf);
		// After "no", ten frames pass to show that no removal is pending.
		EngineLoop.Step(10);
		Assert.NotEmpty(CCourseRetriever.GetLocalCourses());

		tMenu.ConfirmRemoveData();
		((Button)tMenu.confirmMenu.Get("_yesButton")).onClick.Invoke();
		// The courses are already gone when the click returns, before any frame is stepped. The
		// move to the login scene comes later.
		Assert.Empty(CCourseRetriever.GetLocalCourses());
		Assert.True(EngineLoop.StepUntil(() => Loaded(ScenesManagement.nameLoginScene)));
		Assert.False(CConnection.LoggedIn);
	}

	[Fact]
	public void CourseCarouselsShowEachLocalCourseItsExtraContentAndTheSharedUnits()
	{
		CCourse tCourse = TestScene.LoadedCourse();
		UIUnitListManager tLists = Home().GetComponentInChildren<UIUnitListManager>();
		AllCourses tAll = ScriptableObject.CreateInstance<AllCourses>();
		CompartidosCourses tShared = ScriptableObject.CreateInstance<CompartidosCourses>();
		// The first unit of the loaded course is marked as shared, so the shared carousel has one
		// unit to show.
		tShared.AddUnit(new UnitsID(tCourse.id, tCourse.units[0].id));
		UIContentFiller tFiller = Carousels(tLists, tAll, tShared);
		Assert.Equal(new[] { tCourse.title }, tAll.Value.Select(c => c.title));
		Assert.NotNull(tLists.GetListByName(tCourse.title));

		ContentCarousel tCarousel = tFiller.scrollArea.GetComponentInChildren<ContentCarousel>();
		Assert.Equal(tCourse.title, tCarousel.sectionText.text);
		// The course has a single unit, so after the move the carousel holds two entries, both
		// with that unit's title.
		tCarousel.FirstToLast(tCourse.units[0].id);
		Assert.Equal(new[] { tCourse.units[0].title, tCourse.units[0].title }, tCarousel.carousel.GetComponentsInChildren<UnitContentCarousel>().Select(u => u.unitTitle.text));
		tCarousel.ToggleAddedCarousel();
		Assert.Equal("Contenido extra de " + tCourse.title, tFiller.scrollArea.GetComponentInChildren<AddedCarousel>().sectionText.text);

		CompartidosCarousel tSharedCarousel = tFiller.scrollArea.GetComponentInChildren<CompartidosCarousel>();
		// Unity names a copy after its template with "(Clone)" appended, so this name identifies a
		// copy of the unit template.
		Assert.Equal(new[] { "Unit(Clone)" }, tSharedCarousel.carousel.transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal(tCourse.id, tSharedCarousel.carousel.GetComponentInChildren<UnitContentCarousel>().GetCourse().id);

		// Emptied, the shared list shows the add-content tile; its old unit goes only at the frame's end.
		tShared.Value.Clear();
		tSharedCarousel.LoadUnits();
		// One frame is stepped because Unity destroys objects only at the end of the frame. Before
		// that, the old unit would still be among the children.
		EngineLoop.Step(1);
		Assert.Equal(new[] { "AddContent(Clone)" }, tSharedCarousel.carousel.transform.Cast<Transform>().Select(t => t.name));
	}

	[Fact]
	public void IndexButtonListsTheCurriculasGradesSubjectsAndUnitsAndAUnitOpensTheBook()
	{
		CCourse tCourse = TestScene.LoadedCourse();
		Home().GetComponentInChildren<UITopBar>().buttonIndex.onClick.Invoke();
		Assert.True(UIPanelController.Instance.GetPanelByName("Index").Showing);
		EngineLoop.Step(2);
		UIIndexGrade tGrade = Screen<UIIndex>("Index").GetComponentsInChildren<UIIndexGrade>().Single();
		Assert.Equal(tCourse.grade.title, tGrade.Name.text);
		Assert.Equal(tCourse.subject.title, tGrade.GetComponentsInChildren<UIIndexSubject>().Single().Name.text);
		UIIndexUnit tUnit = tGrade.GetComponentsInChildren<UIIndexUnit>().Single();
		// The unit's texts are its title, followed by one line per temario entry with "- " before
		// it.
		Assert.Equal(new[] { tCourse.units[0].title }.Concat(tCourse.units[0].temario.Select(t => "- " + t)), tUnit.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));

		// currentUnit is cleared so that the value checked after loading can only come from
		// LoadUnit.
		GlobalValues.currentUnit = null;
		tUnit.LoadUnit();
		Assert.True(EngineLoop.StepUntil(() => Loaded(ScenesManagement.nameUnitScene)));
		Assert.Equal(tCourse.units[0].id, GlobalValues.currentUnit.id);
		// Opening a unit from the index, unlike the start buttons in the home test, leaves
		// startUnitAtPart false.
		Assert.False(GlobalValues.startUnitAtPart);
	}

	[Fact]
	public void TeachersStudentsMenuListsTheStudentsAndAStudentsUnitCard()
	{
		CCourse tCourse = TestScene.LoadedCourse("profesora", "profe123");
		Played(4, tCourse.units[0].id, tCourse.units[0].games[0].id, 3, tCourse.units[0].games[1].id, 1);
		Assert.True(EngineLoop.StepUntil(() => !(bool)ScenesManagement.Instance.Get("loadingScene")));
		StudentsMenu tStudents = MainMenuScene().transform.root.GetComponentInChildren<StudentsMenu>();
		// The group has two students. The second line belongs to student 4, who played in this
		// test.
		Assert.True(EngineLoop.StepUntil(() => tStudents.List.LineContainer.childCount == 2));
		StudentLine tLine = tStudents.List.LineContainer.GetChild(1).GetComponent<StudentLine>();
		CConnection.Profile tProfile = (CConnection.Profile)tLine.Get("profile");
		Assert.Equal(4, tProfile.id);
		Assert.Equal(tProfile.first_name + " " + tProfile.last_name, tLine.Name.text);

		tLine.OnNextClick();
		Assert.True(EngineLoop.StepUntil(() => tStudents.Student.CardHolder.childCount == 1));
		StudentUnitCard tCard = tStudents.Student.CardHolder.GetComponentInChildren<StudentUnitCard>();
		Assert.Equal(tCourse.title + " A", tCard.UnitName.text);
		Assert.Equal("2", tCard.ActivityCount.text);
		Assert.Equal("4/" + tCourse.units[0].games.Length * 3, tCard.StarCount.text);
		// total_stars / 3 is integer division. It turns the possible star total into a count of
		// activities, at three stars each.
		Assert.Equal("2 actividades realizadas de " + tProfile.total_stars / 3, tStudents.Student.Accomplishments.text);
	}

	[Fact]
	public void TeacherAddsAUnitToTheGroupsOwnCourseAndRemovesIt()
	{
		CCourse tCourse = TestScene.LoadedCourse("profesora", "profe123");
		UIUnitListManager tLists = Home().GetComponentInChildren<UIUnitListManager>();
		UIUnitList tMine = tLists.GetListByName("Mi Curso");
		tLists.GetListByName(tCourse.subject.title).rectContent.GetComponentInChildren<UIUnitThumbnail>().ClickUnit();
		// Clicking the subject's thumbnail opens the expanded view, where the teacher sees the add
		// button.
		Assert.True(tLists.expandedList.buttonAddToCustomList.gameObject.activeSelf);
		ProfileManager.Group tGroup = ProfileManager.Instance.GetGroups(new[] { Session.Instance.GetSelectedGroup().id })[0];

		tLists.expandedList.ButtonAddToCustomList();
		Assert.Equal(new[] { tCourse.units[0].title }, tMine.rectContent.GetComponentsInChildren<UIUnitThumbnail>().Select(t => t.textTitle.text));
		Assert.True(tLists.expandedList.buttonRemoveFromCustomList.gameObject.activeSelf);
		// The group read from ProfileManager must end up with exactly this unit as its
		// selected_units, which shows the change reached the server.
		Assert.True(EngineLoop.StepUntil(() => ProfileManager.Instance.GetGroups(new[] { tGroup.id })[0].selected_units.SequenceEqual(new[] { tCourse.units[0].id })));

		tLists.expandedList.ButtonRemoveFromCustomList();
		// One frame lets the destroyed thumbnail leave the list before the list is checked.
		EngineLoop.Step(1);
		Assert.Empty(tMine.rectContent.GetComponentsInChildren<UIUnitThumbnail>());
		Assert.True(EngineLoop.StepUntil(() => ProfileManager.Instance.GetGroups(new[] { tGroup.id })[0].selected_units.Count == 0));
	}

	// The teacher moves a unit of the group's own course: the new order reaches the server and comes back after a restart.
	[Fact]
	public void TeacherMovesAUnitInTheGroupsOwnCourseAndTheOrderComesBackAfterARestart()
	{
		CCourse tCourse = TestScene.LoadedCourse("profesora", "profe123");
		// A JSON round trip makes an independent copy of the first unit. The copy gets the next id
		// and its own title, so the course has two distinct units.
		CCourse.Unit tSecond = JsonUtility.FromJson<CCourse.Unit>(JsonUtility.ToJson(tCourse.units[0]));
		tSecond.id = tCourse.units[0].id + 1;
		tSecond.title = "Unidad 2: El bosque";
		tCourse.units = new[] { tCourse.units[0], tSecond };
		// The course is saved, so Home builds its lists from the two units.
		tCourse.Save();
		UIUnitListManager tLists = Home().GetComponentInChildren<UIUnitListManager>();
		foreach (UIUnitThumbnail t in tLists.GetListByName(tCourse.subject.title).rectContent.GetComponentsInChildren<UIUnitThumbnail>())
		{
			t.ClickUnit();
			tLists.expandedList.ButtonAddToCustomList();
		}
		UIUnitList tMine = tLists.GetListByName("Mi Curso");
		System.Func<string[]> tTitles = () => tMine.rectContent.GetComponentsInChildren<UIUnitThumbnail>().Select(t => t.textTitle.text).ToArray();
		Assert.Equal(new[] { tCourse.units[0].title, tSecond.title }, tTitles());

		tMine.rectContent.GetComponentInChildren<UIUnitThumbnail>().ClickUnit();
		// Moving the first unit right swaps the two units, both on screen and in the order sent to
		// the server.
		tLists.expandedList.ButtonMoveRight();
		Assert.Equal(new[] { tSecond.title, tCourse.units[0].title }, tTitles());
		int tGroup = Session.Instance.GetSelectedGroup().id;
		Assert.True(EngineLoop.StepUntil(() => ProfileManager.Instance.GetGroups(new[] { tGroup })[0].selected_units.SequenceEqual(new[] { tSecond.id, tCourse.units[0].id })));

		// The reset keeps the saved files, so the restarted app starts with the same courses and
		// group. The order must come back from what was stored.
		TestScene.Reset(aKeepFiles: true);
		TestScene.StartApp();
		Assert.True(EngineLoop.StepUntil(() => Loaded(ScenesManagement.nameHomeScene)));
		tMine = Home().GetComponentInChildren<UIUnitListManager>().GetListByName("Mi Curso");
		Assert.True(EngineLoop.StepUntil(() => tTitles().SequenceEqual(new[] { tSecond.title, tCourse.units[0].title })));
	}
}
