/// <summary>
/// Whether the account is linked to Facebook, kept in game.xml (GameConfig position 12).
/// </summary>
public static class FacebookApi {
	public static void SetIntegradoFacebook (bool integrado) {
		GameConfig.SetValue((int)Tag.GameConfigType.GAME_FACEBOOK, integrado ? "1" : "0");
	}

	public static bool GetIntegradoFacebook () {
		return GameConfig.IsIntegradoFacebook();
	}
}
