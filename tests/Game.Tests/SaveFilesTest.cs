/*
 * Checks that the save files persist across a restart on the same folder. After first start,
 * game.xml must not show its tag in plain text, and a written gold value survives even with
 * friends.xml deleted. A friend's nick with XML special characters survives, and so does the
 * latest flag given for the same id.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

[Collection ("juego")]
public class SaveFilesTest
{
	[Fact]
	public void FirstStartCreatesEncryptedSavesThatKeepWhatIsWritten ()
	{
		string carpeta = Juego.Nuevo ();
		XMLManager.Ini ();
		GameConfig.Ini ();
		foreach (string f in new[] { "game.xml", "friends.xml", "estadisticas.xml" })
			Assert.True (File.Exists (Path.Combine (carpeta, f)), f);
		Assert.DoesNotContain ("<primeravez>", File.ReadAllText (Path.Combine (carpeta, "game.xml")));
		Assert.Equal ("1.20", GameConfig.GetValue (1));

		XMLManager.EscribirFichero ("/game.xml", "gold", "150");
		// Deleting friends.xml makes the restart run with that file missing.
		File.Delete (Path.Combine (carpeta, "friends.xml"));
		Juego.Nuevo ();
		// Points the new game back at the first folder. The setter also drops the cached
		// PlayerPrefs.
		UnityEngine.Application.persistentDataPath = carpeta;
		XMLManager.Ini ();
		GameConfig.Ini ();
		Assert.Equal ("150", GameConfig.GetValue (8));
	}

	[Fact]
	public void AFriendKeepsItsNickAndItsLatestFlag ()
	{
		string carpeta = Juego.Nuevo ();
		XMLManager.Ini ();
		XMLManager.AddFriend ("7", "Ann & <Bob>", "0");
		XMLManager.AddFriend ("7", "Ann & <Bob>", "1");
		XMLManager.AddFriend ("8", "Cy", "0");
		Juego.Nuevo ();
		UnityEngine.Application.persistentDataPath = carpeta;
		XMLManager.Ini ();
		// Id 7 is found under flag "1", the one given by its second add.
		Assert.Equal ("Ann & <Bob>", XMLManager.LeerFriends (new Dictionary<string, string> (), "1") ["7"]);
		Assert.Equal ("Cy", XMLManager.LeerFriends (new Dictionary<string, string> (), "0") ["8"]);
	}
}
