/*
 * Small stateless wrappers that send named analytics events through FlurryAgent.logEvent, each
 * passing its arguments as a string-to-string parameter map, so they can be called in any order.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's analytics events, sent to Flurry.
/// </summary>
public class FlurryManagerCombo : MonoBehaviour {

	/// <summary>
	/// numMiniJuego 1 to 8 is a quick game of that mini-game, -1 a ranked game, -2 a challenge.
	/// </summary>
	public void LanzarEventoMiniJuego (int numMiniJuego) {
		// The values -1 and -2 get fixed labels. Any other number is sent as the name of the
		// matching Game member, or as the bare number when Game has no such member.
		string juego;
		if (numMiniJuego == -1)
			juego = "Ranked";
		else if (numMiniJuego == -2)
			juego = "Reto";
		else
			juego = ((Game)numMiniJuego).ToString();
		FlurryAgent.logEvent("MiniJuego", new Dictionary<string, string> { { "juego", juego } });
	}

	public void LanzarEventoBotonPreComprarMoney () {
		FlurryAgent.logEvent("BotonPreComprarMoney");
	}

	public void LanzarEventoCompraPackMiniJuego (int numPack) {
		// The pack number is turned into text because the parameter map holds strings only.
		FlurryAgent.logEvent("CompraPackMiniJuego", new Dictionary<string, string> { { "pack", numPack + "" } });
	}

	public void LanzarEventoBotonComprarMonedas (string nombre, string precio, string monedas) {
		FlurryAgent.logEvent("BotonComprarMonedas", new Dictionary<string, string> { { "nombre", nombre }, { "precio", precio }, { "monedas", monedas } });
	}

	public void LanzarEventoBotonComprarDiamantes (string titulo, string precio, string moneda) {
		FlurryAgent.logEvent("BotonComprarDiamantes", new Dictionary<string, string> { { "titulo", titulo }, { "precio", precio }, { "moneda", moneda } });
	}

	public void LanzarEventoCrossPromo (string url) {
		FlurryAgent.logEvent("CrossPromo", new Dictionary<string, string> { { "url", url } });
	}
}
