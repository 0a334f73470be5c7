using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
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
		Assert.False(CConnection.LoggedIn);
	}

	[Fact]
	public void WrongPasswordEndsInTheAuthenticationError()
	{
		Assert.Equal("Error iniciando sesión: Error de autenticación", LogIn("alumno", "otra"));
	}

	[Fact]
	public void ANewerVersionOnTheServerShowsTheUpdatePopup()
	{
		TestScene.Reset();
		TextMeshProUGUI tMessage = null;
		// The main menu with its confirm menu, up when the client configuration answers (COptions loads at
		// the login's start, and nothing asks again later).
		SceneManager.builders[ScenesManagement.nameLoginScene] = () =>
		{
			Scenes.Login();
			GameObject tMenu = TestScene.Inactive("MainMenu");
			GameObject tPanel = Scenes.Ui("ConfirmMenu", tMenu.transform);
			tMessage = Scenes.Text("Message", tPanel.transform);
			tPanel.AddComponent<ConfirmMenu>().Set("_panel", tPanel).Set("_message", tMessage)
				.Set("_yesButton", Scenes.Button("Yes", tPanel.transform, null)).Set("_yesText", Scenes.Text("YesText", tPanel.transform))
				.Set("_noButton", Scenes.Button("No", tPanel.transform, null)).Set("_noText", Scenes.Text("NoText", tPanel.transform));
			tMenu.AddComponent<MainMenu>().Set("_navBarObject", Scenes.Ui("NavBar", tMenu.transform))
				.Set("_offlineSplash", Scenes.Ui("OfflineSplash", tMenu.transform, typeof(DoozyUI.UIElement)).GetComponent<DoozyUI.UIElement>())
				.Set("credits", new[] { Scenes.Ui("Credits", tMenu.transform), Scenes.Ui("Credits2", tMenu.transform) })
				.confirmMenu = tPanel.GetComponent<ConfirmMenu>();
			tMenu.SetActive(true);
		};
		TestScene.StartApp();
		Assert.True(EngineLoop.StepUntil(() => !string.IsNullOrEmpty(tMessage.text)));
		Assert.Equal("Hay una versión nueva disponible.\nTe recomendamos descargarla ahora.", tMessage.text);
	}
}
