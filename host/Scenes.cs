// Does Unity's part for the scenes the app starts with: the build settings, the assets the scenes point at,
// and the objects of the login scene and of the additive loader and popup scenes, with the fields the scene
// would have set before Awake.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// The build index of each scene is its place in this list, so the host's LoadScene(0) starts
	/// the login scene; Register gives builders only to the login, loader and popup names.
	/// </summary>
	public static readonly string[] BuildOrder =
	{
		ScenesManagement.nameLoginScene, ScenesManagement.nameLoadingScene, "UIPopUp", ScenesManagement.nameHomeScene,
		ScenesManagement.nameUnitScene, ScenesManagement.nameCardsGameMapScene, ScenesManagement.nameCardsGameDeckScene,
		ScenesManagement.nameCardsGameLevel1Scene, ScenesManagement.nameCardsGameLevel2Scene, ScenesManagement.nameCardsGameLevel3Scene,
		ScenesManagement.nameCardsGameTutorialScene, ScenesManagement.nameActivityMemoryScene, ScenesManagement.nameActivityClassificationScene,
		ScenesManagement.nameActivityMultipleChoiseVer1Scene, ScenesManagement.nameActivityMultipleChoiseVer2Scene, ScenesManagement.nameActivityFillScene,
		ScenesManagement.nameActivityDragAndDropVer1Scene, ScenesManagement.nameActivityDragAndDropVer2Scene, ScenesManagement.nameActivityCatScene,
		ScenesManagement.nameActivityBalloonsScene, ScenesManagement.nameActivityPuzzleScene, ScenesManagement.nameActivityTrueFalseScene,
		ScenesManagement.nameActivityWordCompleteScene
	};

	// Points the application at the project's Assets folder and registers the scenes that are built here.
	public static void Register(string aAssetsFolder)
	{
		// Asset reads its JSON from the Data folder under this path, so Register has to run before
		// any builder calls Asset.
		Application.dataPath = aAssetsFolder;
		Application.streamingAssetsPath = Path.Combine(aAssetsFolder, "StreamingAssets");
		// Clearing first means a second call still leaves each name once, with indices as in
		// BuildOrder.
		SceneManager.buildScenes.Clear();
		SceneManager.buildScenes.AddRange(BuildOrder);
		// SceneManager.builders maps a scene name to the method that makes that scene's objects.
		SceneManager.builders[ScenesManagement.nameLoginScene] = Login;
		SceneManager.builders[ScenesManagement.nameLoadingScene] = Loader;
		SceneManager.builders["UIPopUp"] = PopUp;
		// PdfFonts.Register sets a resolver only when none is set yet, so repeated calls keep the
		// first one.
		PdfFonts.Register();
	}

	// A ScriptableObject asset kept as JSON of its fields in Assets/Data.
	public static T Asset<T>(string aName) where T : ScriptableObject
	{
		// The instance is made first and then overwritten, so any field the JSON leaves out keeps
		// the value from the type's initializer; for example, "GradeDifficulty" is read from
		// Data/GradeDifficulty.json.
		T tAsset = ScriptableObject.CreateInstance<T>();
		JsonUtility.FromJsonOverwrite(File.ReadAllText(Path.Combine(Application.dataPath, "Data", aName + ".json")), tAsset);
		tAsset.name = aName;
		// Unity runs OnEnable once the asset's data is in.
		typeof(T).GetMethod("OnEnable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.Invoke(tAsset, null);
		return tAsset;
	}

	/// <summary>
	/// Every object made here gets a RectTransform. With worldPositionStays false, the local layout
	/// values are kept and not adjusted to hold the world position. A null parent leaves the object
	/// at the scene root. Components are added in the order given.
	/// </summary>
	public static GameObject Ui(string aName, Transform aParent, params Type[] aComponents)
	{
		GameObject tGo = new GameObject(aName, typeof(RectTransform));
		if (aParent != null) tGo.transform.SetParent(aParent, false);
		foreach (Type t in aComponents) tGo.AddComponent(t);
		return tGo;
	}

	public static TextMeshProUGUI Text(string aName, Transform aParent) { return Ui(aName, aParent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>(); }

	/// <summary>
	/// The label is a child named "Text". The Action is wrapped in a lambda because onClick takes a
	/// UnityAction. A null aOnClick leaves the button with no listener from here.
	/// </summary>
	public static Button Button(string aName, Transform aParent, Action aOnClick)
	{
		Button tButton = Ui(aName, aParent, typeof(Image), typeof(Button)).GetComponent<Button>();
		Text("Text", tButton.transform);
		if (aOnClick != null) tButton.onClick.AddListener(() => aOnClick());
		return tButton;
	}

	// The first scene: GlobalValues with its assets, the connection, and the login screen.
	public static void Login()
	{
		// The root stays inactive while it is filled, so the Awake of its components runs only
		// after their fields are set, at the final SetActive.
		GameObject tRoot = new GameObject("Login");
		tRoot.SetActive(false);
		new GameObject("EventSystem", typeof(EventSystem)).transform.SetParent(tRoot.transform);

		// GlobalValues and ProfileManager are root objects of the scene, as their DontDestroyOnLoad needs.
		GameObject tGlobal = new GameObject("GlobalValues");
		tGlobal.SetActive(false);
		GlobalValues tValues = tGlobal.AddComponent<GlobalValues>();
		// This same instance also goes to the login component further down, so a change made
		// through either one is seen by both.
		IntVariable tDifficulty = Asset<IntVariable>("GradeDifficulty");
		// Set returns its target, so several fields can be set in one chain.
		tValues.Set("gradeDifficulty", tDifficulty).Set("_scenesList", Asset<ScenesList>("ScenesList")).Set("_cardData", Asset<CardData>("CardData"));
		BookData tBook = Asset<BookData>("BookData");
		// titleFont is set after loading, so whatever the JSON held for it is replaced by an empty
		// FontData.
		tBook.titleFont = ScriptableObject.CreateInstance<FontData>();
		tValues.Set("_bookData", tBook);
		// The missing-image art, a blank placeholder.
		tValues._missingImage = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		tValues.unitVariableShower = ScriptableObject.CreateInstance<UnitVariable>();
		// The loading screen is a child of GlobalValues and moves with it. Its private
		// _progressBar is filled by reflection.
		GameObject tLoading = Ui("LoadingScreen", tValues.transform, typeof(Canvas));
		tValues.Set("_loadingScreen", tLoading.AddComponent<LoadingScreen>().Set("_progressBar", Ui("ProgressBar", tLoading.transform, typeof(Image)).GetComponent<Image>()));

		// The same connection asset is given to CConnection and to the login component.
		CConnectionData tConnection = Asset<CConnectionData>("ConnectionData");
		new GameObject("CConnection").AddComponent<CConnection>().Set("_connectionData", tConnection).transform.SetParent(tValues.transform);
		new GameObject("ProfileManager", typeof(ProfileManager));
		new GameObject("VersionManager", typeof(VersionManager)).transform.SetParent(tRoot.transform);

		// The host's "type" and "click" commands find objects by name with GameObject.Find, which
		// sees only active objects. So "type Username ..." works only while LoginForm and its
		// parents are active.
		Transform tCanvas = Ui("LoginCanvas", tRoot.transform, typeof(Canvas)).transform;
		GameObject tScreen = Ui("LoginScreen", tCanvas, typeof(Animator));
		LoginFlow tFlow = tScreen.AddComponent<LoginFlow>();
		BokiflixLogin tLogin = tScreen.AddComponent<BokiflixLogin>();
		GameObject tWelcome = Ui("WelcomeCanvas", tScreen.transform);
		GameObject tGroupCanvas = Ui("GroupCanvas", tScreen.transform);
		GameObject tLoginCanvas = Ui("LoginForm", tScreen.transform);
		tLogin.userNameField = Ui("Username", tLoginCanvas.transform, typeof(InputField));
		tLogin.passwordField = Ui("Password", tLoginCanvas.transform, typeof(InputField));
		Button("ButtonLogin", tLoginCanvas.transform, tLogin.Login);
		tLogin.welcomeCanvas = tWelcome;
		tLogin.buttonStudentMode = Button("ButtonStudentMode", tWelcome.transform, tLogin.ButtonEnterStudentMode).gameObject;
		tLogin.gradeDifficulty = tDifficulty;
		tLogin.Set("_connectionData", tConnection);
		// Set throws MissingFieldException when LoginFlow has no field of that name, so a renamed
		// field fails at startup.
		tFlow.Set("welcomeCanvas", tWelcome).Set("groupCanvas", tGroupCanvas).Set("loginCanvas", tLoginCanvas);
		tFlow.buttonExit = Button("ButtonExit", tScreen.transform, null);

		GroupLogin tGroups = Ui("GroupLogin", tGroupCanvas.transform).AddComponent<GroupLogin>();
		tGroups.loginFlow = tFlow;
		tLogin.GroupLogin = tGroups;
		GameObject tGroupPanel = Ui("GroupPanel", tGroupCanvas.transform);
		GameObject tStudentPanel = Ui("StudentPanel", tGroupCanvas.transform);
		tFlow.Set("groupPanel", tGroupPanel).Set("studentPanel", tStudentPanel);
		tGroups.GroupList = Ui("GroupList", tGroupPanel.transform).AddComponent<GroupListController>();
		// Templates are kept at the root and made inactive, so they are not shown and
		// GameObject.Find does not see them.
		tGroups.GroupList.buttonPrefab = Button("GroupButton", null, null).gameObject;
		tGroups.GroupList.buttonPrefab.SetActive(false);
		tGroups.GroupList.listContainer = (RectTransform)Ui("List", tGroups.GroupList.transform).transform;
		tGroups.GroupList.listCenter = (RectTransform)Ui("Center", tGroups.GroupList.transform).transform;
		tGroups.GroupList.buttonLeft = Button("ButtonLeft", tGroupPanel.transform, null);
		tGroups.GroupList.buttonRight = Button("ButtonRight", tGroupPanel.transform, null);
		tGroups.StudentList = Ui("StudentList", tStudentPanel.transform).AddComponent<UIUserList>();
		tGroups.StudentList.userPrefab = Button("StudentButton", null, null).gameObject;
		tGroups.StudentList.userPrefab.SetActive(false);
		// The name text is added to the template after it is made, so anything copied from the
		// template carries it.
		Text("TMPName", tGroups.StudentList.userPrefab.transform);
		tGroups.StudentList.listContainer = (RectTransform)Ui("List", tGroups.StudentList.transform).transform;
		tGroups.StudentList.scrollContent = tGroups.StudentList.gameObject.AddComponent<ScrollRect>();
		tGroups.TextSchool = Text("TextSchool", tGroupPanel.transform);
		tGroups.TextStudentListHeader = Text("TextStudentListHeader", tStudentPanel.transform);
		Button("ButtonReturnToLogin", tGroupCanvas.transform, tGroups.ButtonReturnToLogin);

		// The audio manager, kept across scenes, with its mixer's exposed volumes (the voice group's is custom 0).
		GameObject tAudio = new GameObject("AudioManager");
		// The object is inactive while _audioMixer and _customVolParams are set, so AudioManager's
		// Awake already has them when SetActive(true) runs it.
		tAudio.SetActive(false);
		tAudio.AddComponent<RhoTools.Audio.AudioManager>().Set("_audioMixer", new UnityEngine.Audio.AudioMixer()).Set("_customVolParams", new[] { "VoiceVol" });
		tAudio.SetActive(true);

		// GlobalValues is activated before the root, so its Awake runs before that of the login
		// screen's components.
		tGlobal.SetActive(true);
		tRoot.SetActive(true);
	}

	// The additive loader scene: UILoaderComponents with its panels, animators and text.
	public static void Loader()
	{
		// UILoader, Content and TextDescription make the path the host's Shown reads for its
		// "[loader]" line. Renaming any of them stops that output.
		GameObject tRoot = Ui("UILoader", null, typeof(Canvas));
		tRoot.SetActive(false);
		UILoaderComponents tLoader = tRoot.AddComponent<UILoaderComponents>();
		tLoader.loaderPanelAnimator = tRoot.AddComponent<Animator>();
		tLoader.backgroundFullScreen = Ui("BackgroundFullScreen", tRoot.transform, typeof(Image)).GetComponent<Image>();
		tLoader.backgroundPopUp = Ui("BackgroundPopUp", tRoot.transform, typeof(Image)).GetComponent<Image>();
		GameObject tContent = Ui("Content", tRoot.transform, typeof(Animator));
		tLoader.loaderContentAnimator = tContent.GetComponent<Animator>();
		tLoader.textDescription = Text("TextDescription", tContent.transform);
		tLoader.progressBar = Ui("ProgressBar", tContent.transform, typeof(Image)).GetComponent<Image>();
		tLoader.containerAnimatorCloudy = (RectTransform)Ui("Cloudy", tContent.transform, typeof(Animator)).transform;
		tLoader.cloudyAnimator = tLoader.containerAnimatorCloudy.GetComponent<Animator>();
		tRoot.SetActive(true);
	}

	// The additive popup scene: the shared container with the info and options layouts and their buttons.
	public static void PopUp()
	{
		// The popup texts sit at UIPopUp/Container/Content/<layout>/Container/TMPHeader and
		// TMPBody, the paths the host's Shown reads.
		GameObject tRoot = Ui("UIPopUp", null, typeof(Canvas), typeof(Animator));
		tRoot.SetActive(false);
		UIPopUpComponents tPopUps = tRoot.AddComponent<UIPopUpComponents>();
		tPopUps.animatorPopUp = tRoot.GetComponent<Animator>();
		tPopUps.popUpContainer = (RectTransform)Ui("Container", tRoot.transform).transform;
		Transform tContent = Ui("Content", tPopUps.popUpContainer).transform;
		foreach (string tLayout in new[] { "InfoPopUp", "OptionPopUp" })
		{
			GameObject tPanel = Ui(tLayout, tContent);
			Transform tTexts = Ui("Container", tPanel.transform).transform;
			Text("TMPHeader", tTexts);
			Text("TMPBody", tTexts);
			// Both layouts start inactive, so Shown prints no popup line until one of them is
			// turned on.
			tPanel.SetActive(false);
		}
		// Find by name relies on the loop above having made "OptionPopUp" under Content.
		Transform tOptions = tContent.Find("OptionPopUp");
		Transform tButtons = Ui("ContainerButtons", tOptions).transform;
		Button("ButtonPositive", tButtons, tPopUps.PositiveButtonPressed).transform.Find("Text").name = "TMPText";
		Button("ButtonNegative", tButtons, tPopUps.NegativeButtonPressed).transform.Find("Text").name = "TMPText";
		Button("ButtonClose", tOptions, tPopUps.CloseButtonPressed);
		// Close and Accept both call CloseButtonPressed, so the two layouts close the same way.
		Button("ButtonAccept", tContent.Find("InfoPopUp"), tPopUps.CloseButtonPressed);
		tRoot.SetActive(true);
	}

	// Sets a field, private or not, as the scene's serialized data would.
	public static T Set<T>(this T aTarget, string aField, object aValue)
	{
		// GetField with NonPublic does not return private fields declared on a base class, so each
		// type up the chain is searched with DeclaredOnly. A field declared on the runtime type is
		// found at the first step; one declared on a base class is found at a later step.
		for (Type t = aTarget.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo f = t.GetField(aField, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(aTarget, aValue);
				return aTarget;
			}
		}
		// The exception names the runtime type, which is not always the type that declares the
		// field.
		throw new MissingFieldException(aTarget.GetType().Name, aField);
	}
}
