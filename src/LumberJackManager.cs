/*
 * Runs one networked lumberjack round over Photon. Each client waits its turn, claims the lowest
 * free position number 1..4 and broadcasts its profile with SendReady. Every client maps that
 * position to an on-screen slot, spawns the character, and starts the match once all four are
 * ready or everyone votes. During play, Update runs one step at a time through MovimientoHacha,
 * and PulsoBotonHacha judges the needle against the step's range. Deaths, heartbeats and votes
 * travel as RPCs that update shared per-player arrays indexed by position minus one, which decide
 * final places and the winner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Lumberjack minigame: a needle sweeps a meter 0..100 and back in secuenciaMovimientosVelocidad
/// seconds; the axe button must be pressed while it is inside the step's "ini_fin" range and
/// before the step's time out, or the player dies. The master client sends the sequence.
/// </summary>
public class LumberJackManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Seconds between the heartbeats this client sends with SendConnected.
	/// </summary>
	public const float ENVIARCONECTADO = 1.5f;
	/// <summary>
	/// A rival not heard from for more than this many seconds after the start is declared dead by
	/// this client.
	/// </summary>
	public const float LIMITCHECKCONECTED = 3.5f;
	public const int MAXPLAYERS = 4;

	public static LumberJackManager instance;

	public GameObject[] prefabsCorona;
	public GameObject coronaAsignada;
	public GameObject[] efectosConectarse;
	public GameObject[] waitinOpponents;
	public GameObject[] efectoCortar;
	public Animation[] troncos;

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

	public bool iniciado;
	public bool preIniciado;
	public bool finalizada;
	public bool muerto;
	public bool testMode;
	public float tiempoInicio;
	public float tiempoFinal;
	public int bonusExtraMoneda;
	public int tuPosicionFinal = 1;
	public int numJugadorGanador = 1;
	public int contadorVivos;

	public GameObject jugadorPrefab;
	public GameObject[] jugadores;
	public GameObject[] jugadoresPosiciones;
	/// <summary>
	/// Maps position number minus one to the on-screen slot 0..3 holding that player; -1 until
	/// SendReady assigns one.
	/// </summary>
	public int[] conversorPosiciones;
	/// <summary>
	/// Seconds each player lasted. 99999 means still alive and -1 means an empty or removed place,
	/// so both sort correctly when SendMuerte counts who lasted longer.
	/// </summary>
	public float[] jugadoresTiempoFinal;
	public float[] jugadoresTiempoConectado;
	public bool[] jugadoresReady;
	public bool[] jugadoresVivos;
	public bool[] jugadoresVotosForze = new bool[MAXPLAYERS];
	public int[] experienciaUsuarios = new int[MAXPLAYERS];
	public int[] rankPointsUsuarios = new int[MAXPLAYERS];
	public ArrayList jugadoresReportados = new ArrayList();

	public GameObject guiBotones;
	// The needle and the range share a parent with the meter's ends (values 0 and 100).
	public Transform aguja;
	public Transform zonaAcierto;
	public Transform inicioMedidor;
	public Transform finMedidor;
	public TutorialLumberJack tutoLumber;
	public GameObject botonTestMode;
	public GameObject textoTestModeReady;

	private float ultimoCheckeoConectados;
	private bool eventoApplicationPaused;
	private bool fastCheckIn;
	private bool voteStart;
	private GameObject padreVote;
	private bool enviadoForzeReadyCentinela;
	private int jugadorMasValiosoActual = 1;
	private int contadorUsuariosRecibidos = 1;
	/// <summary>
	/// Key is a position number 1..4, value the Photon player ID holding it, or -1 when free.
	/// </summary>
	private Dictionary<int, int> playersPositionId = new Dictionary<int, int>();
	/// <summary>
	/// Key is an on-screen slot 0..3, value the position number shown there, or -1 when the slot is
	/// free.
	/// </summary>
	private Dictionary<int, int> indiceConversionPosicionesLibres = new Dictionary<int, int>();
	/// <summary>
	/// Profile sent with SendReady: position, nick cut to 10 characters, clothing config, Photon
	/// ID, ranking or "-1", level and experience, in that order.
	/// </summary>
	private string[] misDatosConfiguracion = new string[7];

	private bool realizandoMovimiento;
	private bool pulsado;
	private bool acertado;
	private float tiempoPaso;
	private float velocidad = 1f;
	private int zonaIni;
	private int zonaFin;

	void Awake () {
		Instantiate(prefabAudioManager);
		instance = this;
		GanarGui.tuPosicionFinal = 0;
		GanarGui.empate = false;
		GanarGui.testMode = false;
		GanarGui.retoMode = 0;

		jugadores = new GameObject[MAXPLAYERS];
		jugadoresReady = new bool[MAXPLAYERS];
		jugadoresVivos = new bool[MAXPLAYERS];
		jugadoresTiempoConectado = new float[MAXPLAYERS];
		jugadoresTiempoFinal = new float[MAXPLAYERS];
		conversorPosiciones = new int[MAXPLAYERS];
		for (int i = 0; i < MAXPLAYERS; i++) {
			jugadoresVivos[i] = true;
			// Starting at 99999 makes a player still alive count as lasting longer than anyone who
			// dies.
			jugadoresTiempoFinal[i] = 99999;
			conversorPosiciones[i] = -1;
			jugadoresTiempoConectado[i] = Time.time;
			playersPositionId.Add(i + 1, -1);
			indiceConversionPosicionesLibres.Add(i, -1);
			rankPointsUsuarios[i] = -1;
		}

		if (GameConfig.GetTutorialHecho(TF.LUMBERJACK)) {
			StartCoroutine(MostrarBotonTestMode());
		} else {
			tutoLumber.enabled = true;
			// Destroy only takes effect after the current frame's update, so the loop below can
			// still activate these objects this frame.
			for (int i = 0; i < MAXPLAYERS; i++)
				Destroy(waitinOpponents[i]);
		}

		for (int i = 0; i < MAXPLAYERS; i++) {
			waitinOpponents[i].SetActive(true);
			// The child particle is enabled one frame later; if the tutorial destroyed its parent
			// meanwhile, the null check skips it.
			StartCoroutine(PostActivarParticulaWait(waitinOpponents[i].transform.GetChild(0).gameObject));
		}
	}

	IEnumerator PostActivarParticulaWait (GameObject go) {
		yield return 0;
		if (go != null)
			go.SetActive(true);
	}

	void Start () {
		GamePlayGui.instance.numMiniJuego = (int)Game.LumberJack;
		if (!GameConfig.GetTutorialHecho(TF.LUMBERJACK))
			GamePlayGui.instance.tutorialActivado = true;
		GamePlayGui.instance.nombreMinijuego = "LumberJack";
		NetworkManager.numJugadorRoom = 0;
		PhotonNetwork.isMessageQueueRunning = true;

		AudioManager.instance.PlayUpComparerLoop(1, true, themeIni, 1);
		GamePlayGui.instance.themeAudio = themeAudio;
		GamePlayGui.instance.themeGanar = themeGanar;
		GamePlayGui.instance.themePerder = themePerder;
		GamePlayGui.instance.themeIni = themeIni;
		GamePlayGui.instance.themePerderMedio = themePerderMedio;

		// AllBuffered keeps the RPC in the room so players who join later receive the same
		// sequence as everyone else.
		if (PhotonNetwork.isMasterClient) {
			photonView.RPC("SendSecuencia", PhotonTargets.AllBuffered, new object[] {
				LumberJackGeneracion.instance.GenerarSecuencia(),
				LumberJackGeneracion.instance.secuenciaMovimientosVelocidad,
				LumberJackGeneracion.instance.GenerarSecuenciaTimeOut() });
		}

		StartCoroutine(ConfigurandoDatosNET());
	}

	IEnumerator MostrarBotonTestMode () {
		yield return new WaitForSeconds(6);
		// After six seconds the training button is hidden if the match started, the game is ranked
		// or the room is full; otherwise the vote button appears once a second player is in.
		if (testMode || iniciado || PhotonNetwork.room == null || GamePlayGui.instance.isRankedGame || PhotonNetwork.room.playerCount == MAXPLAYERS) {
			botonTestMode.SetActive(false);
			GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
			yield break;
		}
		botonTestMode.SetActive(true);
		while (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < 2)
			yield return 0;
		if (!preIniciado && !testMode)
			GamePlayGui.instance.botonVotaEmpezar.SetActive(true);
	}

	public void TestMode () {
		botonTestMode.SetActive(false);
		if (testMode || iniciado || PhotonNetwork.room == null || PhotonNetwork.room.playerCount == MAXPLAYERS || !PhotonNetwork.connected) {
			GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
			return;
		}
		for (int i = 0; i < MAXPLAYERS; i++)
			jugadoresVotosForze[i] = false;
		testMode = true;
		GanarGui.testMode = true;
		// Leaving the room is asynchronous; CrearPrivada polls until the room is gone before
		// creating the private one.
		PhotonNetwork.LeaveRoom();
		StartCoroutine(CrearPrivada());
	}

	IEnumerator CrearPrivada () {
		textoTestModeReady.SetActive(true);
		yield return new WaitForSeconds(2);
		while (PhotonNetwork.room != null)
			yield return new WaitForSeconds(0.1f);
		textoTestModeReady.SetActive(false);
		yield return StartCoroutine(NetworkMiniGamePlay.instance.CheckConexion());
		NetworkManager.CreatePrivateTestRoom();
		GamePlayGui.instance.PartidaPrivada();
		// With every vote flag cleared, ForzarReady removes all other places, so the private match
		// starts with only this player.
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
	}

	/// <summary>
	/// Starts the match now (tutorial, training, vote): players that did not vote are removed.
	/// </summary>
	public IEnumerator ForzarReady (int numJugador) {
		preIniciado = true;
		if (padreVote != null)
			padreVote.SetActive(false);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
		// The markers may already be gone, destroyed by Awake in the tutorial or by an earlier
		// call.
		if (waitinOpponents[0] != null) {
			for (int i = 0; i < MAXPLAYERS; i++)
				Destroy(waitinOpponents[i]);
		}

		for (int i = 0; i < MAXPLAYERS; i++) {
			// Every place except this client's own that has not voted is emptied, whether or not a
			// player was spawned there.
			if (i + 1 != NetworkManager.numJugadorRoom && !jugadoresVotosForze[i]) {
				if (jugadores[i] != null) {
					GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[i], 0, 0);
					jugadoresReady[i] = false;
					Destroy(jugadores[i].GetComponent<PlayerLumberJack>().sombra);
					Destroy(jugadores[i]);
				}
				jugadoresVivos[i] = false;
				jugadoresTiempoFinal[i] = -1; // an empty place ranks behind the players, as in SendForzeReady
			}
		}

		yield return StartCoroutine(GamePlayGui.instance.StartGame());
		Iniciar();
	}

	private void Iniciar () {
		tiempoInicio = Time.time;
		for (int i = 0; i < MAXPLAYERS; i++) {
			// Heartbeat times are reset so the wait before the start does not count toward
			// LIMITCHECKCONECTED.
			jugadoresTiempoConectado[i] = Time.time;
			if (jugadores[i] != null)
				jugadores[i].GetComponent<PlayerLumberJack>().enabled = true;
		}
		guiBotones.SetActive(true);
		ultimoCheckeoConectados = Time.time;
		iniciado = true;
	}

	IEnumerator ConfigurandoDatosNET () {
		float tiempoEspera = Time.time;
		// contadorUsuariosRecibidos starts at 1 and SendReady raises it, so the loop also ends
		// once every player in the room has been received.
		while (PhotonNetwork.room.playerCount != contadorUsuariosRecibidos) {
			yield return 0;
			// Each player waits its ID / 6 seconds, then takes a slot if every earlier ID still
			// present already has one.
			if (Time.time - tiempoEspera > (PhotonNetwork.player.ID / 6f)) {
				int previos = 0;
				int conPosicion = 0;
				for (int i = 1; i < PhotonNetwork.player.ID; i++) {
					if (PhotonPlayer.Find(i) != null)
						previos++;
					if (indiceConversionPosicionesLibres.ContainsValue(i))
						conPosicion++;
				}
				if (previos == conPosicion)
					break;
			}
			if (PhotonNetwork.room == null) {
				AudioManager.instance.StopAudio(1);
				Application.LoadLevel(0);
				yield break;
			}
		}

		int position = 0;
		// Counting down and overwriting leaves the lowest free position, so with positions 1 and 2
		// taken this player becomes 3.
		for (int i = MAXPLAYERS; i >= 1; i--) {
			if (playersPositionId[i] == -1)
				position = i;
		}
		// No free position means the room is full, so the client leaves and returns to the first
		// scene.
		if (position == 0) {
			if (PhotonNetwork.room != null)
				PhotonNetwork.LeaveRoom();
			AudioManager.instance.StopAudio(1);
			Application.LoadLevel(0);
			yield break;
		}
		playersPositionId[position] = PhotonNetwork.player.ID;
		NetworkManager.numJugadorRoom = position;

		NetworkManager.uniqueRoomId = PhotonNetwork.room.name;
		misDatosConfiguracion[0] = NetworkManager.numJugadorRoom + string.Empty;
		if (GameConfig.GetPriorityNick().Length > 10)
			misDatosConfiguracion[1] = GameConfig.GetPriorityNick().Substring(0, 10);
		else
			misDatosConfiguracion[1] = GameConfig.GetPriorityNick();
		misDatosConfiguracion[2] = PlayerConfig.GetFormatRPCConfig();
		misDatosConfiguracion[3] = PhotonNetwork.player.ID + string.Empty;
		if (GameConfig.posicionRankingMundial == -1)
			misDatosConfiguracion[4] = "-1";
		else
			misDatosConfiguracion[4] = GameConfig.GetRanking();
		misDatosConfiguracion[5] = GameConfig.GetLevel() + string.Empty;
		misDatosConfiguracion[6] = GameConfig.GetExperiencia() + string.Empty;
		PhotonNetwork.player.name = misDatosConfiguracion[1];

		photonView.RPC("SendReady", PhotonTargets.All, misDatosConfiguracion);
	}

	void Update () {
		// Update starts this every frame, but the fastCheckIn flag makes all but one call return
		// at once, giving one check-in about every six seconds.
		StartCoroutine(FastCheckIn());
		if (finalizada)
			return;

		if (realizandoMovimiento && !pulsado)
			aguja.localPosition = Vector3.Lerp(inicioMedidor.localPosition, finMedidor.localPosition, ValorMedidor() / 100f);
		// Started every frame; realizandoMovimiento makes every call but the one running the
		// current step end immediately.
		StartCoroutine(MovimientoHacha());
		CheckDesconectados();
	}

	private IEnumerator FastCheckIn () {
		if (!fastCheckIn) {
			fastCheckIn = true;
			yield return new WaitForSeconds(6);
			StartCoroutine(WebServices.FastCheckin(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
			fastCheckIn = false;
		}
	}

	/// <summary>
	/// Needle value 0..100: it goes up and back down once every velocidad seconds from the step's
	/// start.
	/// </summary>
	private float ValorMedidor () {
		// Worked example: with velocidad 2, after 0.5 s t is 0.25 and the value is 50; after 1 s t
		// is 0.5, giving 100; after 1.5 s t is 0.75, giving (1 - 0.75) * 200 = 50 on the way back.
		float t = (Time.time - tiempoPaso) / velocidad % 1f;
		return (t < 0.5f ? t : 1f - t) * 200f;
	}

	/// <summary>
	/// One step: shows the step's range, waits for the press or the time out and judges it. In the
	/// tutorial there is no time out and a miss is not a death.
	/// </summary>
	private IEnumerator MovimientoHacha () {
		if (realizandoMovimiento || !iniciado || finalizada || muerto)
			yield break;
		realizandoMovimiento = true;

		// After the index reaches SECUENCIAMAX it continues from step 70, so the later steps
		// repeat for as long as the round lasts.
		if (LumberJackGeneracion.instance.indiceSecuencia == LumberJackGeneracion.SECUENCIAMAX)
			LumberJackGeneracion.instance.indiceSecuencia = 70;
		int indice = LumberJackGeneracion.instance.indiceSecuencia;
		string[] rango = LumberJackGeneracion.instance.secuenciaMovimientos[indice].Split('_');
		zonaIni = int.Parse(rango[0]);
		zonaFin = int.Parse(rango[1]);
		velocidad = LumberJackGeneracion.instance.secuenciaMovimientosVelocidad[indice];
		// The range is centred between its two ends and scaled to their share of the meter; for
		// 30_50 it sits at 40% of the way and is 20% of the meter wide.
		zonaAcierto.localPosition = Vector3.Lerp(inicioMedidor.localPosition, finMedidor.localPosition, (zonaIni + zonaFin) / 200f);
		zonaAcierto.localScale = new Vector3((finMedidor.localPosition.x - inicioMedidor.localPosition.x) * (zonaFin - zonaIni) / 100f, zonaAcierto.localScale.y, zonaAcierto.localScale.z);

		bool tutorial = !GameConfig.GetTutorialHecho(TF.LUMBERJACK);
		pulsado = false;
		acertado = false;
		tiempoPaso = Time.time;
		// In the tutorial a miss does not set pulsado, so this loop only ends on a hit; otherwise
		// it ends on any press or when the step times out.
		while (!pulsado && (tutorial || Time.time - tiempoPaso < LumberJackGeneracion.instance.secuenciaMovimientosTimeOut[indice]))
			yield return 0;

		if (finalizada || muerto)
			yield break;
		// Reached by a press outside the range or by the time out with no press, since acertado
		// stays false in both cases.
		if (!acertado) {
			NotificarMorir();
			yield break;
		}

		if (tutorial) {
			tutoLumber.MovimientoRealizadoTuto();
			if (tutoLumber.TerminamosTutoLumber())
				StartCoroutine(tutoLumber.AhoraTuSolo());
		}
		LumberJackGeneracion.instance.indiceSecuencia++;
		// The short pause keeps the next step from starting on the same frame as the cut.
		yield return new WaitForSeconds(0.3f);
		realizandoMovimiento = false;
	}

	public void PulsoBotonHacha () {
		if (!realizandoMovimiento || pulsado)
			return;
		float valor = ValorMedidor();
		// Both ends of the range count as hits, so with range 30_50 a value of exactly 50 cuts.
		acertado = valor >= zonaIni && valor <= zonaFin;
		// In the tutorial a miss only lets the needle go on.
		if (!acertado && !GameConfig.GetTutorialHecho(TF.LUMBERJACK))
			return;
		pulsado = true;
		// Only a hit is broadcast; a miss outside the tutorial just sets pulsado, letting
		// MovimientoHacha call NotificarMorir.
		if (acertado)
			photonView.RPC("SendCortar", PhotonTargets.All, NetworkManager.numJugadorRoom);
	}

	private void CheckDesconectados () {
		if (testMode || Time.time - ultimoCheckeoConectados <= ENVIARCONECTADO)
			return;
		ultimoCheckeoConectados = Time.time;
		if (PhotonNetwork.room != null)
			photonView.RPC("SendConnected", PhotonTargets.All, NetworkManager.numJugadorRoom);
		if (iniciado) {
			for (int i = 0; i < MAXPLAYERS; i++) {
				// The death is applied locally only, with place 0 and time 0, and SendMuerte's
				// jugadoresReportados check stops it being applied twice.
				if (i != NetworkManager.numJugadorRoom - 1 && jugadoresVivos[i] && Time.time - jugadoresTiempoConectado[i] > LIMITCHECKCONECTED)
					SendMuerte(i + 1, 0, 0);
			}
		}
	}

	/// <summary>
	/// Called after every SendReady; it returns until all four places are ready, so this path only
	/// starts a full room.
	/// </summary>
	IEnumerator CheckAllReady () {
		GamePlayGui.instance.PreStartGame(MAXPLAYERS);
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (!jugadoresReady[i])
				yield break;
		}

		preIniciado = true;
		botonTestMode.SetActive(false);
		if (padreVote != null)
			padreVote.SetActive(false);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
		if (GamePlayGui.instance.isRankedGame)
			StartCoroutine(WebServices.ReportGameRanking(2, NetworkManager.uniqueRoomId, Application.loadedLevel + string.Empty, "1", 0, GameConfig.GetIdUsuario()));
		// The room is closed so no one can join the match once it has started.
		if (PhotonNetwork.room != null && PhotonNetwork.room.open)
			PhotonNetwork.room.open = false;

		yield return StartCoroutine(GamePlayGui.instance.StartGame());
		Iniciar();
		Destroy(waitinOpponents[0].transform.parent.gameObject);
	}

	private bool CheckVivos () {
		contadorVivos = 0;
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (jugadoresVivos[i]) {
				contadorVivos++;
				// The last living index wins the overwrite, so when exactly one player is alive
				// numJugadorGanador names that player.
				numJugadorGanador = i + 1;
			}
		}
		return contadorVivos > 1;
	}

	private void InstanciarPlayerLocal (int numJugador, string[] datosVestimenta) {
		jugadores[numJugador - 1] = Instantiate(jugadorPrefab, jugadoresPosiciones[conversorPosiciones[numJugador - 1]].transform.position, jugadorPrefab.transform.rotation) as GameObject;
		if (waitinOpponents[conversorPosiciones[numJugador - 1]] != null)
			waitinOpponents[conversorPosiciones[numJugador - 1]].SetActive(false);

		bool propio = numJugador == NetworkManager.numJugadorRoom;
		// Your own character takes its gender from the local config; others use field 8 of the
		// received clothing data, where "1" selects the male model.
		jugadores[numJugador - 1].GetComponent<PlayerLumberJack>().ConfigGeneral(propio, numJugador, propio ? PlayerConfig.GetChico() : datosVestimenta[8] == "1");
		jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, (int)Game.LumberJack, propio ? null : datosVestimenta);
		StartCoroutine(EfectoConectarse(conversorPosiciones[numJugador - 1]));
	}

	IEnumerator EfectoConectarse (int num) {
		// Before this client has a position, the arrival effect and sound are skipped.
		if (NetworkManager.numJugadorRoom == 0)
			yield break;
		AudioManager.instance.PlayOneShot(efectos[0]);
		efectosConectarse[num].SetActive(true);
		yield return new WaitForSeconds(1f);
		efectosConectarse[num].SetActive(false);
	}

	/// <summary>
	/// The player with most rank points (then experience), from level 5 on, wears the crown.
	/// </summary>
	private int JugadorMasValioso () {
		int indice = 0;
		for (int i = 1; i < MAXPLAYERS; i++) {
			// Rank points decide first and experience breaks ties; a full tie keeps the lower
			// number, and empty places have rank -1.
			if (rankPointsUsuarios[i] > rankPointsUsuarios[indice] || (rankPointsUsuarios[i] == rankPointsUsuarios[indice] && experienciaUsuarios[i] > experienciaUsuarios[indice]))
				indice = i;
		}
		return indice + 1;
	}

	private void AsignarCopa (int numJugador) {
		// Only a player with at least the level-5 experience who is also the current top player
		// gets the crown; the previous holder loses it first.
		if (BalanceoJuego.GetExpParaNivel5() > experienciaUsuarios[numJugador - 1] || JugadorMasValioso() != numJugador)
			return;
		if (coronaAsignada != null && jugadores[jugadorMasValiosoActual - 1] != null)
			jugadores[jugadorMasValiosoActual - 1].GetComponent<PlayerLumberJack>().QuitarCorona();
		jugadorMasValiosoActual = numJugador;
		if (jugadores[numJugador - 1] != null)
			jugadores[numJugador - 1].GetComponent<PlayerLumberJack>().AsignarCorona();
	}

	public void AsignarPosicion () {
		int vivos = 0;
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (jugadoresVivos[i])
				vivos++;
		}
		// Your place is the number of living players counting yourself, before your own death is
		// applied; with three alive you finish third.
		tuPosicionFinal = vivos;
		GanarGui.tuPosicionFinal = tuPosicionFinal;
	}

	public void NotificarMorir () {
		AsignarPosicion();
		tiempoFinal = Time.time - tiempoInicio;
		guiBotones.SetActive(false);
		// The RPC also runs on this client, where SendMuerte sets muerto and may show the end
		// menu.
		photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom, tuPosicionFinal, tiempoFinal);
	}

	private static bool NumJugadorValido (int numJugador) {
		return numJugador >= 1 && numJugador <= MAXPLAYERS;
	}

	[RPC]
	void SendSecuencia (string[] secuencia, float[] secuenciaVelocidad, float[] secuenciaTimeOut) {
		if (secuencia == null)
			return;
		LumberJackGeneracion.instance.secuenciaMovimientos = secuencia;
		LumberJackGeneracion.instance.secuenciaMovimientosVelocidad = secuenciaVelocidad;
		LumberJackGeneracion.instance.secuenciaMovimientosTimeOut = secuenciaTimeOut;
	}

	[RPC]
	void SendReady (string[] datos) {
		if (datos == null || datos.Length < misDatosConfiguracion.Length)
			return;
		int numJugador;
		if (!int.TryParse(datos[0], out numJugador) || !NumJugadorValido(numJugador))
			return;
		experienciaUsuarios[numJugador - 1] = int.Parse(datos[6]);
		rankPointsUsuarios[numJugador - 1] = int.Parse(datos[4]);
		// Rank and experience are refreshed even for a repeated message, but a position that
		// already has a slot is not placed or spawned twice.
		if (indiceConversionPosicionesLibres.ContainsValue(numJugador))
			return;
		jugadoresVivos[numJugador - 1] = true;
		contadorUsuariosRecibidos++;

		// Your own player always takes slot 0; the others take the first free slot of 1..3.
		if (numJugador == NetworkManager.numJugadorRoom) {
			indiceConversionPosicionesLibres[0] = numJugador;
			conversorPosiciones[numJugador - 1] = 0;
		} else {
			playersPositionId[numJugador] = int.Parse(datos[3]);
			for (int i = 1; i < MAXPLAYERS; i++) {
				if (indiceConversionPosicionesLibres[i] == -1) {
					indiceConversionPosicionesLibres[i] = numJugador;
					conversorPosiciones[numJugador - 1] = i;
					break;
				}
			}
		}

		GamePlayGui.instance.SetNick(datos[1], conversorPosiciones[numJugador - 1], int.Parse(datos[4]), int.Parse(datos[5]));
		jugadoresReady[numJugador - 1] = true;
		InstanciarPlayerLocal(numJugador, datos[2].Split('_'));
		AsignarCopa(numJugador);
		// CheckAllReady returns early unless all four places are ready.
		StartCoroutine(CheckAllReady());
	}

	[RPC]
	public void SendCortar (int numJugador) {
		if (!NumJugadorValido(numJugador) || jugadores[numJugador - 1] == null)
			return;
		StartCoroutine(jugadores[numJugador - 1].GetComponent<PlayerLumberJack>().Acierto());
	}

	[RPC]
	public void SendMuerte (int numJugador, int posicion, float tiempoVivo) {
		// Each death counts once per client, and deaths that arrive after this client paused are
		// ignored.
		if (!NumJugadorValido(numJugador) || jugadoresReportados.Contains(numJugador) || eventoApplicationPaused)
			return;
		jugadoresReportados.Add(numJugador);
		jugadoresTiempoFinal[numJugador - 1] = tiempoVivo;
		if (numJugador == NetworkManager.numJugadorRoom)
			muerto = true;
		// A death for a place with no character still records the time, so it affects ranking but
		// not the alive flags or the winner check.
		if (jugadores[numJugador - 1] == null)
			return;

		// Your place is one plus the players that lasted longer than you.
		if (muerto && !GamePlayGui.instance.mostradoMenuGanar) {
			int contadorPosicion = 1;
			// Living players hold 99999 and removed places -1; dying at 20 s with one player gone
			// at 10 s and two alive gives 1 + 2 = third place.
			foreach (float tiempo in jugadoresTiempoFinal) {
				if (tiempo > tiempoFinal)
					contadorPosicion++;
			}
			tuPosicionFinal = contadorPosicion;
			GanarGui.tuPosicionFinal = tuPosicionFinal;
		}

		jugadores[numJugador - 1].GetComponent<PlayerLumberJack>().Morir();
		jugadoresVivos[numJugador - 1] = false;

		// When at most one player remains the round ends; the end menu is shown here only if this
		// client is the one who just died or is still alive.
		if (!CheckVivos()) {
			guiBotones.SetActive(false);
			finalizada = true;
			if (!GamePlayGui.instance.mostradoMenuGanar && (numJugador == NetworkManager.numJugadorRoom || !muerto))
				StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, false, bonusExtraMoneda, false));
			if (!testMode)
				jugadores[numJugadorGanador - 1].GetComponent<PlayerLumberJack>().Ganar();
		} else if (numJugador == NetworkManager.numJugadorRoom && !GamePlayGui.instance.mostradoMenuGanar) {
			// Your own death with others still alive shows the end menu right away; the second
			// argument is true unless exactly one player is left.
			StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, contadorVivos != 1, bonusExtraMoneda, false));
		}
	}

	[RPC]
	public void SendConnected (int numJugador) {
		if (NumJugadorValido(numJugador))
			jugadoresTiempoConectado[numJugador - 1] = Time.time;
	}

	public void VoteStart () {
		voteStart = true;
		// The flag makes OnPhotonPlayerConnected repeat this vote to players who arrive later.
		photonView.RPC("SendVoto", PhotonTargets.All, NetworkManager.numJugadorRoom);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
	}

	private bool TodosQuierenEmpezar () {
		int jugadoresDentro = 0;
		int contador = 0;
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (playersPositionId[i + 1] != -1)
				jugadoresDentro++;
			if (jugadoresVotosForze[i])
				contador++;
		}
		// Starts only when every taken position is in the room, all of them voted and there are at
		// least two players; the vote count includes flags left by players who have gone.
		return PhotonNetwork.room != null && jugadoresDentro == PhotonNetwork.room.playerCount && jugadoresDentro == contador && PhotonNetwork.room.playerCount > 1;
	}

	[RPC]
	public void SendVoto (int numJugador) {
		if (!NumJugadorValido(numJugador) || conversorPosiciones[numJugador - 1] < 0)
			return;
		if (padreVote == null)
			padreVote = GameObject.Find("VoteOponents");
		padreVote.transform.GetChild(conversorPosiciones[numJugador - 1]).gameObject.SetActive(true);
		jugadoresVotosForze[numJugador - 1] = true;
		// Whichever client first sees a full vote closes the room and tells everyone to start;
		// enviadoForzeReadyCentinela makes any extra start requests do nothing.
		if (TodosQuierenEmpezar() && !preIniciado) {
			PhotonNetwork.room.open = false;
			photonView.RPC("SendForzeReady", PhotonTargets.All);
		}
	}

	[RPC]
	public void SendForzeReady () {
		// A player that has no slot yet cannot join the started match, so it looks for another.
		if (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty) {
			StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());
			return;
		}
		if (enviadoForzeReadyCentinela)
			return;
		enviadoForzeReadyCentinela = true;
		botonTestMode.SetActive(false);
		for (int i = 0; i < MAXPLAYERS; i++) {
			if (!jugadoresVotosForze[i]) {
				jugadoresTiempoFinal[i] = -1;
				jugadoresVivos[i] = false;
			}
		}
		// Non-voters are marked dead with time -1 here, then removed from the scene by
		// ForzarReady.
		padreVote.SetActive(false);
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
	}

	void OnPhotonPlayerConnected (PhotonPlayer newPlayer) {
		StartCoroutine(AwaitToDatos(newPlayer));
		// The profile waits until this client has its position, and an earlier vote is repeated so
		// the newcomer sees it.
		if (voteStart)
			photonView.RPC("SendVoto", newPlayer, NetworkManager.numJugadorRoom);
	}

	private IEnumerator AwaitToDatos (PhotonPlayer newPlayer) {
		while (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty)
			yield return 0;
		photonView.RPC("SendReady", newPlayer, misDatosConfiguracion);
	}

	void OnPhotonPlayerDisconnected (PhotonPlayer outPlayer) {
		int numPosiFound = 0;
		for (int i = 1; i <= MAXPLAYERS; i++) {
			if (playersPositionId[i] == outPlayer.ID)
				numPosiFound = i;
		}
		// Unknown players, players already dead and disconnections after the end are ignored.
		if (numPosiFound == 0 || !jugadoresVivos[numPosiFound - 1] || finalizada)
			return;

		// Once the start is under way, a leaver counts as a death with time -1, ranking behind
		// every player who took part.
		if (preIniciado) {
			jugadoresVivos[numPosiFound - 1] = false;
			jugadoresTiempoFinal[numPosiFound - 1] = -1;
			SendMuerte(numPosiFound, 0, 0);
			return;
		}

		// Before the start the slot is freed for a new player.
		int slot = conversorPosiciones[numPosiFound - 1];
		playersPositionId[numPosiFound] = -1;
		indiceConversionPosicionesLibres[slot] = -1;
		waitinOpponents[slot].SetActive(true);
		GamePlayGui.instance.SetNick(string.Empty, slot, 0, 0);
		jugadoresReady[numPosiFound - 1] = false;
		jugadoresVivos[numPosiFound - 1] = false;
		jugadoresTiempoFinal[numPosiFound - 1] = -1;
		jugadoresVotosForze[numPosiFound - 1] = false;
		if (padreVote != null)
			padreVote.transform.GetChild(slot).gameObject.SetActive(false);
		// Counting the vote again lets the remaining players start if everyone left has already
		// voted.
		if (voteStart)
			SendVoto(NetworkManager.numJugadorRoom);

		Destroy(jugadores[numPosiFound - 1].GetComponent<PlayerLumberJack>().sombra);
		Destroy(jugadores[numPosiFound - 1]);
		rankPointsUsuarios[numPosiFound - 1] = -1;
		experienciaUsuarios[numPosiFound - 1] = 0;
		// If the leaver wore the crown it is destroyed and given to the best remaining player, if
		// they qualify.
		if (jugadorMasValiosoActual == numPosiFound) {
			Destroy(coronaAsignada);
			coronaAsignada = null;
			AsignarCopa(JugadorMasValioso());
		}
	}

	void OnConnectionFail (DisconnectCause cause) {
		Desconectar();
	}

	public void OnDisconnectedFromPhoton () {
		if (PhotonNetwork.room != null)
			PhotonNetwork.LeaveRoom();
		Desconectar();
	}

	private void Desconectar () {
		// The finalizada guard means the disconnect screen is shown once even when several
		// disconnect events arrive.
		if (finalizada)
			return;
		muerto = true;
		finalizada = true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	void OnApplicationPause (bool pausa) {
		if (finalizada || !pausa)
			return;
		// Setting this first makes SendMuerte ignore any death that arrives afterwards, including
		// echoes of this client's own.
		eventoApplicationPaused = true;
		botonTestMode.SetActive(false);
		if (PhotonNetwork.room != null) {
			if (preIniciado || iniciado) {
				AsignarPosicion();
				tiempoFinal = Time.time - tiempoInicio;
				// The death goes to the other players only; this client ends through Desconectar
				// instead.
				photonView.RPC("SendMuerte", PhotonTargets.Others, NetworkManager.numJugadorRoom, tuPosicionFinal, tiempoFinal);
			}
			PhotonNetwork.LeaveRoom();
		}
		Desconectar();
	}

	void OnApplicationQuit () {
		if (iniciado && PhotonNetwork.room != null) {
			// The death is sent before leaving so the others can rank this player.
			NotificarMorir();
			PhotonNetwork.LeaveRoom();
		}
		if (PhotonNetwork.connected)
			PhotonNetwork.Disconnect();
	}
}
