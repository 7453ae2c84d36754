/*
 * Runs a four-player networked round over Photon in which each client repeats a move sequence that
 * the master client broadcasts, and any client that misses a move is knocked out. Awake and Start
 * reset the shared per-player arrays. ConfigurandoDatosNET claims a player number and broadcasts
 * SendReady, and each SendReady places that player in a visual slot and spawns them. Once all four
 * are ready, or every player has voted, the match starts. From then on Update drives
 * MovimientoMaster and a heartbeat check until SendMuerte leaves at most one player alive. All
 * arrays are indexed by player number minus one, and player numbers run from 1 to MAXPLAYERS.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class FitnessManager : Photon.MonoBehaviour
{
    
	/// <summary>
	/// Seconds between the SendConnected heartbeats that CheckDesconectados broadcasts.
	/// </summary>
	public const float ENVIARCONECTADO=1.5f;
    /// <summary>
    /// Seconds without a heartbeat after which another player is treated as dead once the match has
    /// started. Awake also copies it into cuentaInicial as the first move window.
    /// </summary>
    public const float LIMITCHECKCONECTED = 3.5f;
    public const int MAXPLAYERS = 4;

    public GameObject[] prefabsCorona;

	/// <summary>
	/// Set when the app is paused mid-match. From then on SendMuerte ignores every call, including
	/// the RPCs that this client sent itself.
	/// </summary>
	private bool eventoApplicationPaused; 
    public GameObject coronaAsignada;

	public GameObject[] efectosConectarse;
	
	public GameObject[] waitinOpponents;

    private bool desbloquear;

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

	public bool desconectado;

	//Bools importantes
	public bool iniciado;
	public bool preIniciado;
	public bool finalizada;
	public bool pause;
	public bool muerto;
	public float tiempoInicio;
	public float tiempoFinal;
	private bool fastCheckIn;
	public bool comprobandoConex;

    public GameObject jugadorPrefab;
    public GameObject zonaRespawn;

	public GameObject[] jugadores;
    public GameObject[] jugadoresPosiciones;
    /// <summary>
    /// Maps a player number minus one to a visual slot index (0 to 3) in jugadoresPosiciones,
    /// waitinOpponents, efectosConectarse and the vote markers. It stays -1 until SendReady places
    /// that player, and the local player always gets slot 0.
    /// </summary>
    public int[] conversorPosiciones;
    public int indiceConversorPosiciones;
    public string[] jugadoresNicks;
    /// <summary>
    /// Seconds survived. Awake seeds 99999 so that players still alive rank ahead in SendMuerte's
    /// count, and empty or dropped places get -1 so that they rank behind.
    /// </summary>
    public float[] jugadoresTiempoFinal;
    /// <summary>
    /// Time.time of the last SendConnected heard from each player, which CheckDesconectados
    /// compares against LIMITCHECKCONECTED.
    /// </summary>
    public float[] jugadoresTiempoConectado;
	public float ultimoCheckeoConectados;
	public bool[] jugadoresReady;
	public bool[] jugadoresVivos;
    /// <summary>
    /// Player numbers whose death has already been processed, so a repeated SendMuerte for the same
    /// player does nothing.
    /// </summary>
    public System.Collections.ArrayList jugadoresReportados = new System.Collections.ArrayList();

	//Instancia Estática
	public static FitnessManager instance;
    public UIRoot uiRoot;

    const int indicePos1 = 0;
    const int indicePos2 = 1;
    const int indicePos3 = 2;
    const int indicePos4 = 3;

    private int contadorPosicionActual = MAXPLAYERS;
    private int jugadorMasValiosoActual = 1;
    /// <summary>
    /// Player number (1 to 4) mapped to the Photon player ID that holds it, or -1 while free.
    /// Claimed in ConfigurandoDatosNET and SendReady, and cleared on a pre-match disconnect.
    /// </summary>
    private Dictionary<int, int> playersPositionId = new Dictionary<int, int>();
    /// <summary>
    /// Visual slot index mapped to the player number shown there, or -1 while free. The reverse of
    /// conversorPosiciones.
    /// </summary>
    private Dictionary<int, int> indiceConversionPosicionesLibres = new Dictionary<int, int>();
    public int[] experienciaUsuarios = new int[MAXPLAYERS];
    public int[] rankPointsUsuarios = new int[MAXPLAYERS];
   
    public int bonusExtraMoneda;

	public Animation animacionCamara;
	public int contadorVivos;
    public GameObject guiBotones;
	public GameObject master;
	public PlayerFitness playerPrincipal;
	public Animation masterAnimation;
	public TutorialFitness tutoFit;
	public Animation palancaAnim;
	public int tuPosicionFinal = 1;

    public int numJugadorGanador = 1;

    int indiceSonido=2;
	
	/// <summary>
	/// Current length of the move window in seconds. ConversorIndice shrinks it once per move.
	/// </summary>
	public float cuentaInicial =3.5f;
    public GameObject botonTestMode;
    public GameObject textoTestModeReady;
    public bool testMode;
    public bool pausar;
    public bool retoGanado;
    /// <summary>
    /// Time.time when a GetTutorialHecho-false pause began. The button handlers use it to shift the
    /// GUI start time by the length of the pause.
    /// </summary>
    float tiempoInicioPausa;
    public Camera camaraGP;
    public GameObject agujaReloj;
    public UILabel retoLabel;
    /// <summary>
    /// Which player numbers have voted to start early. SendForzeReady removes every player who did
    /// not vote.
    /// </summary>
    public bool[] jugadoresVotosForze = new bool[MAXPLAYERS];
    /// <summary>
    /// Update starts a MovimientoMaster coroutine every frame, and this flag lets only one move
    /// step run at a time.
    /// </summary>
    bool realizandoMovimiento;
    float tiempoEspera;
    bool voteStart;
    GameObject padreVote;

    /// <summary>
    /// The seven strings broadcast through SendReady: [0] player number, [1] nick cut to 10
    /// characters, [2] outfit string split on '_', [3] Photon ID, [4] ranking or "-1", [5] level,
    /// [6] experience. An empty [0] means this client has not claimed a number yet.
    /// </summary>
    string[] misDatosConfiguracion = new string[7];


    /// <summary>
    /// Incremented by each new SendReady. ConfigurandoDatosNET waits for it to reach the room's
    /// player count.
    /// </summary>
    private int contadorUsuariosRecibidos = 1;

    private string animacionSeleccionada = string.Empty;
	
	/// <summary>
	/// The clock hand turns from origen to destino, a full 360-degree turn on z, during each move
	/// window.
	/// </summary>
	private Vector3 origen = new Vector3(0,180,0);
	private Vector3 destino = new Vector3(0,180,360);

    /// <summary>
    /// Makes SendForzeReady act only once, although every client that sees the final vote
    /// broadcasts it.
    /// </summary>
    bool enviadoForzeReadyCentinela;

	void Awake(){
        cuentaInicial = LIMITCHECKCONECTED;
		Instantiate(prefabAudioManager);
		instance = this;
		GanarGui.tuPosicionFinal = 0;
		GanarGui.empate = false;

        GanarGui.testMode = false;
        GanarGui.retoMode = 0;
        retoGanado = false;



        // Every slot starts ready=false, alive=true, nick empty, final time 99999, slot -1,
        // heartbeat now, experience 0 and rank -1. Later code treats -1 and 99999 as markers for a
        // free slot and a player still alive.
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
            jugadoresTiempoFinal[i] = 99999;
            conversorPosiciones[i] = -1;
            jugadoresTiempoConectado[i] = Time.time;
            playersPositionId.Add(i +1, -1);
            experienciaUsuarios[i] = 0;
            rankPointsUsuarios[i] = -1;
        }
        indiceConversionPosicionesLibres.Add(indicePos1, -1);
        indiceConversionPosicionesLibres.Add(indicePos2, -1);
        indiceConversionPosicionesLibres.Add(indicePos3, -1);
        indiceConversionPosicionesLibres.Add(indicePos4, -1);


        // When GetTutorialHecho is true, Tipo 3 starts the solo run through IniciarReto. Any other
        // Tipo shows the test-mode button after a delay. Otherwise the TutorialFitness component
        // is enabled. Both non-default paths remove the waiting placeholders.
        if (GameConfig.GetTutorialHecho(TF.FITNESS))
        {
            if ((int)NetworkManager.customGameProperties["Tipo"] == 3)
            {
                Destroy(waitinOpponents[0]);
                Destroy(waitinOpponents[1]);
                Destroy(waitinOpponents[2]);
                Destroy(waitinOpponents[3]);
                StartCoroutine(IniciarReto());
            }
            else
            {
                StartCoroutine(MostrarBotonTestMode());
            }

        }
        else
        {
            tutoFit.enabled =true;
            Destroy(  waitinOpponents[0]);
            Destroy(  waitinOpponents[1]);
            Destroy( waitinOpponents[2]);
            Destroy( waitinOpponents[3]);
    }

        // Destroy only takes effect at the end of the frame, so SetActive still works on destroyed
        // placeholders here. The coroutine waits one frame and then checks for null, so particles
        // are enabled only on placeholders that survived.
        for(int i=0;i<MAXPLAYERS;i++){
			waitinOpponents[i].SetActive(true);
            StartCoroutine(PostActivarParticulaWait(waitinOpponents[i].transform.GetChild(0).gameObject));
		}

        // Screens taller than 640 pixels get a wider camera field of view, and Start raises the UI
        // manual height to match.
        if (Screen.height > 640)
        {
            camaraGP.fieldOfView = 63;
        }
        

    }

    /// <summary>
    /// Waits one frame before activating the particle child. The null check skips placeholders that
    /// were destroyed in Awake.
    /// </summary>
    IEnumerator PostActivarParticulaWait(GameObject go)
    {
        yield return 0;
        if (go != null)
        {
            go.SetActive(true);
        }
    }

	void Start ()
	{


        
        GamePlayGui.instance.numMiniJuego = (int)Game.Fitness;

		if (!GameConfig.GetTutorialHecho(TF.FITNESS)){
			GamePlayGui.instance.tutorialActivado = true;
		}
		GamePlayGui.instance.nombreMinijuego = "Fitness";
        // Resets the local player number to 0 until ConfigurandoDatosNET claims one.
        // EfectoConectarse and SendReady rely on 0 meaning that no number has been claimed yet.
        NetworkManager.numJugadorRoom = 0;
        PhotonNetwork.isMessageQueueRunning = true;
        

		Debug.Log("ENTRA A START FITNESS " + PhotonNetwork.player.ID);
		
		AudioManager.instance.PlayUpComparerLoop( 1,true,themeIni,1);
		
		GamePlayGui.instance.themeAudio = themeAudio;
		GamePlayGui.instance.themeGanar = themeGanar;
		GamePlayGui.instance.themePerder = themePerder;
		GamePlayGui.instance.themeIni = themeIni;
		GamePlayGui.instance.themePerderMedio = themePerderMedio;

        if (Screen.height > 640)
        {
            uiRoot.manualHeight =868;
         }


        if (PhotonNetwork.isMasterClient)
        {
            // Only the master client generates the move sequence. Sending it AllBuffered gives
            // every client, including later joiners, the same array.
            photonView.RPC("SendSecuencia", PhotonTargets.AllBuffered, FitnessGeneracion.instance.GenerarSecuencia());    
        }


        // Player-number negotiation runs as a coroutine because it must wait for other clients'
        // SendReady calls.
        StartCoroutine( ConfigurandoDatosNET());

	}


    /// <summary>
    /// After six seconds, shows the test-mode button only in an unranked room that is not full and
    /// has not started. It then waits for a second player before showing the vote button.
    /// </summary>
    IEnumerator MostrarBotonTestMode()
    {
        yield return new WaitForSeconds(6);

        if (PhotonNetwork.room == null || GamePlayGui.instance.isRankedGame)
        {
            yield break;
        }

        if(testMode || iniciado || PhotonNetwork.room == null ||PhotonNetwork.room.playerCount == MAXPLAYERS){
            botonTestMode.SetActive(false);
            GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
            yield break;
        }

        

        botonTestMode.SetActive(true);

        StartCoroutine(MostrarBotonTrasVotarMasUsuarios());
    }

    /// <summary>
    /// Switching to test mode clears every vote, leaves the current room and lets CrearPrivada
    /// rebuild a private room. It does nothing once the match has started or the room is full.
    /// </summary>
    public void TestMode()
    {

        if (testMode || iniciado || PhotonNetwork.room == null || PhotonNetwork.room.playerCount == MAXPLAYERS || !PhotonNetwork.connected)
        {
            botonTestMode.SetActive(false);
            GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
            return;
        }

        for (int i = 0; i < MAXPLAYERS; i++)
        {
            jugadoresVotosForze[i] = false;
        }
        testMode =true;
        GanarGui.testMode =true;
        
        
        PhotonNetwork.LeaveRoom();
        StartCoroutine(CrearPrivada());
        botonTestMode.SetActive(false);
      }

    /// <summary>
    /// Starts the match without waiting for four ready players. Other players who did not vote are
    /// despawned and marked dead with final time -1. preIniciado is set first so that disconnect
    /// handling switches to the in-match path.
    /// </summary>
    public IEnumerator ForzarReady(int numJugador)
    {
        preIniciado = true;
        
        if(padreVote!= null){
            padreVote.SetActive(false);
        }
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
        if(waitinOpponents[0] != null){

			Destroy(waitinOpponents[0]);
			Destroy(waitinOpponents[1]);
			Destroy(waitinOpponents[2]);
			Destroy(waitinOpponents[3]);
		}

        for (int i = 0; i < MAXPLAYERS; i++)
        {
            // The local player is skipped through the player number check, so it is never removed
            // even though it may not have voted.
            if (jugadores[i] != null && i != NetworkManager.numJugadorRoom - 1)
            {
                if (!jugadoresVotosForze[i])
                {
                    jugadoresNicks[i] = string.Empty;
                    GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[i],0,0);
                    jugadoresReady[i] = false;
                    Destroy(jugadores[i].GetComponent<PlayerFitness>().sombra);
                    Destroy(jugadores[i]);
                }
            }
            if (i + 1 != NetworkManager.numJugadorRoom && !jugadoresVotosForze[i])
            {   // an empty place ranks behind the players, as in SendForzeReady
                jugadoresVivos[i] = false;
                jugadoresTiempoFinal[i] = -1;
            }
        }

        // The GUI start sequence must finish before players are enabled and heartbeats are reset.
        // Otherwise the countdown time would count as silence in CheckDesconectados.
        yield return StartCoroutine(GamePlayGui.instance.StartGame()) ;
        StartCoroutine(ActivarJugadores(numJugador));
        for(int i=0;i<MAXPLAYERS;i++){
			jugadoresTiempoConectado[i]=Time.time;
		}

		guiBotones.SetActive(true);
		ultimoCheckeoConectados = Time.time;
		iniciado =true;
		
    }

    /// <summary>
    /// Waits two seconds, then polls every 0.1 s until LeaveRoom has finished. It then makes sure
    /// Photon is connected before creating the private test room and forcing the start.
    /// </summary>
    IEnumerator CrearPrivada()
    {

        textoTestModeReady.SetActive(true);
        yield return new WaitForSeconds(2);

        while(PhotonNetwork.room != null){
            yield return new WaitForSeconds(0.1f);
        }
        textoTestModeReady.SetActive(false);

        yield return CheckConexion();
        NetworkManager.CreatePrivateTestRoom();
        GamePlayGui.instance.PartidaPrivada();
        StartCoroutine(ForzarReady( NetworkManager.numJugadorRoom ));
    }

    /// <summary>
    /// Waits out the initialising and disconnecting states and connects with the game version from
    /// GameConfig when offline, then waits until connected. If a connection is already in progress
    /// it returns at once without waiting.
    /// </summary>
    IEnumerator CheckConexion()
    {
        Debug.Log("**Conecta TRAINNING  Delay -1");
        while (PhotonNetwork.connectionState == ConnectionState.InitializingApplication)
        {
            yield return null;
        }
        Debug.Log("**Conecta TRAINNING Delay 0");
        if (PhotonNetwork.connectionState == ConnectionState.Connecting)
        {
            
            Debug.Log("**Conecta TRAINNING Delay 1");
            yield break;
            
        }

        while (PhotonNetwork.connectionState == ConnectionState.Disconnecting)
        {
            yield return null;
        }
       Debug.Log("**Conecta TRAINNING Delay 2");

        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings(GameConfig.GetValue((int)Tag.GameConfigType.GAME_VERSION) + string.Empty);
        }

        while (PhotonNetwork.connectionState == ConnectionState.Connecting || !PhotonNetwork.connected)
        {
            yield return null;
        }

        Debug.Log("**Conecta TRAINNING Delay 3 "+PhotonNetwork.connectionState+" "+ PhotonNetwork.connected);

    }

    /// <summary>
    /// Waits until a SendReady has arrived from every player in the room, then claims the lowest
    /// free player number and broadcasts this client's seven-field SendReady to everyone, itself
    /// included.
    /// </summary>
    IEnumerator ConfigurandoDatosNET()
    {
        Debug.Log("CONFIGURADOR " + PhotonNetwork.room.playerCount + " " + contadorUsuariosRecibidos);
        float tiempoInicio = Time.time;
        while (PhotonNetwork.room.playerCount != contadorUsuariosRecibidos)
        {
            yield return 0;

            if (desbloquear)
            {
                Debug.Log("** Desbloquea por PlayerConnected ");
                break;
            }
            // A higher Photon ID waits longer before trying to break early, ID divided by 6
            // seconds (ID 3 waits 0.5 s). It then stops waiting if the number of lower IDs still
            // in the room equals the number of them found as values in
            // indiceConversionPosicionesLibres.
            if (Time.time - tiempoInicio > ((PhotonNetwork.player.ID) / 6f))
            {
                int contadorEncontradosPrevios = 0;
                int tienenPosicionAsignada = 0;
                for (int i = 1; i < PhotonNetwork.player.ID; i++)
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
                Debug.Log("*** contadorEncontradosPrevios=" + contadorEncontradosPrevios + "   tienenPosicionAsignada=" + tienenPosicionAsignada);
                if (contadorEncontradosPrevios == tienenPosicionAsignada)
                {
                    Debug.Log("*** TE DESBLOQUEAS,  ERES EL PRIMER ID CON TODOS SUS PREDECESORES ASIGNADOS");
                    break;
                }
                else
                {
                    Debug.Log("*** NO TE DESBLOQUEAS, NO ERES EL PRIMER ID CON TODOS SUS PREDECESORES ASIGNADOS");
                }
                yield return 0;
            }

            // If the room disappears while waiting, audio stops and scene 0 is loaded.
            if (PhotonNetwork.room == null){
				AudioManager.instance.StopAudio(1);
				Application.LoadLevel(0);
				yield break;
            }
            Debug.Log("ESPERANDO RECIBIR READYS "+PhotonNetwork.room.playerCount+" "+contadorUsuariosRecibidos);
        }

        // Takes the first player number from 1 to 4 whose Photon ID is still -1. For example, if 1
        // and 2 are taken, this client becomes player 3. If none are free, it leaves the room and
        // returns to scene 0.
        if (playersPositionId.ContainsValue(-1))
        {
            int position = 0;
            if (playersPositionId[1] == -1)
            {
                position = 1;
            }
            else if (playersPositionId[2] == -1)
            {
                position = 2;
            }
            else if (playersPositionId[3] == -1)
            {
                position = 3;
            }
            else if (playersPositionId[4] == -1)
            {
                position = 4;
            }
            playersPositionId[position] = PhotonNetwork.player.ID;
            NetworkManager.numJugadorRoom = position;
        }
        else
        {
            Debug.Log(playersPositionId.ContainsValue(-1) + "**** NO DEBERIA ENTRAR NUNCA A ESTE ELSE DE LAS POSICIONES E IDS");

            if (PhotonNetwork.room != null)
            {
                PhotonNetwork.LeaveRoom();
            }
			AudioManager.instance.StopAudio(1);
			Application.LoadLevel(0);
        }

        NetworkManager.uniqueRoomId = PhotonNetwork.room.name;
        misDatosConfiguracion[0] = NetworkManager.numJugadorRoom + string.Empty;
        Debug.Log("player.ID "+misDatosConfiguracion[0]);
        // The nick is cut to its first 10 characters before it is sent and before it is set as the
        // Photon player name.
        if (GameConfig.GetPriorityNick().Length > 10)
            misDatosConfiguracion[1] = GameConfig.GetPriorityNick().Substring(0, 10);
        else
            misDatosConfiguracion[1] = GameConfig.GetPriorityNick();
        misDatosConfiguracion[2] = PlayerConfig.GetFormatRPCConfig();
        misDatosConfiguracion[3] = PhotonNetwork.player.ID + string.Empty;
        if (GameConfig.posicionRankingMundial == -1)
        {
            misDatosConfiguracion[4] = "-1";
        }
        else
        {
            misDatosConfiguracion[4] = GameConfig.GetRanking();
        }

        misDatosConfiguracion[5] = GameConfig.GetLevel() + string.Empty;
        misDatosConfiguracion[6] = GameConfig.GetExperiencia() + string.Empty;
		
		PhotonNetwork.player.name =misDatosConfiguracion[1];


        // Sent to All, so this client's own SendReady also runs locally, which places it in slot 0
        // and spawns it.
        photonView.RPC("SendReady", PhotonTargets.All, misDatosConfiguracion);
        Debug.Log(PhotonNetwork.player.ID+" ID Network "+misDatosConfiguracion[1]);
    }

	void Update(){

		// FastCheckIn guards itself with a flag, so starting it every frame causes at most one web
		// check-in every six seconds.
		StartCoroutine(FastCheckIn());

		if (finalizada)
            return;



        // MovimientoMaster returns at once unless no step is running, so calling it every frame
        // keeps the sequence moving.
        StartCoroutine( MovimientoMaster());
        CheckDesconectados();
		
		if(!masterAnimation.isPlaying){
			masterAnimation.CrossFade("anim_fitness_coloso_idle");
		}
        
	}

	private IEnumerator FastCheckIn(){
		if(!fastCheckIn){
			fastCheckIn=true;
			yield return new WaitForSeconds(6);
			StartCoroutine(WebServices.FastCheckin(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
			fastCheckIn=false;
		}
	}

    /// <summary>
    /// Plays one step of the shared sequence, waits for the move window and then checks the local
    /// player's choice. A miss calls NotificarMorir, and the sequence index advances whether or not
    /// the choice was correct.
    /// </summary>
    private IEnumerator MovimientoMaster()
    {

        

        if (pausar)
        {
            yield break;
        }


        if (!realizandoMovimiento && iniciado && !finalizada)
        {
            realizandoMovimiento = true;

            
            // When the sequence reaches SECUENCIAMAX the index goes back to 70, not 0, so long
            // matches replay the later part of the sequence.
            if (FitnessGeneracion.instance.indiceSecuencia == FitnessGeneracion.SECUENCIAMAX)
                FitnessGeneracion.instance.indiceSecuencia = 70;    
            switch (FitnessGeneracion.instance.secuenciaMovimientos[FitnessGeneracion.instance.indiceSecuencia])
            {
               	//SACA BRAZO IZQUIERDO
                case (int)FitnessGeneracion.movimientos.BRAZOIZQ:
                  
					masterAnimation.CrossFade("anim_fitness_coloso_levantar_r");
                    animacionSeleccionada = "anim_fitness_coloso_levantar_r";
					AudioManager.instance.PlayOneShot( efectos[UnityEngine.Random.Range(4,8)]);
                    break;
				//SACA BRAZO DERECHO
				case (int)FitnessGeneracion.movimientos.BRAZODER:
					
					masterAnimation.CrossFade("anim_fitness_coloso_levantar_l");
                    animacionSeleccionada = "anim_fitness_coloso_levantar_l";
					AudioManager.instance.PlayOneShot(  efectos[UnityEngine.Random.Range(4,8)]);
                    break;
                //AMAGO BRAZO IZQUIERDO     
                case (int)FitnessGeneracion.movimientos.TRONCOIZQ:
                	masterAnimation.CrossFade("anim_fitness_coloso_amago_r");
                    animacionSeleccionada = "anim_fitness_coloso_amago_r";
					AudioManager.instance.PlayOneShot(  efectos[UnityEngine.Random.Range(4,8)]);
                    break;
                //AMAGO BRAZO DERECHO
                case (int)FitnessGeneracion.movimientos.TRONCODER:
                    
					masterAnimation.CrossFade("anim_fitness_coloso_amago_l");
                    animacionSeleccionada = "anim_fitness_coloso_amago_l";
					AudioManager.instance.PlayOneShot(  efectos[UnityEngine.Random.Range(4,8)]);
                    break;
                // A -1 entry ends the run as passed. realizandoMovimiento stays true, so no
                // further step starts.
                case -1:
                    NotificarRetoPasado();
                    yield break;
            }

            // Each step shortens the window through ConversorIndice before the clock hand
            // animation starts.
            float timeConversion = ConversorIndice();
            StartCoroutine(AgujaReloj(timeConversion));
            //tiempo para aciertos

            if (!GameConfig.GetTutorialHecho(TF.FITNESS))
            {
                // When GetTutorialHecho is false, the animation freezes 0.35 s into the move until
                // a button handler clears pausar. The timed window starts only after that.
                yield return new WaitForSeconds(.35f);
                masterAnimation[animacionSeleccionada].speed = 0f;
                pausar = true;
                GamePlayGui.instance.pausar = true;
                tiempoInicioPausa = Time.time;
                while (pausar)
                {
                    yield return 0;
                }
                masterAnimation[animacionSeleccionada].speed = 1f;
            }

            yield return new WaitForSeconds(timeConversion);
            realizandoMovimiento = false;

            // Only a live local player is judged. After a correct move the choice resets to -1, so
            // a later step with no input does not match.
            if (!finalizada && !muerto)
            {
                if (AcertoMovimiento())
                {
                    jugadores[NetworkManager.numJugadorRoom - 1].GetComponent<PlayerFitness>().animationTarget.CrossFade("anim_fitness_"+PlayerConfig.GetStringChico()+"_idle");
                    playerPrincipal.movimientoElegido = -1;
                }
                else
                    NotificarMorir();
            }  
            if (!masterAnimation.IsPlaying("anim_fitness_coloso_patada"))
            {

                masterAnimation.CrossFade("anim_fitness_coloso_idle");
            }
            FitnessGeneracion.instance.indiceSecuencia++;
             
        }
       
	}

	/// <summary>
	/// Every ENVIARCONECTADO seconds it broadcasts this player's heartbeat. After the start it
	/// marks dead, locally, any other player who has been silent for longer than
	/// LIMITCHECKCONECTED. It is skipped in test mode, in retoMode and after the end.
	/// </summary>
	private void CheckDesconectados(){

        
        if(finalizada || testMode|| GanarGui.retoMode>0)
        {
			return;
        }

		if(Time.time - ultimoCheckeoConectados > ENVIARCONECTADO){
			ultimoCheckeoConectados = Time.time;
			if(photonView != null && PhotonNetwork.room !=null){
				photonView.RPC("SendConnected",PhotonTargets.All,NetworkManager.numJugadorRoom);
			}

			if(iniciado){
				// The death is applied through a local SendMuerte call, not an RPC, with time 0,
				// so each client decides on its own.
				for(int i=0;i<MAXPLAYERS;i++){
					if(i != NetworkManager.numJugadorRoom-1)
                        if (Time.time - jugadoresTiempoConectado[i] > LIMITCHECKCONECTED)
                        {
                           Debug.Log(jugadoresTiempoConectado[i]+"Envia Muerte" + NetworkManager.numJugadorRoom + " " + (i + 1));
                            if(jugadoresVivos[i])
                                SendMuerte(i+1,0,0);
                    }
				}
			}
		}
	}

	/// <summary>
	/// The choice counts as correct when it equals the current entry, or when the entry is
	/// TRONCOIZQ or TRONCODER and the choice is BRAZOIZQ or BRAZODER on the same side.
	/// </summary>
	public bool AcertoMovimiento(){
		if(playerPrincipal.movimientoElegido == FitnessGeneracion.instance.secuenciaMovimientos[FitnessGeneracion.instance.indiceSecuencia])
			return true;
		else if(playerPrincipal.movimientoElegido == (int)FitnessGeneracion.movimientos.BRAZOIZQ && FitnessGeneracion.instance.secuenciaMovimientos[FitnessGeneracion.instance.indiceSecuencia] == (int)FitnessGeneracion.movimientos.TRONCOIZQ)
			return true;
		else if(playerPrincipal.movimientoElegido == (int)FitnessGeneracion.movimientos.BRAZODER && FitnessGeneracion.instance.secuenciaMovimientos[FitnessGeneracion.instance.indiceSecuencia] == (int)FitnessGeneracion.movimientos.TRONCODER)
			return true;
		return false;
	}

    /// <summary>
    /// Runs after every SendReady and returns until all four slots are ready. Then it hides the
    /// vote UI, reports a ranked game, closes the room and runs the same start sequence as
    /// ForzarReady.
    /// </summary>
    private IEnumerator CheckAllReady(int numJugador)
    {
        GamePlayGui.instance.PreStartGame(MAXPLAYERS);
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            if (!jugadoresReady[i]){
                Debug.Log("TODOS NO! READY");
                yield break;
            }
                
        }



        preIniciado = true;
        botonTestMode.SetActive(false);
        if (padreVote != null)
        {
            padreVote.SetActive(false);
        }
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);

        if (GamePlayGui.instance.isRankedGame)
        {
            StartCoroutine(WebServices.ReportGameRanking(2, NetworkManager.uniqueRoomId, Application.loadedLevel + string.Empty, "1", 0, GameConfig.GetIdUsuario()));
        }



        if (PhotonNetwork.room != null && PhotonNetwork.room.open)
        {
            PhotonNetwork.room.open = false;
        }

        yield return StartCoroutine(GamePlayGui.instance.StartGame());
        StartCoroutine(ActivarJugadores(numJugador));
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            jugadoresTiempoConectado[i] = Time.time;
        }

        ultimoCheckeoConectados = Time.time;
        guiBotones.SetActive(true);

        iniciado = true;

        // Destroys the parent object of the first waiting placeholder once the full room has
        // started.
        Destroy(  waitinOpponents[0].transform.parent.gameObject);
		botonTestMode.SetActive(false);



    }

    /// <summary>
    /// Counts the live players. numJugadorGanador ends up as the highest live player number. With
    /// zero players alive it keeps its previous value.
    /// </summary>
    private bool CheckVivos()
    {

        contadorVivos = 0;
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            if (jugadoresVivos[i])
            {
                Debug.Log("Hay Alguno Vivo " + (i + 1));
                contadorVivos++;
                numJugadorGanador = i + 1;
            }
        }

        if (contadorVivos > 1)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    private IEnumerator ActivarJugadores(int numJugador)
    {

        // When the triggering player number is MAXPLAYERS, players are enabled only after a wait
        // equal to the current ping in seconds (120 ms gives 0.12 s).
        if (numJugador == MAXPLAYERS)
            yield return new WaitForSeconds((float)PhotonNetwork.GetPing() / 1000);

        tiempoInicio = Time.time;

        for (int i = 0; i < MAXPLAYERS; i++)
        {
            if(jugadores[i] != null && jugadores[i].GetComponent<PlayerFitness>() != null)
                jugadores[i].GetComponent<PlayerFitness>().enabled = true;
        }
    }

    private void InstanciarPlayerLocal(int numJugador,int numOwner, string[] datosVestimenta)
    {
        // Spawns at the position of the player's visual slot, with y forced to 0.1, and hides that
        // slot's waiting placeholder.
        jugadores[numJugador -1] =Instantiate(jugadorPrefab, jugadoresPosiciones[conversorPosiciones[numJugador - 1]].transform.position, jugadorPrefab.transform.rotation) as GameObject;
        jugadores[numJugador - 1].transform.position = new Vector3(jugadores[numJugador - 1].transform.position.x, .1f, jugadores[numJugador - 1].transform.position.z);
        if (waitinOpponents[conversorPosiciones[numJugador - 1]] != null)
            waitinOpponents[conversorPosiciones[numJugador - 1]].SetActive(false);

        // The local player is dressed from its own config and becomes playerPrincipal. Remote
        // players use the split outfit string, whose index 8 equal to "1" sets the third
        // ConfigGeneral argument.
        if (numJugador == NetworkManager.numJugadorRoom)
        {
            jugadores[numJugador - 1].GetComponent<PlayerFitness>().ConfigGeneral(numJugador == numOwner, numJugador, PlayerConfig.GetChico());
            playerPrincipal = jugadores[numJugador - 1].GetComponent<PlayerFitness>();
            jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, MiniJuego.FITNESS, null);
        }
        else
        {
            jugadores[numJugador - 1].GetComponent<PlayerFitness>().ConfigGeneral(numJugador == numOwner, numJugador, datosVestimenta[8] == "1");
            jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, MiniJuego.FITNESS, datosVestimenta);
        }

        StartCoroutine(EfectoConectarse(conversorPosiciones[numJugador - 1]));
        

    }

    private IEnumerator EfectoConectarse(int num)
    {
        // Does nothing while this client has not claimed a player number yet, so players placed
        // before that get no join effect.
        if (NetworkManager.numJugadorRoom == 0)
        {
            yield break;
        }

		AudioManager.instance.PlayOneShot(efectos[8]);
		efectosConectarse[num].SetActive(true);
        yield return new WaitForSeconds(1f);
        efectosConectarse[num].SetActive(false);
    }

	/// <summary>
	/// The final position equals the number of live players, counting the caller, who has not been
	/// marked dead yet. With three alive, the caller finishes third.
	/// </summary>
	public void AsignarPosicion()
	{

		int indiceContadorPosVivo = 0;

		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadoresVivos[i]) {

               indiceContadorPosVivo++;
			}
		}

        tuPosicionFinal = indiceContadorPosVivo;
        GanarGui.tuPosicionFinal = tuPosicionFinal;

        Debug.Log("Posicion Partida " + tuPosicionFinal);
    }

    //RANDOM NUM INTRODUCIDO DESDE EL MASTERCLIENT PARA EVITAR DIFERENCIAS ENTRE CLIENTES
    [RPC]
    void SendSecuencia(int[] secuencia)
    {
        // A null sequence is ignored, and the previous array stays in FitnessGeneracion.
        if (secuencia == null)
            return;

        FitnessGeneracion.instance.secuenciaMovimientos = secuencia;
        Debug.Log("SECUENCIA ENVIADA");
    }

	/// <summary>
	/// Player numbers are 1-based, so every RPC that takes one checks it against 1 to MAXPLAYERS
	/// before indexing arrays with it minus one.
	/// </summary>
	private static bool NumJugadorValido(int numJugador)
	{
		return numJugador >= 1 && numJugador <= MAXPLAYERS;
	}

	[RPC]
	private void SendReady(string[] datos){
	 	
        // Payloads shorter than the local seven-field array or with an invalid player number are
        // dropped.
        if (datos == null || datos.Length < misDatosConfiguracion.Length)
            return;

	 	int numJugador;
        if (!int.TryParse(datos[0], out numJugador) || !NumJugadorValido(numJugador))
            return;
        // Experience and rank are stored before the duplicate check, so a repeated SendReady still
        // refreshes them.
        experienciaUsuarios[numJugador - 1] = int.Parse(datos[6]);
        rankPointsUsuarios[numJugador - 1] = int.Parse(datos[4]);
        

        // A player number already shown in a slot is a repeat, for example the copy that
        // AwaitToDatos sends to newcomers, so that player is not spawned again.
        if (indiceConversionPosicionesLibres.ContainsValue(numJugador))
            return;

        jugadoresVivos[numJugador - 1] = true;
        contadorUsuariosRecibidos += 1;
        

        // The local player always takes visual slot 0. Other players take the first free slot
        // among 1 to 3 in arrival order, so the second arrival from someone else gets slot 2.
        if (numJugador == NetworkManager.numJugadorRoom)
        {
            indiceConversionPosicionesLibres[indicePos1] = numJugador;
            conversorPosiciones[numJugador - 1] = indicePos1;
            
        }
        else
        {
            playersPositionId[numJugador] = int.Parse(datos[3]);
            
            if (indiceConversionPosicionesLibres.ContainsValue(-1))
            {
                if (indiceConversionPosicionesLibres[1] == -1)
                {
                    conversorPosiciones[numJugador - 1] = indicePos2;
                    indiceConversionPosicionesLibres[1] = numJugador;
                }
                else if (indiceConversionPosicionesLibres[2] == -1)
                {
                    indiceConversionPosicionesLibres[2] = numJugador;
                    conversorPosiciones[numJugador - 1] = indicePos3;
                }
                else if (indiceConversionPosicionesLibres[3] == -1)
                {
                    indiceConversionPosicionesLibres[3] = numJugador;
                    conversorPosiciones[numJugador - 1] = indicePos4;
                }
            }

            Debug.Log("ENTRA A LAS POSIS DE TERCERO Indice ConversioN POS " + conversorPosiciones[numJugador - 1]);

        }

        jugadoresNicks[numJugador - 1] = datos[1];
		GamePlayGui.instance.SetNick(datos[1],conversorPosiciones[numJugador-1], (datos.Length >= 5 ? int.Parse(datos[4]) : 0), (datos.Length >= 6 ? int.Parse(datos[5]) : 0));
		jugadoresReady[numJugador -1] = true;
        // The outfit string is split on '_' into the array that InstanciarPlayerLocal and
        // VestirPersonaje read.
        InstanciarPlayerLocal(numJugador, NetworkManager.numJugadorRoom, datos[2].Split('_'));

        // The crown check runs for every arrival, so a stronger newcomer can take the crown.
        AsignarCopa(numJugador, rankPointsUsuarios[numJugador-1], experienciaUsuarios[numJugador-1]);
        // Each arrival tries to start the match. Only the SendReady that completes all four slots
        // gets past the ready check.
        StartCoroutine(CheckAllReady(numJugador));

		
	}

    /// <summary>
    /// Processes a player's death once per player number: it records the time, recomputes the local
    /// finishing place if the local player is dead, and ends the match when at most one player is
    /// left.
    /// </summary>
    [RPC]
    public void SendMuerte(int numJugador, int posicion, float tiempoVivo)
    {
        if (!NumJugadorValido(numJugador))
        {
            return;
        }


        // Duplicates return early. After an app pause every death is ignored, because the local
        // player has already left.
        if (jugadoresReportados.Contains(numJugador) || eventoApplicationPaused)
        {
            return;
        }

        jugadoresReportados.Add(numJugador);

        jugadoresTiempoFinal[numJugador - 1] = tiempoVivo;

        if (numJugador == NetworkManager.numJugadorRoom)
        {
            muerto = true;
        }

		// The death is recorded even when no object exists for that player number, but the object
		// is needed for the animation and the live-player count.
		if(jugadores[numJugador -1] == null){
            return;
        }

        Debug.Log("ENTRA A MUERTE PLAYER " + numJugador+" ERES TU "+(numJugador == NetworkManager.numJugadorRoom));
		if(muerto && !GamePlayGui.instance.mostradoMenuGanar){
			Debug.Log("ENTRA A COMPARACION "+tuPosicionFinal+" vs "+posicion +"  ("+tiempoFinal+" vs "+tiempoVivo+")");

            int contadorPosicion = 1;
			// The place is one plus the number of recorded times greater than the local time.
			// Times (12.4, 99999, 8.0, -1) with a local time of 8.0 give place 3.
			foreach(float tiempo in jugadoresTiempoFinal){
                if (tiempo > tiempoFinal)
                    contadorPosicion += 1;
            }

            Debug.Log(tuPosicionFinal + " TRAS COMPARAR " + contadorPosicion);
            tuPosicionFinal = contadorPosicion;
            GanarGui.tuPosicionFinal = tuPosicionFinal;
		}


        jugadores [numJugador - 1].GetComponent<PlayerFitness> ().Morir ();
        jugadoresVivos[numJugador - 1] = false;


        // At most one player left ends the match. The result screen is shown if the local player
        // was the one who just died or is still alive, and in test mode the winner animation is
        // skipped.
        if (!CheckVivos ()) {
			guiBotones.SetActive(false);
			finalizada=true;
            
            if (!GamePlayGui.instance.mostradoMenuGanar)
            {
                if (numJugador == NetworkManager.numJugadorRoom)
                {
                    StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, false, bonusExtraMoneda,retoGanado));
                }
                else if (!muerto)
                {
                    StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, false, bonusExtraMoneda, retoGanado));
                }
            }
            
			if(!testMode)jugadores [numJugadorGanador - 1].GetComponent<PlayerFitness> ().Ganar ();

		}
        else if (numJugador == NetworkManager.numJugadorRoom)
        {
            // A local death that leaves other players alive shows the result right away. The
            // second argument is true when more than one player remains.
            if (!GamePlayGui.instance.mostradoMenuGanar)
            {
                StartCoroutine(GamePlayGui.instance.HasGanado(!muerto, contadorVivos != 1, bonusExtraMoneda, retoGanado));
            }
        }
	}

	/// <summary>
	/// Refreshes the heartbeat time that CheckDesconectados checks.
	/// </summary>
	[RPC]
	public void SendConnected(int numJugador){
        if (!NumJugadorValido(numJugador))
        {
            return;
        }
		jugadoresTiempoConectado[numJugador-1] = Time.time;
	}

    /// <summary>
    /// The arm RPCs only replay the animation on that player's object. Correctness is judged only
    /// locally in AcertoMovimiento.
    /// </summary>
    [RPC]
    public void SendBrazoIzquierdo(int numJugador)
    {
        if (!NumJugadorValido(numJugador) || jugadores[numJugador - 1] == null)
            return;
        StartCoroutine(jugadores[numJugador - 1].GetComponent<PlayerFitness>().BrazoIzquierdo());
    }

    [RPC]
    public void SendBrazoDerecho(int numJugador)
    {
        if (!NumJugadorValido(numJugador) || jugadores[numJugador - 1] == null)
            return;
		StartCoroutine(jugadores[numJugador - 1].GetComponent<PlayerFitness>().BrazoDerecho());
    }

    /// <summary>
    /// Quitting mid-match broadcasts the local death before leaving the room and disconnecting.
    /// </summary>
    public void OnApplicationQuit()
    {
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

	 /// <summary>
	 /// Sends this client's SendReady to the newcomer once it exists. If this client has already
	 /// voted, it also sends the vote so that the newcomer's count includes it.
	 /// </summary>
	 void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        

        StartCoroutine(AwaitToDatos(newPlayer));
        

        if (voteStart)
        {
            photonView.RPC("SendVoto", newPlayer, NetworkManager.numJugadorRoom);
        }


    }

    private IEnumerator AwaitToDatos(PhotonPlayer newPlayer)
    {
        // Polls every frame until ConfigurandoDatosNET has filled in the player number.
        while (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty)
        {
            Debug.Log("** Esperando a tener tus datos asignados para enviarselos a la gente " + PhotonNetwork.player.ID);
            yield return 0;
        }
        photonView.RPC("SendReady", newPlayer, misDatosConfiguracion);
    }

    /// <summary>
    /// Before the start, the leaver's number and slot are freed so that someone else can take them.
    /// After the start and before the end, the leaver is treated as dead.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer outPlayer)
    {
		
		Debug.Log( "Player Desconectado "+outPlayer.ID+" "+ outPlayer.name);


        if (!preIniciado)
        {
            Debug.Log("ENTRA NO INICIADO");

            int numPosiFound = 0;
            if (playersPositionId.ContainsValue(outPlayer.ID))
            {
                Debug.Log("ENCUENTRA EL ID ASIGNADO");
                if (playersPositionId[1] == outPlayer.ID)
                {
                    numPosiFound = 1;
                }
                else if (playersPositionId[2] == outPlayer.ID)
                {
                    numPosiFound = 2;
                }
                else if (playersPositionId[3] == outPlayer.ID)
                {
                    numPosiFound = 3;
                }
                else if (playersPositionId[4] == outPlayer.ID)
                {
                    numPosiFound = 4;
                }

                // A slot already marked not alive has already been cleared.
                if (!jugadoresVivos[numPosiFound - 1])
                {
                    return;
                }

                playersPositionId[numPosiFound] = -1;


                waitinOpponents[conversorPosiciones[numPosiFound - 1]].SetActive(true);
                jugadoresNicks[numPosiFound - 1] = string.Empty;
                GamePlayGui.instance.SetNick(string.Empty,conversorPosiciones[numPosiFound-1],0,0);
                jugadoresReady[numPosiFound - 1] = false;
                jugadoresVivos[numPosiFound - 1] = false;
                jugadoresTiempoFinal[numPosiFound - 1] = -1;
                jugadoresVotosForze[numPosiFound - 1] = false;
                if (padreVote != null)
                {
                    padreVote.transform.GetChild(conversorPosiciones[numPosiFound-1]).gameObject.SetActive(false);
                }
                
                if (voteStart)
                {
                    SendVoto(NetworkManager.numJugadorRoom);
                }
                


                Destroy(jugadores[numPosiFound - 1]);
                Destroy(jugadores[numPosiFound - 1].GetComponent<PlayerFitness>().sombra);

                rankPointsUsuarios[numPosiFound - 1] = -1;
                experienciaUsuarios[numPosiFound - 1] = 0;

                // If the leaver held the crown, it is removed and the crown goes to the best
                // player still present according to JugadorMasValioso.
                if (jugadorMasValiosoActual == numPosiFound)
                {
                    Destroy(coronaAsignada);
                    coronaAsignada =null;
                    jugadorMasValiosoActual = JugadorMasValioso();
                    AsignarCopa(jugadorMasValiosoActual, rankPointsUsuarios[jugadorMasValiosoActual - 1], experienciaUsuarios[jugadorMasValiosoActual - 1]);
                }



            }

            // Frees the visual slot that the leaver held. Slot 0 is never freed, because it
            // belongs to the local player.
            if (indiceConversionPosicionesLibres.ContainsValue(numPosiFound))
            {
                if (indiceConversionPosicionesLibres[1] == numPosiFound)
                {
                    indiceConversionPosicionesLibres[1] = -1;
                }
                else if (indiceConversionPosicionesLibres[2] == numPosiFound)
                {
                    indiceConversionPosicionesLibres[2] = -1;
                }
                else if (indiceConversionPosicionesLibres[3] == numPosiFound)
                {
                    indiceConversionPosicionesLibres[3] = -1;
                }
            }

        }
        else if (!finalizada)
        {
            // During the match the leaver's number is looked up by Photon ID. Unknown IDs or
            // players already dead are ignored, and everyone else is recorded with final time -1
            // and runs through SendMuerte.
            int numPosiFound = 0;
            if (playersPositionId[1] == outPlayer.ID)
            {
                numPosiFound = 1;
            }
            else if (playersPositionId[2] == outPlayer.ID)
            {
                numPosiFound = 2;
            }
            else if (playersPositionId[3] == outPlayer.ID)
            {
                numPosiFound = 3;
            }
            else if (playersPositionId[4] == outPlayer.ID)
            {
                numPosiFound = 4;
            }

            if (numPosiFound == 0 || !jugadoresVivos[numPosiFound - 1])
            {
                return;
            }

            jugadoresVivos[numPosiFound - 1] = false;
            jugadoresTiempoFinal[numPosiFound - 1] = -1;

            SendMuerte(numPosiFound, 0, 0);

        }

    }

    /// <summary>
    /// Any connection failure before the end marks the local player dead, ends the match and shows
    /// the disconnected screen.
    /// </summary>
    void OnConnectionFail(DisconnectCause cause)
    {
		if(finalizada){
			return;
		}
		
		muerto = true;
		finalizada = true;
		
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
        Debug.Log("/**** OnConnectionFail "+cause);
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
	/// Pausing mid-match counts as leaving. The death goes only to Others, because
	/// eventoApplicationPaused, set first, would make a local SendMuerte return at once.
	/// </summary>
	void OnApplicationPause(bool _bool){

		if(finalizada){
			return;
		}
	
		if(_bool){
            eventoApplicationPaused = true;
            muerto = true;
            finalizada = true;
            botonTestMode.SetActive(false);
            
            if (PhotonNetwork.room != null){
                if (preIniciado || iniciado)
                {
                    AsignarPosicion();
                    SetTiempoFinal();
                    photonView.RPC("SendMuerte", PhotonTargets.Others, NetworkManager.numJugadorRoom, tuPosicionFinal,GetTiempoFinal());
                }

                PhotonNetwork.LeaveRoom();
            }

            GamePlayGui.instance.PararTodaLaGui();
            StartCoroutine(GamePlayGui.instance.Desconectado());
            Debug.Log("/**** APP PAUSED OnApplicationPause ");
		}
		
	}

    /// <summary>
    /// Computes the local place and survival time, hides the move buttons and broadcasts the death
    /// to all clients, this one included.
    /// </summary>
    public void NotificarMorir()
    {
        AsignarPosicion();
        SetTiempoFinal();

        guiBotones.SetActive(false);


        Debug.Log("NOTIFICO MUERTE JUGADOR "+NetworkManager.numJugadorRoom);
        photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom, tuPosicionFinal,GetTiempoFinal());
    }

	private float GetTiempoFinal(){
		return (tiempoFinal);
	}

	/// <summary>
	/// Survival time is measured from the tiempoInicio set in ActivarJugadores.
	/// </summary>
	private void SetTiempoFinal(){
		tiempoFinal = (Time.time - tiempoInicio);
	}

	/// <summary>
	/// Requests a web page and waits up to 2.5 s. A timeout or a request error sets desconectado,
	/// and a successful reply clears it.
	/// </summary>
	public IEnumerator CheckConnection(){


		float tiempo=0;
		WWW www = new WWW("google.com");

		while(!www.isDone){
			tiempo+= Time.deltaTime;
			if(tiempo>= 2.5f){
				desconectado = true;
				break;
			}
			yield return null;
		}

		if(!www.isDone || !string.IsNullOrEmpty(www.error)){
			desconectado = true;
		}
		else
		{
			desconectado = false;
		}

		Debug.Log(desconectado+" Tiempo conn to Google "+tiempo);
	}


	/// <summary>
	/// Plays the voice clips in turn starting at index 2 and wraps back to 2. A 5-clip array plays
	/// 2, 3, 4, 2 and so on.
	/// </summary>
	private void EjecutarSonido(){
		AudioManager.instance.SetVolume(1,1);
		AudioManager.instance.PlayOneShot(efectosLocuciones[indiceSonido]);
		indiceSonido++;
		if(efectosLocuciones.Length == indiceSonido){indiceSonido=2;}
	}

    /// <summary>
    /// While paused for the move, the press resumes the step and pushes the GUI start time forward
    /// by the length of the pause. In every case the arm animation is broadcast.
    /// </summary>
    public void ButtonBanderaIzq()
    {
    	if(pausar){
    		pausar = false;
            tutoFit.DesactivarConsejo();
    		EjecutarSonido();
			GamePlayGui.instance.pausar=false;
			GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
            tiempoInicioPausa = 0;
    	}
        
        photonView.RPC("SendBrazoIzquierdo", PhotonTargets.All, NetworkManager.numJugadorRoom);
    }

    public void ButtonBanderaDer()
    {
    	if(pausar){
    		pausar = false;
            tutoFit.DesactivarConsejo();
    		EjecutarSonido();
			GamePlayGui.instance.pausar=false;
			GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
            tiempoInicioPausa = 0;
    	}

		photonView.RPC("SendBrazoDerecho", PhotonTargets.All, NetworkManager.numJugadorRoom);
    }
	

	 /// <summary>
	 /// Shrinks the window by 0.15 above 3 s, by 0.13 above 2 s, by 0.1 above 1.5 s and by 0.06
	 /// above 1 s. From 3.5 the window goes 3.35, 3.2, 3.05, 2.9, 2.77 and so on, and then stays
	 /// just under 1 once it can no longer shrink. The 0.9 floor limits how far it can drop.
	 /// </summary>
	 public float ConversorIndice()
    {

        if (cuentaInicial > 3)
        {
            cuentaInicial -= 0.15f;
        }
        else if (cuentaInicial > 2)
        {
            cuentaInicial -= 0.13f;
        }
        else if (cuentaInicial > 1.5)
        {
            cuentaInicial -= 0.1f;
        }
        else if (cuentaInicial > 1f)
        {
            cuentaInicial -= 0.06f;
        }
        
        if(cuentaInicial<0.9f){
        	cuentaInicial = 0.9f;
        }
        Debug.Log("CUENTA " + cuentaInicial);
        return cuentaInicial;
    }

	public void DispararPalanca()
    {

		palancaAnim.CrossFade("anim_fitness_palanca");
    }

    /// <summary>
    /// Devuelve el Id del jugador con mejor ranked y si estan igualados el de mejor Experiencia
    /// </summary>
    /// <returns></returns>
    public int JugadorMasValioso()
    {
        // Starts below any real rank, so slot 1 is always a candidate. With ranks (-1, 120, 120,
        // -1) and experience (0, 500, 800, 0), slot 3 wins the tie on experience and the method
        // returns 3.
        int rank = -1000;
        int indice = 0;
        for (int i = 0; i < rankPointsUsuarios.Length; i++)
        {
            if (rankPointsUsuarios[i] > rank)
            {
                indice = i;
                rank = rankPointsUsuarios[i];
            }
            else if (rankPointsUsuarios[i] == rank)
            {
                if (experienciaUsuarios[i] > experienciaUsuarios[indice])
                {
                    indice = i;   
                }
            }else continue;
        }

        return indice + 1;
    }

    /// <summary>
    /// comprueba que es el jugador con mas valor y asigna la corona si procede
    /// </summary>
    void AsignarCopa(int numJugadorConectado, int ranked, int experiencia)
    {
        // Only players whose experience reaches GetExpParaNivel5 can get the crown. If the arrival
        // is now the most valuable, the previous holder loses the crown and the arrival receives
        // it.
        if (BalanceoJuego.GetExpParaNivel5() <= experiencia)
        {
            int mejorJugador = JugadorMasValioso();
            if (mejorJugador == numJugadorConectado)
            {
                //QUITAR LA COPA A QUIEN LA TIENE Y DARRSELA AL NUEVO
                if (coronaAsignada != null && jugadores[numJugadorConectado - 1] != null)
                {
                    jugadores[jugadorMasValiosoActual - 1].GetComponent<PlayerFitness>().QuitarCorona();
                }
                jugadorMasValiosoActual = mejorJugador;

                if (jugadores[numJugadorConectado - 1] != null)
                {
                    jugadores[numJugadorConectado - 1].GetComponent<PlayerFitness>().AsignarCorona();
                }
                
            }
        }
    }

	/// <summary>
	/// Turns the hand from 0 to 360 degrees over the window. Unity reports eulerAngles in [0, 360),
	/// so in practice the loop ends when the sequence index moves on, and the hand is then reset to
	/// 0.
	/// </summary>
	private IEnumerator AgujaReloj(float time)
	{
		float timeIni = Time.time;
		int iniIndice = FitnessGeneracion.instance.indiceSecuencia;
        while (      agujaReloj.transform.eulerAngles.z<360)
		{
			agujaReloj.transform.eulerAngles = Vector3.Lerp(origen, destino, (Time.time - timeIni)/time);
			yield return 0;
			if(iniIndice != FitnessGeneracion.instance.indiceSecuencia)
				break;
        }

        agujaReloj.transform.eulerAngles = new Vector3(agujaReloj.transform.eulerAngles.x,agujaReloj.transform.eulerAngles.y,0);

	}

    /// <summary>
    /// Passing the whole sequence counts as first place, and the death RPC then ends the run.
    /// </summary>
    public void NotificarRetoPasado()
    {
        
        retoGanado = true;
        SetTiempoFinal();
        tuPosicionFinal = 1;
        photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom, tuPosicionFinal, GetTiempoFinal());
        
    }

    private IEnumerator IniciarReto()
    {
        retoLabel.gameObject.SetActive(true);
        // Shows the text for the RetoNum entry (counted from 1) of the GameConfig challenge tables
        // for four seconds before starting.
        retoLabel.text = string.Format(Language.Get(GameConfig.RETO_ESCENARIO_LABEL[(int)NetworkManager.customGameProperties["RetoNum"] - 1]), GameConfig.RETO_ESCENARIO_INFO[(int)NetworkManager.customGameProperties["RetoNum"] - 1]);
        yield return new WaitForSeconds(4.0f);
        retoLabel.gameObject.SetActive(false);
        StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
        // A positive retoMode turns off the heartbeat checks in CheckDesconectados.
        GanarGui.retoMode = 1;
            yield return new WaitForSeconds(4.0f);
    }

   

   
    /// <summary>
    /// Broadcasts this client's vote, its own copy included, and hides the vote button.
    /// OnPhotonPlayerConnected later resends the vote to newcomers.
    /// </summary>
    public void VoteStart()
    {
        voteStart = true;
        photonView.RPC("SendVoto", PhotonTargets.All, NetworkManager.numJugadorRoom);
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false); 
    }

    int ContadorQuierenEmpezar()
    {
        int contador = 0;
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            if (jugadoresVotosForze[i])
                contador++;
        }

        return contador;
    }

    /// <summary>
    /// Unanimous only when the number of occupied player numbers equals the room's player count and
    /// the vote count, with at least two players. Three players with three votes pass, and three
    /// players with two votes do not.
    /// </summary>
    bool TodosQuierenEmpezar()
    {
        int jugadoresDentro = 0;
        int contador = 0;
        for(int j=0;j<MAXPLAYERS;j++){
        	if(playersPositionId[j+1] != -1){
        		jugadoresDentro++;
        	}
            if (jugadoresVotosForze[j])
                contador++;
        }

        if (PhotonNetwork.room != null && jugadoresDentro == PhotonNetwork.room.playerCount && jugadoresDentro == contador && PhotonNetwork.room.playerCount >1)
            return true;
        else return false;

    }

    [RPC]
    public void SendVoto(int numJugador)
    {
        // Votes from a player number that has no visual slot yet are ignored, because the marker
        // is picked by slot.
        if (!NumJugadorValido(numJugador) || conversorPosiciones[numJugador - 1] < 0)
            return;

        if(padreVote== null){
            padreVote = GameObject.Find("VoteOponents");
        }
        padreVote.transform.GetChild(FitnessManager.instance.conversorPosiciones[numJugador - 1]).gameObject.SetActive(true);
        jugadoresVotosForze[numJugador - 1] = true;

        // Any client that sees the final vote closes the room and broadcasts SendForzeReady. The
        // sentinel there keeps the start to one run per client.
        if (TodosQuierenEmpezar() && !preIniciado)
        {
            PhotonNetwork.room.open =false;
            photonView.RPC("SendForzeReady", PhotonTargets.All);
        }
    }
	
	[RPC]
    public void SendForzeReady()
    {

        
        // A client that has not claimed a player number yet cannot join the forced start, so it
        // restarts the match through NetworkMiniGamePlay instead.
        if (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty)
        {
            StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());
            return;
        }
        else
        {
            if (enviadoForzeReadyCentinela)
                return;
        }
       
		botonTestMode.SetActive(false);

		enviadoForzeReadyCentinela = true;

        Debug.Log("Forzar ready!");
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

    /// <summary>
    /// Waits until the room holds at least two players. It then shows the vote button unless the
    /// match has already started or test mode is on.
    /// </summary>
    IEnumerator MostrarBotonTrasVotarMasUsuarios()
    {

        while (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < 2)
        {
            yield return 0;
        }

        if (preIniciado || testMode)
        {
            yield break;
        }

        GamePlayGui.instance.botonVotaEmpezar.SetActive(true);
    }
}
