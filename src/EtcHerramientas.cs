using UnityEngine;

/// <summary>
/// The game's calls to the Etcetera plug-in: web pages in its web view, the store page for a
/// forced update, and the rate-this-game prompt.
/// </summary>
public static class EtcHerramientas {
	// Placeholder store page of the game.
	private const string urlTienda = "market://details?id=com.studio.example";

	public static void OpenWindow (string url) {
		EtceteraAndroid.showWebView(url);
	}

	public static void WindowForceUpdate () {
		Application.OpenURL(urlTienda);
	}

	/// <summary>
	/// The plug-in counts the launches and asks for a rating after the third, then once a day at most.
	/// </summary>
	public static void LaunchRated () {
		EtceteraAndroid.askForReview(3, 0, 24, Language.Get("RATE_TITLE"), Language.Get("RATE_MESSAGE"));
	}
}
