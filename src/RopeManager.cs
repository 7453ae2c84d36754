/*
 * Runs one networked rope-jumping round over Photon for up to four players. A joining client first
 * collects the SendReady of each player already present. It then takes the lowest free player
 * number and broadcasts its own data. Each player number maps to a screen spot, and the local
 * player is always spot 0. The round starts when all four are ready, when everyone present has
 * voted, or alone in test mode. The master's buffered SendSecuencia gives every client the same
 * gaps and turn times for MovimientoCuerda. Deaths arrive through SendMuerte from the rope check,
 * heartbeat time-outs, leaving or pausing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Rope round: players get ready and vote as in the other mini-games, the master client sends the
/// rope sequence, and each client swings the rope by it. A player still on the ground when the
/// rope passes under dies; the last one alive wins.
/// </summary>
public class RopeManager : Photon.MonoBehaviour {

	/// <summary>
	/// Heartbeat interval in seconds for SendConnected; with LIMITCHECKCONECTED at 3.5, a player is
	/// dropped after missing about two beats.
	/// </summary>
	public const float ENVIARCONECTADO = 1.5f;
	public const float LIMITCHECKCONECTED = 3.5f;
	public const int MAXPLAYERS = 4;

	/// <summary>
	/// Set in Awake so other components can reach the running round.
	/// </summary>
	public static RopeManager instance;

	public GameObject prefabAudioManager;
	public AudioClip themeAudio;
	public AudioClip themeIni;
	public AudioClip themeGanar;
	public AudioClip themePerderMedio;
	public AudioClip themePerder;
	public AudioClip[] efectos;
	public AudioClip[] efectosLocuciones;
	public AnimationClip[] animacionesChico;
	public AnimationClip[] animacionesChica;

	public GameObject[] prefabsCorona;
	public GameObject coronaAsignada;
	public GameObject[] efectosConectarse;
	public GameObject[] waitinOpponents;
	public GameObject botonTestMode;
	public GameObject textoTestModeReady;
	/// <summary>
	/// Turns once around its local x axis per rope pass, starting at the top.
	/// </summary>
	public Transform cuerda;

	public bool testMode;
	public bool iniciado;
	public bool preIniciado;
	public bool finalizada;
	public bool muerto;
	public bool pausar;
	public bool forzarMovimientoTutorial;

	public int bonusExtraMoneda;
	public float tiempoInicio;
	public float tiempoFinal;
	public int tuPosicionFinal = 1;
	public int numJugadorGanador = 1;

	public GameObject jugadorPrefab;
	/// <summary>
	/// These per-player arrays are indexed by player number minus one, so player 2 is index 1.
	/// </summary>
	public GameObject[] jugadores;
	public GameObject[] jugadoresPosiciones;
	/// <summary>
	/// Maps a player number minus one to its screen spot 0..3. It stays -1 until that player's
	/// SendReady seats them, and SendVoto relies on that to ignore unseated players.
	/// </summary>
	public int[] conversorPosiciones;
	/// <summary>
	/// Seconds each player lasted. It is 99999 while alive, so living players rank ahead of the
	/// dead in SendMuerte, and -1 for empty or removed places, so those rank behind.
	/// </summary>
	public float[] jugadoresTiempoFinal;
	public float[] jugadoresTiempoConectado;
	public bool[] jugadoresReady;
	public bool[] jugadoresVivos;
	public bool[] jugadoresVotosForze = new bool[MAXPLAYERS];
	public int[] experienciaUsuarios = new int[MAXPLAYERS];
	public int[] rankPointsUsuarios = new int[MAXPLAYERS];

	/// <summary>
	/// Player numbers whose death was already handled; SendMuerte uses it to ignore repeats from
	/// the RPC, heartbeat and disconnect paths.
	/// </summary>
	private ArrayList jugadoresReportados = new ArrayList();
	/// <summary>
	/// Maps player number 1..4 to a Photon player ID, -1 when free. ConfigurandoDatosNET takes the
	/// lowest free key, and OnPhotonPlayerDisconnected searches it by ID.
	/// </summary>
	private Dictionary<int, int> playersPositionId = new Dictionary<int, int>();
	/// <summary>
	/// Maps screen spot 0..3 to the player number shown there, -1 when free; it is the inverse of
	/// conversorPosiciones.
	/// </summary>
	private Dictionary<int, int> indiceConversionPosicionesLibres = new Dictionary<int, int>();
	/// <summary>
	/// The local SendReady payload. Index 0 stays empty until a player number is taken, which
	/// AwaitToDatos and SendForzeReady check.
	/// </summary>
	private string[] misDatosConfiguracion = new string[7];
	/// <summary>
	/// Starts at 1 for the local player and grows with each new SendReady, so it equals the room's
	/// player count once everyone already present has been heard.
	/// </summary>
	private int contadorUsuariosRecibidos = 1;
	private int contadorVivos;
	private int jugadorMasValiosoActual = 1;
	private float ultimoCheckeoConectados;
	private bool eventoApplicationPaused;
	private bool fastCheckIn;
	private bool voteStart;
	private bool enviadoForzeReadyCentinela;
	private GameObject padreVote;

	void Awake () {
		Instantiate(prefabAudioManager);
		GanarGui.tuPosicionFinal = 0;
		GanarGui.empate = false;
		GanarGui.testMode = false;
		GanarGui.retoMode = 0;
		instance = this;
		jugadores = new GameObject[MAXPLAYERS];
		jugadoresReady = new bool[MAXPLAYERS];
		jugadoresVivos = new bool[MAXPLAYERS];
		jugadoresTiempoConectado = new float[MAXPLAYERS];
		jugadoresTiempoFinal = new float[MAXPLAYERS];
		conversorPosiciones = new int[MAXPLAYERS];
		// Every place starts alive with the sentinel time, unseated, free in both maps, and with
		// rank -1 so an empty place never wins JugadorMasValioso.
		for (int i = 0; i < MAXPLAYERS; i++) {
			jugadoresVivos[i] = true;
			jugadoresTiempoFinal[i] = 99999f;
			jugadoresTiempoConectado[i] = Time.time;
			conversorPosiciones[i] = -1;
			playersPositionId.Add(i + 1, -1);
			indiceConversionPosicionesLibres.Add(i, -1);
			rankPointsUsuarios[i] = -1;
		}

		// The tutorial forces the start itself, alone; otherwise the test-mode button may show.
		if (GameConfig.GetTutorialHecho(TF.ROPE)) {
			StartCoroutine(MostrarBotonTestMode());
		} else {
			for (int i = 0; i < MAXPLAYERS; i++) {
				Destroy(waitinOpponents[i]);
			}
		}
		// Destroy only takes effect at frame end, so these objects can still be activated here.
		// The coroutine waits one frame, and its null check then skips the destroyed ones.
		for (int i = 0; i < MAXPLAYERS; i++) {
			waitinOpponents[i].SetActive(true);
			StartCoroutine(PostActivarParticulaWait(waitinOpponents[i].transform.GetChild(0).gameObject));
		}
	}

	private IEnumerator PostActivarParticulaWait (GameObject go) {
		yield return 0;
		if (go != null) {
			go.SetActive(true);
		}
	}

	void Start () {
		GamePlayGui.instance.numMiniJuego = (int)Game.Rope;
		if (!GameConfig.GetTutorialHecho(TF.ROPE)) {
			GamePlayGui.instance.tutorialActivado = true;
		}
		GamePlayGui.instance.nombreMinijuego = "Rope";
		NetworkManager.numJugadorRoom = 0;
		// Resumes Photon message dispatch so queued RPCs, including the buffered sequence, reach
		// this scene.
		PhotonNetwork.isMessageQueueRunning = true;

		AudioManager.instance.PlayUpComparerLoop(1, true, themeIni, 1f);
		GamePlayGui.instance.themeAudio = themeAudio;
		GamePlayGui.instance.themeGanar = themeGanar;
		GamePlayGui.instance.themePerder = themePerder;
		GamePlayGui.instance.themeIni = themeIni;
		GamePlayGui.instance.themePerderMedio = themePerderMedio;

		// The master client draws the sequence once, so every client swings the same rope.
		if (PhotonNetwork.isMasterClient) {
			// AllBuffered keeps the call on the server, so players who join later still receive
			// the same sequence.
			photonView.RPC("SendSecuencia", PhotonTargets.AllBuffered, new object[] { RopeGeneracion.instance.GenerarSecuencia(), RopeGeneracion.instance.GenerarSecuenciaTimeOut() });
		}
		StartCoroutine(ConfigurandoDatosNET());
	}

	void Update () {
		// Started every frame, but the fastCheckIn flag lets only one six-second wait run at a
		// time. The check-in therefore goes out about every six seconds, even after the round has
		// finished.
		StartCoroutine(FastCheckIn());
		if (finalizada) {
			return;
		}
		CheckDesconectados();
	}

	private IEnumerator FastCheckIn () {
		if (!fastCheckIn) {
			fastCheckIn = true;
			yield return new WaitForSeconds(6f);
			StartCoroutine(WebServices.FastCheckin(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
			fastCheckIn = false;
		}
	}

	private IEnumerator MostrarBotonTestMode () {
		yield return new WaitForSeconds(6f);
		// Ranked games never offer test mode.
		if (PhotonNetwork.room == null || GamePlayGui.instance.isRankedGame) {
			yield break;
		}
		// A full room, a started round or test mode already on hides both buttons. Otherwise the
		// vote button follows once a second player is in.
		if (testMode || iniciado || PhotonNetwork.room.playerCount == MAXPLAYERS) {
			botonTestMode.SetActive(false);
			GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
			yield break;
		}
		botonTestMode.SetActive(true);
		StartCoroutine(MostrarBotonTrasVotarMasUsuarios());
	}

	/// <summary>
	/// Button handler that clears all votes so ForzarReady later removes everyone but the local
	/// player, then moves to a private room.
	/// </summary>
	public void TestMode () {
		botonTestMode.SetActive(false);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
		if (testMode || iniciado || PhotonNetwork.room == null || PhotonNetwork.room.playerCount == MAXPLAYERS || !PhotonNetwork.connected) {
			return;
		}
		for (int i = 0; i < MAXPLAYERS; i++) {
			jugadoresVotosForze[i] = false;
		}
		testMode = true;
		GanarGui.testMode = true;
		StartCoroutine(CrearPrivada());
	}

	private IEnumerator CrearPrivada () {
		// Waits at least two seconds and then until the room is really left, before checking the
		// connection and creating the private room.
		PhotonNetwork.LeaveRoom();
		textoTestModeReady.SetActive(true);
		yield return new WaitForSeconds(2f);
		while (PhotonNetwork.room != null) {
			yield return new WaitForSeconds(0.1f);
		}
		textoTestModeReady.SetActive(false);
		yield return StartCoroutine(NetworkMiniGamePlay.instance.CheckConexion());
		NetworkManager.CreatePrivateTestRoom();
		GamePlayGui.instance.PartidaPrivada();
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
	}

	/// <summary>
	/// Starts with whoever voted (the tutorial and test mode start alone); the others are removed.
	/// </summary>
	public IEnumerator ForzarReady (int numJugador) {
		// Polls every 50 ms until connected, as needed after CrearPrivada changes rooms.
		while (!PhotonNetwork.connected) {
			yield return new WaitForSeconds(0.05f);
		}
		preIniciado = true;
		if (padreVote != null) {
			padreVote.SetActive(false);
		}
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (waitinOpponents[i] != null) {
				Destroy(waitinOpponents[i]);
			}
			// Every place that is neither the local player nor a voter is marked dead, and its
			// nick, character and shadow are removed, so only voters play.
			if (i + 1 != NetworkManager.numJugadorRoom && !jugadoresVotosForze[i]) {
				jugadoresVivos[i] = false;
				jugadoresTiempoFinal[i] = -1f; // an empty place ranks behind the players, as in SendForzeReady
				if (jugadores[i] != null) {
					GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[i], 0, 0);
					jugadoresReady[i] = false;
					Destroy(jugadores[i].GetComponent<PlayerRope>().sombra);
					Destroy(jugadores[i]);
				}
			}
		}
		yield return StartCoroutine(Empezar(numJugador));
	}

	private IEnumerator ConfigurandoDatosNET () {
		// Waits for the readies of those already in the room; after a delay that grows with the
		// Photon ID, a player whose earlier IDs all have a slot stops waiting.
		float tiempoEspera = Time.time;
		while (PhotonNetwork.room.playerCount != contadorUsuariosRecibidos) {
			yield return 0;
			// Example: Photon ID 3 waits 0.5 s (3 / 6) before checking. The loop then counts the
			// earlier IDs still found in the room and how many of those numbers appear among the
			// seated player numbers, and it stops waiting when the two counts match.
			if (Time.time - tiempoEspera > (PhotonNetwork.player.ID / 6f)) {
				int contadorEncontradosPrevios = 0;
				int tienenPosicionAsignada = 0;
				for (int i = 1; i < PhotonNetwork.player.ID; i++) {
					if (PhotonPlayer.Find(i) != null) {
						contadorEncontradosPrevios++;
					}
					if (indiceConversionPosicionesLibres.ContainsValue(i)) {
						tienenPosicionAsignada++;
					}
				}
				if (contadorEncontradosPrevios == tienenPosicionAsignada) {
					break;
				}
			}
			// If the room disappears while waiting, the audio stops and scene 0 is loaded.
			if (PhotonNetwork.room == null) {
				AudioManager.instance.StopAudio(1);
				Application.LoadLevel(0);
				yield break;
			}
		}

		// Takes the first free slot as the player number.
		int position = 0;
		// Walking down from 4 to 1, the last match wins, so the lowest free number is taken. With
		// 1 and 2 taken, the player becomes 3.
		for (int i = MAXPLAYERS; i >= 1; i--) {
			if (playersPositionId[i] == -1) {
				position = i;
			}
		}
		// No free number means the room is full, so the player leaves it and returns to scene 0.
		if (position == 0) {
			if (PhotonNetwork.room != null) {
				PhotonNetwork.LeaveRoom();
			}
			AudioManager.instance.StopAudio(1);
			Application.LoadLevel(0);
			yield break;
		}
		playersPositionId[position] = PhotonNetwork.player.ID;
		NetworkManager.numJugadorRoom = position;

		NetworkManager.uniqueRoomId = PhotonNetwork.room.name;
		misDatosConfiguracion[0] = NetworkManager.numJugadorRoom + string.Empty;
		// Nicks longer than ten characters are cut to their first ten.
		if (GameConfig.GetPriorityNick().Length > 10) {
			misDatosConfiguracion[1] = GameConfig.GetPriorityNick().Substring(0, 10);
		} else {
			misDatosConfiguracion[1] = GameConfig.GetPriorityNick();
		}
		misDatosConfiguracion[2] = PlayerConfig.GetFormatRPCConfig();
		misDatosConfiguracion[3] = PhotonNetwork.player.ID + string.Empty;
		misDatosConfiguracion[4] = GameConfig.posicionRankingMundial == -1 ? "-1" : GameConfig.GetRanking();
		misDatosConfiguracion[5] = GameConfig.GetLevel() + string.Empty;
		misDatosConfiguracion[6] = GameConfig.GetExperiencia() + string.Empty;
		PhotonNetwork.player.name = misDatosConfiguracion[1];

		// Sent to All, so the local player's own SendReady seats and spawns it too; players
		// joining later get it through AwaitToDatos.
		photonView.RPC("SendReady", PhotonTargets.All, misDatosConfiguracion);
	}

	private void CheckDesconectados () {
		// Skipped in test mode; otherwise runs at most once per ENVIARCONECTADO seconds.
		if (testMode || Time.time - ultimoCheckeoConectados <= ENVIARCONECTADO) {
			return;
		}
		ultimoCheckeoConectados = Time.time;
		if (photonView != null && PhotonNetwork.room != null) {
			photonView.RPC("SendConnected", PhotonTargets.All, NetworkManager.numJugadorRoom);
		}
		if (iniciado) {
			for (int i = 0; i < MAXPLAYERS; i++) {
				// After the start, any other player still alive and unheard for over 3.5 s is
				// killed locally with place 0 and time 0, without sending an RPC.
				if (i != NetworkManager.numJugadorRoom - 1 && Time.time - jugadoresTiempoConectado[i] > LIMITCHECKCONECTED && jugadoresVivos[i]) {
					SendMuerte(i + 1, 0, 0f);
				}
			}
		}
	}

	private IEnumerator CheckAllReady (int numJugador) {
		GamePlayGui.instance.PreStartGame(MAXPLAYERS);
		// The round starts here only once all four places are ready; each later SendReady tries
		// again.
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (!jugadoresReady[i]) {
				yield break;
			}
		}
		preIniciado = true;
		botonTestMode.SetActive(false);
		if (padreVote != null) {
			padreVote.SetActive(false);
		}
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
		if (GamePlayGui.instance.isRankedGame) {
			StartCoroutine(WebServices.ReportGameRanking(2, NetworkManager.uniqueRoomId, Application.loadedLevel + string.Empty, "1", 0, GameConfig.GetIdUsuario()));
		}
		// Closing the room stops others from joining a started round.
		if (PhotonNetwork.room != null && PhotonNetwork.room.open) {
			PhotonNetwork.room.open = false;
		}
		yield return StartCoroutine(Empezar(numJugador));
		Destroy(waitinOpponents[0].transform.parent.gameObject);
	}

	/// <summary>
	/// The count-down, then the players and the rope start.
	/// </summary>
	private IEnumerator Empezar (int numJugador) {
		yield return StartCoroutine(GamePlayGui.instance.StartGame());
		// Player 4 waits one ping, in seconds, before starting: a 120 ms ping delays it 0.12 s.
		if (numJugador == MAXPLAYERS) {
			yield return new WaitForSeconds((float)PhotonNetwork.GetPing() / 1000);
		}
		tiempoInicio = Time.time;
		for (int i = 0; i < MAXPLAYERS; i++) {
			// Heartbeat times are reset so the wait before the start does not count as silence in
			// CheckDesconectados.
			jugadoresTiempoConectado[i] = Time.time;
			if (jugadores[i] != null) {
				jugadores[i].GetComponent<PlayerRope>().enabled = true;
			}
		}
		ultimoCheckeoConectados = Time.time;
		iniciado = true;
		StartCoroutine(MovimientoCuerda());
	}

	/// <summary>
	/// Each step waits its gap, then turns the rope once in its time-out. The rope reaches the
	/// bottom halfway through the turn: there the local player must be off the ground, once the
	/// tutorial is done. Nothing moves while paused. After the last step it goes on from 70.
	/// </summary>
	private IEnumerator MovimientoCuerda () {
		RopeGeneracion gen = RopeGeneracion.instance;
		while (!finalizada) {
			if (gen.indiceSecuencia == RopeGeneracion.SECUENCIAMAX) {
				gen.indiceSecuencia = 70;
			}
			float espera = 0f;
			// The gap in seconds from the shared sequence, counted only over unpaused frames.
			while (espera < gen.secuenciaMovimientos[gen.indiceSecuencia]) {
				if (!pausar) {
					espera += Time.deltaTime;
				}
				yield return null;
			}
			float girado = 0f;
			bool juzgado = false;
			while (girado < 360f) {
				if (!pausar) {
					// Degrees for this frame: with a 0.8 s time-out and a 0.02 s frame, 360 × 0.02
					// / 0.8 = 9 degrees, about 40 frames per turn.
					float paso = 360f * Time.deltaTime / gen.secuenciaMovimientosTimeOut[gen.indiceSecuencia];
					// The last step is clipped so each pass adds exactly 360 degrees and the rope
					// ends where it began.
					if (paso > 360f - girado) {
						paso = 360f - girado;
					}
					cuerda.Rotate(new Vector3(paso, 0f, 0f));
					girado += paso;
				}
				// juzgado makes the check run once per pass, even if the rope stays paused past
				// 180 degrees.
				if (!juzgado && girado >= 180f) {
					juzgado = true;
					// Only the local player is judged here; other players' deaths arrive through
					// their own SendMuerte.
					if (!muerto && !finalizada && GameConfig.GetTutorialHecho(TF.ROPE) && jugadores[NetworkManager.numJugadorRoom - 1].transform.position.y < 0.1f) {
						NotificarMorir();
					}
				}
				yield return null;
			}
			gen.indiceSecuencia++;
		}
	}

	private void InstanciarPlayerLocal (int numJugador, string[] datosVestimenta) {
		// Spawns the character at the screen spot of that player number, then pins its height to
		// 0.1.
		GameObject jugador = Instantiate(jugadorPrefab, jugadoresPosiciones[conversorPosiciones[numJugador - 1]].transform.position, jugadorPrefab.transform.rotation) as GameObject;
		jugador.transform.position = new Vector3(jugador.transform.position.x, 0.1f, jugador.transform.position.z);
		jugadores[numJugador - 1] = jugador;
		// Hides that spot's waiting placeholder if it still exists.
		if (waitinOpponents[conversorPosiciones[numJugador - 1]] != null)
			waitinOpponents[conversorPosiciones[numJugador - 1]].SetActive(false);
		// The local player dresses from its own config and gets the "PlayerMine" tag. Others use
		// the received outfit fields, where the ninth ("1" or not) gives the flag the local player
		// takes from PlayerConfig.GetChico.
		if (numJugador == NetworkManager.numJugadorRoom) {
			jugador.GetComponent<PlayerRope>().ConfigGeneral(true, numJugador, PlayerConfig.GetChico());
			jugador.GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, (int)Game.Rope, null);
			jugador.tag = "PlayerMine";
		} else {
			jugador.GetComponent<PlayerRope>().ConfigGeneral(false, numJugador, datosVestimenta[8] == "1");
			jugador.GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, (int)Game.Rope, datosVestimenta);
		}
		StartCoroutine(EfectoConectarse(conversorPosiciones[numJugador - 1]));
	}

	private IEnumerator EfectoConectarse (int num) {
		// No effect plays while the local player has no number yet.
		if (NetworkManager.numJugadorRoom == 0) {
			yield break;
		}
		AudioManager.instance.PlayOneShot(efectos[6]);
		efectosConectarse[num].SetActive(true);
		yield return new WaitForSeconds(1f);
		efectosConectarse[num].SetActive(false);
	}

	private bool CheckVivos () {
		// Counts the living places; numJugadorGanador ends on the highest living number, which is
		// the winner once only one remains.
		contadorVivos = 0;
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (jugadoresVivos[i]) {
				contadorVivos++;
				numJugadorGanador = i + 1;
			}
		}
		// True while more than one player is alive.
		return contadorVivos > 1;
	}

	public void AsignarPosicion () {
		// Your place when you die is the number still alive, counting yourself: dying with 3 alive
		// makes you third.
		int vivos = 0;
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (jugadoresVivos[i]) {
				vivos++;
			}
		}
		tuPosicionFinal = vivos;
		GanarGui.tuPosicionFinal = tuPosicionFinal;
	}

	public void NotificarMorir () {
		AsignarPosicion();
		// Seconds since the start, sent so every client can rank this death.
		tiempoFinal = Time.time - tiempoInicio;
		photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom, tuPosicionFinal, tiempoFinal);
	}

	/// <summary>
	/// A coin taken: one more bonus coin, and the coin goes with its effect.
	/// </summary>
	public void BonusExtra () {
		bonusExtraMoneda++;
		RopeGeneracion.instance.DestruirMoneda();
	}

	/// <summary>
	/// Player numbers run 1..MAXPLAYERS; every RPC checks this before indexing arrays with the
	/// number minus one.
	/// </summary>
	private bool NumJugadorValido (int numJugador) {
		return numJugador >= 1 && numJugador <= MAXPLAYERS;
	}

	[RPC]
	void SendSecuencia (float[] secuencia, float[] secuenciaTimeOut) {
		// A null sequence leaves the current one in place.
		if (secuencia != null) {
			RopeGeneracion.instance.secuenciaMovimientos = secuencia;
			RopeGeneracion.instance.secuenciaMovimientosTimeOut = secuenciaTimeOut;
		}
	}

	/// <summary>
	/// datos: player number, nick, outfit ("_"-joined), Photon ID, ranking, level, experience.
	/// The local player takes slot 0; the others take the next free slot.
	/// </summary>
	[RPC]
	void SendReady (string[] datos) {
		// The payload needs at least the seven fields of misDatosConfiguracion.
		if (datos == null || datos.Length < misDatosConfiguracion.Length) {
			return;
		}
		int numJugador = int.Parse(datos[0]);
		if (!NumJugadorValido(numJugador)) {
			return;
		}
		// Experience and rank are stored even for an already seated player, before the duplicate
		// check returns.
		experienciaUsuarios[numJugador - 1] = int.Parse(datos[6]);
		rankPointsUsuarios[numJugador - 1] = int.Parse(datos[4]);
		// A player number already on a spot is not seated, counted or spawned again.
		if (indiceConversionPosicionesLibres.ContainsValue(numJugador)) {
			return;
		}
		jugadoresVivos[numJugador - 1] = true;
		contadorUsuariosRecibidos++;

		if (numJugador == NetworkManager.numJugadorRoom) {
			indiceConversionPosicionesLibres[0] = numJugador;
			conversorPosiciones[numJugador - 1] = 0;
		} else {
			playersPositionId[numJugador] = int.Parse(datos[3]);
			// Spots fill from 1 upward, in the order the SendReady calls arrive.
			for (int i = 1; i < MAXPLAYERS; i++) {
				if (indiceConversionPosicionesLibres[i] == -1) {
					indiceConversionPosicionesLibres[i] = numJugador;
					conversorPosiciones[numJugador - 1] = i;
					break;
				}
			}
		}

		// Shows the nick, ranking and level at the spot, then spawns the character, updates the
		// crown and tries CheckAllReady.
		GamePlayGui.instance.SetNick(datos[1], conversorPosiciones[numJugador - 1], int.Parse(datos[4]), int.Parse(datos[5]));
		jugadoresReady[numJugador - 1] = true;
		InstanciarPlayerLocal(numJugador, datos[2].Split('_'));
		AsignarCopa(numJugador, experienciaUsuarios[numJugador - 1]);
		StartCoroutine(CheckAllReady(numJugador));
	}

	/// <summary>
	/// A player is out. Your place counts those who lasted longer than you; the last one alive
	/// wins.
	/// </summary>
	[RPC]
	public void SendMuerte (int numJugador, int posicion, float tiempoVivo) {
		// Ignores invalid numbers, deaths already handled, and everything after this client has
		// paused.
		if (!NumJugadorValido(numJugador) || jugadoresReportados.Contains(numJugador) || eventoApplicationPaused) {
			return;
		}
		jugadoresReportados.Add(numJugador);
		jugadoresTiempoFinal[numJugador - 1] = tiempoVivo;
		if (numJugador == NetworkManager.numJugadorRoom) {
			muerto = true;
		}
		// For an empty place the time is stored but nothing else happens.
		if (jugadores[numJugador - 1] == null) {
			return;
		}
		// Example: four players, two still alive at 99999, one who died at 12 s and you at 20 s.
		// Two times exceed yours, so your place is 3; -1 entries never count.
		if (muerto && !GamePlayGui.instance.mostradoMenuGanar) {
			int contadorPos = 1;
			foreach (float f in jugadoresTiempoFinal) {
				if (f > tiempoFinal) {
					contadorPos++;
				}
			}
			tuPosicionFinal = contadorPos;
			GanarGui.tuPosicionFinal = tuPosicionFinal;
		}
		jugadores[numJugador - 1].GetComponent<PlayerRope>().Morir();
		jugadoresVivos[numJugador - 1] = false;

		// The round is over once at most one player is alive.
		if (!CheckVivos()) {
			finalizada = true;
			// The result screen opens here for the player whose death ended the round, or for the
			// survivor. The winner's character plays its win, except in test mode.
			if (!GamePlayGui.instance.mostradoMenuGanar && (numJugador == NetworkManager.numJugadorRoom || !muerto)) {
				StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, false, bonusExtraMoneda, false));
			}
			if (!testMode) {
				jugadores[numJugadorGanador - 1].GetComponent<PlayerRope>().Ganar();
			}
		} else if (numJugador == NetworkManager.numJugadorRoom && !GamePlayGui.instance.mostradoMenuGanar) {
			// Your own death while others are still alive shows your result right away.
			StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, contadorVivos != 1, bonusExtraMoneda, false));
		}
	}

	[RPC]
	public void SendConnected (int numJugador) {
		if (NumJugadorValido(numJugador)) {
			// Heartbeat that records when this player was last heard.
			jugadoresTiempoConectado[numJugador - 1] = Time.time;
		}
	}

	[RPC]
	public void SendSaltar (int numJugador) {
		// Remote jumps, like the falls in SendCaer, play on that player's character; a missing
		// character is skipped.
		if (!NumJugadorValido(numJugador) || jugadores[numJugador - 1] == null) {
			return;
		}
		StartCoroutine(jugadores[numJugador - 1].GetComponent<PlayerRope>().Saltar());
	}

	[RPC]
	public void SendCaer (int numJugador) {
		if (!NumJugadorValido(numJugador) || jugadores[numJugador - 1] == null) {
			return;
		}
		StartCoroutine(jugadores[numJugador - 1].GetComponent<PlayerRope>().Caer());
	}

	public void OnApplicationQuit () {
		// Once the round is set up, quitting announces the local death before leaving and
		// disconnecting.
		if (preIniciado) {
			if (PhotonNetwork.room != null) {
				NotificarMorir();
				PhotonNetwork.LeaveRoom();
			}
			if (PhotonNetwork.connected) {
				PhotonNetwork.Disconnect();
			}
		}
	}

	void OnPhotonPlayerConnected (PhotonPlayer newPlayer) {
		StartCoroutine(AwaitToDatos(newPlayer));
		// A player who already voted repeats the vote to the newcomer so its marker shows there
		// too.
		if (voteStart) {
			photonView.RPC("SendVoto", newPlayer, NetworkManager.numJugadorRoom);
		}
	}

	private IEnumerator AwaitToDatos (PhotonPlayer newPlayer) {
		// Waits until a player number is taken, so the newcomer never receives an empty payload.
		while (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty) {
			yield return 0;
		}
		photonView.RPC("SendReady", newPlayer, misDatosConfiguracion);
	}

	/// <summary>
	/// Before the start the slot is freed for someone else; after it, the player dies.
	/// </summary>
	void OnPhotonPlayerDisconnected (PhotonPlayer outPlayer) {
		int position = 0;
		// Finds the player number by Photon ID; unknown or already dead players are ignored.
		for (int i = 1; i <= MAXPLAYERS; i++) {
			if (playersPositionId[i] == outPlayer.ID) {
				position = i;
			}
		}
		if (position == 0 || !jugadoresVivos[position - 1]) {
			return;
		}
		if (preIniciado) {
			if (!finalizada) {
				// The -1 time ranks the leaver behind everyone, and SendMuerte runs locally to end
				// the round if needed.
				jugadoresVivos[position - 1] = false;
				jugadoresTiempoFinal[position - 1] = -1f;
				SendMuerte(position, 0, 0f);
			}
			return;
		}
		// Before the start, every trace of the place is cleared so the next joiner can take it:
		// number, ready, vote, marker, character, rank, experience and spot.
		playersPositionId[position] = -1;
		waitinOpponents[conversorPosiciones[position - 1]].SetActive(true);
		GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[position - 1], 0, 0);
		jugadoresReady[position - 1] = false;
		jugadoresVivos[position - 1] = false;
		jugadoresTiempoFinal[position - 1] = -1f;
		jugadoresVotosForze[position - 1] = false;
		if (padreVote != null) {
			padreVote.transform.GetChild(conversorPosiciones[position - 1]).gameObject.SetActive(false);
		}
		if (voteStart) {
			SendVoto(NetworkManager.numJugadorRoom);
		}
		Destroy(jugadores[position - 1].GetComponent<PlayerRope>().sombra);
		Destroy(jugadores[position - 1]);
		rankPointsUsuarios[position - 1] = -1;
		experienciaUsuarios[position - 1] = 0;
		// Frees the screen spot for the next SendReady.
		indiceConversionPosicionesLibres[conversorPosiciones[position - 1]] = -1;

		// The crown passes on when its owner leaves.
		if (jugadorMasValiosoActual == position) {
			Destroy(coronaAsignada);
			coronaAsignada = null;
			jugadorMasValiosoActual = JugadorMasValioso();
			AsignarCopa(jugadorMasValiosoActual, experienciaUsuarios[jugadorMasValiosoActual - 1]);
		}
	}

	void OnConnectionFail (DisconnectCause cause) {
		// Once the round is over, a lost connection changes nothing.
		if (finalizada) {
			return;
		}
		// A lost connection counts as out: the round ends for this client and the GUI shows the
		// disconnection.
		muerto = true;
		finalizada = true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	public void OnDisconnectedFromPhoton () {
		if (PhotonNetwork.room != null) {
			PhotonNetwork.LeaveRoom();
		}
		muerto = true;
		finalizada = true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	/// <summary>
	/// Acts only on pausing, not on resuming, and only before the round ends.
	/// </summary>
	void OnApplicationPause (bool pausa) {
		if (finalizada || !pausa) {
			return;
		}
		// From here on, SendMuerte ignores every call on this client.
		eventoApplicationPaused = true;
		muerto = true;
		finalizada = true;
		botonTestMode.SetActive(false);
		if (PhotonNetwork.room != null) {
			if (preIniciado || iniciado) {
				AsignarPosicion();
				tiempoFinal = Time.time - tiempoInicio;
				// Sent to Others only, since this client has already ended its own round above.
				photonView.RPC("SendMuerte", PhotonTargets.Others, NetworkManager.numJugadorRoom, tuPosicionFinal, tiempoFinal);
			}
			PhotonNetwork.LeaveRoom();
		}
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	/// <summary>
	/// The player with the most ranking points, experience breaking a tie.
	/// </summary>
	public int JugadorMasValioso () {
		// Starts from player 1, and ties on both keys keep the lower number. Example: ranks -1,
		// 50, 50, -1 with experience 0, 300, 500, 0 give player 3.
		int mejor = 0;
		for (int i = 1; i < MAXPLAYERS; i++) {
			if (rankPointsUsuarios[i] > rankPointsUsuarios[mejor] || (rankPointsUsuarios[i] == rankPointsUsuarios[mejor] && experienciaUsuarios[i] > experienciaUsuarios[mejor])) {
				mejor = i;
			}
		}
		return mejor + 1;
	}

	/// <summary>
	/// From level 5 on, the most valued player wears the crown, taken from whoever had it.
	/// </summary>
	void AsignarCopa (int numJugadorConectado, int experiencia) {
		// Acts only when the experience reaches the level-5 amount and this player is the top one
		// by JugadorMasValioso; otherwise nothing changes.
		if (BalanceoJuego.GetExpParaNivel5() > experiencia || JugadorMasValioso() != numJugadorConectado) {
			return;
		}
		if (coronaAsignada != null && jugadores[jugadorMasValiosoActual - 1] != null) {
			jugadores[jugadorMasValiosoActual - 1].GetComponent<PlayerRope>().QuitarCorona();
		}
		jugadorMasValiosoActual = numJugadorConectado;
		if (jugadores[numJugadorConectado - 1] != null) {
			jugadores[numJugadorConectado - 1].GetComponent<PlayerRope>().AsignarCorona();
		}
	}

	public void VoteStart () {
		// Sent to All, so the local marker and the vote count update through the same SendVoto
		// path.
		voteStart = true;
		photonView.RPC("SendVoto", PhotonTargets.All, NetworkManager.numJugadorRoom);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
	}

	/// <summary>
	/// True when every player in the room, two or more, has voted to start.
	/// </summary>
	private bool TodosQuierenEmpezar () {
		// Example: three seated, three in the room and three votes give true. A lone player never
		// does, since two are needed.
		int jugadoresSala = 0;
		int quierenEmpezar = 0;
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (playersPositionId[i + 1] != -1) {
				jugadoresSala++;
			}
			if (jugadoresVotosForze[i]) {
				quierenEmpezar++;
			}
		}
		return PhotonNetwork.room != null && jugadoresSala == PhotonNetwork.room.playerCount && jugadoresSala == quierenEmpezar && PhotonNetwork.room.playerCount > 1;
	}

	[RPC]
	public void SendVoto (int numJugador) {
		// Votes from a player not yet on a spot are ignored.
		if (!NumJugadorValido(numJugador) || conversorPosiciones[numJugador - 1] < 0) {
			return;
		}
		// The markers' parent is looked up by name on first use; its children are indexed by
		// screen spot.
		if (padreVote == null) {
			padreVote = GameObject.Find("VoteOponents");
		}
		padreVote.transform.GetChild(conversorPosiciones[numJugador - 1]).gameObject.SetActive(true);
		jugadoresVotosForze[numJugador - 1] = true;
		// Every client that sees the last vote closes the room and sends SendForzeReady, so it may
		// arrive several times.
		if (TodosQuierenEmpezar() && !preIniciado) {
			PhotonNetwork.room.open = false;
			photonView.RPC("SendForzeReady", PhotonTargets.All);
		}
	}

	/// <summary>
	/// Everyone voted: those who did not vote are out, and the round starts. A player whose data
	/// is not set yet looks for another room instead.
	/// </summary>
	[RPC]
	public void SendForzeReady () {
		if (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty) {
			StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());
			return;
		}
		// Only the first SendForzeReady is acted on.
		if (enviadoForzeReadyCentinela) {
			return;
		}
		enviadoForzeReadyCentinela = true;
		botonTestMode.SetActive(false);
		for (int i = 0; i < MAXPLAYERS; i++) {
			// Non-voters are marked out with time -1 so they rank behind the players.
			if (!jugadoresVotosForze[i]) {
				jugadoresTiempoFinal[i] = -1f;
				jugadoresVivos[i] = false;
			}
		}
		padreVote.SetActive(false);
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
	}

	private IEnumerator MostrarBotonTrasVotarMasUsuarios () {
		// Waits until a second player is in, or until the room is gone.
		while (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < 2) {
			yield return 0;
		}
		if (!preIniciado && !testMode) {
			GamePlayGui.instance.botonVotaEmpezar.SetActive(true);
		}
	}
}
