/*
 * Fills one row of the friends' game list with the minigame name and icon, the host nick and the
 * player count, and joins that game when the row is clicked.
 */
using UnityEngine;

public class PartidaAmigo : MonoBehaviour {
	public UISprite imagenMinijuego;
	public UILabel labelMiniJuego;
	public UILabel labelNickHost;
	public UILabel labelNumPlayers;

	int numMapa;
	string nombrePartida;

	public void Ini(int tipoMiniJuego, string nickHost, string nPartida, int numPlayers) {
		numMapa = tipoMiniJuego;
		nombrePartida = nPartida;

		// For Japanese and Chinese, both labels switch to the Asian font and move to z = -1.
		if(Language.CurrentLanguage() == LanguageCode.JA || Language.CurrentLanguage() == LanguageCode.ZH) {
			labelMiniJuego.font = Inicializacion.fuenteAsiatica.GetComponent<UIFont>();
			labelNickHost.font = Inicializacion.fuenteAsiatica.GetComponent<UIFont>();
			labelMiniJuego.transform.localPosition = new Vector3(labelMiniJuego.transform.localPosition.x, labelMiniJuego.transform.localPosition.y, -1);
			labelNickHost.transform.localPosition = new Vector3(labelNickHost.transform.localPosition.x, labelNickHost.transform.localPosition.y, -1);
		}
		
		// Types 0 to 5 map to language keys. Any other type leaves the label text unchanged.
		switch(tipoMiniJuego) {
		case 0:
			labelMiniJuego.text = Language.Get("SKATER");
			break;
		case 1:
			labelMiniJuego.text = Language.Get("FITNESS");
			break;
		case 2:
			labelMiniJuego.text = Language.Get("BALANCE");
			break;
		case 3:
			labelMiniJuego.text = Language.Get("ROPE");
			break;
		case 4:
			labelMiniJuego.text = Language.Get("CLASSROOM");
			break;
		case 5:
			labelMiniJuego.text = Language.Get("FACTORY");
			break;
		}
		labelNickHost.text = nickHost;
		// The count is shown out of four, for example "3/4".
		labelNumPlayers.text = numPlayers + "/4";

		// The sprite number is 1-based: type 0 gives "minijuego_1".
		imagenMinijuego.spriteName = "minijuego_" + (tipoMiniJuego + 1);
	}

	public void OnClick() {
		Debug.Log("Conectando partida de Amigo");
		// The join uses the nombrePartida and numMapa stored by Ini.
		NetworkManager.instance.gameObject.GetComponent<MenuPrincipal>().ConectarPartidaAmigos(nombrePartida, numMapa);
	}
}
