using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SessionTests
{
	[Fact]
	public void SavedSessionDownloadsGroupsAndCoursesThenOpensTheMainMenu()
	{
		TestScene.SaveSession("alumno", "alumno123");
		TestScene.Reset(aKeepFiles: true);
		TestScene.StartApp();
		Assert.True(EngineLoop.StepUntil(() => SceneManager.GetSceneByName(ScenesManagement.nameHomeScene).IsValid(), 30f));
		Assert.NotEmpty(CCourseRetriever.GetLocalCourses());
	}
}
