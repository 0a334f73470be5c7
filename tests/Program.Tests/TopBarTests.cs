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
}
