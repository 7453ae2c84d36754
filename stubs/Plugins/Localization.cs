// Stand-in for the localization package: the project ships no text tables, so Language.Get gives
// the key; the current language comes from the setting GAME_LANGUAGE (default EN).
using System;
using UnityEngine;

public enum LanguageCode { EN, ES, FR, DE, IT, PT, RU, JA, ZH, KO }

public static class Language
{
	public static string Get (string clave) { return clave; }
	public static string Get (string clave, string hoja) { return clave; }
	public static LanguageCode CurrentLanguage ()
	{
		LanguageCode c;
		return Enum.TryParse (Environment.GetEnvironmentVariable ("GAME_LANGUAGE") ?? "EN", true, out c) ? c : LanguageCode.EN;
	}
}

/// <summary>Puts the text of its key into the label beside it when it starts.</summary>
public class LanguageTagLabel : MonoBehaviour
{
	public new string tag;
	void Start ()
	{
		UILabel label = GetComponent<UILabel> ();
		if (label != null && !string.IsNullOrEmpty (tag)) label.text = Language.Get (tag);
	}
}
