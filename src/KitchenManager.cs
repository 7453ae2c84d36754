/*
 * Drives the kitchen match on each client. Places are claimed and announced through SendReady, and
 * the match starts when four players are ready, when everyone votes, or when a private test room
 * is made. The master's buffered SendSecuencia gives every client the same orders and time-outs.
 * During play, Update runs one Ronda at a time, the plates call back through AddFrutaPulsada and
 * AddFailFruta, and each fruit and death is broadcast by RPC. Per-place arrays are indexed by
 * place minus one, and slot 0 on screen is always the local player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Kitchen minigame: each round is an order of fruits ("7_0_11") that every player cooks on his
/// own by tapping, fruit after fruit, the plate holding the next one before the round's time-out.
/// A wrong plate or running out of time kills; the last cook standing wins.
/// </summary>
public class KitchenManager : Photon.MonoBehaviour
{
	/// <summary>
	/// Heartbeat period and silence limit in seconds: after the start, a place not heard from for
	/// more than 3.5 s is killed locally.
	/// </summary>
	public const float ENVIARCONECTADO = 1.5f;
	public const float LIMITCHECKCONECTED = 3.5f;
	public const int MAXPLAYERS = 4;

	public static KitchenManager instance;
	public UIRoot uiRoot;

	public GameObject[] prefabsCorona;
	public GameObject coronaAsignada;
	public GameObject[] efectosConectarse;
	public GameObject[] waitinOpponents;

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

	// Indexed by the player's slot (conversorPosiciones); the fruit arrays by fruit 0..11.
	public GameObject[] efectoDejarCaerComida;
	public GameObject[] efectoMorir;
	public GameObject[] frutasPlayer1;
	public GameObject[] frutasPlayer2;
	public GameObject[] frutasPlayer3;
	public GameObject[] frutasPlayer4;

	// The plates to tap (up to 4) and the order shown as sprites (up to 9 fruits).
	public BotonPlatoKitchen[] platos;
	public UISprite[] comanda;

	// The fruits of the current round and the one to tap next.
	public int[] botonesSecuencia;
	/// <summary>
	/// Index into botonesSecuencia of the fruit to tap next; the order is complete when it equals
	/// botonesSecuencia.Length.
	/// </summary>
	public int indiceSecuenciaSecuencia;
	private int numPlatos;
	private bool realizandoRonda;
	public int numeroJugadorObjetivoBorrador;

	public bool iniciado;
	public bool preIniciado;
	public bool finalizada;
	public bool muerto;
	public bool testMode;
	public bool pausar;
	private float tiempoInicioPausa;
	public float tiempoInicio;
	public float tiempoFinal;
	private bool fastCheckIn;
	private bool eventoApplicationPaused;

	public GameObject jugadorPrefab;
	public GameObject[] jugadores;
	public GameObject[] jugadoresPosiciones;
	/// <summary>
	/// Maps place minus one to an on-screen slot 0..3, or -1 while the place is not shown.
	/// </summary>
	public int[] conversorPosiciones;
	public string[] jugadoresNicks;
	/// <summary>
	/// Survival time per place. It starts at 99999 while playing and is set to -1 for dropped
	/// places, so SendMuerte ranks living players ahead and empty places behind.
	/// </summary>
	public float[] jugadoresTiempoFinal;
	public float[] jugadoresTiempoConectado;
	public float ultimoCheckeoConectados;
	public bool[] jugadoresReady;
	public bool[] jugadoresVivos;
	/// <summary>
	/// Places whose death has already been handled, so reports arriving from several paths count
	/// only once.
	/// </summary>
	public ArrayList jugadoresReportados = new ArrayList();

	private int jugadorMasValiosoActual = 1;
	/// <summary>
	/// playersPositionId maps place 1..4 to the Photon ID holding it.
	/// indiceConversionPosicionesLibres maps slot 0..3 to the place shown there. Both use -1 for
	/// free.
	/// </summary>
	private Dictionary<int, int> playersPositionId = new Dictionary<int, int>();
	private Dictionary<int, int> indiceConversionPosicionesLibres = new Dictionary<int, int>();
	public int[] experienciaUsuarios = new int[MAXPLAYERS];
	/// <summary>
	/// Rank -1 marks an empty or unranked place for JugadorMasValioso.
	/// </summary>
	public int[] rankPointsUsuarios = new int[MAXPLAYERS];

	public int bonusExtraMoneda;
	public int contadorVivos;
	public int tuPosicionFinal = 1;
	public int numJugadorGanador = 1;

	public GameObject botonTestMode;
	public GameObject textoTestModeReady;
	public bool[] jugadoresVotosForze = new bool[MAXPLAYERS];
	private bool voteStart;
	private GameObject padreVote;
	private bool enviadoForzeReadyCentinela;

	/// <summary>
	/// Ready payload: place, nick (at most 10 characters), clothes, Photon ID, ranking, level and
	/// experience. While entry 0 is empty, it is not built yet.
	/// </summary>
	private string[] misDatosConfiguracion = new string[7];
	/// <summary>
	/// Readys received plus one for the local player, whose own ready is sent only after
	/// ConfigurandoDatosNET stops waiting.
	/// </summary>
	private int contadorUsuariosRecibidos = 1;

	void Awake ()
	{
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
		jugadoresNicks = new string[MAXPLAYERS];
		jugadoresTiempoFinal = new float[MAXPLAYERS];
		conversorPosiciones = new int[MAXPLAYERS];

		for (int i = 0; i < MAXPLAYERS; i++)
		{
			jugadoresVivos[i] = true;
			jugadoresNicks[i] = string.Empty;
			jugadoresTiempoFinal[i] = 99999;
			conversorPosiciones[i] = -1;
			jugadoresTiempoConectado[i] = Time.time;
			playersPositionId.Add(i + 1, -1);
			indiceConversionPosicionesLibres.Add(i, -1);
			rankPointsUsuarios[i] = -1;
		}

		// The tutorial (TutorialKitchen) plays alone: no opponents to wait for.
		if (GameConfig.GetTutorialHecho(TF.KITCHEN))
		{
			StartCoroutine(MostrarBotonTestMode());
		}
		else
		{
			// Destroy takes effect at the end of the frame, so the loop below still reaches these
			// markers, and PostActivarParticulaWait's null check after one frame skips them.
			Destroy(waitinOpponents[0]);
			Destroy(waitinOpponents[1]);
			Destroy(waitinOpponents[2]);
			Destroy(waitinOpponents[3]);
		}

		for (int i = 0; i < MAXPLAYERS; i++)
		{
			waitinOpponents[i].SetActive(true);
			StartCoroutine(PostActivarParticulaWait(waitinOpponents[i].transform.GetChild(0).gameObject));
		}

		// Plates and order sprites stay hidden until the first Ronda shows them.
		StartCoroutine(OcultarPlatos(0));
	}

	IEnumerator PostActivarParticulaWait(GameObject go)
	{
		yield return 0;
		if (go != null)
			go.SetActive(true);
	}

	void Start ()
	{
		GamePlayGui.instance.numMiniJuego = (int)Game.Kitchen;
		if (!GameConfig.GetTutorialHecho(TF.KITCHEN))
			GamePlayGui.instance.tutorialActivado = true;
		GamePlayGui.instance.nombreMinijuego = "Kitchen";
		NetworkManager.numJugadorRoom = 0;
		PhotonNetwork.isMessageQueueRunning = true;

		AudioManager.instance.PlayUpComparerLoop(1, true, themeIni, 1);
		GamePlayGui.instance.themeAudio = themeAudio;
		GamePlayGui.instance.themeGanar = themeGanar;
		GamePlayGui.instance.themePerder = themePerder;
		GamePlayGui.instance.themeIni = themeIni;
		GamePlayGui.instance.themePerderMedio = themePerderMedio;

		if (Screen.height > 640)
			uiRoot.manualHeight = 868;

		// The master client draws the orders and their time-outs so every client plays the same.
		if (PhotonNetwork.isMasterClient)
		{
			// Sent AllBuffered so that clients joining later still receive the same orders.
			photonView.RPC("SendSecuencia", PhotonTargets.AllBuffered, new object[] { KitchenGeneracion.instance.GenerarSecuencia(), KitchenGeneracion.instance.GenerarSecuenciaTimeOut() });
		}

		StartCoroutine(ConfigurandoDatosNET());
	}

	IEnumerator MostrarBotonTestMode()
	{
		// Shows the training button after six seconds, only outside ranked games and only while
		// the room is neither full nor started.
		yield return new WaitForSeconds(6);

		if (PhotonNetwork.room == null || GamePlayGui.instance.isRankedGame)
			yield break;

		if (testMode || iniciado || PhotonNetwork.room.playerCount == MAXPLAYERS)
		{
			botonTestMode.SetActive(false);
			GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
			yield break;
		}

		botonTestMode.SetActive(true);
		StartCoroutine(MostrarBotonTrasVotarMasUsuarios());
	}

	public void TestMode()
	{
		if (testMode || iniciado || PhotonNetwork.room == null || PhotonNetwork.room.playerCount == MAXPLAYERS || !PhotonNetwork.connected)
		{
			botonTestMode.SetActive(false);
			GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
			return;
		}

		// Clearing every vote makes ForzarReady drop all other places, leaving the local player
		// alone in the test room.
		for (int i = 0; i < MAXPLAYERS; i++)
			jugadoresVotosForze[i] = false;
		testMode = true;
		GanarGui.testMode = true;

		PhotonNetwork.LeaveRoom();
		StartCoroutine(CrearPrivada());
		botonTestMode.SetActive(false);
	}

	/// <summary>
	/// Starts without waiting for four players (tutorial, training, everyone voted): players who
	/// did not vote are dropped.
	/// </summary>
	public IEnumerator ForzarReady(int numJugador)
	{
		// Non-voters other than the local player lose their avatar and nick, and each such place
		// is marked dead.
		preIniciado = true;
		if (padreVote != null)
			padreVote.SetActive(false);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
		if (waitinOpponents[0] != null)
		{
			Destroy(waitinOpponents[0]);
			Destroy(waitinOpponents[1]);
			Destroy(waitinOpponents[2]);
			Destroy(waitinOpponents[3]);
		}

		for (int i = 0; i < MAXPLAYERS; i++)
		{
			if (jugadores[i] != null && i != NetworkManager.numJugadorRoom - 1 && !jugadoresVotosForze[i])
			{
				jugadoresNicks[i] = string.Empty;
				GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[i], 0, 0);
				jugadoresReady[i] = false;
				Destroy(jugadores[i].GetComponent<PlayerKitchen>().sombra);
				Destroy(jugadores[i]);
			}
			if (i + 1 != NetworkManager.numJugadorRoom && !jugadoresVotosForze[i]) {
				jugadoresVivos[i] = false;
				jugadoresTiempoFinal[i] = -1; // an empty place ranks behind the players, as in SendForzeReady
			}
		}

		yield return StartCoroutine(IniciarPartida());
	}

	IEnumerator IniciarPartida()
	{
		yield return StartCoroutine(GamePlayGui.instance.StartGame());
		// The clock starts only after StartGame has finished. The heartbeat times are reset so
		// that the time spent there does not exceed LIMITCHECKCONECTED and kill everyone.
		tiempoInicio = Time.time;
		for (int i = 0; i < MAXPLAYERS; i++)
		{
			jugadoresTiempoConectado[i] = Time.time;
			if (jugadores[i] != null)
				jugadores[i].GetComponent<PlayerKitchen>().enabled = true;
		}
		ultimoCheckeoConectados = Time.time;
		iniciado = true;
	}

	IEnumerator CrearPrivada()
	{
		textoTestModeReady.SetActive(true);
		yield return new WaitForSeconds(2);

		// Polls every 0.1 s until LeaveRoom has finished before creating the private room.
		while (PhotonNetwork.room != null)
			yield return new WaitForSeconds(0.1f);
		textoTestModeReady.SetActive(false);

		yield return StartCoroutine(NetworkMiniGamePlay.instance.CheckConexion());
		NetworkManager.CreatePrivateTestRoom();
		GamePlayGui.instance.PartidaPrivada();
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
	}

	/// <summary>
	/// Waits for the readys of the players already in the room, takes the first free slot and
	/// sends this player's data (slot, nick, clothes, Photon id, ranking, level, experience).
	/// </summary>
	IEnumerator ConfigurandoDatosNET()
	{
		float tiempoEspera = Time.time;
		while (PhotonNetwork.room.playerCount != contadorUsuariosRecibidos)
		{
			yield return 0;

			// The fallback wait is Photon ID / 6 seconds, so ID 3 waits 0.5 s. It then stops once
			// the lower Photon IDs still present match the count of those numbers already seen as
			// taken slot values.
			if (Time.time - tiempoEspera > ((PhotonNetwork.player.ID) / 6f))
			{
				int contadorEncontradosPrevios = 0;
				int tienenPosicionAsignada = 0;
				for (int i = 1; i < PhotonNetwork.player.ID; i++)
				{
					if (PhotonPlayer.Find(i) != null)
						contadorEncontradosPrevios++;
					if (indiceConversionPosicionesLibres.ContainsValue(i))
						tienenPosicionAsignada++;
				}
				if (contadorEncontradosPrevios == tienenPosicionAsignada)
					break;
				yield return 0;
			}

			// Losing the room while waiting sends the scene back to level 0.
			if (PhotonNetwork.room == null)
			{
				AudioManager.instance.StopAudio(1);
				Application.LoadLevel(0);
				yield break;
			}
		}

		if (playersPositionId.ContainsValue(-1))
		{
			// Takes the lowest place still at -1; for example, with places 1 and 2 taken, this
			// client becomes place 3.
			int position = 1;
			while (playersPositionId[position] != -1)
				position++;
			playersPositionId[position] = PhotonNetwork.player.ID;
			NetworkManager.numJugadorRoom = position;
		}
		else
		{
			if (PhotonNetwork.room != null)
				PhotonNetwork.LeaveRoom();
			AudioManager.instance.StopAudio(1);
			Application.LoadLevel(0);
		}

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

		// Sent to All, this client included, so the local player's own SendReady puts it in slot
		// 0.
		photonView.RPC("SendReady", PhotonTargets.All, misDatosConfiguracion);
	}

	void Update ()
	{
		// FastCheckIn is started every frame but returns at once while its flag is set, so a
		// check-in goes out at most every six seconds.
		StartCoroutine(FastCheckIn());

		if (finalizada)
			return;

		if (iniciado && !muerto && !realizandoRonda)
			StartCoroutine(Ronda());
		CheckDesconectados();
	}

	private IEnumerator FastCheckIn()
	{
		if (!fastCheckIn)
		{
			fastCheckIn = true;
			yield return new WaitForSeconds(6);
			StartCoroutine(WebServices.FastCheckin(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
			fastCheckIn = false;
		}
	}

	/// <summary>
	/// One order: shows its fruits and the plates for the first one, then waits until every fruit
	/// is in the pot or the round's time-out runs out (death). In the tutorial the first order
	/// waits paused, with no time-out, until it is done.
	/// </summary>
	private IEnumerator Ronda()
	{
		realizandoRonda = true;

		// When the index reaches SECUENCIAMAX it goes back to 70, so later rounds repeat from
		// there.
		if (KitchenGeneracion.instance.indiceSecuencia == KitchenGeneracion.SECUENCIAMAX)
			KitchenGeneracion.instance.indiceSecuencia = 70;
		int indice = KitchenGeneracion.instance.indiceSecuencia;

		string[] frutas = KitchenGeneracion.instance.secuenciaMovimientos[indice].Split('_');
		botonesSecuencia = new int[frutas.Length];
		for (int i = 0; i < frutas.Length; i++)
			botonesSecuencia[i] = int.Parse(frutas[i]);
		// Only the first frutas.Length sprites are shown; for example, "7_0_11" shows
		// kitchen_fruta_7, kitchen_fruta_0 and kitchen_fruta_11, and hides the rest.
		for (int i = 0; i < comanda.Length; i++)
		{
			comanda[i].gameObject.SetActive(i < frutas.Length);
			if (i < frutas.Length)
				comanda[i].spriteName = "kitchen_fruta_" + frutas[i];
		}

		indiceSecuenciaSecuencia = 0;
		numPlatos = KitchenGeneracion.instance.RandomNumPlatosPosibles();
		MostrarPlatos();

		if (pausar)
		{
			GamePlayGui.instance.pausar = true;
			tiempoInicioPausa = Time.time;
			while (pausar)
				yield return 0;
		}

		// The round timer starts after any pause, so paused time never counts against the
		// time-out.
		float inicioRonda = Time.time;
		while (!muerto && !finalizada && indiceSecuenciaSecuencia < botonesSecuencia.Length && Time.time - inicioRonda < KitchenGeneracion.instance.secuenciaMovimientosTimeOut[indice])
			yield return 0;

		// An order left unfinished when the loop ends kills the local player; reaching the
		// time-out is the only way to get here alive.
		if (!muerto && !finalizada && indiceSecuenciaSecuencia < botonesSecuencia.Length)
			NotificarMorir();

		// Waits 1 s between rounds; the index moves on and realizandoRonda is cleared last, so
		// Update starts the next Ronda only after that.
		yield return new WaitForSeconds(1f);
		KitchenGeneracion.instance.indiceSecuencia++;
		realizandoRonda = false;
	}

	/// <summary>
	/// Puts the next fruit on one random plate out of numPlatos and other fruits on the rest.
	/// </summary>
	private void MostrarPlatos()
	{
		int fruta = botonesSecuencia[indiceSecuenciaSecuencia];
		int acierto = KitchenGeneracion.instance.RandomPositionAcierto(numPlatos);
		// Starts with -1 in every entry, so RandomFrutaAleatoria is passed only the right fruit
		// and the fruits already placed.
		int[] cogidas = new int[numPlatos];
		for (int i = 0; i < numPlatos; i++)
			cogidas[i] = -1;

		for (int i = 0; i < platos.Length; i++)
		{
			platos[i].gameObject.SetActive(i < numPlatos);
			if (i >= numPlatos)
				continue;
			cogidas[i] = i == acierto ? fruta : KitchenGeneracion.instance.RandomFrutaAleatoria(fruta, cogidas);
			platos[i].Ini(cogidas[i]);
			// Colliders are re-enabled because a completed order switches them off.
			platos[i].collider.enabled = true;
			platos[i].gameObject.GetComponentInChildren<UISprite>().spriteName = "kitchen_fruta_" + cogidas[i];
		}
	}

	private IEnumerator OcultarPlatos(float espera)
	{
		yield return new WaitForSeconds(espera);
		foreach (BotonPlatoKitchen plato in platos)
			plato.gameObject.SetActive(false);
		foreach (UISprite sprite in comanda)
			sprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// The right plate was tapped: the fruit goes to the pot (seen by everyone) and the next fruit's
	/// plates are shown; the last one ends the order and the tutorial's pause.
	/// </summary>
	public void AddFrutaPulsada(int fruta)
	{
		// The sprite at the current index is hidden before the index moves on. For example, after
		// the second of three fruits the index becomes 2, and the plates are dealt again for the
		// third fruit.
		comanda[indiceSecuenciaSecuencia].gameObject.SetActive(false);
		indiceSecuenciaSecuencia++;
		photonView.RPC("SendFrutaCaldero", PhotonTargets.All, NetworkManager.numJugadorRoom, fruta);

		if (indiceSecuenciaSecuencia < botonesSecuencia.Length)
		{
			MostrarPlatos();
			return;
		}

		// The order is done: its plates take no more taps while they fade out.
		foreach (BotonPlatoKitchen plato in platos)
			plato.collider.enabled = false;
		StartCoroutine(OcultarPlatos(0.5f));
		if (pausar)
		{
			pausar = false;
			GamePlayGui.instance.pausar = false;
			// The time spent paused is passed to CorregirTiempoIniPorPausa.
			GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
		}
	}

	public void AddFailFruta()
	{
		NotificarMorir();
	}

	private void CheckDesconectados()
	{
		// Heartbeats and timeouts are skipped in test mode and when GanarGui.retoMode is above 0.
		if (testMode || GanarGui.retoMode > 0)
			return;

		if (Time.time - ultimoCheckeoConectados > ENVIARCONECTADO)
		{
			ultimoCheckeoConectados = Time.time;
			if (photonView != null && PhotonNetwork.room != null)
				photonView.RPC("SendConnected", PhotonTargets.All, NetworkManager.numJugadorRoom);

			if (iniciado)
			{
				for (int i = 0; i < MAXPLAYERS; i++)
				{
					// Deaths found here are applied locally only, not sent by RPC.
					if (i != NetworkManager.numJugadorRoom - 1 && Time.time - jugadoresTiempoConectado[i] > LIMITCHECKCONECTED && jugadoresVivos[i])
						SendMuerte(i + 1, 0, 0);
				}
			}
		}
	}

	private IEnumerator CheckAllReady()
	{
		// Started after every SendReady; it goes on only once all four places are ready, then
		// closes the room, reports ranked games and starts.
		GamePlayGui.instance.PreStartGame(MAXPLAYERS);
		for (int i = 0; i < MAXPLAYERS; i++)
		{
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

		if (PhotonNetwork.room != null && PhotonNetwork.room.open)
			PhotonNetwork.room.open = false;

		Destroy(waitinOpponents[0].transform.parent.gameObject);
		yield return StartCoroutine(IniciarPartida());
	}

	private bool CheckVivos()
	{
		// Leaves numJugadorGanador at the highest living place, which is the winner when only one
		// player is alive.
		contadorVivos = 0;
		for (int i = 0; i < MAXPLAYERS; i++)
		{
			if (jugadoresVivos[i])
			{
				contadorVivos++;
				numJugadorGanador = i + 1;
			}
		}
		return contadorVivos > 1;
	}

	private void InstanciarPlayerLocal(int numJugador, string[] datosVestimenta)
	{
		// Element 8 of the clothes string equal to "1" fills the same flag that
		// PlayerConfig.GetChico gives the local avatar.
		jugadores[numJugador - 1] = Instantiate(jugadorPrefab, jugadoresPosiciones[conversorPosiciones[numJugador - 1]].transform.position, jugadorPrefab.transform.rotation) as GameObject;
		if (waitinOpponents[conversorPosiciones[numJugador - 1]] != null)
			waitinOpponents[conversorPosiciones[numJugador - 1]].SetActive(false);

		if (numJugador == NetworkManager.numJugadorRoom)
		{
			jugadores[numJugador - 1].GetComponent<PlayerKitchen>().ConfigGeneral(true, numJugador, PlayerConfig.GetChico());
			jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, (int)Game.Kitchen, null);
		}
		else
		{
			jugadores[numJugador - 1].GetComponent<PlayerKitchen>().ConfigGeneral(false, numJugador, datosVestimenta[8] == "1");
			jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, (int)Game.Kitchen, datosVestimenta);
		}

		StartCoroutine(EfectoConectarse(conversorPosiciones[numJugador - 1]));
	}

	private IEnumerator EfectoConectarse(int num)
	{
		// Skipped before this client has its own place, so players already in the room appear
		// without the effect.
		if (NetworkManager.numJugadorRoom == 0)
			yield break;

		AudioManager.instance.PlayOneShot(efectos[8]);
		efectosConectarse[num].SetActive(true);
		yield return new WaitForSeconds(1f);
		efectosConectarse[num].SetActive(false);
	}

	public void AsignarPosicion()
	{
		// Counts the living places, the local player included; NotificarMorir runs it before the
		// death is applied, so 3 alive means finishing third.
		tuPosicionFinal = 0;
		for (int i = 0; i < MAXPLAYERS; i++)
		{
			if (jugadoresVivos[i])
				tuPosicionFinal++;
		}
		GanarGui.tuPosicionFinal = tuPosicionFinal;
	}

	[RPC]
	void SendSecuencia(string[] secuencia, float[] secuenciaTimeOut)
	{
		if (secuencia == null)
			return;
		KitchenGeneracion.instance.secuenciaMovimientos = secuencia;
		KitchenGeneracion.instance.secuenciaMovimientosTimeOut = secuenciaTimeOut;
	}

	/// <summary>
	/// Valid places are 1..MAXPLAYERS; every RPC checks this before indexing the per-place arrays.
	/// </summary>
	private static bool NumJugadorValido(int numJugador)
	{
		return numJugador >= 1 && numJugador <= MAXPLAYERS;
	}

	[RPC]
	private void SendReady(string[] datos)
	{
		// Rejects short payloads and invalid places. Experience and rank are always refreshed, but
		// a place already registered stops there, because AwaitToDatos sends each ready again to
		// every newcomer.
		if (datos == null || datos.Length < misDatosConfiguracion.Length)
			return;

		int numJugador;
		if (!int.TryParse(datos[0], out numJugador) || !NumJugadorValido(numJugador))
			return;
		experienciaUsuarios[numJugador - 1] = int.Parse(datos[6]);
		rankPointsUsuarios[numJugador - 1] = int.Parse(datos[4]);

		if (indiceConversionPosicionesLibres.ContainsValue(numJugador))
			return;

		jugadoresVivos[numJugador - 1] = true;
		contadorUsuariosRecibidos += 1;

		// The local player always takes slot 0; the others the first free one.
		if (numJugador == NetworkManager.numJugadorRoom)
		{
			indiceConversionPosicionesLibres[0] = numJugador;
			conversorPosiciones[numJugador - 1] = 0;
		}
		else
		{
			playersPositionId[numJugador] = int.Parse(datos[3]);
			// Other players take the first free slot 1..3.
			for (int pos = 1; pos < MAXPLAYERS; pos++)
			{
				if (indiceConversionPosicionesLibres[pos] == -1)
				{
					indiceConversionPosicionesLibres[pos] = numJugador;
					conversorPosiciones[numJugador - 1] = pos;
					break;
				}
			}
		}

		jugadoresNicks[numJugador - 1] = datos[1];
		GamePlayGui.instance.SetNick(datos[1], conversorPosiciones[numJugador - 1], int.Parse(datos[4]), int.Parse(datos[5]));
		jugadoresReady[numJugador - 1] = true;
		InstanciarPlayerLocal(numJugador, datos[2].Split('_'));

		// The crown check and CheckAllReady run again for every new player.
		AsignarCopa(numJugador, experienciaUsuarios[numJugador - 1]);
		StartCoroutine(CheckAllReady());
	}

	[RPC]
	public void SendMuerte(int numJugador, int posicion, float tiempoVivo)
	{
		if (!NumJugadorValido(numJugador) || jugadoresReportados.Contains(numJugador) || eventoApplicationPaused)
			return;

		jugadoresReportados.Add(numJugador);
		jugadoresTiempoFinal[numJugador - 1] = tiempoVivo;

		if (numJugador == NetworkManager.numJugadorRoom)
			muerto = true;

		if (jugadores[numJugador - 1] == null)
			return;

		// Our place counts the players who lasted longer than us.
		if (muerto && !GamePlayGui.instance.mostradoMenuGanar)
		{
			// For example, if the local player dies at 20 s, one opponent died at 12 s and two
			// still hold 99999, the result is 1 + 2 = 3rd; the local entry equals tiempoFinal and
			// is not counted.
			int contadorPosicion = 1;
			foreach (float tiempo in jugadoresTiempoFinal)
			{
				if (tiempo > tiempoFinal)
					contadorPosicion += 1;
			}
			tuPosicionFinal = contadorPosicion;
			GanarGui.tuPosicionFinal = tuPosicionFinal;
		}

		jugadores[numJugador - 1].GetComponent<PlayerKitchen>().Morir();
		jugadoresVivos[numJugador - 1] = false;

		// With one player or none left, the match ends. The result screen opens for a dying local
		// player or for the local survivor, and outside test mode the last living avatar plays
		// Ganar.
		if (!CheckVivos())
		{
			finalizada = true;
			StartCoroutine(OcultarPlatos(0.5f));

			if (!GamePlayGui.instance.mostradoMenuGanar && (numJugador == NetworkManager.numJugadorRoom || !muerto))
				StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, false, bonusExtraMoneda, false));

			if (!testMode)
				jugadores[numJugadorGanador - 1].GetComponent<PlayerKitchen>().Ganar();
		}
		else if (numJugador == NetworkManager.numJugadorRoom)
		{
			// The second argument is true here because CheckVivos found more than one player
			// alive.
			if (!GamePlayGui.instance.mostradoMenuGanar)
				StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, contadorVivos != 1, bonusExtraMoneda, false));
		}
	}

	[RPC]
	public void SendConnected(int numJugador)
	{
		if (!NumJugadorValido(numJugador))
			return;
		// Heartbeat receiver: stores when a place was last heard from.
		jugadoresTiempoConectado[numJugador - 1] = Time.time;
	}

	[RPC]
	public void SendFrutaCaldero(int numJugador, int fruta)
	{
		if (!NumJugadorValido(numJugador) || jugadores[numJugador - 1] == null)
			return;
		// Every client shows the fruit going into that player's pot.
		StartCoroutine(jugadores[numJugador - 1].GetComponent<PlayerKitchen>().AddFrutaCaldero(fruta));
	}

	public void OnApplicationQuit()
	{
		// Only after the start does quitting broadcast a death, leave the room and disconnect.
		if (iniciado)
		{
			if (PhotonNetwork.room != null)
			{
				NotificarMorir();
				PhotonNetwork.LeaveRoom();
			}
			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// A newcomer receives this client's ready once it has been built, and this client's vote
		// if it has voted.
		StartCoroutine(AwaitToDatos(newPlayer));
		if (voteStart)
			photonView.RPC("SendVoto", newPlayer, NetworkManager.numJugadorRoom);
	}

	private IEnumerator AwaitToDatos(PhotonPlayer newPlayer)
	{
		while (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty)
			yield return 0;
		photonView.RPC("SendReady", newPlayer, misDatosConfiguracion);
	}

	/// <summary>
	/// Before the start a leaver frees his slot (and the crown); after it he dies.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer outPlayer)
	{
		int numPosiFound = 0;
		// Looks up the leaver's place from its Photon ID; 0 means the leaver held no place.
		for (int i = 1; i <= MAXPLAYERS; i++)
		{
			if (playersPositionId[i] == outPlayer.ID)
				numPosiFound = i;
		}
		if (numPosiFound == 0 || !jugadoresVivos[numPosiFound - 1])
			return;

		if (!preIniciado)
		{
			playersPositionId[numPosiFound] = -1;
			waitinOpponents[conversorPosiciones[numPosiFound - 1]].SetActive(true);
			jugadoresNicks[numPosiFound - 1] = string.Empty;
			GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[numPosiFound - 1], 0, 0);
			jugadoresReady[numPosiFound - 1] = false;
			jugadoresVivos[numPosiFound - 1] = false;
			jugadoresTiempoFinal[numPosiFound - 1] = -1;
			jugadoresVotosForze[numPosiFound - 1] = false;
			if (padreVote != null)
				padreVote.transform.GetChild(conversorPosiciones[numPosiFound - 1]).gameObject.SetActive(false);
			// Running SendVoto again checks whether everyone still in the room has voted, which
			// can start the match.
			if (voteStart)
				SendVoto(NetworkManager.numJugadorRoom);

			Destroy(jugadores[numPosiFound - 1].GetComponent<PlayerKitchen>().sombra);
			Destroy(jugadores[numPosiFound - 1]);
			rankPointsUsuarios[numPosiFound - 1] = -1;
			experienciaUsuarios[numPosiFound - 1] = 0;
			// Frees the leaver's on-screen slot for the next player.
			indiceConversionPosicionesLibres[conversorPosiciones[numPosiFound - 1]] = -1;

			if (jugadorMasValiosoActual == numPosiFound)
			{
				Destroy(coronaAsignada);
				coronaAsignada = null;
				jugadorMasValiosoActual = JugadorMasValioso();
				AsignarCopa(jugadorMasValiosoActual, experienciaUsuarios[jugadorMasValiosoActual - 1]);
			}
		}
		else if (!finalizada)
		{
			jugadoresVivos[numPosiFound - 1] = false;
			jugadoresTiempoFinal[numPosiFound - 1] = -1;
			SendMuerte(numPosiFound, 0, 0);
		}
	}

	void OnConnectionFail(DisconnectCause cause)
	{
		// A lost connection ends the match for the local player alone.
		if (finalizada)
			return;
		muerto = true;
		finalizada = true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	public void OnDisconnectedFromPhoton()
	{
		if (PhotonNetwork.room != null)
			PhotonNetwork.LeaveRoom();
		muerto = true;
		finalizada = true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	void OnApplicationPause(bool _bool)
	{
		// Pausing the app counts as leaving. The death is sent only to Others, because
		// eventoApplicationPaused already makes the local SendMuerte ignore every report.
		if (finalizada || !_bool)
			return;

		eventoApplicationPaused = true;
		muerto = true;
		finalizada = true;
		botonTestMode.SetActive(false);

		if (PhotonNetwork.room != null)
		{
			if (preIniciado || iniciado)
			{
				AsignarPosicion();
				tiempoFinal = Time.time - tiempoInicio;
				photonView.RPC("SendMuerte", PhotonTargets.Others, NetworkManager.numJugadorRoom, tuPosicionFinal, tiempoFinal);
			}
			PhotonNetwork.LeaveRoom();
		}

		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	public void NotificarMorir()
	{
		// Position and time are computed before the broadcast, while the local player still counts
		// as alive.
		AsignarPosicion();
		tiempoFinal = Time.time - tiempoInicio;
		StartCoroutine(OcultarPlatos(0.5f));
		photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom, tuPosicionFinal, tiempoFinal);
	}

	/// <summary>
	/// The player with the best ranking, and on a tie the most experience.
	/// </summary>
	public int JugadorMasValioso()
	{
		// Starting from -1000 lets the first entry win before any comparison. For example, ranks
		// {-1,250,250,-1} with experience {0,10,30,0} give place 3.
		int rank = -1000;
		int indice = 0;
		for (int i = 0; i < rankPointsUsuarios.Length; i++)
		{
			if (rankPointsUsuarios[i] > rank)
			{
				indice = i;
				rank = rankPointsUsuarios[i];
			}
			else if (rankPointsUsuarios[i] == rank && experienciaUsuarios[i] > experienciaUsuarios[indice])
			{
				indice = i;
			}
		}
		return indice + 1;
	}

	/// <summary>
	/// Gives the crown to the player who just arrived if, from level 5 up, he is now the most
	/// valuable one, taking it from whoever had it.
	/// </summary>
	void AsignarCopa(int numJugadorConectado, int experiencia)
	{
		// The previous holder loses the crown only when the newcomer beats everyone and has
		// reached the level-5 experience threshold.
		if (BalanceoJuego.GetExpParaNivel5() <= experiencia && JugadorMasValioso() == numJugadorConectado)
		{
			if (coronaAsignada != null && jugadores[jugadorMasValiosoActual - 1] != null)
				jugadores[jugadorMasValiosoActual - 1].GetComponent<PlayerKitchen>().QuitarCorona();
			jugadorMasValiosoActual = numJugadorConectado;

			if (jugadores[numJugadorConectado - 1] != null)
				jugadores[numJugadorConectado - 1].GetComponent<PlayerKitchen>().AsignarCorona();
		}
	}

	public void VoteStart()
	{
		// Votes once for the local place and hides the vote button.
		voteStart = true;
		photonView.RPC("SendVoto", PhotonTargets.All, NetworkManager.numJugadorRoom);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
	}

	bool TodosQuierenEmpezar()
	{
		// True when the occupied places equal the room's player count, all of them have voted, and
		// there are at least two players.
		int jugadoresDentro = 0;
		int contador = 0;
		for (int j = 0; j < MAXPLAYERS; j++)
		{
			if (playersPositionId[j + 1] != -1)
				jugadoresDentro++;
			if (jugadoresVotosForze[j])
				contador++;
		}
		return PhotonNetwork.room != null && jugadoresDentro == PhotonNetwork.room.playerCount && jugadoresDentro == contador && PhotonNetwork.room.playerCount > 1;
	}

	[RPC]
	public void SendVoto(int numJugador)
	{
		// Ignores voters not yet shown on screen. Every client runs the check, and
		// enviadoForzeReadyCentinela makes only the first SendForzeReady count.
		if (!NumJugadorValido(numJugador) || conversorPosiciones[numJugador - 1] < 0)
			return;

		if (padreVote == null)
			padreVote = GameObject.Find("VoteOponents");
		padreVote.transform.GetChild(conversorPosiciones[numJugador - 1]).gameObject.SetActive(true);
		jugadoresVotosForze[numJugador - 1] = true;

		if (TodosQuierenEmpezar() && !preIniciado)
		{
			PhotonNetwork.room.open = false;
			photonView.RPC("SendForzeReady", PhotonTargets.All);
		}
	}

	[RPC]
	public void SendForzeReady()
	{
		// A client whose ready is not built yet calls NetworkMiniGamePlay.IniciarRepetirPartida
		// instead of starting.
		if (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty)
		{
			StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());
			return;
		}
		if (enviadoForzeReadyCentinela)
			return;

		botonTestMode.SetActive(false);
		enviadoForzeReadyCentinela = true;

		for (int i = 0; i < MAXPLAYERS; i++)
		{
			if (!jugadoresVotosForze[i])
			{
				jugadoresTiempoFinal[i] = -1;
				jugadoresVivos[i] = false;
			}
		}
		padreVote.SetActive(false);
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
	}

	IEnumerator MostrarBotonTrasVotarMasUsuarios()
	{
		// Waits for a second player before offering the vote button, unless the match has started
		// or test mode is on.
		while (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < 2)
			yield return 0;

		if (preIniciado || testMode)
			yield break;

		GamePlayGui.instance.botonVotaEmpezar.SetActive(true);
	}
}
