/*
 * Drives the login scene from a fresh start. Each test resets the test scene, starts the app,
 * feeds it input or scene changes, and steps the engine loop until a condition holds. It then
 * checks popup text, connection state or scene state. LogIn returns the popup text that a login
 * attempt ends in. The update test watches the log for the client configuration answer and only
 * then builds a main menu, so the pending popup has somewhere to appear.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
	/// <summary>
	/// Each call begins with a fresh scene, so the login tests share no state. If StepUntil gives
	/// up, the assert fails, so a missing popup is reported as a failure rather than as a null
	/// comparison.
	/// </summary>
	private static string LogIn(string aUser, string aPassword)
	{
		TestScene.Reset();
		TestScene.StartApp();
		GameObject.Find("Username").GetComponent<InputField>().text = aUser;
		GameObject.Find("Password").GetComponent<InputField>().text = aPassword;
		GameObject.Find("ButtonLogin").GetComponent<Button>().onClick.Invoke();
		Assert.True(EngineLoop.StepUntil(() => TestScene.PopUpText() != null));
		return TestScene.PopUpText();
	}

	[Fact]
	public void OnlineLoginWithoutLicenceEndsInTheNoLicenceMessage()
	{
		Assert.Equal("Error iniciando sesión: Tu cuenta no tiene una licencia activa. Pide a tu colegio que la renueve.", LogIn("alumno", "alumno123"));
		// The message alone is not enough: the connection must also stay logged out.
		Assert.False(CConnection.LoggedIn);
	}

	[Fact]
	public void WrongPasswordEndsInTheAuthenticationError()
	{
		Assert.Equal("Error iniciando sesión: Error de autenticación", LogIn("alumno", "otra"));
	}

	// The start as the host builds it: the client configuration answers in the login scene, where there is no
	// main menu; nothing throws, the request's slot is given back, and the popup shows once the main menu is up.
	[Fact]
	public void ANewerVersionOnTheServerShowsTheUpdatePopupOnceTheMainMenuIsUp()
	{
		TestScene.Reset();
		bool tAnswered = false, tThrew = false;
		// The handler sees every logged message. It records whether any message held the key
		// latest_version_win, and whether any exception was logged while the app started.
		Application.LogCallback tLog = (m, t, k) =>
		{
			tAnswered |= m.Contains("latest_version_win");
			tThrew |= k == LogType.Exception;
		};
		Application.logMessageReceived += tLog;
		TestScene.StartApp();
		Assert.True(EngineLoop.StepUntil(() => tAnswered));
		// Two more frames let the handling of the answer finish before the handler is removed and
		// the request counter is read.
		EngineLoop.Step(2);
		Application.logMessageReceived -= tLog;
		Assert.False(tThrew);
		// A counter back at zero means the slot was released, even though no main menu was there
		// when the answer came.
		Assert.Equal(0, (int)CConnection.Inst.Get("_requestsNum"));

		GameObject tMenu = TestScene.Inactive("MainMenu");
		GameObject tPanel = Scenes.Ui("ConfirmMenu", tMenu.transform);
		TextMeshProUGUI tMessage = Scenes.Text("Message", tPanel.transform);
		tPanel.AddComponent<ConfirmMenu>().Set("_panel", tPanel).Set("_message", tMessage)
			.Set("_yesButton", Scenes.Button("Yes", tPanel.transform, null)).Set("_yesText", Scenes.Text("YesText", tPanel.transform))
			.Set("_noButton", Scenes.Button("No", tPanel.transform, null)).Set("_noText", Scenes.Text("NoText", tPanel.transform));
		tMenu.AddComponent<MainMenu>().Set("_navBarObject", Scenes.Ui("NavBar", tMenu.transform))
			.Set("_offlineSplash", Scenes.Ui("OfflineSplash", tMenu.transform, typeof(DoozyUI.UIElement)).GetComponent<DoozyUI.UIElement>())
			.Set("credits", new[] { Scenes.Ui("Credits", tMenu.transform), Scenes.Ui("Credits2", tMenu.transform) })
			.confirmMenu = tPanel.GetComponent<ConfirmMenu>();
		// The menu is activated only after the answer was handled, so a message appearing now
		// shows the popup waited for a main menu.
		tMenu.SetActive(true);
		Assert.True(EngineLoop.StepUntil(() => !string.IsNullOrEmpty(tMessage.text)));
		Assert.Equal("Hay una versión nueva disponible.\nTe recomendamos descargarla ahora.", tMessage.text);
	}

	// A scene loaded while the loader shows over no other scene ends the loader, so the next change is taken.
	[Fact]
	public void ASceneLoadedOverTheLoaderAloneEndsTheLoader()
	{
		TestScene.Reset();
		TestScene.StartApp();
		SceneManager.LoadScene(ScenesManagement.nameLoadingScene);
		// Loading the loading scene alone leaves it as the only open scene, which is the case
		// under test.
		Assert.True(EngineLoop.StepUntil(() => SceneManager.sceneCount == 1 && SceneManager.GetSceneAt(0).name == ScenesManagement.nameLoadingScene));
		UILoader.Start(UILoaderComponents.PanelType.PopUp, UILoaderComponents.ContentType.Wheel);
		ScenesManagement.Instance.GoToLogIn();
		// Both conditions must hold: the loading flag has cleared and the loader is back at Null.
		// The login scene being valid afterwards shows the scene change after the loader was
		// carried out.
		Assert.True(EngineLoop.StepUntil(() => !(bool)ScenesManagement.Instance.Get("loadingScene") && UILoader.CurrentState == UILoader.UILoaderState.Null));
		Assert.True(SceneManager.GetSceneByName(ScenesManagement.nameLoginScene).IsValid());
	}
}
