// Minigames Fitness (scene 2) and Balance (scene 3): each scene is loaded through the start's
// builders (example/EscenaFitness.cs, EscenaBalance.cs) in a room, and the test plays taps, tilts
// and the other players.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class FitnessBalanceTest : System.IDisposable
{
	readonly string web = WWW.standIn;
	public void Dispose () { Host.frameTime = 1f / 30; Mano.accion = null; WWW.standIn = web; }

	// A room of this game (Map = scene - 1) before the scene loads, frames of 0.1 s.
	static void Sala (int map, int tipo, bool tutorialHecho, int reto = 0)
	{
		Juego.Sala (map, tutorialHecho, tipo, reto);
		Host.frameTime = 0.1f;
	}

	static FitnessManager EscenaFitness ()
	{
		Juego.Cargar (2);
		return FitnessManager.instance;
	}

	static GamePlayGui Gui { get { return GamePlayGui.instance; } }

	// Plays one step as a player: waits for the colossus's move, then taps the flag on the side it
	// asks for (its right arm, seen from the front, is the left flag) or the other one.
	static void Responder (FitnessManager fm, bool bien)
	{
		FitnessGeneracion gen = FitnessGeneracion.instance;
		int paso = gen.indiceSecuencia;
		var vistas = fm.masterAnimation.played;
		Assert.True (Host.Run (10, () => vistas.Count > 0 && !vistas.Last ().EndsWith ("idle")), "no move");
		Juego.Tocar (((vistas.Last ().EndsWith ("_r") == bien) ? fm.tutoFit.botonIzq : fm.tutoFit.botonDer).gameObject);
		Host.Run (10, () => gen.indiceSecuencia != paso || fm.finalizada);
	}

	[Fact]
	public void FitnessTutorial ()
	{
		Sala (1, 0, false);
		FitnessManager fm = EscenaFitness ();
		Host.Run (15, () => fm.iniciado);
		for (int paso = 0; paso < 4; paso++) {
			Host.Run (1);
			Assert.True (fm.pausar, "paso " + paso);
			Host.Run (3);
			Assert.Equal (paso, FitnessGeneracion.instance.indiceSecuencia);
			Responder (fm, true);
		}
		Assert.True (GameConfig.GetTutorialHecho (2));
		GameConfig.Reini ();
		Assert.True (GameConfig.GetTutorialHecho (2));
		Responder (fm, true);
		Assert.False (fm.muerto);
		Assert.True (fm.tutoFit.botonIzq.collider.enabled && fm.tutoFit.botonDer.collider.enabled);
	}

	[Fact]
	public void FitnessEntrenamiento ()
	{
		Sala (1, 0, true);
		FitnessManager fm = EscenaFitness ();
		Assert.True (Host.Run (10, () => fm.botonTestMode.activeSelf));
		Juego.Tocar (fm.botonTestMode);
		Assert.True (Host.Run (20, () => fm.iniciado));
		for (int i = 0; i < 4; i++) Responder (fm, true);
		Assert.False (fm.muerto);
		Responder (fm, false);
		Assert.True (fm.muerto && fm.finalizada);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.InRange (fm.tiempoFinal, 5f, 20f);
		Assert.Equal ("TIME 00:" + ((int)fm.tiempoFinal).ToString ("00"), Gui.time.text);
	}

	// The other player's client: sends its ready, then keeps telling it is connected.
	static RivalRemoto Rival (int vista, PhotonPlayer jugador, int num)
	{
		RivalRemoto r = new GameObject ("Rival").AddComponent<RivalRemoto> ();
		r.jugador = jugador;
		r.vista = vista;
		r.num = num;
		r.Enviar ("SendReady", (object)new[] { num + "", "Rival", "1_1_1_1_1_1_1_1_1", jugador.ID + "", "-1", "1", "0" });
		return r;
	}

	[Fact]
	public void FitnessPartidaOnline ()
	{
		Sala (1, 0, true);
		FitnessManager fm = EscenaFitness ();
		PhotonPlayer otro = PhotonCloud.AddRemotePlayer ("Rival");
		Host.Run (1);
		RivalRemoto rival = Rival (fm.photonView.viewID, otro, 2);
		Assert.True (Host.Run (10, () => Gui.botonVotaEmpezar.activeSelf));
		Juego.Tocar (Gui.botonVotaEmpezar);
		rival.Enviar ("SendVoto", 2);
		Assert.True (Host.Run (10, () => fm.iniciado));
		PhotonRpc sec = PhotonCloud.sent.First (r => r.method == "SendSecuencia");
		Assert.Equal (FitnessGeneracion.instance.secuenciaMovimientos, (int[])sec.args [0]);
		Responder (fm, true);
		Responder (fm, true);
		rival.Enviar ("SendMuerte", 2, 2, 5f);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.False (fm.muerto);
		Assert.Equal (1, fm.tuPosicionFinal);
		Assert.Equal ("WINNER_POS 1", Gui.ganarGui.textCabecera.text);
	}

	[Fact]
	public void FitnessReto ()
	{
		Sala (1, 3, true, 2);
		FitnessManager fm = EscenaFitness ();
		Assert.True (Host.Run (15, () => fm.iniciado));
		for (int i = 0; i < 25; i++) Responder (fm, true);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.Equal ("RETO_WIN", Gui.ganarGui.textCabecera.text);
		Assert.Equal (2, GameConfig.retoAbierto);

		Sala (1, 3, true, 2);
		GameConfig.numVidas = 3;
		fm = EscenaFitness ();
		Assert.True (Host.Run (15, () => fm.iniciado));
		Responder (fm, false);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.Equal ("RETO_FAIL", Gui.ganarGui.textCabecera.text);
		Assert.Equal (2, GameConfig.numVidas);
	}

	[Fact]
	public void FitnessReglas ()
	{
		Sala (1, 0, true);
		FitnessManager fm = EscenaFitness ();
		Host.Run (2, () => fm.playerPrincipal != null);
		// The left flag (0) answers moves 0 and 2, the right one (1) moves 1 and 3.
		FitnessGeneracion gen = FitnessGeneracion.instance;
		for (int m = 0; m < 4; m++)
			for (int r = -1; r < 2; r++) {
				gen.secuenciaMovimientos [gen.indiceSecuencia] = m;
				fm.playerPrincipal.movimientoElegido = r;
				Assert.Equal (r == m % 2, fm.AcertoMovimiento ());
			}
		// The window to answer shrinks step by step from 3.35 s; from the 25th step on it stays
		// at 0.95 s (the 0.9 s floor is never reached).
		float[] v = Enumerable.Range (0, 40).Select (i => fm.ConversorIndice ()).ToArray ();
		Assert.Equal (3.35f, v [0], 3);
		Assert.True (v.Take (25).Skip (1).Select ((x, i) => x < v [i]).All (b => b));
		Assert.All (v.Skip (24), x => Assert.Equal (0.95f, x, 3));
	}

	static BalanceManager EscenaBalance ()
	{
		Juego.Cargar (3);
		return BalanceManager.instance;
	}

	// The tilt of the player's board, -180 to 180 degrees.
	static float Inclinacion (BalanceManager bm)
	{
		float z = bm.playerPrincipal.transform.parent.eulerAngles.z;
		return z > 180 ? z - 360 : z;
	}

	// The player's hand: tilts the phone to bring the board toward an angle, or lets go (null).
	static void Inclinar (BalanceManager bm, float? hacia)
	{
		Mano.accion = () => {
			float x = hacia == null || bm.playerPrincipal == null ? 0 : Mathf.Clamp ((Inclinacion (bm) - hacia.Value) * 0.3f / (120 * Time.deltaTime), -1, 1);
			Input.acceleration = new Vector3 (x, 0, 0);
		};
	}

	[Fact]
	public void BalanceTutorial ()
	{
		Sala (2, 0, false);
		BalanceManager bm = EscenaBalance ();
		new GameObject ("Mano").AddComponent<Mano> ();
		Assert.True (Host.Run (20, () => bm.iniciado));
		Assert.True (Host.Run (2, () => bm.pausar));
		Host.Run (6);
		// Until then the wind only holds the board at the limit angle: no fall in the tutorial.
		Assert.True (bm.pausar && !bm.muerto);
		Assert.Equal (-30f, Inclinacion (bm), 1);
		Assert.Equal (0, BalanceGeneracion.instance.indiceSecuencia);
		// The player brings the board back near level, here on the positive side, and each step goes on.
		Inclinar (bm, 5);
		Assert.True (Host.Run (40, () => GameConfig.GetTutorialHecho (3)));
		Assert.True (BalanceGeneracion.instance.indiceSecuencia >= 5);
		GameConfig.Reini ();
		Assert.True (GameConfig.GetTutorialHecho (3));
		int paso = BalanceGeneracion.instance.indiceSecuencia;
		Inclinar (bm, 0);
		Host.Run (12);
		Assert.False (bm.muerto || bm.pausar);
		Assert.True (BalanceGeneracion.instance.indiceSecuencia >= paso + 2);
	}

	[Fact]
	public void BalanceEntrenamiento ()
	{
		Sala (2, 0, true);
		BalanceManager bm = EscenaBalance ();
		new GameObject ("Mano").AddComponent<Mano> ();
		Assert.True (Host.Run (10, () => bm.botonTestMode.activeSelf));
		Juego.Tocar (bm.botonTestMode);
		Assert.True (Host.Run (20, () => bm.iniciado));
		Inclinar (bm, 0);
		Assert.True (Host.Run (30, () => BalanceGeneracion.instance.indiceSecuencia == 5));
		Assert.False (bm.muerto);
		// Leaning within the limit angle keeps the player up; past it, the player falls.
		Inclinar (bm, 22);
		Host.Run (4);
		Assert.False (bm.muerto);
		Inclinar (bm, 40);
		Assert.True (Host.Run (5, () => bm.muerto));
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.InRange (bm.tiempoFinal, 10f, 30f);
		Assert.Equal ("TIME 00:" + ((int)bm.tiempoFinal).ToString ("00"), Gui.time.text);
	}

	[Fact]
	public void BalancePartidaOnline ()
	{
		PhotonPlayer master = Juego.Sala (2, true, remota: true);
		Host.frameTime = 0.1f;
		int[] vientos = Enumerable.Range (0, 100).Select (i => i % 2 == 0 ? 3 : -4).ToArray ();
		float[] tiempos = Enumerable.Repeat (2.5f, 100).ToArray ();
		PhotonCloud.BufferRpc (master, 1, "SendSecuencia", vientos, tiempos);
		BalanceManager bm = EscenaBalance ();
		new GameObject ("Mano").AddComponent<Mano> ();
		RivalRemoto rival = Rival (1, master, 1);
		Assert.True (Host.Run (10, () => Gui.botonVotaEmpezar.activeSelf));
		Assert.Equal (vientos, BalanceGeneracion.instance.secuenciaMovimientos);
		Assert.Equal (2, NetworkManager.numJugadorRoom);
		rival.Enviar ("SendVoto", 1);
		Juego.Tocar (Gui.botonVotaEmpezar);
		Assert.True (Host.Run (10, () => bm.iniciado));
		Inclinar (bm, 0);
		Host.Run (6);
		rival.Enviar ("SendMuerte", 1, 2, 5f);
		Assert.True (Host.Run (5, () => Gui.mostradoMenuGanar));
		Assert.False (bm.muerto);
		Assert.Equal (1, bm.tuPosicionFinal);
		Assert.Equal ("WINNER_POS 1", Gui.ganarGui.textCabecera.text);
	}

	[Fact]
	public void BalanceReto ()
	{
		Sala (2, 3, true, 10);
		BalanceManager bm = EscenaBalance ();
		new GameObject ("Mano").AddComponent<Mano> ();
		Inclinar (bm, 0);
		Assert.True (Host.Run (15, () => bm.iniciado));
		Assert.True (Host.Run (150, () => Gui.mostradoMenuGanar));
		Assert.Equal (30, BalanceGeneracion.instance.indiceSecuencia);
		Assert.Equal ("RETO_WIN", Gui.ganarGui.textCabecera.text);
		Assert.Equal (2, GameConfig.retoAbierto);
	}

	public class Mano : MonoBehaviour
	{
		public static System.Action accion;
		void Update () { if (accion != null) accion (); }
	}

	public class RivalRemoto : MonoBehaviour
	{
		public PhotonPlayer jugador;
		public int vista, num;
		float ultimo;

		public void Enviar (string rpc, params object[] args) { PhotonCloud.DeliverRpc (jugador, vista, rpc, args); }

		void Update ()
		{
			if (Time.time - ultimo < 1) return;
			ultimo = Time.time;
			Enviar ("SendConnected", num);
		}
	}
}
