/*
 * Checks that the login screen falls back to credentials saved on the device when the server
 * cannot be reached. The server address is set to an unreachable port, so the network never
 * answers. LogIn types the credentials, presses the login button, steps the engine until a popup
 * or the home scene appears, and closes any popup. The test logs out of a loaded course and
 * expects a refusal before any credentials are saved. After the pair is saved, a wrong password is
 * still refused, and the saved password reaches the main menu as that user.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OfflineLoginTests
{
	// Types the credentials and presses the login button; the popup text shown (then closed), or null when
	// the main menu is requested.
	private static string LogIn(string aUser, string aPassword)
	{
		GameObject.Find("Username").GetComponent<InputField>().text = aUser;
		GameObject.Find("Password").GetComponent<InputField>().text = aPassword;
		GameObject.Find("ButtonLogin").GetComponent<Button>().onClick.Invoke();
		// The wait ends on either outcome; a null popup text after it means the home scene became
		// valid.
		Assert.True(EngineLoop.StepUntil(() => TestScene.PopUpText() != null || SceneManager.GetSceneByName(ScenesManagement.nameHomeScene).IsValid()));
		string tText = TestScene.PopUpText();
		if (tText == null) return null;
		Button tAccept = GameObject.Find("ButtonAccept").GetComponent<Button>();
		// The popup answers its button once it has opened.
		Assert.True(EngineLoop.StepUntil(() =>
		{
			tAccept.onClick.Invoke();
			return TestScene.PopUpText() == null;
		}));
		return tText;
	}

	[Fact]
	public void WithoutConnectionTheSavedPasswordIsAcceptedAndAnotherRefused()
	{
		TestScene.LoadedCourse();
		Assert.True(EngineLoop.StepUntil(() => !(bool)ScenesManagement.Instance.Get("loadingScene")));
		GlobalValues.Logout();
		// The server address is changed only after the login form is up and the home scene has
		// unloaded.
		Assert.True(EngineLoop.StepUntil(() => GameObject.Find("LoginForm") != null && !SceneManager.GetSceneByName(ScenesManagement.nameHomeScene).IsValid()));
		((CConnectionData)CConnection.Inst.Get("_connectionData")).server_url = "127.0.0.1:1";

		const string REFUSED = "Error iniciando sesión: Ocurrió un error de red";
		Assert.Equal(REFUSED, LogIn("alumno", "alumno123"));
		OfflineLogin.Instance.UpdateUserCredentials("alumno", "alumno123");
		Assert.Equal(REFUSED, LogIn("alumno", "otra"));
		Assert.Null(LogIn("alumno", "alumno123"));
		Assert.Equal("alumno", CConnection.UserProfile.username);
	}
}
