using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The home scene's top bar and home screen, built as MenuTests.Home builds them, from a saved session.
public class TopBarTests
{
	private static string[] Students(UITopBar aBar)
	{
		aBar.buttonControlPanel.onClick.Invoke();
		UIUserList tUsers = MenuTests.Screen<UIUserList>("ControlPanel");
		Assert.True(EngineLoop.StepUntil(() => tUsers.userList != null && (bool)tUsers.Get("loaded")));
		return tUsers.userList.Select(u => u.name).ToArray();
	}

	[Fact]
	public void AGroupChosenOnTheTopBarIsFollowedByHomeAndTheControlPanel()
	{
		CCourse tCourse = TestScene.LoadedCourse("profesor", "profe456");
		UITopBar tBar = MenuTests.Home().GetComponentInChildren<UITopBar>();
		UIUnitThumbnail[] Mine() { return MenuTests.Screen<UIUnitListManager>("Home").GetListByName("Mi Curso").rectContent.GetComponentsInChildren<UIUnitThumbnail>(); }
		Assert.Empty(Mine());
		Assert.Equal(new[] { "Tomás", "Ana" }, Students(tBar));
		tBar.buttonHome.onClick.Invoke();

		tBar.buttonGroup.onClick.Invoke();
		EngineLoop.Step(1);
		Button tOther = tBar.menuGroups.GetComponentsInChildren<Button>().Single(b => b.transform.Find("TMPGroupName").GetComponent<TextMeshProUGUI>().text == "3° B");
		tOther.onClick.Invoke();
		Assert.False(tBar.menuGroups.activeSelf);
		Assert.Equal(2, Session.Instance.GetSelectedGroup().id);
		// The other group has chosen the unit for its own course.
		Assert.True(EngineLoop.StepUntil(() => Mine().Length == 1));
		Assert.Equal(tCourse.units[0].title, Mine()[0].textTitle.text);
		Assert.Equal(new[] { "Pablo" }, Students(tBar));
	}

	[Fact]
	public void ShowMoreListsTheWholeCurriculaAndShowLessTheGroupsGradeAgain()
	{
		CCourse tCourse = TestScene.LoadedCourse();
		UIHome tHome = MenuTests.Home().GetComponentInChildren<UIHome>();
		TextMeshProUGUI tText = tHome.buttonShowMore.GetComponentInChildren<TextMeshProUGUI>();
		Assert.Equal("Ver Más", tText.text);
		// Each press loads the lists anew behind the loader.
		foreach (bool tAll in new[] { true, false })
		{
			tHome.buttonShowMore.onClick.Invoke();
			Assert.True(EngineLoop.StepUntil(() => UILoader.CurrentState == UILoader.UILoaderState.Null));
			Assert.NotNull(tHome.listsCoursesManager.GetListByName(tCourse.subject.title));
			Assert.Equal(tAll, tHome.ShowingAllContent);
			Assert.Equal(tAll ? "Ver Menos" : "Ver Más", tText.text);
		}
	}

	[Fact]
	public void ExitAsksFirstAndQuitsOnYesAndPlayOpensTheCardGameOfTheGroupsGrade()
	{
		TestScene.LoadedCourse();
		UITopBar tBar = MenuTests.Home().GetComponentInChildren<UITopBar>();
		bool tQuit = false;
		Application.LogCallback tLog = (m, t, k) => tQuit |= m == "Application.Quit";
		Application.logMessageReceived += tLog;
		tBar.buttonExit.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(MenuTests.PopUpIdle));
		Assert.Equal("Cerrar aplicación: ¿Está seguro que desea cerrar Boki?", TestScene.PopUpText("OptionPopUp"));
		GameObject.Find("UIPopUp/Container/Content/OptionPopUp/ContainerButtons/ButtonNegative").GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => TestScene.PopUpText("OptionPopUp") == null));
		Assert.False(tQuit);
		tBar.buttonExit.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(MenuTests.PopUpIdle));
		GameObject.Find("UIPopUp/Container/Content/OptionPopUp/ContainerButtons/ButtonPositive").GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => tQuit));
		Application.logMessageReceived -= tLog;

		// The group's grade has difficulty 3: half of it rounds to 2, the second level.
		tBar.buttonPlay.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => MenuTests.Loaded(ScenesManagement.nameCardsGameLevel2Scene)));
	}

	[Fact]
	public void LogOutFromTheSettingsReturnsToLoginAndKeepsTheCourses()
	{
		TestScene.LoadedCourse();
		MenuTests.Home().GetComponentInChildren<UITopBar>().buttonSettings.onClick.Invoke();
		MenuTests.Screen<OptionsMenu>("Settings").buttonLogOut.onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => MenuTests.Loaded(ScenesManagement.nameLoginScene)));
		Assert.False(CConnection.LoggedIn);
		Assert.NotEmpty(CCourseRetriever.GetLocalCourses());

		TestScene.Reset(aKeepFiles: true);
		TestScene.StartApp();
		Assert.True(EngineLoop.StepUntil(() => GameObject.Find("LoginForm") != null));
		Assert.False(MenuTests.Loaded(ScenesManagement.nameHomeScene));
	}
}
