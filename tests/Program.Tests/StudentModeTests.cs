using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StudentModeTests
{
	private static GameObject[] Listed(string aList)
	{
		return Object.FindObjectsOfType<Button>().Select(b => b.gameObject).Where(g => g.transform.parent.name == "List" && g.transform.parent.parent.name == aList && g.activeInHierarchy).ToArray();
	}

	[Fact]
	public void SchoolSessionListsGroupsThenStudentsThenLogsTheStudentIn()
	{
		TestScene.SaveSession("admin.escuela", "admin123");
		TestScene.Reset(aKeepFiles: true);
		TestScene.StartApp();
		Assert.True(EngineLoop.StepUntil(() => Listed("GroupList").Length == 2, 30f));
		GameObject.Find("ButtonReturnToLogin").GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => GameObject.Find("LoginForm") != null));
		BokiflixLogin tLogin = Object.FindObjectOfType<BokiflixLogin>();
		Assert.True(tLogin.buttonStudentMode.activeSelf);
		tLogin.buttonStudentMode.GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => GameObject.Find("GroupPanel") != null && Listed("GroupList").Length == 2));

		GameObject tGroup = Listed("GroupList")[0];
		Assert.Equal("3° A", tGroup.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
		tGroup.GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => Listed("StudentList").Length == 2));
		Assert.Equal("Estudiantes del grupo 3° A", GameObject.Find("TextStudentListHeader").GetComponent<TMPro.TextMeshProUGUI>().text);
		Listed("StudentList").First(g => g.transform.Find("TMPName").GetComponent<TMPro.TextMeshProUGUI>().text == "Soto, Tomás").GetComponent<Button>().onClick.Invoke();

		Assert.True(EngineLoop.StepUntil(() => SceneManager.GetSceneByName(ScenesManagement.nameHomeScene).IsValid(), 30f));
		Assert.Equal("alumno", CConnection.UserProfile.username);
		Assert.Equal(1, Session.Instance.GetSavedSelectedGroup().id);
	}
}
