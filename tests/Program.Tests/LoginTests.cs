using UnityEngine;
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
	public void WrongPasswordAndEmptyFieldEndInTheAuthenticationError()
	{
		Assert.Equal("Error iniciando sesión: Error de autenticación", LogIn("alumno", "otra"));
		Assert.Equal("Error iniciando sesión: Error de autenticación", LogIn("alumno", ""));
	}
}
