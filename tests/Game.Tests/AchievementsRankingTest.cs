// Achievements, ranking and challenges pages (issue 8), opened from the main menu that example/Escena0
// builds and boots, with the data of the web server stand-in.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Being in the "juego" collection keeps xUnit from running these tests in parallel with the other
/// test classes that share Host, Debug.lines and GameConfig's static state.
/// </summary>
[Collection ("juego")]
public class AchievementsRankingTest : IDisposable
{
	/// <summary>
	/// This is read anew on every use, so after the scene reload in the first test it gives the
	/// rebuilt menu.
	/// </summary>
	MenuPrincipal mp { get { return Escena0.menuPrincipal; } }

	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets a new game, a 0.1 s frame and
	/// a newly started server on its own port.
	/// </summary>
	public AchievementsRankingTest ()
	{
		Juego.Nuevo ();
		Host.frameTime = 0.1f;
		GameServerStandIn.Stop ();	// a fresh store of players
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
	}

	public void Dispose ()
	{
		GameServerStandIn.Stop ();
		Host.frameTime = 1f / 30f;
		WWW.standIn = null;
	}

	/// <summary>
	/// Sleeps 1 ms before each check, so a wait spans real time as well as frames.
	/// </summary>
	static bool Hasta (Func<bool> c) { System.Threading.Thread.Sleep (1); return c (); }
	/// <summary>
	/// Fails the test unless Host.Run, given up to segundos (10 by default), returns true for the
	/// condition.
	/// </summary>
	static void Esperar (Func<bool> c, float segundos = 10f) { Assert.True (Host.Run (segundos, () => Hasta (c))); }
	/// <summary>
	/// Searches a copy of Debug.lines for any line that contains texto.
	/// </summary>
	static bool Log (string texto) { return Debug.lines.ToArray ().Any (l => l.Contains (texto)); }

	[Fact]
	public void AchievementsListAndClaimMarksTheClaimedOne ()
	{
		Juego.Menu ();
		// Back from games: 3 normal and 5 ranked wins reach the first tier of those two achievements.
		GameConfig.partidasNormalesGanadas = 3;
		GameConfig.partidasRankingGanadas = 5;
		// Reloads scene 0 so the menu is built again with the counts just set.
		Application.LoadLevel (0);
		Host.Step ();
		Esperar (Escena0.MenuVisible);
		// Two achievements are ready to claim: the normal-wins one and the ranked-wins one.
		Assert.Equal ("2", mp.logrosPendientes.text);
		Juego.Tocar ("NavigatorLogros");
		Host.Step ();
		BotonLogro[] b = mp.GetComponent<MenuLogros> ().logrosMostrados.Select (g => g.GetComponent<BotonLogro> ()).ToArray ();
		Assert.Equal (new[] { "LOGRO_RACHA_1", "LOGRO_NIVEL_1", "LOGRO_TIENDA_1", "LOGRO_NORMAL_1", "LOGRO_RANKING_1" }, b.Select (x => x.titulo.text));
		Assert.Equal (new[] { "400", "200", "100", "60", "2" }, b.Select (x => x.recompensa.text));
		// Achievements that are not yet reached show their progress. Reached ones show the reward
		// text instead.
		Assert.Equal (new[] { "20%", "33%", "0%", "RECOMPENSA_LOGRO 60", "RECOMPENSA_LOGRO 2" }, b.Select (x => x.porcentajeHecho.text));
		// A full bar has an x scale of 138, so the streak's 20% gives 138 × 0.2 = 27.6.
		Assert.Equal (new[] { 27.6f, 138f }, new[] { b [0], b [3] }.Select (x => x.barraPorcentaje.transform.localScale.x));
		Assert.Equal (new[] { false, false, false, true, true }, b.Select (x => x.cobrar.activeSelf));
		// The ranked achievement pays in diamonds, so only the diamond icon is shown.
		Assert.True (b [4].iconoDiamantes.gameObject.activeSelf && !b [4].iconoOro.gameObject.activeSelf);

		// Tapping an achievement that is not reached must send no report.
		Juego.Tocar (b [0].gameObject);	// not reached: nothing
		Assert.False (Log (" REPORT LOGRO :"));
		Juego.Tocar (b [3].gameObject);
		// The claim finishes once the report is answered and the row has moved on to tier 2.
		Esperar (() => Log ("SEG PASADA REPORT LOGROS") && b [3].titulo.text == "LOGRO_NORMAL_2");
		Assert.True (Log ("\"id_logro\":\"4\",\"nivel\":\"1\""));
		// 60 gold is LOGRO_NORMAL_1's reward from the list above.
		Assert.Equal (60, GameConfig.GetGold ());
		Assert.Equal ("1", mp.logrosPendientes.text);
		Assert.False (b [3].cobrar.activeSelf);
		// Only the claimed one moved on: the streak's first tier is still to be reached.
		Assert.Equal (new[] { 1, 1, 1, 2, 1 }, Enumerable.Range (1, 5).Select (t => LogrosConfig.GetInstance ().GetLogroMostrar (t).GetNivel ()));
		Juego.Tocar (b [4].gameObject);
		Esperar (() => GameConfig.GetGoldPremium () == 2 && b [4].titulo.text == "LOGRO_RANKING_2");
		Assert.Equal (60, GameConfig.GetGold ());
		// With none left to claim, the label is empty rather than "0".
		Assert.Equal ("", mp.logrosPendientes.text);
		// Debug.LogException writes lines that start with "Exception", so this checks that nothing
		// threw during the test.
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void RankingShowsPositionsAndTheTwoTops ()
	{
		Juego.Menu ();
		MenuListadoRanking mr = mp.GetComponent<MenuListadoRanking> ();
		Juego.Tocar ("NavigatorRanking");
		Esperar (() => !mr.ruedaLoading.activeSelf);
		Assert.True (Log (" GET TOP RANKS :"));
		// The player has no points, so both positions read UNRANKED.
		Assert.Equal ("#GLOBAL UNRANKED", mr.posicionRankingGlobal.text);
		Assert.Equal ("#ES UNRANKED", mr.posicionRankingNacional.text);
		// Each row reads "position name score sprite". Only the top three rows get a medal sprite,
		// so the fourth ends in a space.
		Func<string[]> filas = () => mr.grid.GetComponentsInChildren<RankUsuarioListado> ()
			.Select (r => r.labelPosicion.text + " " + r.labelNombre.text + " " + r.labelScore.text + " " + r.cuadro.spriteName).ToArray ();
		// The stand-in's stored players with points: all of them, then those of the player's country.
		Assert.Equal (new[] { "1 Lola 140 posicion_ranking_1", "2 Max 95 posicion_ranking_2", "3 Yuki 60 posicion_ranking_3", "4 Pablo 30 " }, filas ());
		Juego.Tocar ("ClickedTopNacional");
		// Filtered to the player's country, Pablo becomes second and takes the second medal.
		Assert.Equal (new[] { "1 Lola 140 posicion_ranking_1", "2 Pablo 30 posicion_ranking_2" }, filas ());
		Juego.Tocar ("ClickedTopInternacional");
		Assert.Equal (4, filas ().Length);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void RankedPageNeedsLevelFiveAndGoldThenStartsTheMatch ()
	{
		Juego.Menu ();
		MenuJugarRanking mj = mp.GetComponent<MenuJugarRanking> ();
		Juego.Tocar ("NavigatorPrePlayMenu");
		Assert.Equal (new[] { "0", "#GLOBAL UNRANKED", "#ES UNRANKED", "0", "NEED_LVL_5" },
			new[] { mj.puntosRanking, mj.posicionRankingGlobal, mj.posicionRankingNacional, mj.precioJugar, mj.needsLevel5 }.Select (l => l.text));
		// Below level 5 the ranked button cannot be tapped and is faded to alpha 0.4.
		Assert.False (mj.botonRankGame.collider.enabled);
		Assert.Equal (0.4f, mj.imagenBotonRankGame.color.a);
		// Goes back so the page is built again with the level and game count set below.
		Juego.Tocar ("MenuPlay/MoveBack");

		// Level 5, one ranked game played today, no gold: the second costs 50 and opens the store.
		GameConfig.SetValue (11, "5");
		GameConfig.rankedGamesToday = 1;
		Juego.Tocar ("NavigatorPrePlayMenu");
		Assert.Equal ("50", mj.precioJugar.text);
		Assert.True (mj.needsLevel5.text == "" && mj.botonRankGame.collider.enabled);
		// The start button is faded because 0 gold is less than the price of 50.
		Assert.Equal (0.4f, mj.botonEmpezarJugarRanked.color.a);
		// The ranked button asks first; the question's play opens the ranked page and goes.
		Juego.Tocar (mj.botonRankGame);
		// The question pops up while the page is still MENU_PLAY.
		Assert.True (mp.popup.preguntarPlayRanking.activeSelf && NavigatorMenu.GetMenu () == NavigatorMenu.PAGINAS_NAV.MENU_PLAY);
		Juego.Tocar ("NavigatorPlayRanking");
		Assert.False (mp.popup.preguntarPlayRanking.activeSelf || mp.popup.degradado.activeSelf);
		Juego.Tocar (mj.botonEmpezarJugarRanked.gameObject);
		// Without enough gold, starting opens the store page, and going back from there returns to
		// the ranked page.
		Assert.Equal (NavigatorMenu.PAGINAS_NAV.MENU_TIENDANOITEM, NavigatorMenu.GetMenu ());
		Juego.Tocar ("MenuTiendaNoItem/MoveBack");
		Assert.Equal (NavigatorMenu.PAGINAS_NAV.MENU_PLAY_RANKING, NavigatorMenu.GetMenu ());

		// 100 gold covers the 50, so starting shows the loading panel and leaves the page.
		GameConfig.SetGold (100);
		Juego.Tocar (mj.botonEmpezarJugarRanked.gameObject);
		Assert.True (mp.panelLoading.activeSelf && !mp.menuPlayRanking.activeSelf);
		Esperar (() => Log ("** EntrarRoom 0"));
		// The room is created with Ranked set to 1.
		Assert.Equal (1, NetworkManager.customGameProperties ["Ranked"]);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void ChallengesShowTheirStateAndTheOpenOneStarts ()
	{
		Juego.Menu ();
		GameConfig.retoAbierto = 2;	// the first one won
		Juego.Tocar ("NavigatorRetos");
		Host.Step ();
		BotonReto[] retos = new[] { 1, 2, 3, 20 }.Select (n => mp.menuRetos.transform.Find ("Reto" + n).GetComponent<BotonReto> ()).ToArray ();
		// Challenge 1 is green because it is won, the open challenge 2 is blue, and 20 is the
		// boss.
		Assert.Equal (new[] { "reto_verde", "reto_azul", "reto_azul", "reto_jefe" }, retos.Select (r => r.spriteImg.spriteName));
		// Only the won challenge and the open one have a go button. The arrow marks only the open
		// one.
		Assert.Equal (new[] { true, true, false, false }, retos.Select (r => r.botonGo.activeSelf));
		Assert.Equal (new[] { false, true, false, false }, retos.Select (r => r.flechaIndicador.activeSelf));
		Assert.Equal (new[] { false, true, true, true }, retos.Select (r => r.recompensaLabel.gameObject.activeSelf));
		// The reward arrays are indexed from 0, so challenge n reads entry n - 1.
		Assert.Equal (new[] { 1, 2, 3, 20 }.Select (n => GameConfig.RETO_ESCENARIO_RECOMPENSA [n - 1] + ""), retos.Select (r => r.recompensaLabel.text));
		Assert.Equal ("21 EXP", retos [1].experienciaLabel.text);
		Assert.Equal (string.Format (GameConfig.RETO_ESCENARIO_LABEL [1], GameConfig.RETO_ESCENARIO_INFO [1]), retos [1].retoLabel.text);

		Juego.Tocar (retos [1].gameObject);
		Assert.True (retos [1].mensaje.activeSelf);
		GameConfig.numVidas = 0;
		Juego.Tocar (retos [1].botonGo);
		// With no lives, go shows the lives popup and leaves the challenges page open.
		Assert.True (mp.popupVidas.activeSelf && mp.menuRetos.activeSelf);
		GameConfig.numVidas = 10;
		Juego.Tocar (retos [1].botonGo);
		Assert.True (mp.panelLoading.activeSelf && !mp.menuRetos.activeSelf);
		Esperar (() => Log ("** EntrarRoom 0"));
		// With lives, the match starts as challenge 2 on that challenge's map.
		Assert.True (NetworkManager.retoGame && NetworkManager.numReto == 2);
		Assert.Equal (GameConfig.RETO_ESCENARIO [1], NetworkManager.customGameProperties ["Map"]);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}
}
