/*
 * Runs WebServices calls against GameServerStandIn started with a chosen signing key. The tests
 * check that refused or wrongly signed answers still end the loading. A wrongly signed
 * registration must leave the country and game.xml entry 5 empty.
 */
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class ServerTest
{
	// Registers a new guest through WebServices.Registro against the stand-in signed with the key.
	static void Registrar (string clave)
	{
		Juego.Nuevo ();
		GameServerStandIn.Stop ();
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start (0, clave);
		XMLManager.Ini ();
		GameConfig.Ini ();
		GameConfig.SetUsuario ("device-test", "GUEST");
		WebServices web = new GameObject ("web").AddComponent<WebServices> ();
		web.StartCoroutine (WebServices.Registro ("device-test", "GUEST", 1));
		// Waits up to 10 s for WebServices to report that it is no longer loading.
		Assert.True (Host.Run (10f, () => !WebServices.GetCargando ()));
		// Stops the server so that it does not outlive this registration.
		GameServerStandIn.Stop ();
	}

	[Fact]
	public void ARefusedFastCheckInFriendsGraphOrErrorReportEndsTheLoading ()
	{
		Juego.Nuevo ();
		GameServerStandIn.Stop ();
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start (0, "OTHER_KEY");
		WebServices web = new GameObject ("web").AddComponent<WebServices> ();
		web.StartCoroutine (WebServices.FastCheckin ("device-test"));
		Assert.True (Host.Run (10f, () => !WebServices.GetCargando ()));
		web.StartCoroutine (WebServices.ImageFacebookFriends ("device-test"));
		Assert.True (Host.Run (10f, () => !WebServices.GetCargando ()));
		web.StartCoroutine (WebServices.RepError ("device-test", "Exception", "output", "stack"));
		Assert.True (Host.Run (10f, () => !WebServices.GetCargando ()));
		GameServerStandIn.Stop ();
	}

	[Fact]
	public void AnAnswerSignedWithAnotherKeyLeavesTheSaveAsItWas ()
	{
		Registrar ("OTHER_KEY");
		Assert.Equal ("", GameConfig.GetPais ());
		// The register answer is refused, so entry 5 of game.xml keeps the empty value it had
		// before.
		Assert.Equal ("", XMLManager.LeerFichero ("/game.xml") [5]);
	}
}
