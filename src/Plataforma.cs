using UnityEngine;

public static class Plataforma {
	/// <summary>
	/// "IOS" on an iPhone build, "Android" everywhere else.
	/// </summary>
	public static string GetPlataforma () {
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			return "IOS";
		return "Android";
	}
}
