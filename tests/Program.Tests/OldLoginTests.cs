/*
 * Tests the portal connection and the older login menu against the test server. PortalLogin resets
 * and starts the app, then builds a TorbevanConnection whose login and user-info URLs point at the
 * server's portal route. It calls Login and steps the engine until one of its callbacks fires, and
 * it requires that callback to be the error one. LoginMenu builds the main menu's index, a content
 * loader and a CLoginMenu from new UI objects, filling their serialized fields through Set. The
 * tests cover resuming a saved session, login errors, and courses saved under an older app
 * version.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The login paths that the present login screen does not take: the school portal's and the older login menu's.
public class OldLoginTests
{
	// The portal connection as a scene would hold it, its addresses pointed at the server replacement's portal.
	private static (long, string) PortalLogin(string aUser, string aPassword, string aUserInfo = "")
	{
		TestScene.Reset();
		TestScene.StartApp();
		string tPortal = "http://127.0.0.1:" + TestScene.Port + "/portal";
		TorbevanConnection tConnection = new GameObject("TorbevanConnection").AddComponent<TorbevanConnection>();
		tConnection.LoginApiURL = tPortal;
		// The suffix only changes the user-info address; with "/none" the login itself passes, and
		// the token step then fails with 404.
		tConnection.UserInfoApiURL = tPortal + aUserInfo;
		(long, string) tError = (0, null);
		bool tDone = false;
		// The success callback sets tDone, and the error callback records the code and message.
		// The wait checks the message, so an error reported with a null message would not end it.
		tConnection.Login(aUser, aPassword, () => tDone = true, (c, m) => tError = (c, m));
		Assert.True(EngineLoop.StepUntil(() => tDone || tError.Item2 != null));
		Assert.False(tDone);
		Assert.False(CConnection.LoggedIn);
		return tError;
	}

	[Fact]
	public void PortalLoginSignsInTheGradesSharedUserAndIsRefusedWithoutLicence()
	{
		Assert.Equal((4L, "Tu cuenta no tiene una licencia activa. Pide a tu colegio que la renueve."), PortalLogin("docente.portal", "docente123"));
		// The licence refusal comes after the session has been marked as started, so the flag
		// stays set even though the login ends in error.
		Assert.True(GlobalValues.sessionStarted);
	}

	[Fact]
	public void AWrongPortalPasswordOrAFailedTokenRequestEndsInItsCode()
	{
		// A wrong password is reported with code 401, and the message is the same number as text.
		Assert.Equal((401L, "401"), PortalLogin("estudiante.portal", "otra"));
		Assert.Equal(404L, PortalLogin("docente.portal", "docente123", "/none").Item1);
	}

	// The older login menu with its content loader, in the main menu scene whose index lists the courses by unit.
	private static CLoginMenu LoginMenu()
	{
		Transform tRoot = MenuTests.MainMenuScene().transform.root;
		Transform tTemplates = TestScene.Inactive("Templates", tRoot).transform;
		// This local helper builds a UnitButton template with a Content child that holds the
		// number, grade, title, image and button. It is used for both the unit prefab and the
		// course title prefab.
		UnitButton Unit(string aName)
		{
			UnitButton tButton = Scenes.Ui(aName, tTemplates).AddComponent<UnitButton>();
			GameObject tContent = Scenes.Ui("Content", tButton.transform);
			tButton.Set("_content", tContent).Set("_unitNumber", Scenes.Text("Number", tContent.transform)).Set("_grade", Scenes.Text("Grade", tContent.transform)).Set("_title", Scenes.Text("Title", tContent.transform));
			return tButton.Set("_image", Scenes.Ui("Image", tContent.transform, typeof(Image)).GetComponent<Image>()).Set("_button", Scenes.Button("Button", tContent.transform, null));
		}
		ScrollRect tScroll = Scenes.Ui("Scroll", tRoot, typeof(ScrollRect)).GetComponent<ScrollRect>();
		tScroll.viewport = (RectTransform)Scenes.Ui("Viewport", tScroll.transform).transform;
		// Units and extra entries are placed under the scroll's viewport, and the index uses the
		// scroll for its lazy image loading.
		Index.Inst.Set("_unitButtonPrefab", Unit("UnitButton")).Set("_courseTitlePrefab", Unit("CourseTitle")).Set("_cardGameButtonPrefab", Scenes.Ui("CardGameButton", tTemplates)).Set("_scroll", tScroll)
			.Set("_unitsRoot", Scenes.Ui("Units", tScroll.viewport).transform).Set("_extraRoot", Scenes.Ui("Extra", tScroll.viewport).transform);

		// Each component is added while its object is inactive and enabled only after all its
		// fields are set, so Unity runs its Awake with the fields already filled.
		GameObject tLoader = TestScene.Inactive("LoadContent", tRoot);
		GameObject tBar = Scenes.Ui("LoadingBar", tLoader.transform);
		// The confirm menu is shared with the main menu that MainMenu.Inst already holds, not a
		// new one.
		tLoader.AddComponent<CLoadContent>().Set("_loadingElement", Scenes.Ui("Loading", tLoader.transform, typeof(DoozyUI.UIElement)).GetComponent<DoozyUI.UIElement>())
			.Set("_loadingAnimator", tLoader.AddComponent<Animator>()).Set("_loadingMsg", Scenes.Text("Message", tLoader.transform)).Set("_loadingMsg2", Scenes.Text("Message2", tLoader.transform))
			.Set("_loadingBarObj", tBar).Set("_loadingBarFill", Scenes.Ui("Fill", tBar.transform, typeof(Image)).GetComponent<Image>()).Set("_confirmMenu", MainMenu.Inst.confirmMenu)
			.Set("_stopLoadingButton", Scenes.Ui("StopButton", tLoader.transform)).Set("_connectionMsg", Scenes.Ui("ConnectionMessage", tLoader.transform))
			.Set("_tryAgainMsg", Scenes.Ui("TryAgain", tLoader.transform, typeof(Canvas), typeof(DoozyUI.UIElement)).GetComponent<DoozyUI.UIElement>());
		tLoader.SetActive(true);

		GameObject tLogin = TestScene.Inactive("LoginMenu", tRoot);
		CLoginMenu tMenu = tLogin.AddComponent<CLoginMenu>().Set("_username", Scenes.Ui("Username", tLogin.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>())
			.Set("_password", Scenes.Ui("Password", tLogin.transform, typeof(TMP_InputField)).GetComponent<TMP_InputField>())
			.Set("_usernameDropDown", Scenes.Ui("Users", tLogin.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>()).Set("_content", (RectTransform)Scenes.Ui("Content", tLogin.transform).transform).Set("bottomMenu", BottomMenu.Inst);
		tLogin.SetActive(true);
		return tMenu;
	}

	[Fact]
	public void LoginMenuResumesASavedSessionAndListsTheCoursesUnitsWithTheirImagesAndTheServersScores()
	{
		CCourse tCourse = TestScene.LoadedCourse("alumno.b", "alumnob123");
		int tGame = tCourse.units[0].games.Last().id;
		COptions.Inst.SetAppVersion();
		// The server records 2 stars and a score of 50 for the first unit's last game; the final
		// assertion expects these stars to come back into CGameSave.
		SessionTests.Api("profiles/" + CConnection.UserProfile.id + "/unit_game_stats/update_score/", CConnection.Token.access_token, new System.Collections.Generic.Dictionary<string, string>
		{
			{ "unit", tCourse.units[0].id.ToString() }, { "game", tGame.ToString() }, { "stars", "2" }, { "score", "50" }
		});
		GlobalValues.contentDownloaded = false; // this menu fetches the courses' images itself
		LoginMenu();
		CLoadContent tLoader = CLoadContent.Inst;
		TextMeshProUGUI tMessage = (TextMeshProUGUI)tLoader.Get("_loadingMsg");
		Assert.True(EngineLoop.StepUntil(() => tMessage.text == "Descargando cursos"));
		// Downloading the content can take much longer than downloading the list, so this wait and
		// the next use a higher limit of 30.
		Assert.True(EngineLoop.StepUntil(() => tMessage.text == "Descargando contenidos", 30f));
		Transform tUnits = (Transform)Index.Inst.Get("_unitsRoot");
		// Two buttons are expected: the course title, shown as "grade - course", and the course's
		// only unit.
		Assert.True(EngineLoop.StepUntil(() => tUnits.GetComponentsInChildren<UnitButton>().Length == 2, 30f));
		// A unit's image loads once the index is scrolled.
		((ScrollRect)Index.Inst.Get("_scroll")).onValueChanged.Invoke(Vector2.zero);
		UnitButton[] tButtons = tUnits.GetComponentsInChildren<UnitButton>();
		Assert.True(EngineLoop.StepUntil(() => tButtons.All(b => b.doneLoading)));
		Assert.Equal(new[] { tCourse.grade.title + " - " + tCourse.title, tCourse.units[0].title }, tButtons.Select(b => ((TextMeshProUGUI)b.Get("_title")).text));
		Assert.All(tButtons, b => Assert.NotNull(((Image)b.Get("_image")).sprite));
		Assert.True(EngineLoop.StepUntil(() => !((DoozyUI.UIElement)tLoader.Get("_loadingElement")).isVisible));
		// After loading finishes, the loader hides and the first bottom menu is shown.
		Assert.True(BottomMenu.Inst.Get("_menues") is DoozyUI.UIElement[] tMenus && tMenus[0].isVisible);
		Assert.True(EngineLoop.StepUntil(() => CGameSave.Inst.GameScore(tCourse.units[0].id, tGame) == 2));
	}

	[Fact]
	public void LoginMenusButtonShowsTheLoginAndEndsInItsErrorOnAWrongPasswordOrWithoutLicence()
	{
		TestScene.Reset();
		TestScene.StartApp();
		COptions.Inst.SetAppVersion();
		CLoginMenu tMenu = LoginMenu();
		System.Collections.Generic.List<string> tErrors = new System.Collections.Generic.List<string>();
		// The callback strips the 12-character "LoginError: " prefix and keeps the rest of the
		// message.
		Application.LogCallback tLog = (m, t, k) => { if (m.StartsWith("LoginError: ")) tErrors.Add(m.Substring(12)); };
		Application.logMessageReceived += tLog;
		// "otra" is a wrong password and gives 400. "alumno123" is the right password, but the
		// account has no licence, which gives code 4.
		foreach (string tPassword in new[] { "otra", "alumno123" })
		{
			// The count is taken before each attempt, so each wait finishes only on that attempt's
			// own error.
			int tCount = tErrors.Count;
			((TMP_InputField)tMenu.Get("_username")).text = "alumno";
			((TMP_InputField)tMenu.Get("_password")).text = tPassword;
			tMenu.Login();
			Assert.True(EngineLoop.StepUntil(() => ((TextMeshProUGUI)CLoadContent.Inst.Get("_loadingMsg")).text == "Iniciando sesión"));
			Assert.True(((GameObject)CLoadContent.Inst.Get("_connectionMsg")).activeSelf);
			Assert.True(EngineLoop.StepUntil(() => tErrors.Count > tCount));
			Assert.False(CConnection.LoggedIn);
		}
		// The callback is removed before the assertions, so it does not keep collecting messages
		// after the test.
		Application.logMessageReceived -= tLog;
		Assert.Equal(new[] { "400 Error de autenticación", "4 Tu cuenta no tiene una licencia activa. Pide a tu colegio que la renueve." }, tErrors);
	}

	[Fact]
	public void LoginMenuRemovesTheCoursesSavedByAnOlderVersionAndReturnsToLogin()
	{
		TestScene.LoadedCourse();
		// Any version other than Application.version counts as older. Opening the menu with it
		// removes the local courses, logs out, goes back to the login scene, and stores the
		// current version.
		COptions.Inst.appVersion = "0.9";
		LoginMenu();
		Assert.True(EngineLoop.StepUntil(() => MenuTests.Loaded(ScenesManagement.nameLoginScene)));
		Assert.Empty(CCourseRetriever.GetLocalCourses());
		Assert.False(CConnection.LoggedIn);
		Assert.Equal(Application.version, COptions.Inst.appVersion);
	}
}
