using UnityEngine;
using Xunit;

// The login paths that the present login screen does not take: the school portal's and the older login menu's.
public class OldLoginTests
{
	// The portal connection as a scene would hold it, its addresses pointed at the server replacement's portal.
	private static (long, string) PortalLogin(string aUser, string aPassword)
	{
		TestScene.Reset();
		TestScene.StartApp();
		string tPortal = "http://127.0.0.1:" + TestScene.Port + "/portal";
		TorbevanConnection tConnection = new GameObject("TorbevanConnection").AddComponent<TorbevanConnection>();
		tConnection.LoginApiURL = tConnection.UserInfoApiURL = tPortal;
		(long, string) tError = (0, null);
		bool tDone = false;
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
		Assert.True(GlobalValues.sessionStarted);
	}

	[Fact]
	public void AWrongPortalPasswordEndsInThePortalsCode()
	{
		Assert.Equal((401L, "401"), PortalLogin("estudiante.portal", "otra"));
	}
}
