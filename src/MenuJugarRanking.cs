/*
 * Updates the ranked-game panel from ranking data. Actualizar writes the price, the national and
 * global positions, the points, the level gate and the affordability tint. LanzarRankedGame
 * compares the stored price with current gold and sends the player either to the shop or into a
 * ranked game.
 */
using UnityEngine;
using System.Collections;

public class MenuJugarRanking : MonoBehaviour {

	public GameObject botonRankGame;
	public UISprite imagenBotonRankGame;
	public UILabel needsLevel5;
	public UISprite botonEmpezarJugarRanked;
	public UILabel precioJugar;
	public UILabel posicionRankingGlobal;
	public UILabel posicionRankingNacional;
	public UILabel puntosRanking;
	public UILabel labelContadorPartidas;

	private int contadorPartidas = 0;

	private int precioRanked = 0;

	public void Actualizar(int puntosRank, int posicionRankNac, int posRankGlob, int precioRank) {
		precioRanked = precioRank;

		precioJugar.text = precioRank + string.Empty;

		// A global index of -1 switches both labels to the unranked text, the national one
		// included; otherwise both zero-based indices are shown plus one, so index 0 reads as 1.
		if(posRankGlob != -1) {
			posicionRankingNacional.text = "#" + GameConfig.GetPais() + " " + (posicionRankNac + 1) + string.Empty;
			posicionRankingGlobal.text = "#" + Language.Get("GLOBAL") + " " + (posRankGlob + 1) + string.Empty;
		}  else {
			posicionRankingNacional.text = "#" + GameConfig.GetPais() + " " + Language.Get("UNRANKED") + string.Empty;
			posicionRankingGlobal.text = "#" + Language.Get("GLOBAL") + " " + Language.Get("UNRANKED") + string.Empty;
		}
		
		puntosRanking.text = GameConfig.GetRanking() + string.Empty;

		// At level 5 or higher the button's collider is enabled and the level hint is cleared;
		// below that the collider is off and the image is dimmed to alpha 0.4.
		if(GameConfig.GetLevel() >= 5) {
			needsLevel5.text = string.Empty;
			botonRankGame.collider.enabled = true;
			imagenBotonRankGame.color = new Color(imagenBotonRankGame.color.r, imagenBotonRankGame.color.g, imagenBotonRankGame.color.b, 255f);
		}  else {
			needsLevel5.text = Language.Get("NEED_LVL_5");
			botonRankGame.collider.enabled = false;
			imagenBotonRankGame.color = new Color(imagenBotonRankGame.color.r, imagenBotonRankGame.color.g, imagenBotonRankGame.color.b, 0.4f);
		}

		// Only tints the start button; it stays clickable, and LanzarRankedGame repeats this
		// comparison to redirect to the shop.
		if(precioRank > GameConfig.GetGold()) {
			botonEmpezarJugarRanked.color = new Color(botonEmpezarJugarRanked.color.r, botonEmpezarJugarRanked.color.g, botonEmpezarJugarRanked.color.b, 0.4f);
		}  else {
			botonEmpezarJugarRanked.color = new Color(botonEmpezarJugarRanked.color.r, botonEmpezarJugarRanked.color.g, botonEmpezarJugarRanked.color.b, 1f);
		}
	}

	void Start(){
	}

	IEnumerator PostStart() {
		while (!Inicializacion.inicializado) {
			yield return new WaitForSeconds(0.2f);
		}
		Actualizar (int.Parse(GameConfig.GetRanking()), GameConfig.posicionRankingNacional, GameConfig.posicionRankingMundial, BalanceoJuego.GetCosteRankedGame(GameConfig.rankedGamesToday));
	}

	void Update() {

	}

	private void LanzarRankedGame() {
		if(precioRanked > GameConfig.GetGold()) {
			MenuPrincipal.instance.NavigatorTiendaNoItem();
		}  else {
			MenuPrincipal.instance.JugarRankedGame();
		}
	}

	public void ActualizarPartidasOnlineRanked(int num) {
		contadorPartidas = num;
		labelContadorPartidas.text = num + string.Empty;
	}
}
