// Minigames ClassRoom (scene 5) and Factory (scene 6): the scenes load through the start's builders
// (whose host physics sends the belt's triggers and the eraser's collision); the test joins a room,
// taps the board and the belt, and plays the remote player.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class FactoryClassRoomTest : IDisposable
{
	// Longer frames keep these scenes fast; the next test gets the default back.
	public FactoryClassRoomTest () { Host.frameTime = 0.1f; }
	public void Dispose () { Host.frameTime = 1f / 30f; }

	static GamePlayGui Gui { get { return GamePlayGui.instance; } }

	// The scene as the game loads it, through the start's builder.
	static ClassRoomManager EscenaClassRoom ()
	{
		Juego.Cargar (5);
		return ClassRoomManager.instance;
	}

	static FactoryManager EscenaFactory ()
	{
		Juego.Cargar (6);
		return FactoryManager.instance;
	}

	// ---------------------------------------------------------------- ClassRoom

	static BotonPizarraClassRoom[] Mostrados (ClassRoomManager cm)
	{
		return cm.botonesPizarra.Where (b => b.mostrado).OrderBy (b => b.valor).ToArray ();
	}

	// Taps the shown numbers 1..n in order (and the coin, if there is one).
	static void Resolver (ClassRoomManager cm)
	{
		Assert.True (Host.Run (5, () => Mostrados (cm).Length > 0));
		foreach (BotonPizarraClassRoom b in Mostrados (cm).Where (b => b.valor >= 0).ToArray ()) Juego.Tocar (b.gameObject);
	}

	[Fact]
	public void ClassRoomTutorial ()
	{
		Juego.Sala (4, false);
		ClassRoomManager cm = EscenaClassRoom ();
		ClassRoomGeneracion gen = ClassRoomGeneracion.instance;
		UILabel hecho = ((TutorialClassRoom)UnityEngine.Object.FindObjectOfType (typeof(TutorialClassRoom))).tutoHecho;
		Assert.True (Host.Run (20, () => cm.iniciado));
		// A number out of order is not an error yet: the step waits for the right order.
		Assert.True (Host.Run (5, () => Mostrados (cm).Length > 0));
		Juego.Tocar (Mostrados (cm).Last ().gameObject);
		Host.Run (5);
		Assert.False (cm.muerto);
		Assert.Equal (0, gen.indiceSecuencia);
		for (int paso = 0; paso < 4; paso++) {
			Resolver (cm);
			Assert.True (Host.Run (3, () => gen.indiceSecuencia == paso + 1), "paso " + paso);
		}
		Assert.True (Host.Run (2, () => hecho.text == "TUTO_ALONE"));
		GameConfig.Ini ();
		Assert.True (GameConfig.GetTutorialHecho (5));
		// Alone now: the next step is timed, and not tapping it is a fault.
		Assert.True (Host.Run (10, () => cm.muerto));
		Assert.Equal (4, gen.indiceSecuencia);
	}

	// The eraser has reached the pupil: the engine's collision shows its hit and turns its capsule off.
	static bool Golpeado (GameObject jugador)
	{
		PlayerClassRoom p = jugador.GetComponent<PlayerClassRoom> ();
		return p.efectoParticulas.activeSelf && !p.collider.enabled;
	}

	[Fact]
	public void ClassRoomEntrenamiento ()
	{
		Juego.Sala (4, true);
		ClassRoomManager cm = EscenaClassRoom ();
		Assert.True (Host.Run (10, () => cm.botonTestMode.activeSelf));
		Juego.Tocar (cm.botonTestMode);
		Assert.True (Host.Run (20, () => cm.iniciado));
		Assert.True (cm.testMode && PhotonNetwork.room.name.StartsWith ("test_"));
		Resolver (cm);
		Assert.True (Host.Run (6, () => ClassRoomGeneracion.instance.indiceSecuencia == 1));
		Assert.False (cm.muerto);
		// A number out of order is an error: the teacher throws the eraser and the game ends.
		Host.Run (3, () => Mostrados (cm).Length > 0);
		Juego.Tocar (Mostrados (cm).Last ().gameObject);
		Assert.True (cm.muerto);
		GameObject yo = cm.jugadores [0];
		Assert.True (Host.Run (3, () => Golpeado (yo)));
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.Matches ("NEW_RECORD TIME 00:0[1-9]", Gui.ganarGui.tiempoActual.text);
	}

	// The remote master's room: its board sequence comes buffered and its ready reaches this client.
	static PhotonPlayer SalaRemota (int map, string[] secuencia = null, string[] posiciones = null, float tiempo = 60)
	{
		PhotonPlayer remoto = Juego.Sala (map, true, 0, 0, true);
		if (secuencia != null)
			PhotonCloud.BufferRpc (remoto, 1, "SendSecuencia", secuencia, posiciones, secuencia.Select (x => tiempo).ToArray ());
		PhotonCloud.DeliverRpc (remoto, 1, "SendReady", (object)new[] { "1", "Remoto", "1_1_1_1_1_1_1_1_1", "" + remoto.ID, "-1", "3", "0" });
		return remoto;
	}

	// Both vote to start without waiting for more players: the countdown runs and the game starts.
	static void Votar (PhotonPlayer remoto, GameObject boton, Func<bool> iniciado)
	{
		Assert.True (Host.Run (10, () => boton.activeSelf));
		Juego.Tocar (boton);
		PhotonCloud.DeliverRpc (remoto, 1, "SendVoto", 1);
		Assert.True (Host.Run (10, iniciado));
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendForzeReady");
	}

	// The remote player (1) dies while alive: this client wins, first (playing on each frame, if
	// the game asks it).
	static void GanaPorMuerte (PhotonPlayer remoto, bool[] vivos, Func<bool> antes, Action jugar = null)
	{
		Assert.True (vivos [0]);
		PhotonCloud.DeliverRpc (remoto, 1, "SendMuerte", 1, 2, 3.5f);
		Assert.True (Host.Run (3, antes));
		Assert.True (Host.Run (5, () => { if (jugar != null) jugar (); return Gui.mostradoMenuGanar; }));
		Assert.Equal ("WINNER_POS 1", Gui.ganarGui.textCabecera.text);
	}

	[Fact]
	public void ClassRoomOnline ()
	{
		string[] sec = Enumerable.Repeat ("1_2_-1", 100).ToArray ();
		PhotonPlayer remoto = SalaRemota (4, sec, Enumerable.Repeat ("3_8_5", 100).ToArray ());
		ClassRoomManager cm = EscenaClassRoom ();
		Assert.True (Host.Run (5, () => cm.jugadores [0] != null && cm.jugadores [1] != null));
		Assert.Equal (2, NetworkManager.numJugadorRoom);
		Votar (remoto, Gui.botonVotaEmpezar, () => cm.iniciado);
		// The master's sequence is on the board: the decoy -1 in slot 5, 1 in slot 3, 2 in slot 8.
		Assert.True (Host.Run (2, () => Mostrados (cm).Length == 3));
		Assert.Equal (new[] { 4, 2, 7 }, Mostrados (cm).Select (b => b.posicion));
		GanaPorMuerte (remoto, cm.jugadoresVivos, () => Golpeado (cm.jugadores [0]));
		Assert.False (cm.muerto);
	}

	// Number order on the master's board: a decoy need not be tapped, the coin that the generator puts
	// in place of a step's last number gives a bonus, a tapped decoy is an error.
	[Fact]
	public void ClassRoomNumeros ()
	{
		string[] sec = Enumerable.Range (0, 100).Select (i => i % 2 == 0 ? "1_2_-1" : "1_2_3").ToArray ();
		PhotonPlayer remoto = SalaRemota (4, sec, Enumerable.Repeat ("3_8_5", 100).ToArray (), 1.5f);
		ClassRoomManager cm = EscenaClassRoom ();
		Votar (remoto, Gui.botonVotaEmpezar, () => cm.iniciado);
		Resolver (cm);
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendAcierto" && (int)r.args [0] == 2);
		Assert.True (Host.Run (30, () => {
			if (Mostrados (cm).Any (b => b.valor == 0)) return true;
			foreach (BotonPizarraClassRoom b in Mostrados (cm).Where (b => b.valor > 0)) Juego.Tocar (b.gameObject);
			return false;
		}));
		Assert.Equal (new[] { 0, 1, 2 }, Mostrados (cm).Select (b => b.valor));
		Resolver (cm);
		Assert.Equal (1, cm.bonusExtraMoneda);
		Assert.True (Host.Run (3, () => Mostrados (cm).Length == 3));
		Juego.Tocar (Mostrados (cm) [0].gameObject);
		Assert.True (cm.muerto);
		Assert.True (Host.Run (3, () => Golpeado (cm.jugadores [1])));
	}

	// ---------------------------------------------------------------- Factory

	// The belt's objects in the scene.
	static ObstaculoFactory[] Cinta ()
	{
		return UnityEngine.Object.FindObjectsOfType (typeof(ObstaculoFactory)).Cast<ObstaculoFactory> ().ToArray ();
	}

	// The belt's shown objects of a type, the one nearest the player first.
	static ObstaculoFactory[] EnCinta (int tipo)
	{
		return Cinta ().Where (o => o.tipo == tipo && o.renderer.enabled).OrderByDescending (o => o.transform.position.x).ToArray ();
	}

	[Fact]
	public void FactoryTutorial ()
	{
		Juego.Sala (5, false);
		FactoryManager fm = EscenaFactory ();
		Assert.True (Host.Run (20, () => fm.iniciado));
		for (int i = 0; i < 3; i++) {
			// A bomb at the detector pauses the belt until the player taps it.
			Assert.True (Host.Run (15, () => fm.pausar), "bomba " + i);
			Host.Run (1);
			Assert.True (fm.pausar);
			Juego.Tocar (EnCinta (0) [0].gameObject);
			Assert.True (Host.Run (2, () => !fm.pausar), "sigue " + i);
		}
		Assert.True (Host.Run (6, () => GameConfig.GetTutorialHecho (6)));
		Assert.Equal ("TUTO_ALONE", fm.tutorialDetector.GetComponent<TutorialFactory> ().tutoHecho.text);
		Assert.False (fm.muerto);
		// Alone now: bombs pass the detector and one reaching the player ends the game.
		Assert.True (Host.Run (30, () => { Assert.False (fm.pausar); return fm.muerto; }));
	}

	static FactoryManager EntrenamientoFactory ()
	{
		Juego.Sala (5, true);
		FactoryManager fm = EscenaFactory ();
		Assert.True (Host.Run (10, () => fm.botonTestMode.activeSelf));
		Juego.Tocar (fm.botonTestMode);
		Assert.True (Host.Run (20, () => fm.iniciado));
		Assert.True (fm.testMode && PhotonNetwork.room.name.StartsWith ("test_"));
		return fm;
	}

	[Fact]
	public void FactoryEntrenamiento ()
	{
		FactoryManager fm = EntrenamientoFactory ();
		// Boxes ride the belt; a tap on a plain box is a wrong tap.
		Assert.True (Host.Run (10, () => EnCinta (1).Any (o => o.transform.position.x > -1)));
		Juego.Tocar (EnCinta (1) [0].gameObject);
		Assert.True (fm.muerto);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.Matches ("NEW_RECORD TIME 00:0[1-9]", Gui.ganarGui.tiempoActual.text);
	}

	// A connectivity check whose request ends in an error reports the disconnection.
	[Fact]
	public void FactoryConexionFallida ()
	{
		Juego.Sala (5, true);
		FactoryManager fm = EscenaFactory ();
		fm.StartCoroutine (fm.CheckConnection ());
		Host.Run (3);
		Assert.True (fm.desconectado);
	}

	// The player taps away its own bombs as they come near.
	static void Despejar ()
	{
		foreach (ObstaculoFactory o in Cinta ().Where (o => o.name.StartsWith (NetworkManager.numJugadorRoom + "_") && o.IsBomba ()
			&& o.transform.position.x > -1 && o.collider.enabled && o.renderer.enabled))
			Juego.Tocar (o.gameObject);
	}

	[Fact]
	public void FactoryOnline ()
	{
		PhotonPlayer remoto = SalaRemota (5);
		FactoryManager fm = EscenaFactory ();
		Assert.True (Host.Run (5, () => fm.jugadores [0] != null && fm.jugadores [1] != null));
		Assert.Equal (2, NetworkManager.numJugadorRoom);
		Votar (remoto, Gui.botonVotaEmpezar, () => fm.iniciado);
		// The other player's wave rides its own lane (respawn 1) as a copy this client cannot tap.
		PhotonCloud.DeliverRpc (remoto, 1, "SpawnObstacle", 1, "0_1", "0_0", 1.125f);
		Host.Run (0.2f);
		GameObject bomba = GameObject.Find ("1_0_0_0");
		Assert.True (bomba != null && GameObject.Find ("1_1_0_1") != null);
		Assert.True (bomba.transform.position.x > -3 && bomba.transform.position.z == 1);
		Juego.Tocar (bomba);
		Host.Run (1, () => { Despejar (); return false; });
		Assert.True (bomba.activeSelf);
		// This client's own waves go to everyone; the player taps its bombs away.
		Assert.True (Host.Run (6, () => { Despejar (); return PhotonCloud.sent.Any (r => r.method == "SpawnObstacle" && (int)r.args [0] == 2); }));
		// The other player taps its bomb away, then dies: this client is the winner.
		PhotonCloud.DeliverRpc (remoto, 1, "SendEliminarObjeto", "1_0_0_0");
		Host.Run (0.1f);
		Assert.False (bomba.activeSelf);
		GanaPorMuerte (remoto, fm.jugadoresVivos, () => !fm.jugadoresVivos [0], Despejar);
		Assert.False (fm.muerto);
	}

	static bool Abierta (ObstaculoFactory o)
	{
		return (bool)typeof(ObstaculoFactory).GetField ("sorpresaAbierta", BindingFlags.NonPublic | BindingFlags.Instance).GetValue (o);
	}

	// Tap judging as the waves speed up: bombs and opened bomb boxes are tapped away, an opened coin
	// box gives a bonus, plain boxes reaching the player do no harm; a bomb reaching the player kills.
	[Fact]
	public void FactoryToques ()
	{
		FactoryManager fm = EntrenamientoFactory ();
		int bombas = 0;
		Assert.True (Host.Run (60, () => {
			foreach (ObstaculoFactory o in Cinta ().Where (o => o.transform.position.x > -1 && o.collider.enabled && o.renderer.enabled))
				if (o.IsBomba () || (o.tipo == 3 && Abierta (o))) {
					bombas += o.IsBomba () ? 1 : 0;
					Juego.Tocar (o.gameObject);
				}
			return fm.bonusExtraMoneda > 0 || fm.muerto;
		}));
		Assert.False (fm.muerto);
		Assert.True (bombas > 3 && FactoryGeneracion.instance.velocidadObjetos >= 1.6f);
		Assert.True (Host.Run (30, () => fm.muerto));
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
	}
}
