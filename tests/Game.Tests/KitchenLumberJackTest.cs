// Minigames Kitchen (scene 7) and LumberJack (scene 8): the host builds each scene's objects with the
// game's components and the inspector references they read, joins a room and plays the taps and the
// remote players; the game's managers, generators and tutorials do the rest.
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class KitchenLumberJackTest
{
	// The other player of an online match (the master when he made the room) and his number in it.
	static PhotonPlayer rival;
	static int numRival;

	// The scene as Application.LoadLevel loads it, through the start's builder.
	static KitchenManager Cocina ()
	{
		Juego.Cargar (7);
		return KitchenManager.instance;
	}

	static LumberJackManager Bosque ()
	{
		Juego.Cargar (8);
		return LumberJackManager.instance;
	}

	// The tutorial's "now alone" message, once it shows.
	static bool Solo (string tutorial)
	{
		Transform l = GameObject.Find (tutorial).transform.Find ("tutoHecho");
		return l.gameObject.activeSelf && l.GetComponent<UILabel> ().text == "TUTO_ALONE";
	}

	// Tutorial (first play, private room): the first order waits, paused and without a time-out, until
	// it is done (a wrong plate is only ignored); then the tutorial is saved as done and the next order
	// runs alone, its time-out ending the game.
	[Fact]
	public void CocinaTutorial ()
	{
		rival = Juego.Sala (6, false);
		KitchenManager km = Cocina ();
		Assert.True (Host.Run (15, () => km.iniciado && km.botonesSecuencia != null));
		Host.Run (8);
		Plato (km, false);
		Assert.True (GamePlayGui.instance.pausar && !km.muerto && km.pausar);
		Assert.True (Host.Run (5, () => { Plato (km, true); return !km.pausar; }));
		Assert.Equal ("1", XMLManager.LeerFichero ("/game.xml") [15 + 6]);
		Assert.True (Host.Run (3, () => Solo ("TutorialKitchen")));
		Assert.True (Host.Run (3, () => KitchenGeneracion.instance.indiceSecuencia == 1));
		Assert.True (Host.Run (10, () => km.muerto));
		Assert.True (Host.Run (5, () => GamePlayGui.instance.mostradoMenuGanar));
	}

	[Fact]
	public void LenadorTutorial ()
	{
		rival = Juego.Sala (7, false);
		LumberJackManager lm = Bosque ();
		Assert.True (Host.Run (15, () => lm.iniciado));
		Host.Run (5);
		Hacha (lm, false);
		Host.Step ();
		Assert.True (!lm.muerto && LumberJackGeneracion.instance.indiceSecuencia == 0);
		for (int i = 1; i <= 3; i++) {
			Assert.False (GameConfig.GetTutorialHecho (TF.LUMBERJACK));
			Hacha (lm, true);
			Assert.True (Host.Run (2, () => LumberJackGeneracion.instance.indiceSecuencia == i));
		}
		Assert.Equal ("1", XMLManager.LeerFichero ("/game.xml") [15 + 7]);
		Assert.True (Host.Run (3, () => Solo ("TutorialLumberJack")));
		Assert.True (Host.Run (10, () => lm.muerto));
		Assert.True (Host.Run (5, () => GamePlayGui.instance.mostradoMenuGanar));
	}

	// Training: the orders come from the generator, a right order goes on, a wrong plate ends the
	// game with the time survived, and a tapped coin counts in the bonus.
	[Fact]
	public void CocinaEntrenamiento ()
	{
		rival = Juego.Sala (6, true);
		KitchenManager km = Cocina ();
		Assert.True (Host.Run (10, () => km.botonTestMode.activeSelf));
		Juego.Tocar (km.botonTestMode);
		Assert.True (Host.Run (20, () => km.iniciado && km.botonesSecuencia != null));
		Assert.StartsWith ("test_", PhotonNetwork.room.name);
		int ronda = KitchenGeneracion.instance.indiceSecuencia;
		Assert.Equal (KitchenGeneracion.instance.secuenciaMovimientos [ronda], string.Join ("_", km.botonesSecuencia));
		Moneda (KitchenGeneracion.instance.moneda);
		Assert.True (Host.Run (10, () => { Plato (km, true); return KitchenGeneracion.instance.indiceSecuencia > ronda; }));
		Assert.True (Host.Run (3, () => km.platos [0].gameObject.activeSelf));
		Plato (km, false);
		Final (() => km.tiempoFinal);
		Assert.True (km.muerto);
	}

	[Fact]
	public void LenadorEntrenamiento ()
	{
		rival = Juego.Sala (7, true);
		LumberJackManager lm = Bosque ();
		Assert.True (Host.Run (10, () => lm.botonTestMode.activeSelf));
		Juego.Tocar (lm.botonTestMode);
		Assert.True (Host.Run (20, () => lm.iniciado));
		Assert.StartsWith ("test_", PhotonNetwork.room.name);
		Moneda (LumberJackGeneracion.instance.monedas [0].gameObject);
		Hacha (lm, true);
		Assert.True (Host.Run (1, () => LumberJackGeneracion.instance.indiceSecuencia == 1));
		Hacha (lm, false);
		Final (() => lm.tiempoFinal);
		Assert.True (lm.muerto);
		// The pigeons fly across the scene and start again from their perch when they hit the trigger
		// at its edge (the host's physics sends it; the pigeon flies on in the same frame).
		Transform palomo = GameObject.Find ("Palomo").transform;
		Assert.True (Host.Run (20, () => palomo.position.x > 10 && palomo.Find ("Vuelo").localPosition.x > 5));
		float x = palomo.position.x;
		Assert.True (Host.Run (20, () => { bool vuelta = palomo.position.x < x; x = palomo.position.x; return vuelta; }));
		Assert.True (Vector3.Distance (Vector3.zero, palomo.position) <= 2 * Time.deltaTime + 0.001f, palomo.position.ToString ());
	}

	// Presses the axe when the moving needle is (or is not) inside the range the meter shows.
	static void Hacha (LumberJackManager lm, bool bien)
	{
		Host.Run (5, () => {
			float antes = lm.aguja.localPosition.x;
			Host.Step ();
			float x = lm.aguja.localPosition.x, c = lm.zonaAcierto.localPosition.x, m = lm.zonaAcierto.localScale.x / 2;
			return x != antes && (bien ? x >= c - m + 1 && x <= c + m - 1 : x < c - m - 1 || x > c + m + 1);
		});
		Juego.Tocar (lm.guiBotones.GetComponentInChildren<BotonHachaLumberJack> ().gameObject);
	}

	// Online with a second player: ready, vote, countdown, the master's rounds reaching the other by
	// RPC (here the other made the room and is the master); the other's death makes this player win.
	[Fact]
	public void CocinaEnLinea ()
	{
		rival = Juego.Sala (6, true, remota: true);
		KitchenManager km = Cocina ();
		string[] rondas = Enumerable.Repeat ("3_8", 100).ToArray ();
		PhotonCloud.BufferRpc (rival, km.photonView.viewID, "SendSecuencia", rondas, Enumerable.Repeat (4f, 100).ToArray ());
		Partida (km);
		Assert.Equal (rondas, KitchenGeneracion.instance.secuenciaMovimientos);
		Assert.True (Host.Run (5, () => { Plato (km, true); return KitchenGeneracion.instance.indiceSecuencia == 1; }));
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendFrutaCaldero");
		Ganar (km, () => km.muerto);
	}

	[Fact]
	public void LenadorEnLinea ()
	{
		rival = Juego.Sala (7, true);
		LumberJackManager lm = Bosque ();
		Partida (lm);
		Assert.Equal (LumberJackGeneracion.instance.secuenciaMovimientos, PhotonCloud.sent.Single (r => r.method == "SendSecuencia").args [0]);
		Hacha (lm, true);
		Assert.True (Host.Run (1, () => LumberJackGeneracion.instance.indiceSecuencia == 1));
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendCortar");
		Ganar (lm, () => lm.muerto);
	}

	// The other player (joining, or already in his room) sends his data, both vote and the match
	// starts; only the master client sent the rounds, to everyone and buffered.
	static void Partida (Photon.MonoBehaviour m)
	{
		int vista = m.photonView.viewID;
		numRival = rival == null ? 2 : 1;
		if (rival == null) rival = PhotonCloud.AddRemotePlayer ("Rival");
		PhotonCloud.DeliverRpc (rival, vista, "SendReady", numRival + "", "Rival", PlayerConfig.GetFormatRPCConfig (), rival.ID + "", "-1", "1", "0");
		Assert.True (Host.Run (10, () => GamePlayGui.instance.botonVotaEmpezar.activeSelf));
		Juego.Tocar (GamePlayGui.instance.botonVotaEmpezar);
		PhotonCloud.DeliverRpc (rival, vista, "SendVoto", numRival);
		Assert.True (Host.Run (10, () => (bool)m.GetType ().GetField ("iniciado").GetValue (m)));
		Assert.Equal (3 - numRival, NetworkManager.numJugadorRoom);
		Assert.Equal (PhotonNetwork.isMasterClient ? 1 : 0, PhotonCloud.sent.Count (r => r.method == "SendSecuencia" && r.targets == PhotonTargets.AllBuffered));
		Assert.Contains (PhotonCloud.sent, r => r.method == "SendForzeReady");
	}

	static void Ganar (Photon.MonoBehaviour m, System.Func<bool> muerto)
	{
		PhotonCloud.DeliverRpc (rival, m.photonView.viewID, "SendMuerte", numRival, 2, 1f);
		Assert.True (Host.Run (5, () => GamePlayGui.instance.mostradoMenuGanar));
		Assert.False (muerto ());
		Assert.Equal ("WINNER_POS 1", GamePlayGui.instance.ganarGui.textCabecera.text);
	}

	// A coin shows up and is tapped.
	static void Moneda (GameObject m)
	{
		Assert.True (Host.Run (15, () => m.collider.enabled && m.renderer.enabled));
		Juego.Tocar (m);
	}

	// The results screen with one bonus coin and the time survived on the HUD (its clock starts a
	// frame before the manager's).
	static void Final (System.Func<float> t)
	{
		Assert.True (Host.Run (5, () => GamePlayGui.instance.mostradoMenuGanar));
		float tiempo = t ();
		Host.Run (3);
		Assert.Equal ("+1", GamePlayGui.instance.ganarGui.textMonedas.text);
		string hud = GamePlayGui.instance.time.text;
		Assert.InRange (int.Parse (hud.Substring (hud.Length - 5, 2)) * 60 + int.Parse (hud.Substring (hud.Length - 2)), (int)tiempo, (int)tiempo + 1);
	}

	// Taps a shown plate holding (or not) the fruit the order asks for next.
	static void Plato (KitchenManager km, bool bien)
	{
		int[] s = km.botonesSecuencia;
		BotonPlatoKitchen b = km.platos.FirstOrDefault (p => p.gameObject.activeSelf && km.indiceSecuenciaSecuencia < s.Length && (p.fruta == s [km.indiceSecuenciaSecuencia]) == bien);
		if (b != null) Juego.Tocar (b.gameObject);
		Host.Step ();
	}
}
