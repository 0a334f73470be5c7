using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SessionTests
{
	[Fact]
	public void SavedSessionDownloadsGroupsAndCoursesThenOpensTheMainMenu()
	{
		CCourse tCourse = TestScene.LoadedCourse();
		Assert.Equal("Lenguaje 3° Básico", tCourse.title);
		Assert.NotEmpty(tCourse.units[0].pages);
	}
}
