// Minigames Runner (scene 1) and Rope (scene 4): each scene is loaded through the start's builders
// (example/EscenaRunner.cs, EscenaRope.cs, whose host physics grounds, hits and triggers) in a
// room, and the test plays swipes, touches and the other player.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class RunnerRopeTest : IDisposable
{
	// The engine's frame time and the web stand-in come back after each test.
	readonly string web = WWW.standIn;
	public void Dispose () { Host.frameTime = 1f / 30f; WWW.standIn = web; }

	static Action cadaFrame;

	// Frames, each after the test's own moves (the other player, the player's thumb).
	static bool Correr (float segundos, Func<bool> hasta)
	{
		float fin = Time.time + segundos;
		while (Time.time < fin) {
			if (hasta ()) return true;
			if (cadaFrame != null) cadaFrame ();
			Host.Step ();
		}
		return hasta ();
	}

	/// <summary>A room of the game (scene nivel), the player with the experience of level 5 (it
	/// wears the crown), and the scene loaded; gives its manager.</summary>
	static dynamic Cargar (int nivel, bool tutorial, int tipo = 0, int reto = 0)
	{
		Juego.Sala (nivel - 1, tutorial, tipo, reto);
		Host.frameTime = 0.1f; // frames of 0.1 s keep the long runs short
		cadaFrame = null;
		GameConfig.SetValue (10, "500");
		Juego.Cargar (nivel);
		return nivel == 1 ? (object)RunnerManager.instance : RopeManager.instance;
	}

	[Theory]
	[InlineData (1)]
	[InlineData (4)]
	public void TrainingRunsAloneUntilThePlayerFails (int nivel)
	{
		dynamic rm = Cargar (nivel, true);
		GameObject boton = rm.botonTestMode;
		Correr (8, () => boton.activeSelf);
		Juego.Tocar (boton);
		Assert.True (Correr (60, () => GamePlayGui.instance.mostradoMenuGanar));
		Assert.True (rm.testMode && rm.muerto && rm.finalizada);
		Assert.False (PhotonNetwork.room.visible);
		if (nivel == 1) Assert.Contains (PhotonCloud.sent, r => r.method == "SpawnObstacle");
		else Assert.Equal (1, RopeGeneracion.instance.indiceSecuencia);
		Assert.True (GamePlayGui.instance.menuGanar.activeSelf);
		Assert.Contains ("NEW_RECORD TIME 00:0", GamePlayGui.instance.ganarGui.tiempoActual.text);
	}

	[Theory]
	[InlineData (1)]
	[InlineData (4)]
	public void TutorialWaitsForEachMoveThenSavesItsFlag (int nivel)
	{
		dynamic rm = Cargar (nivel, false);
		dynamic tuto = nivel == 1 ? RunnerManager.instance.tutorialDetector.GetComponent<TutorialRunner> () : UnityEngine.Object.FindObjectOfType (typeof(TutorialRope));
		UILabel consejo = tuto.consejo;
		int pasos = 0;
		while (pasos < 7 && Correr (20, () => GameConfig.GetTutorialHecho (nivel) || consejo.gameObject.activeSelf) && !GameConfig.GetTutorialHecho (nivel)) {
			Assert.True (rm.pausar && GamePlayGui.instance.pausar);
			Correr (0.5f, () => false);
			if (nivel == 1) Comandos.Deslizar (consejo.text.EndsWith ("UP") ? "up" : "down");
			else {
				// The player touches the screen, holds for two frames, lets go.
				Assert.Equal ("TOUCH_HOLD", consejo.text);
				Comandos.Ejecutar ("touch 100 100");
				Host.Step ();
				Host.Step ();
				Comandos.Ejecutar ("release");
			}
			pasos++;
		}
		Assert.Equal (5, pasos);
		Assert.Contains ("TUTO_ALONE", tuto.tutoHecho.text);
		Assert.True (rm.testMode && !rm.muerto);
		Assert.True (Correr (30, () => rm.muerto), "alone, a miss now ends the run");
		string carpeta = Application.persistentDataPath;
		Juego.Nuevo ();
		Application.persistentDataPath = carpeta;
		XMLManager.Ini ();
		GameConfig.Ini ();
		Assert.True (GameConfig.GetTutorialHecho (nivel));
	}

	/// <summary>A second player joins the room and plays through the cloud: ready, vote, alive.</summary>
	static PhotonPlayer Rival (PhotonView vista)
	{
		PhotonPlayer rival = PhotonCloud.AddRemotePlayer ("Rival");
		Correr (0.2f, () => false);
		PhotonCloud.DeliverRpc (rival, vista.viewID, "SendReady", (object)new[] { "2", "Rival", PlayerConfig.GetFormatRPCConfig (), rival.ID + "", "-1", "3", "100" });
		float ultimo = 0;
		cadaFrame = () => {
			if (Time.time - ultimo < 1) return;
			ultimo = Time.time;
			PhotonCloud.DeliverRpc (rival, vista.viewID, "SendConnected", 2);
		};
		Assert.True (Correr (10, () => GamePlayGui.instance.botonVotaEmpezar.activeSelf));
		Juego.Tocar (GamePlayGui.instance.botonVotaEmpezar);
		PhotonCloud.DeliverRpc (rival, vista.viewID, "SendVoto", 2);
		return rival;
	}

	[Theory]
	[InlineData (1, true)]
	[InlineData (1, false)]
	[InlineData (4, true)]
	[InlineData (4, false)]
	public void MatchAgainstASecondPlayer (int nivel, bool rivalCaeAntes)
	{
		dynamic rm = Cargar (nivel, true);
		PhotonView vista = rm.photonView;
		PhotonPlayer rival = Rival (vista);
		Assert.True (Correr (10, () => rm.iniciado));
		Assert.False (PhotonNetwork.room.open);
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendReady" && r.target == rival);
		Assert.Equal ("Rival (3)", GamePlayGui.instance.nicksLabels [1].text);
		GameObject yo = rm.jugadores [0], otro = rm.jugadores [1], corona = rm.coronaAsignada;
		Assert.Same (yo.transform, corona.transform.parent);
		if (nivel == 1 && rivalCaeAntes) {
			// The rival's copy takes a coin of its lane: neither the bonus nor the pickup is the player's.
			int monedas = rm.bonusExtraMoneda;
			PhotonCloud.DeliverRpc (rival, GeneracionObstaculosRunner.instance.photonView.viewID, "SpawnMoneda", 2);
			GameObject moneda = null;
			Assert.True (Correr (1, () => (moneda = GameObject.Find ("1_14_0")) != null));
			otro.SendMessage ("OnTriggerEnter", moneda.collider);
			Assert.Equal (monedas, rm.bonusExtraMoneda);
			Assert.DoesNotContain (PhotonCloud.sent, r => r.method == "SendMoneda");
			// The rival's obstacle runs on its own lane, beside the local runner, and passes it.
			PhotonCloud.DeliverRpc (rival, GeneracionObstaculosRunner.instance.photonView.viewID, "SpawnObstacle", 2, 0);
			GameObject suyo = null;
			Assert.True (Correr (1, () => (suyo = GameObject.Find ("1_0_0")) != null));
			Assert.Equal (otro.transform.position.z, suyo.transform.position.z);
			Assert.True (Correr (6, () => suyo.transform.position.x < yo.transform.position.x - 1));
			Assert.False (rm.muerto);
		}
		if (rivalCaeAntes)
			PhotonCloud.DeliverRpc (rival, vista.viewID, "SendMuerte", 2, 2, 0.5f);
		else {
			// The remote copy jumps by RPC and comes back to the ground by itself.
			PhotonCloud.DeliverRpc (rival, vista.viewID, nivel == 1 ? "SendSalto" : "SendSaltar", 2);
			Assert.True (Correr (1, () => otro.transform.position.y >= 0.95f));
			Assert.True (Correr (2, () => otro.transform.position.y <= 0));
		}
		Assert.True (Correr (30, () => GamePlayGui.instance.mostradoMenuGanar));
		Assert.Equal (rivalCaeAntes ? 0 : 2, GanarGui.tuPosicionFinal);
		Assert.Equal (rivalCaeAntes, !rm.muerto);
		Assert.Equal (rivalCaeAntes ? "WINNER_POS 1" : "LOOSER_POS 2", GamePlayGui.instance.ganarGui.textCabecera.text);
	}

	/// <summary>The player's thumb: swipes up when an obstacle of its lane comes close.</summary>
	static Action Piloto ()
	{
		int fase = 0;
		return () => {
			GameObject yo = GameObject.FindGameObjectWithTag ("PlayerMine");
			if (fase > 0) {
				Input.SetTouches (fase == 3 ? new Touch[0] : new[] { new Touch { phase = fase == 1 ? TouchPhase.Moved : TouchPhase.Ended, position = new Vector2 (0, 400) } });
				fase = (fase + 1) % 4;
			} else if (yo != null && yo.transform.position.y <= 0 && UnityEngine.Object.FindObjectsOfType (typeof(Obstaculo)).Cast<Obstaculo> ().Any (o => o.tag == "Obstaculos"
				&& Mathf.Abs (o.transform.position.z - yo.transform.position.z) < 1 && o.transform.position.x - yo.transform.position.x is > 0f and < 6f)) {
				Input.SetTouches (new Touch { phase = TouchPhase.Began, position = new Vector2 (0, 300) });
				fase = 1;
			}
		};
	}

	// The obstacle kinds of each difficulty, by the scenery blocks generated (RandomSpawnObstacle).
	static int[] Dificultad (int bloques)
	{
		return bloques < 3 ? new[] { 0, 1, 2, 3 } : bloques < 6 ? new[] { 4, 5, 6, 7 } : bloques < 8 ? new[] { 8, 9, 10 } : new[] { 11, 12, 13 };
	}

	[Theory]
	[InlineData (1)]
	[InlineData (4)]
	public void RunnerChallengeIsWonAtTheLineOrByLasting (int reto)
	{
		RunnerManager rm = Cargar (1, true, 3, reto);
		// Frames as on a phone: at 0.1 s the thumb's four-frame swipe is too late for obstacles 1.5 s apart.
		Host.frameTime = 1f / 30f;
		// Effects as after a real boot: the runner's landing shows its dust and its mark.
		QualityConfig.CheckQuality ();
		Correr (1, () => false);
		Assert.NotEqual ("", rm.retoLabel.text);
		// The thumb, and each spawn the player sends with the scenery blocks generated by then.
		Action piloto = Piloto ();
		var elegidos = new List<(int tipo, int bloques)> ();
		cadaFrame = () => {
			elegidos.AddRange (PhotonCloud.sent.Where (r => r.method == "SpawnObstacle").Skip (elegidos.Count).Select (r => ((int)r.args [1], rm.numBloquesGenerados)));
			piloto ();
		};
		Assert.True (Correr (90, () => GamePlayGui.instance.mostradoMenuGanar));
		Assert.True (rm.retoGanado);
		Assert.Equal (2, GanarGui.retoMode);
		Assert.Equal ("RETO_WIN", GamePlayGui.instance.ganarGui.textCabecera.text);
		Assert.DoesNotContain (Debug.lines, l => l.StartsWith ("Exception"));
		// Speed rises by 1 every 13 s of run.
		Assert.Equal (rm.tiempoFinal / 13, rm.extraVel, 1);
		int[] tipos = PhotonCloud.sent.Where (r => r.method == "SpawnObstacle").Select (r => (int)r.args [1]).ToArray ();
		if (reto == 1) Assert.Equal (new[] { 0, 1, 2, 0, 1, 2 }, tipos);
		else {
			// Random spawns: the kinds of the difficulty the scenery blocks crossed give (harder from
			// the third), never one of the last two.
			Assert.True (tipos.Length > 10);
			Assert.True (rm.numBloquesGenerados >= 3);
			Assert.All (elegidos, e => Assert.Contains (e.tipo, Dificultad (e.bloques)));
			for (int i = 2; i < tipos.Length; i++) Assert.Equal (3, tipos.Skip (i - 2).Take (3).Distinct ().Count ());
		}
		// Each block generated sits at the end of the one before; what the runner left behind the
		// camera is hidden.
		Assert.True (rm.numBloquesGenerados > 0);
		Assert.Contains (rm.prefabEscenario, b => b.GetComponent<EscenarioRunner> ().nextPositionA.transform.position == rm.ultimoPrefEscenarioGenerado.transform.position);
		float limpieza = GameObject.Find ("Limpieza").transform.position.x;
		Assert.DoesNotContain (UnityEngine.Object.FindObjectsOfType (typeof(Obstaculo)).Cast<Obstaculo> (), o => o.tag == "Obstaculos" && o.transform.position.x < limpieza);
	}
}
