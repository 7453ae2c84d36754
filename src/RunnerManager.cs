/*
 * Runs a four-player networked runner match over Photon, from seat assignment to the final
 * ranking. At start each client waits for earlier-joined players to claim seats, takes the lowest
 * free seat (numbered 1 to 4), and broadcasts its profile through SendReady. Every client,
 * including the sender, handles that RPC the same way: it maps the seat to a local spawn point,
 * spawns the avatar and starts the match once all four seats are ready or every present player has
 * voted to start. During the run, heartbeats and timeouts mark silent players dead, and SendMuerte
 * ranks players by survival time and ends the match. Most per-player arrays are indexed by seat
 * minus one and are shared by every RPC handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunnerManager : Photon.MonoBehaviour
{
    public GameObject[] prefabsCorona;
    /// <summary>
    /// Seconds between heartbeat broadcasts sent by CheckDesconectados.
    /// </summary>
    public const float ENVIARCONECTADO = 1.5f;
    /// <summary>
    /// Seconds without a heartbeat after which CheckDesconectados declares a remote seat dead.
    /// </summary>
    public const float LIMITCHECKCONECTED = 3.5f;
    /// <summary>
    /// Sizes every per-player array; seats run 1..MAXPLAYERS and index those arrays as seat - 1.
    /// </summary>
    public const int MAXPLAYERS = 4;

    /// <summary>
    /// Experience per seat, filled from datos[6] in SendReady and used to break ties in
    /// JugadorMasValioso.
    /// </summary>
    public int[] experienciaUsuarios= new int[MAXPLAYERS];
    /// <summary>
    /// Rank points per seat from datos[4]; -1 marks an empty or unranked seat (Awake, disconnect
    /// reset), so such seats lose to any ranked player in JugadorMasValioso.
    /// </summary>
    public int[] rankPointsUsuarios = new int[MAXPLAYERS];

    /// <summary>
    /// Seats whose death SendMuerte has already handled; a second report for the same seat is
    /// ignored.
    /// </summary>
    public System.Collections.ArrayList jugadoresReportados = new System.Collections.ArrayList();

    /// <summary>
    /// Set by OnApplicationPause; after that SendMuerte ignores every report.
    /// </summary>
    bool eventoApplicationPaused;




    int contadorPosicionActual = MAXPLAYERS;


    public GameObject coronaAsignada;
    /// <summary>
    /// Seat that currently holds the crown; OnPhotonPlayerDisconnected recomputes it when this seat
    /// leaves before the start.
    /// </summary>
    int jugadorMasValiosoActual=1;
    //Configuración de Scene
    private Dictionary<int, int> playersPositionId = new Dictionary<int, int>();//clave=Posicion, valor=PlayerId
    /// <summary>
    /// Keys are spawn indexes 0..3 and values are the seat standing there, or -1. Index 0 is
    /// reserved for the local seat, so the own avatar always spawns at jugadoresPosiciones[0];
    /// conversorPosiciones holds the inverse mapping.
    /// </summary>
    private Dictionary<int, int> indiceConversionPosicionesLibres = new Dictionary<int, int>();//clave=Numero de posiciones, valor=numJugadorConectado
    public static RunnerManager instance;
    public UIRoot uiRoot;
    public GameObject[] efectosConectarse;
    /// <summary>
    /// Placeholder per spawn index, shown while that spot has no player and destroyed once the
    /// match starts or runs as tutorial or challenge.
    /// </summary>
    public GameObject[] waitinOpponents;

    /// <summary>
    /// When true, ends the wait loop of ConfigurandoDatosNET early.
    /// </summary>
    bool desbloquear;

    public GameObject prefabAudioManager;

    /// <summary>
    /// Counted up by BonusExtra and passed to HasGanado when the match ends.
    /// </summary>
    public int bonusExtraMoneda = 0;

    public AudioClip themeAudio;
    public AudioClip themeIni;
    public AudioClip themeGanar;
    public AudioClip themePerderMedio;
    public AudioClip themePerder;
    public AudioClip[] efectos;
    public AudioClip[] efectosLocuciones;

    public Animation animacionCamara;

    public AnimationClip[] animacionesChico;
    public AnimationClip[] animacionesChica;
    public GameObject tutorialDetector;

    public GameObject botonTestMode;
    public GameObject textoTestModeReady;

    public bool desconectado = false;

    /// <summary>
    /// Set by NotificarRetoPasado and passed to HasGanado.
    /// </summary>
    public bool retoGanado;

    //Player
    public bool testMode;
    /// <summary>
    /// Set once players are activated; CheckDesconectados only kills silent seats after this.
    /// </summary>
    public bool iniciado;
    /// <summary>
    /// Set when the start sequence (camera animation) begins; the disconnect handler, vote logic
    /// and quit handler switch behaviour on it.
    /// </summary>
    public bool preIniciado;
    /// <summary>
    /// Once true, Update stops speed and heartbeat work and the connection-loss handlers do
    /// nothing.
    /// </summary>
    public bool finalizada;
    public bool pause;

    public bool pausar;
    public bool forzarMovimientoTutorial;
    public bool forzarMovimientoTutorialSalto;
    /// <summary>
    /// Counts SendReady messages received. It starts at 1 for the local player, so the wait in
    /// ConfigurandoDatosNET ends when playerCount - 1 other profiles have arrived.
    /// </summary>
    private int contadorUsuariosRecibidos = 1;

    //Generación Escenario
    public int numBloquesGenerados = 0;
    public float extraVelInicial=0f;
    /// <summary>
    /// Speed bonus recomputed every frame by AumentarVelocidad, capped at 10.
    /// </summary>
    public float extraVel = 2f;
    /// <summary>
    /// The current and previous block indexes are both excluded from the next pick in
    /// GenerarBloqueEscenario.
    /// </summary>
    private int bloqueElegidoActual;
    private int bloqueElegidoAnterior;

    public GameObject[] prefabEscenario;
    /// <summary>
    /// Block whose nextPositionA anchors the next block placed.
    /// </summary>
    public EscenarioRunner ultimoPrefEscenarioGenerado;

	//CheckConected && CheckVivos
	public float tiempoInicio;
	/// <summary>
	/// Local survival time, written by SetTiempoFinal and compared against all seats in SendMuerte.
	/// </summary>
	public float tiempoFinal;
    private int contadorVivos;
    public bool comprobandoConex = false;

    //Players de la Partida
    public GameObject jugadorPrefab;
    public GameObject zonaRespawn;
    public GameObject[] jugadores;
    public GameObject[] jugadoresPosiciones;

	/// <summary>
	/// Seat - 1 to spawn index, -1 until SendReady assigns one.
	/// </summary>
	public int[] conversorPosiciones;
	public int indiceConversorPosiciones = 0;

    public UILabel retoLabel;

    public string[] jugadoresNicks;
	/// <summary>
	/// Survival time per seat. The initial 99999 ranks still-running players ahead of a local
	/// player who dies; -1 marks empty or forfeited seats so they rank behind everyone.
	/// </summary>
	public float[] jugadoresTiempoFinal;
    /// <summary>
    /// Holds the Time.time of the last SendConnected heartbeat from each seat.
    /// </summary>
    public float[] jugadoresTiempoConectado;//<-chequear jugadores desconectados
	public float ultimoCheckeoConectados;
    public bool[] jugadoresReady;
    public bool[] jugadoresVivos;
    public bool muerto;
    public GestorObjetosRunner[] colaObjetos = new GestorObjetosRunner[MAXPLAYERS];
    /// <summary>
    /// Start votes per seat, set by SendVoto; at a forced start, seats without a vote are dropped.
    /// </summary>
    public bool[] jugadoresVotosForze = new bool[MAXPLAYERS];
    /// <summary>
    /// Keeps at most one FastCheckIn wait pending even though Update starts the coroutine every
    /// frame.
    /// </summary>
    bool fastCheckIn = false;
    float tiempoEspera;
    /// <summary>
    /// True once the local player voted, so the vote is replayed to newcomers and after a pre-start
    /// disconnect.
    /// </summary>
    bool voteStart;




    /// <summary>
    /// Resets the static GanarGui state left by an earlier match, allocates the per-seat arrays,
    /// then picks the flow. If the tutorial is unfinished, the tutorial detector runs and the
    /// placeholders go. Otherwise the room's Tipo property decides between offering test mode and
    /// running IniciarReto.
    /// </summary>
    void Awake()
    {
        GameObject.Instantiate(prefabAudioManager);
        GanarGui.tuPosicionFinal = 0;
        GanarGui.empate = false;
        GanarGui.testMode = false;
        GanarGui.retoMode = 0;
        retoGanado = false;
        extraVelInicial = 0f;
        extraVel = 2f;
        instance = this;
        jugadores = new GameObject[MAXPLAYERS];
        jugadoresReady = new bool[MAXPLAYERS];
        jugadoresVivos = new bool[MAXPLAYERS];
        jugadoresTiempoConectado = new float[MAXPLAYERS];
        jugadoresNicks = new string[MAXPLAYERS];
        jugadoresTiempoFinal = new float[MAXPLAYERS];
        conversorPosiciones = new int[MAXPLAYERS];

        for (int i = 0; i < MAXPLAYERS; i++)
        {
            jugadoresReady[i] = false;
            jugadoresVivos[i] = true;
            jugadoresNicks[i] = string.Empty;
            jugadoresTiempoFinal[i] = 99999f;
            jugadoresTiempoConectado[i] = Time.time;
            conversorPosiciones[i] = -1;
            // Keys 1..4 all mapped to -1: every seat starts free.
            playersPositionId.Add(i + 1, -1);
            experienciaUsuarios[i] = 0;
            rankPointsUsuarios[i] = -1;
            colaObjetos[i] = new GestorObjetosRunner();
        }
        //Conversor  Playes en ellos mimos id--> (indice,NumeJugador)
        indiceConversionPosicionesLibres.Add(0,-1);
		indiceConversionPosicionesLibres.Add(1,-1);
		indiceConversionPosicionesLibres.Add(2,-1);
		indiceConversionPosicionesLibres.Add(3,-1);
		
		if(GameConfig.GetTutorialHecho((int)Game.Runner))
		{
			tutorialDetector.SetActive(false);

            //ACTIVO O NO ACTIVO MODO TEST (Juego VS)
            if (((int)NetworkManager.customGameProperties["Tipo"]) != 3)
            {
                StartCoroutine(MostrarBotonTestMode());
            }
            else
            {
                GameObject.Destroy(waitinOpponents[0]);
                GameObject.Destroy(waitinOpponents[1]);
                GameObject.Destroy(waitinOpponents[2]);
                GameObject.Destroy(waitinOpponents[3]);
                StartCoroutine(IniciarReto());
            }
		}
		else
		{	
			tutorialDetector.SetActive(true);
			GameObject.Destroy(waitinOpponents[0]);
			GameObject.Destroy(waitinOpponents[1]);
			GameObject.Destroy(waitinOpponents[2]);
			GameObject.Destroy(waitinOpponents[3]);
		}

        // Destroy is deferred to the end of the frame, so the placeholders can still be activated
        // here even in branches that destroyed them. One frame later the null check in
        // PostActivarParticulaWait skips the destroyed ones.
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            waitinOpponents[i].SetActive(true);
			StartCoroutine (PostActivarParticulaWait (waitinOpponents [i].transform.GetChild(0).gameObject));
        }
    }

	/// <summary>
	/// Waits one frame before enabling the particle child, and skips it if it was destroyed in the
	/// meantime.
	/// </summary>
	IEnumerator PostActivarParticulaWait(GameObject go)
	{
		yield return 0;	
		if(go != null)
			go.SetActive (true);
	}

    /// <summary>
    /// Registers the game name, number and theme clips with GamePlayGui, starts the intro loop,
    /// adapts the UI and camera to tall screens, and begins the seat handshake in
    /// ConfigurandoDatosNET.
    /// </summary>
    void Start()
    {
        GamePlayGui.instance.nombreMinijuego = "Skate Runner";
		GamePlayGui.instance.numMiniJuego = (int)Game.Runner;
		
		if(!GameConfig.GetTutorialHecho((int)Game.Runner))
		{
			GamePlayGui.instance.tutorialActivado = true;
		}
        
		// 0 means no seat has been claimed yet; EfectoConectarse shows nothing while it stays 0.
		NetworkManager.numJugadorRoom = 0;
		// Resumes delivery of queued Photon messages so pending RPCs reach this scene.
		PhotonNetwork.isMessageQueueRunning = true;
		Debug.Log ("ENTRA A START RUNNER " + PhotonNetwork.player.ID);

		AudioManager.instance.PlayUpComparerLoop (1, true, themeIni, 1f);
		GamePlayGui.instance.themeAudio = themeAudio;
		GamePlayGui.instance.themeGanar = themeGanar;
		GamePlayGui.instance.themePerder = themePerder;
		GamePlayGui.instance.themeIni = themeIni;
		GamePlayGui.instance.themePerderMedio = themePerderMedio;

        // On screens taller than 640 pixels the UI reference height and camera field of view are
        // changed together to fit the taller view.
        if (Screen.height > 640)
        {
            uiRoot.manualHeight = 868;
            Camera.main.fieldOfView = 31f;
        }

            StartCoroutine(ConfigurandoDatosNET());
	}

    /// <summary>
    /// After 6 seconds, shows the test-mode button unless the game is ranked, the room is gone, the
    /// match already started, or the room is full. When the button is shown it also starts waiting
    /// for a second player before showing the vote button.
    /// </summary>
    IEnumerator MostrarBotonTestMode()
    {
        yield return new WaitForSeconds(6f);
        if (PhotonNetwork.room == null ||GamePlayGui.instance.isRankedGame)
            yield break;
        if (testMode || iniciado||PhotonNetwork.room==null||PhotonNetwork.room.playerCount==MAXPLAYERS)
        {
            botonTestMode.SetActive(false);
            GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
            yield break;
        }
        botonTestMode.SetActive(true);
        StartCoroutine(MostrarBotonTrasVotarMasUsuarios());
    }

    /// <summary>
    /// Test-mode button handler: it refuses under the same conditions the button is hidden for,
    /// clears all votes, and moves the player into a private room through CrearPrivada.
    /// </summary>
    public void TestMode()
    {
        if (testMode || iniciado || PhotonNetwork.room == null || PhotonNetwork.room.playerCount == MAXPLAYERS||!PhotonNetwork.connected)
        {
            botonTestMode.SetActive(false);
            GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
            return;
        }
        for (int i = 0; i < MAXPLAYERS; i++)
            jugadoresVotosForze[i] = false;
        testMode = true;
        GanarGui.testMode = true;
        
        StartCoroutine(CrearPrivada());
        botonTestMode.SetActive(false);
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);


    }

    /// <summary>
    /// Starts the match with whoever voted. Remote avatars of non-voters are removed, and every
    /// non-voting seat is marked dead with time -1, so it is never counted alive or ranked ahead.
    /// The GUI countdown then runs, players are activated and heartbeat clocks are reset. Used by
    /// forced votes, test mode and challenges.
    /// </summary>
    public IEnumerator ForzarReady(int numJugador)
    {
        // In test mode the client has just reconnected, so the match waits until the connection is
        // back.
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.05f);
        }
        preIniciado = true;

        animacionCamara.enabled = true;
        animacionCamara.Play();
        if (padreVote != null)
            padreVote.SetActive(false);

            
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
        // Placeholders may already have been destroyed in Awake or CheckAllReady; the null check
        // on the first one covers all four.
        if (waitinOpponents[0]!=null)
        {
            Destroy(waitinOpponents[0]);
            Destroy(waitinOpponents[1]);
            Destroy(waitinOpponents[2]);
            Destroy(waitinOpponents[3]);
        }
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            
            // The local seat never loses its avatar.
            if (jugadores[i] != null && (i + 1 != NetworkManager.numJugadorRoom))
            {
                
                if (jugadoresVotosForze[i] == false)
                {

                    jugadoresNicks[i] = string.Empty;
                    GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[i],0,0);
                    jugadoresReady[i] = false;
                    Destroy(jugadores[i].GetComponent<PlayerRunner>().sombra);
                    Destroy(jugadores[i]);
                }
            }
            if ((i + 1 != NetworkManager.numJugadorRoom))
            {
                if (jugadoresVotosForze[i] == false)
                {   // an empty place ranks behind the players, as in SendForzeReady
                    jugadoresVivos[i] = false;
                    jugadoresTiempoFinal[i] = -1;
                }
            }
        }
        // Yielding on StartGame holds activation until the countdown has finished.
        yield return StartCoroutine(GamePlayGui.instance.StartGame());
        StartCoroutine(ActivarJugadores(numJugador));
        // Heartbeat clocks restart now so the countdown is not counted as silence by
        // CheckDesconectados.
        for (int i = 0; i < MAXPLAYERS; ++i)
        {
            jugadoresTiempoConectado[i] = Time.time;
        }
        ultimoCheckeoConectados = Time.time;
        iniciado = true;
    }

    /// <summary>
    /// Leaves the matchmaking room and shows the ready text for at least 2 seconds, then polls
    /// until the room is really gone. It checks the connection, creates a private test room and
    /// force-starts alone in the seat NetworkManager reports.
    /// </summary>
    IEnumerator CrearPrivada()
    {
        PhotonNetwork.LeaveRoom();
        textoTestModeReady.SetActive(true);
        yield return new WaitForSeconds(2f);
        while(PhotonNetwork.room!=null)
            yield return new WaitForSeconds(0.1f);
        textoTestModeReady.SetActive(false);
        yield return StartCoroutine(NetworkMiniGamePlay.instance.CheckConexion());
        NetworkManager.CreatePrivateTestRoom();
        GamePlayGui.instance.PartidaPrivada();

        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.1f);
        }
        StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
    }

    /// <summary>
    /// Seat handshake. Each frame the client waits until it has received as many SendReady messages
    /// as there are players. After playerID / 6 seconds (ID 3 waits 0.5 s), it may proceed early:
    /// for every lower ID it counts players still in the room and IDs found as values in
    /// indiceConversionPosicionesLibres. If both counts match, the wait ends. Lower IDs therefore
    /// tend to claim seats first. It then claims a seat and broadcasts this client's profile.
    /// </summary>
    private IEnumerator ConfigurandoDatosNET()
    {
        
        Debug.Log("CONFIGURADOR "+PhotonNetwork.room.playerCount+ " "+ contadorUsuariosRecibidos);
        //Mis datos
        float tiempoInicio = Time.time;
        while (PhotonNetwork.room.playerCount != contadorUsuariosRecibidos)
        {
            yield return 0;
            if (desbloquear)
            {
                Debug.Log("** Desbloquea por PlayerConnected ");
                break;
            }
            
            // Elapsed time grows while the threshold is fixed per ID, so once it passes the check
            // repeats every frame until it succeeds.
            if (Time.time - tiempoInicio > (PhotonNetwork.player.ID / 6f))
            {

               
                int contadorEncontradosPrevios = 0;
                int tienenPosicionAsignada = 0;
                for(int i=1;i<PhotonNetwork.player.ID;i++)
                {
                    if (PhotonPlayer.Find(i) != null)
                    {
                        contadorEncontradosPrevios++;
                        Debug.Log("*** ENCUENTRA PLAYER ID PREVIO " + i);
                    }
                    if (indiceConversionPosicionesLibres.ContainsValue(i))
                    {
                        tienenPosicionAsignada++;
                        Debug.Log("*** ENCUENTRA PLAYER ID CON POSICION LIBRE " + i);
                    }

                    
                }
                Debug.Log("*** contadorEncontradosPrevios=" + contadorEncontradosPrevios+"   tienenPosicionAsignada="+ tienenPosicionAsignada);
                if (contadorEncontradosPrevios == tienenPosicionAsignada)
                {
                    Debug.Log("*** TE DESBLOQUEAS,  ERES EL PRIMER ID CON TODOS SUS PREDECESORES ASIGNADOS");
                    break;
                }
                else
                {
                    Debug.Log("*** NO TE DESBLOQUEAS, NO ERES EL PRIMER ID CON TODOS SUS PREDECESORES ASIGNADOS");
                    yield return 0;
                    
                }
                    
                
                    
            }
                

            // Losing the room during the wait stops the music and returns to scene 0.
            if (PhotonNetwork.room == null)
            {
                AudioManager.instance.StopAudio(1);
                Application.LoadLevel(0);
                yield break;
            }

            Debug.Log("ESPERANDO RECIBIR READYS " + PhotonNetwork.room.playerCount + " " + contadorUsuariosRecibidos);
        }



        // Takes the lowest free seat: with seats 1 and 3 taken, this client becomes seat 2.
        if (playersPositionId.ContainsValue(-1))
        {
            
            int position = 0;
            if (playersPositionId[1] == -1)
                position = 1;
            else if (playersPositionId[2] == -1)
                position = 2;
            else if (playersPositionId[3] == -1)
                position = 3;
            else if (playersPositionId[4] == -1)
                position = 4;

            playersPositionId[position] = PhotonNetwork.player.ID;
            NetworkManager.numJugadorRoom = position;
        }
        else
        {

            // With all four seats taken, the client leaves the room and returns to scene 0.
            Debug.Log("**** NO DEBERIA ENTRAR NUNCA A ESTE ELSE DE LAS POSICIONES E IDS");
            if (PhotonNetwork.room != null)
                PhotonNetwork.LeaveRoom();
            AudioManager.instance.StopAudio(1);
            Application.LoadLevel(0);
        }
        NetworkManager.uniqueRoomId = PhotonNetwork.room.name;
        // Profile layout: [0] seat, [1] nick of at most 10 characters, [2] outfit string that
        // receivers split on '_', [3] Photon ID, [4] ranking or "-1", [5] level, [6] experience. A
        // non-empty [0] also tells AwaitToDatos and SendForzeReady that the profile is ready.
        misDatosConfiguracion[0] = NetworkManager.numJugadorRoom + "";
        Debug.Log("player.ID " + misDatosConfiguracion[0]);
        
        
        if (GameConfig.GetPriorityNick().Length > 10)
           misDatosConfiguracion[1] = GameConfig.GetPriorityNick().Substring(0, 10);
        else
            misDatosConfiguracion[1] = GameConfig.GetPriorityNick();
        misDatosConfiguracion[2] = PlayerConfig.GetFormatRPCConfig();
        misDatosConfiguracion[3] = PhotonNetwork.player.ID + "";

        if (GameConfig.posicionRankingMundial == -1)
            misDatosConfiguracion[4] = "-1";
        else
        {
            misDatosConfiguracion[4] = GameConfig.GetRanking();
        }

        
            misDatosConfiguracion[5] = GameConfig.GetLevel() + "";


        misDatosConfiguracion[6] = GameConfig.GetExperiencia() + "";

        PhotonNetwork.player.name = misDatosConfiguracion[1];

        // Sent to All, including this client, so the local avatar is spawned by the same SendReady
        // path as remote ones.
        photonView.RPC("SendReady",PhotonTargets.All,misDatosConfiguracion);
        Debug.Log(PhotonNetwork.player.ID + " ID Network " + misDatosConfiguracion[1]);
    }

    string[] misDatosConfiguracion = new string[7];

    /// <summary>
    /// Counts occupied spawn indexes and returns true when the count equals playerCount - 1.
    /// Example: 3 players with 2 indexes filled returns true.
    /// </summary>
    bool ChequearEresElUltimoYTusPredecesoresTienePosicion()
    {
        int contadorConversorPosiciones = 0;
        contadorConversorPosiciones = indiceConversionPosicionesLibres[0] != -1 ? contadorConversorPosiciones += 1 : contadorConversorPosiciones += 0;
        contadorConversorPosiciones = indiceConversionPosicionesLibres[1] != -1 ? contadorConversorPosiciones += 1 : contadorConversorPosiciones += 0;
        contadorConversorPosiciones = indiceConversionPosicionesLibres[2] != -1 ? contadorConversorPosiciones += 1 : contadorConversorPosiciones += 0;
        contadorConversorPosiciones = indiceConversionPosicionesLibres[3] != -1 ? contadorConversorPosiciones += 1 : contadorConversorPosiciones += 0;


        
        return contadorConversorPosiciones == (PhotonNetwork.room.playerCount - 1);
    }

    /// <summary>
    /// FastCheckIn is started every frame but its flag lets only one wait run, and it keeps running
    /// after the match ends because it comes before the finalizada return.
    /// </summary>
    void Update()
    {
        StartCoroutine(FastCheckIn());

        if (finalizada)
            return;

        AumentarVelocidad();
        CheckDesconectados();
    }


    /// <summary>
    /// Sends one check-in to WebServices after a 6-second wait, then clears the flag so the next
    /// frame schedules another, about every 6 seconds.
    /// </summary>
    IEnumerator FastCheckIn()
    {
        if (!fastCheckIn)
        {
            fastCheckIn = true;
            yield return new WaitForSeconds(6f);
            StartCoroutine(WebServices.FastCheckin(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
            fastCheckIn = false;
        }
    }

    /// <summary>
    /// Final place, 1 (best) to 4, mirrored into GanarGui.
    /// </summary>
    public int tuPosicionFinal= 1;//Ranking 1 -> 4
    /// <summary>
    /// Seat left alive, as set by CheckVivos.
    /// </summary>
    public int numJugadorGanador=1;//Ranking 1 -> 4
    /// <summary>
    /// Every 1.5 s, broadcasts this client's heartbeat. Once the match has started, it declares
    /// dead any remote seat that is still alive but silent for more than 3.5 s, using a local
    /// SendMuerte call. Seats already dead or empty are skipped. Nothing runs in test or challenge
    /// mode.
    /// </summary>
    private void CheckDesconectados()
    {

        if (finalizada)
            return;
        if(testMode|| GanarGui.retoMode>0)
            return;
        if(Time.time - ultimoCheckeoConectados > ENVIARCONECTADO)
        {
            ultimoCheckeoConectados = Time.time;
            if (photonView != null && PhotonNetwork.room != null)
            {
                photonView.RPC("SendConnected", PhotonTargets.All, NetworkManager.numJugadorRoom);
            }
            if (iniciado)
                for (int i = 0; i < MAXPLAYERS; ++i)
                {
                if (i != (NetworkManager.numJugadorRoom - 1))
                {

                    if (Time.time - jugadoresTiempoConectado[i] > LIMITCHECKCONECTED && jugadoresVivos[i])
                    {
                        SendMuerte(i + 1, 0,0f);
                        
                    }
               }
                }
        }
    }

    #region Gestion READY y CONECTADO

    /// <summary>
    /// Runs after every SendReady and stops unless all four seats are ready, so only a full room
    /// starts automatically here. Smaller rooms start through the vote path instead. On a full
    /// start it reports the ranked game, closes the room, runs the countdown, activates the players
    /// and removes the placeholder group.
    /// </summary>
    IEnumerator CheckAllReady(int numJugador)
    {
        GamePlayGui.instance.PreStartGame(MAXPLAYERS);
        for (int i = 0; i < MAXPLAYERS; ++i)
        {
            
            if (!jugadoresReady[i])
            {
                Debug.Log("TODOS NO! READY");
                yield break;
            }
        }
        preIniciado = true;
        animacionCamara.enabled = true;
        animacionCamara.Play();
        Debug.Log("INICIA ANIMACION");

        botonTestMode.SetActive(false);
        if (padreVote != null)
            padreVote.SetActive(false);
         GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
        if (GamePlayGui.instance.isRankedGame)
        {
            StartCoroutine(WebServices.ReportGameRanking(2, NetworkManager.uniqueRoomId, Application.loadedLevel + "", "1", 0, GameConfig.GetIdUsuario()));
        }
        if (PhotonNetwork.room != null && PhotonNetwork.room.open)
        {
            PhotonNetwork.room.open = false;
        }
        

        yield return StartCoroutine(GamePlayGui.instance.StartGame());
        StartCoroutine(ActivarJugadores(numJugador));
        for (int i = 0; i < MAXPLAYERS; ++i)
        {
            jugadoresTiempoConectado[i] = Time.time;
        }
        ultimoCheckeoConectados = Time.time;
        Debug.Log("TODOS READY");
        iniciado = true;
        GameObject.Destroy(waitinOpponents[0].transform.parent.gameObject);
        botonTestMode.SetActive(false);


    }
    #endregion

    #region Gestion Salir de la Partida



    /// <summary>
    /// Counts alive seats; numJugadorGanador ends up as the highest-numbered alive seat, which is
    /// the winner when exactly one remains. Returns true while more than one seat is alive.
    /// </summary>
    bool CheckVivos()
    {
        contadorVivos = 0;
        for (int i = 0; i < MAXPLAYERS; ++i)
        {
            if (jugadoresVivos[i])
            {
                 ++contadorVivos;
                numJugadorGanador = i + 1;
            }
        }
    

        if (contadorVivos > 1)
            return true;
        
        return false;
    }
    #endregion

    #region Inciar Player
    /// <summary>
    /// When numJugador equals MAXPLAYERS, waits the current ping in seconds (120 ms waits 0.12 s)
    /// before activating. It then stamps the run start time, enables every spawned PlayerRunner and
    /// starts the camera follow.
    /// </summary>
    IEnumerator ActivarJugadores(int numJugador)
    {
        if (numJugador == MAXPLAYERS)
            yield return new WaitForSeconds((float)PhotonNetwork.GetPing() / 1000);
        tiempoInicio = Time.time;
        
        for (int i = 0; i < MAXPLAYERS; ++i)
        {
            if(jugadores[i]!=null)
            if (jugadores[i].GetComponent<PlayerRunner>() != null)
                jugadores[i].GetComponent<PlayerRunner>().enabled = true;
        }
        Camera.main.transform.parent.transform.GetComponent<SmoothFollow2D>().enabled = true;
    }
    #endregion

    #region Instanciar Player
    /// <summary>
    /// Spawns the seat's avatar at its spawn point with its height forced to 0.1, and hides that
    /// spot's placeholder; conversorPosiciones must already be set for the seat. The local avatar
    /// is configured from PlayerConfig, tagged PlayerMine and followed by the camera. A remote one
    /// takes gender from outfit field 8 ("1" selects the boy flag) and is dressed with the received
    /// fields.
    /// </summary>
    void InstanciarPlayerLocal(int numJugador,int numOwner, string[] datosVestimenta)
    {

        jugadores[numJugador - 1] = Instantiate(jugadorPrefab, jugadoresPosiciones[conversorPosiciones[numJugador - 1]].transform.position, jugadorPrefab.transform.rotation) as GameObject;
        jugadores[numJugador - 1].transform.position = new Vector3(jugadores[numJugador - 1].transform.position.x, 0.1f, jugadores[numJugador - 1].transform.position.z);
        if (waitinOpponents[conversorPosiciones[numJugador - 1]] != null)
            waitinOpponents[conversorPosiciones[numJugador - 1]].SetActive(false);
        //Comprobar si el que se ha dado ready eres tu
        if(numJugador == numOwner)
        {
            
                jugadores[numJugador - 1].GetComponent<PlayerRunner>().ConfigGeneral(numJugador == numOwner, numJugador, PlayerConfig.GetChico());
                jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, (int)Game.Runner, null);
            
            jugadores[numJugador - 1].tag = "PlayerMine";
            Camera.main.transform.parent.transform.GetComponent<SmoothFollow2D>().target = jugadores[numJugador - 1].transform;
		}
		else
		{
			
            jugadores[numJugador - 1].GetComponent<PlayerRunner>().ConfigGeneral(numJugador == numOwner, numJugador, (datosVestimenta[8] == "1"));
            jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, (int)Game.Runner, datosVestimenta);
            

		}


		StartCoroutine(EfectoConectarse (conversorPosiciones[numJugador-1]));
    }



    /// <summary>
    /// Plays a sound and shows the join effect at the spawn index for one second, but only after
    /// this client has a seat.
    /// </summary>
    IEnumerator EfectoConectarse(int num)
    {
        if (NetworkManager.numJugadorRoom == 0)
            yield break;
        

        AudioManager.instance.PlayOneShot (efectos [6]);
        efectosConectarse[num].SetActive(true);
        yield return new WaitForSeconds(1f);

        efectosConectarse[num].SetActive(false);
       
    }
    #endregion

    #region Cambiar Camara
    /// <summary>
    /// Points the camera at the lowest-numbered alive seat and tags it PlayerMine; does nothing in
    /// test mode.
    /// </summary>
    public void AsignarCamaraToVivo()
    {
        if (testMode)
            return;
        for (int i = 0; i < MAXPLAYERS; ++i)
        {
            if (jugadoresVivos[i])
            {
                Camera.main.transform.parent.transform.GetComponent<SmoothFollow2D>().target = jugadores[i].transform;
                jugadores[i].tag = "PlayerMine";
                Debug.Log("Jugador Vivo num " + (i + 1));
                break;
            }
        }
    }
    #endregion


    #region AsignarPosicionJugadores y AllDead/hasGanado/ganar
        /// <summary>
        /// Place equals the number of seats still alive, self included, so 3 alive gives 3rd place.
        /// Callers run it before the local seat is marked dead.
        /// </summary>
        public void AsignarPosicion()
        {
            int vivos = 0;
            for (int i = 0; i < MAXPLAYERS; ++i)
            {
                if (jugadoresVivos[i])
                {
                    ++vivos;
                   

                }
            }

        tuPosicionFinal = vivos;
        GanarGui.tuPosicionFinal = tuPosicionFinal;
        Debug.Log("Posicion Partida " + tuPosicionFinal);
        }

    #endregion

    #region GENERAR ESCENARIO
    List<int> posibilidadesGeneracionEscenario = new List<int>();
    /// <summary>
    /// Picks a random block among the four that is neither the current nor the previous one. With
    /// current 2 and previous 0 the choice is 1 or 3; at the start both are 0, so 1, 2 or 3 can
    /// come. The chosen scene object is moved, not instantiated, to the end anchor of the last
    /// block and becomes the new anchor.
    /// </summary>
    public void GenerarBloqueEscenario()
    {
        numBloquesGenerados++;
        posibilidadesGeneracionEscenario.Clear();
        for (int i = 0; i < 4; i++)
        {
            if(i!=bloqueElegidoActual && i != bloqueElegidoAnterior)
                posibilidadesGeneracionEscenario.Add(i);
        }
        int bloqueElegido = posibilidadesGeneracionEscenario[Random.Range(0, posibilidadesGeneracionEscenario.Count)];
        bloqueElegidoAnterior = bloqueElegidoActual;
        bloqueElegidoActual = bloqueElegido;

        prefabEscenario[bloqueElegido].transform.position = ultimoPrefEscenarioGenerado.nextPositionA.transform.position;
        ultimoPrefEscenarioGenerado = prefabEscenario[bloqueElegidoActual].GetComponent<EscenarioRunner>();


    }
    #endregion

    #region RPC
    /// <summary>
    /// Every RPC that indexes by seat checks it is in 1..MAXPLAYERS first.
    /// </summary>
    private bool NumJugadorValido(int numJugador)
    {
        return numJugador >= 1 && numJugador <= MAXPLAYERS;
    }

    /// <summary>
    /// Handles a profile from any client, the local one included, and profiles replayed by
    /// AwaitToDatos to late joiners. Experience and rank points are stored before the duplicate
    /// check, so repeats refresh them. The seat is then mapped: the local seat to spawn index 0, a
    /// remote seat to the first free index 1..3 with its Photon ID recorded. Finally it sets the
    /// nick, marks the seat ready, spawns the avatar, checks the crown and checks whether all seats
    /// are ready.
    /// </summary>
    [RPC]
    void SendReady(string[] datos)
    {
        if (datos == null || datos.Length < misDatosConfiguracion.Length)
            return;
        int numJugador = int.Parse(datos[0]);
        if (!NumJugadorValido(numJugador))
            return;


        experienciaUsuarios[numJugador - 1] = int.Parse(datos[6]);
        
        
        rankPointsUsuarios[numJugador - 1] = int.Parse(datos[4]);


        // A seat that already has a spawn index was handled before; only the scores above are
        // refreshed.
        if (indiceConversionPosicionesLibres.ContainsValue(numJugador))
            return;
        
        
        jugadoresVivos[numJugador - 1] = true;
        // Feeds the wait loop in ConfigurandoDatosNET.
        contadorUsuariosRecibidos++;





        if (numJugador == NetworkManager.numJugadorRoom)//Da igual si es local que si es remoto, porque el numJugador== Id del Mensaje y los conversores
            
        {
            indiceConversionPosicionesLibres[0] = numJugador;
            conversorPosiciones[numJugador - 1] = 0;
            
        }
        else
        {
            playersPositionId[numJugador] = int.Parse(datos[3]);
            if (indiceConversionPosicionesLibres.ContainsValue(-1))
            {

                if (indiceConversionPosicionesLibres[1] == -1)
                {

                    conversorPosiciones[numJugador - 1] = 1;
                    indiceConversionPosicionesLibres[1] = numJugador;
                }
                else if (indiceConversionPosicionesLibres[2] == -1)
                {
                    indiceConversionPosicionesLibres[2] = numJugador;
                    conversorPosiciones[numJugador - 1] = 2;
                }
                else if (indiceConversionPosicionesLibres[3] == -1)
                {
                    indiceConversionPosicionesLibres[3] = numJugador;
                    conversorPosiciones[numJugador - 1] = 3;
                }
            }
        }


        


        jugadoresNicks[numJugador - 1] = datos[1];

        GamePlayGui.instance.SetNick(datos[1], conversorPosiciones[numJugador - 1],datos.Length>4?int.Parse(datos[4]):0,datos.Length>5?int.Parse(datos[5]):0);


        jugadoresReady[numJugador - 1] = true;
        InstanciarPlayerLocal(numJugador,NetworkManager.numJugadorRoom,datos[2].Split('_'));
        // The crown check runs for every new seat, so a stronger player joining later can take the
        // crown.
        AsignarCopa(numJugador,rankPointsUsuarios[numJugador-1],experienciaUsuarios[numJugador-1]);
        StartCoroutine(CheckAllReady(numJugador));

        



    }

    /// <summary>
    /// Handles one death per seat and records its survival time. While the local player is dead and
    /// results are not shown, place = 1 + number of seats with a longer time than tiempoFinal.
    /// Example: times {99999, 42, -1, 30} with local time 42 gives place 2. The seat is then killed
    /// and marked dead. If one or no seats remain alive, the match ends; otherwise a local death
    /// moves the camera and shows the loss screen.
    /// </summary>
    [RPC]
    public void SendMuerte(int numJugador, int posicion, float tiempoVivo)
    {
        if (!NumJugadorValido(numJugador))
            return;
        if (jugadoresReportados.Contains(numJugador)|| eventoApplicationPaused)
            return;
        jugadoresReportados.Add(numJugador);
        
        Debug.Log("Debug Log Send Muerte " + numJugador + " " + contadorPosicionActual);
        jugadoresTiempoFinal[numJugador - 1] = tiempoVivo;

        if (numJugador == NetworkManager.numJugadorRoom)//Comprobar si es local o  no
        {
            muerto = true;
        }

        // A seat with no avatar still records the report and time but stays counted alive.
        if (jugadores[numJugador - 1] == null)
        {
            
            return;
        }
            
        if (muerto)
        {
            if (!GamePlayGui.instance.mostradoMenuGanar)
            {
                int contadorPos = 1;
                foreach (float f in jugadoresTiempoFinal)
                {
                    if (f > tiempoFinal)
                    {
                        contadorPos++;
                    }
                }
                Debug.Log("*** CAMBIO POSICION " + tuPosicionFinal + " TRAS COMPARAR " + contadorPos);
                tuPosicionFinal = contadorPos;
                GanarGui.tuPosicionFinal = tuPosicionFinal;
            }

        }
        jugadores[numJugador - 1].GetComponent<PlayerRunner>().Morir();
        jugadoresVivos[numJugador - 1] = false;
        string texto = string.Empty;





        // CheckVivos also leaves the surviving seat in numJugadorGanador for the Ganar call below.
        if (!CheckVivos())
        {
            Camera.main.transform.parent.transform.GetComponent<SmoothFollow2D>().Terminar();
            finalizada = true;
            if (!GamePlayGui.instance.mostradoMenuGanar)
            {
                if (numJugador == NetworkManager.numJugadorRoom)
                {
                    // The first argument of HasGanado is true only when the local player is still
                    // alive, that is, has won.
                    StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, false, bonusExtraMoneda,retoGanado));
                }
                else if(!muerto)
                {
                    StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, false, bonusExtraMoneda, retoGanado));
                }
            }
            if(!testMode)
                jugadores[numJugadorGanador - 1].GetComponent<PlayerRunner>().Ganar(); 

        }
        else
        {
            if (numJugador == NetworkManager.numJugadorRoom)
            {
                AsignarCamaraToVivo();
                if (!GamePlayGui.instance.mostradoMenuGanar)
                    StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, !(contadorVivos == 1),bonusExtraMoneda, retoGanado));
            }
            else if (muerto)
            {
                AsignarCamaraToVivo();
            }
        }
    }



    /// <summary>
    /// Refreshes the heartbeat clock that CheckDesconectados compares against LIMITCHECKCONECTED.
    /// </summary>
    [RPC]//Envía el numero de jugador que lo está meneando
    public void SendConnected(int numJugador)
    {
        if (!NumJugadorValido(numJugador))
            return;
        jugadoresTiempoConectado[numJugador -1] = Time.time;
    }


    /// <summary>
    /// Replays a remote jump on that seat's avatar; ignored when the seat has no avatar.
    /// </summary>
    [RPC]
	public void SendSalto(int numJugador)
	{
		if (!NumJugadorValido(numJugador) || jugadores[numJugador - 1] == null)
			return;
		StartCoroutine(jugadores [numJugador - 1].GetComponent<PlayerRunner>().Saltar());
	}

    [RPC]
    public void SendAgacharse(int numJugador)
    {
        if (!NumJugadorValido(numJugador) || jugadores[numJugador - 1] == null)
            return;
        StartCoroutine(jugadores[numJugador - 1].GetComponent<PlayerRunner>().Agacharse());
    }

    /// <summary>
    /// Forwards coin pickups to GeneracionObstaculosRunner without checking the seat number.
    /// </summary>
    [RPC]
    public void SendMoneda(int numJugador, string nombreObjeto)
    {
        GeneracionObstaculosRunner.instance.DestroyMoneda(numJugador, nombreObjeto);
    }

    [RPC]
    public void SendPajaro(int numJugador, string nombreObjeto)
    {
        GeneracionObstaculosRunner.instance.DestroyPajaro(numJugador, nombreObjeto);
    }

    #endregion

    #region CONTROL DESTRUIR Y PAUSAS 
    /// <summary>
    /// Once the start sequence began, reports the local death so the others can rank it, then
    /// leaves the room and disconnects.
    /// </summary>
    public void OnApplicationQuit()
    {
		if (preIniciado) 
		{
			if (PhotonNetwork.room != null) 
			{
                NotificarMorir();
                PhotonNetwork.LeaveRoom();
			}
			if (PhotonNetwork.connected)
				PhotonNetwork.Disconnect ();
		}
    }


    /// <summary>
    /// A newcomer receives this client's profile as soon as it exists, and this client's vote if
    /// one was cast.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        StartCoroutine(AwaitToDatos(newPlayer));
        if (voteStart)
        {
            photonView.RPC("SendVoto", newPlayer, NetworkManager.numJugadorRoom);

        }

    }
    /// <summary>
    /// Polls every frame until the local profile has a seat, then sends it to the newcomer only.
    /// </summary>
    IEnumerator AwaitToDatos(PhotonPlayer newPlayer)
    {
        
        
        while (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty)
        {
            Debug.Log("** Esperando a tener tus datos asignados para enviarselos a la gente " + PhotonNetwork.player.ID);
            yield return 0;
        }
        photonView.RPC("SendReady", newPlayer, misDatosConfiguracion);


    }

    /// <summary>
    /// Before the start, frees the leaver's seat. It clears nick, ready, alive, vote marker, avatar
    /// and scores, and shows the placeholder again. It recomputes the crown if the leaver held it,
    /// and replays the local vote so the remaining voters may now be unanimous. During the match it
    /// marks the seat dead and runs SendMuerte locally, since each client sees the disconnect
    /// itself.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer outPlayer)
    {
        Debug.Log("***** Player Desconectado " + outPlayer.ID + " " + outPlayer.name);
        if (!preIniciado)
        {
            Debug.Log("ENTRA NO INICIADO");

            int position = 0;
            if (playersPositionId.ContainsValue(outPlayer.ID))
            {

                Debug.Log("ENCUENTRA EL ID ASIGNADO " + CheckVivos());

                if (playersPositionId[1] == outPlayer.ID)
                    position = 1;
                else if (playersPositionId[2] == outPlayer.ID)
                    position = 2;
                else if (playersPositionId[3] == outPlayer.ID)
                    position = 3;
                else if (playersPositionId[4] == outPlayer.ID)
                    position = 4;
                // A seat already dead or freed is not processed twice.
                if (!jugadoresVivos[position-1])
                {
                    return;
                }
                Debug.Log(jugadoresVivos[position - 1]+"ENCUENTRA EL ID ASIGNADO "+position);
                playersPositionId[position] = -1;

                waitinOpponents[conversorPosiciones[position-1]].SetActive(true);
                jugadoresNicks[position-1] = string.Empty;
                GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[position - 1],0,0);

                jugadoresReady[position - 1] = false;
                jugadoresVivos[position - 1] = false;
                jugadoresTiempoFinal[position - 1] = -1f;
                jugadoresVotosForze[position - 1] = false;
                if(padreVote!=null)
                    padreVote.transform.GetChild(conversorPosiciones[position - 1]).gameObject.SetActive(false);
                if (voteStart)
                {
                    SendVoto(NetworkManager.numJugadorRoom);
                }
                Destroy(jugadores[position-1]);
                Destroy(jugadores[position - 1].GetComponent<PlayerRunner>().sombra);
                rankPointsUsuarios[position - 1] = -1;
                experienciaUsuarios[position - 1] = 0;

                if (jugadorMasValiosoActual == position)
                {
                    Destroy(coronaAsignada);
                    coronaAsignada = null;
                    jugadorMasValiosoActual =  JugadorMasValioso();
                    AsignarCopa(jugadorMasValiosoActual, rankPointsUsuarios[jugadorMasValiosoActual - 1], experienciaUsuarios[jugadorMasValiosoActual - 1]);
                    Debug.Log("ENTRA AL RECALCULO DEASIGNAR COPA");
                }
            }
            // The seat number is looked up among the spawn index values to free the spot for the
            // next joiner; index 0 is never freed here.
            if (indiceConversionPosicionesLibres.ContainsValue(position))
            {
                if (indiceConversionPosicionesLibres[1]==position)
                    indiceConversionPosicionesLibres[1] = -1;
                else if (indiceConversionPosicionesLibres[2]==position)
                    indiceConversionPosicionesLibres[2] = -1;
                else if (indiceConversionPosicionesLibres[3]==position)
                    indiceConversionPosicionesLibres[3]=-1;
            }
        }
        else
        {
            if (!finalizada)
            {

                Debug.Log("** ENTRA A !finalizada");
                int position = 0;
                if (playersPositionId[1] == outPlayer.ID)
                    position = 1;
                else if (playersPositionId[2] == outPlayer.ID)
                    position = 2;
                else if (playersPositionId[3] == outPlayer.ID)
                    position = 3;
                else if (playersPositionId[4] == outPlayer.ID)
                    position = 4;

                Debug.Log("**** DESCONECTADO ENTRA " + position);
                if (!jugadoresVivos[position - 1])
                {
                    return;
                }
                Debug.Log("**** DESCONECTADO ENTRA " + position);
                // The seat is marked dead before SendMuerte so that CheckVivos no longer counts it
                // when deciding whether the match ends.
                jugadoresVivos[position - 1] = false;
                jugadoresTiempoFinal[position - 1] = -1f;

                SendMuerte(position, 0, 0f);
            }

        }


    }

    /// <summary>
    /// A lost connection ends the match for this client as a death and shows the disconnected
    /// screen.
    /// </summary>
    void OnConnectionFail(DisconnectCause cause)
    {
        if (finalizada)
            return;
        muerto = true;
        finalizada = true;
        GamePlayGui.instance.PararTodaLaGui();
        StartCoroutine(GamePlayGui.instance.Desconectado());
        Debug.Log("/**** OnConnectionFail " + cause);

    }

    public void OnDisconnectedFromPhoton()
    {
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.LeaveRoom();
        }
        muerto = true;
        finalizada = true;
        GamePlayGui.instance.PararTodaLaGui();
        StartCoroutine(GamePlayGui.instance.Desconectado());
        Debug.Log("/**** Desconectado OnDisconnectedFromPhoton ");
    }

    /// <summary>
    /// Sending the app to the background counts as a forfeit. If the match had started, the local
    /// rank and time are sent to the other players only. The room is left, and
    /// eventoApplicationPaused makes SendMuerte ignore anything that still arrives.
    /// </summary>
    void OnApplicationPause(bool _bool)
    {
        if (finalizada)
            return;
        if (_bool)
        {
            eventoApplicationPaused = true;
            muerto = true;
            finalizada = true;
            botonTestMode.SetActive(false);
            if (PhotonNetwork.room != null)
            {
                if (preIniciado|| iniciado)
                {
                    AsignarPosicion();
                    SetTiempoFinal();
                    photonView.RPC("SendMuerte", PhotonTargets.Others, NetworkManager.numJugadorRoom,tuPosicionFinal,GetTiempoFinal());
                }
                PhotonNetwork.LeaveRoom();
            }
            GamePlayGui.instance.PararTodaLaGui();
            StartCoroutine(GamePlayGui.instance.Desconectado());
            Debug.Log("/**** APP PAUSED OnApplicationPause ");
        }

    }

    /// <summary>
    /// The place is computed before the time is stamped. The report goes to All, so the local
    /// SendMuerte also runs and ranks this player.
    /// </summary>
    public void NotificarMorir()
    {
        AsignarPosicion();
        SetTiempoFinal();
        photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom, tuPosicionFinal, GetTiempoFinal());
    }

    /// <summary>
    /// Challenge success: the report always carries place 1 and marks the challenge as won.
    /// </summary>
    public void NotificarRetoPasado()
    {
        retoGanado = true;
        SetTiempoFinal();
        tuPosicionFinal = 1;
        photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom, tuPosicionFinal, GetTiempoFinal());
    }

    #endregion

    #region Algo
    float GetTiempoFinal()
    {
        return tiempoFinal;
    }

    /// <summary>
    /// Survival time is measured from the activation time set in ActivarJugadores.
    /// </summary>
    void SetTiempoFinal()
    {
        tiempoFinal = Time.time - tiempoInicio;
    }

    /// <summary>
    /// Requests a web page and gives up after 2.5 s of frames. desconectado becomes true on timeout
    /// or on any request error.
    /// </summary>
    public IEnumerator CheckConnection()
    {
        float tiempo = 0;
        WWW www = new WWW("google.com");


        
        while (!www.isDone)
        {
            tiempo += Time.deltaTime;
            if (tiempo >= 2.5f)
            {
                desconectado = true;
                break;
            }
            yield return null;
        }        
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            desconectado = true;
        }
        else
        {
            desconectado = false;
        }
        Debug.Log(desconectado +" Tiempo conn to Google "+ tiempo);
    }
#endregion

    #region preparacionRunnerClassic
    public void BonusExtra()
    {
        bonusExtraMoneda++;
    }

    /// <summary>
    /// Runs while the match is started or the local player is dead, unless paused. extraVel =
    /// extraVelInicial + elapsed / 13, capped at 10. At 65 s from an initial 0 it is 5, and it
    /// reaches the cap at 130 s.
    /// </summary>
    public void AumentarVelocidad()
    {
        
        if (!iniciado && !muerto || pausar)
            return;
        
        extraVel = extraVelInicial + ((Time.time - tiempoInicio) / 13);
        if (extraVel > 10f)
            extraVel = 10f;
    }

    /// <summary>
    /// Returns the seat (1..4) with the most rank points, breaking ties by higher experience; a
    /// full tie keeps the lowest seat. Empty seats hold -1 points and 0 experience, so they only
    /// win when no seat is ranked.
    /// </summary>
    public int JugadorMasValioso()
    {
        int mayorPuntuacion = -1000;
        int numeroJugadorMayorPuntuacion=0;
        for (int i = 0; i < rankPointsUsuarios.Length; i++)
        {
            if(rankPointsUsuarios[i] > mayorPuntuacion)
            {
                numeroJugadorMayorPuntuacion = i;
                mayorPuntuacion = rankPointsUsuarios[i];
            }
            else if (rankPointsUsuarios[i] == mayorPuntuacion)
            {
                if (experienciaUsuarios[i] > experienciaUsuarios[numeroJugadorMayorPuntuacion])
                    numeroJugadorMayorPuntuacion = i;
            }
        }

        return (numeroJugadorMayorPuntuacion+1);
    }

    /// <summary>
    /// Crowns the seat only if its experience reaches the level-5 threshold from BalanceoJuego and
    /// it is currently the most valuable player. The crown is taken from the previous holder first.
    /// </summary>
    void AsignarCopa(int numJugadorConectado,int ranked,int experiencia)
    {
        if(BalanceoJuego.GetExpParaNivel5() <= experiencia)
        {
            
            int mejorJugador = JugadorMasValioso();
            if (mejorJugador == numJugadorConectado)
            {

                if (coronaAsignada != null&&jugadores[numJugadorConectado-1]!=null)
                {
                    jugadores[jugadorMasValiosoActual-1].GetComponent<PlayerRunner>().QuitarCorona();
                }

                jugadorMasValiosoActual = mejorJugador;
                
                if (jugadores[numJugadorConectado - 1] != null)
                {
                    jugadores[numJugadorConectado - 1].GetComponent<PlayerRunner>().AsignarCorona();
                }
                
            }
        }
    }

    /// <summary>
    /// Vote button handler: broadcasts the local vote to all, itself included, and hides the
    /// button.
    /// </summary>
    public void VoteStart()
    {
        voteStart = true;
        photonView.RPC("SendVoto", PhotonTargets.All,NetworkManager.numJugadorRoom);
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
    }

    int ContadorQuierenEmpezar()
    {
        int contadorJugadoresQuierenEmpezar = 0;

        for (int i = 0; i < MAXPLAYERS; i++)
            if (jugadoresVotosForze[i])
            {
                contadorJugadoresQuierenEmpezar++;
            }

        return contadorJugadoresQuierenEmpezar;
    }

    /// <summary>
    /// True when the number of claimed seats equals the room's player count, every such seat voted,
    /// and there are at least two players. Example: 3 players, 3 seats claimed, 3 votes gives true.
    /// </summary>
    bool TodosQuierenEmpezar()
    {

        int contadorJugadoresVivos = 0;
        int contadorJugadoresQuierenEmpezar = 0;
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            if (playersPositionId[i + 1] != -1)
            {
                contadorJugadoresVivos++;
            }

            if (jugadoresVotosForze[i])
            {
                contadorJugadoresQuierenEmpezar++;
            }
        }

        if (PhotonNetwork.room != null&&contadorJugadoresVivos == PhotonNetwork.room.playerCount&& contadorJugadoresVivos == contadorJugadoresQuierenEmpezar&&PhotonNetwork.room.playerCount>1)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Ignores votes from seats without a spawn index. It shows the voter's marker over its spawn
    /// point and records the vote. When the vote is unanimous before the start, it closes the room
    /// and tells everyone to force-start; several clients may send that, which SendForzeReady
    /// tolerates.
    /// </summary>
    [RPC]
    public void SendVoto(int numJugador)
    {
        if (!NumJugadorValido(numJugador) || instance.conversorPosiciones[numJugador - 1] < 0)
            return;
        if (padreVote==null)
        {
            padreVote = GameObject.Find("VoteOponents");
        }
        padreVote.transform.GetChild(instance.conversorPosiciones[numJugador-1]).gameObject.SetActive(true);
        jugadoresVotosForze[numJugador - 1] = true;
        if (TodosQuierenEmpezar()&&!preIniciado)
        {
            PhotonNetwork.room.open = false;

            photonView.RPC("SendForzeReady", PhotonTargets.All);
        }
    }
    /// <summary>
    /// Makes a forced start run at most once per client however many SendForzeReady messages
    /// arrive.
    /// </summary>
    bool enviadoForzeReadyCentinela=false;
    [RPC]
    public void SendForzeReady()
    {
        // A client whose profile was never sent cannot take part in the forced start, so it goes
        // back to matchmaking through IniciarRepetirPartida.
        if ((misDatosConfiguracion[0] == null||misDatosConfiguracion[0]==string.Empty))
        {
            StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());
            return;
        }
        if (enviadoForzeReadyCentinela)
            return;
        botonTestMode.SetActive(false);



        enviadoForzeReadyCentinela = true;
        Debug.Log("Forzar ready!");
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            // Non-voters are marked dead with time -1, matching what ForzarReady does locally.
            if (!jugadoresVotosForze[i])
            {
                jugadoresTiempoFinal[i] = -1f;
                jugadoresVivos[i] = false;
            }
        }
        padreVote.SetActive(false);
        
      
        
        StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));

    }

    /// <summary>
    /// Checks every frame until the room has two players or is gone, then shows the vote button
    /// unless the match is starting or in test mode.
    /// </summary>
    IEnumerator MostrarBotonTrasVotarMasUsuarios()
    {
        while (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < 2)
        {
            yield return 0;
        }

        if (preIniciado || testMode)
            yield break;
       
        GamePlayGui.instance.botonVotaEmpezar.SetActive(true);
    }


    /// <summary>
    /// Shows the challenge text picked by the room's RetoNum property (1-based into the challenge
    /// arrays) for 4 s. It then starts alone through ForzarReady and sets retoMode, which turns off
    /// the heartbeat checks. It plays a sound effect 4 s later.
    /// </summary>
    IEnumerator IniciarReto()
    {
        retoLabel.gameObject.SetActive(true);
        retoLabel.text = string.Format(Language.Get(GameConfig.RETO_ESCENARIO_LABEL[(int)NetworkManager.customGameProperties["RetoNum"]-1]), GameConfig.RETO_ESCENARIO_INFO[(int)NetworkManager.customGameProperties["RetoNum"] - 1]);
        yield return new WaitForSeconds(4f);
        retoLabel.gameObject.SetActive(false);
        StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
        GanarGui.retoMode = 1;
        
        yield return new WaitForSeconds(4f);
        AudioManager.instance.PlayUp(1, efectos[4], .2f);

    }
    /// <summary>
    /// Found by name on the first SendVoto, so it stays null until a vote arrives and every other
    /// user checks it first.
    /// </summary>
    private GameObject padreVote;
    #endregion

}
