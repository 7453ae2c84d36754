/*
 * Runs one networked match of up to four players over Photon, from seating each player to naming a
 * winner. Start launches ConfigurandoDatosNET, which waits for the earlier room members, claims a
 * free player number and broadcasts this client's details through the SendReady RPC. Every
 * SendReady gives its sender a screen slot and a character, and CheckAllReady starts the round
 * once all four are ready. A unanimous vote (SendVoto, SendForzeReady) or test mode can start it
 * early through ForzarReady. During play, a heartbeat in Update, leaving players and local events
 * all feed SendMuerte, which ranks the deaths and ends the match when at most one player is left
 * alive.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class FactoryManager : Photon.MonoBehaviour {
	
	public GameObject[] prefabsCorona;
	
	/// <summary>
	/// Set only when the app is paused mid-match; from then on SendMuerte ignores every report, so
	/// the paused client processes no further deaths.
	/// </summary>
	bool eventoApplicationPaused = false;
	public GameObject coronaAsignada;

	public GameObject[] efectosConectarse;
	public GameObject[] waitinOpponents;

	/// <summary>
	/// Heartbeat timing in seconds: SendConnected goes out every 1.5 s, and another player silent
	/// for more than 3.5 s is treated as dead, which allows roughly two missed heartbeats.
	/// </summary>
	public const float ENVIARCONECTADO=1.5f;
	public const float LIMITCHECKCONECTED=3.5f;
	/// <summary>
	/// Sizes every per-player array; player numbers run from 1 to 4 and index each array at number
	/// minus 1.
	/// </summary>
	public const int MAXPLAYERS=4;
	/// <summary>
	/// Read by ConfigurandoDatosNET as an extra way out of its wait for the other players' details.
	/// </summary>
	bool desbloquear=false;
	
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

	public GameObject tutorialDetector;

	public bool desconectado=false;
	
	/// <summary>
	/// preIniciado is set when a start sequence begins, and from then on a leaving player counts as
	/// a death; iniciado is set once the players are enabled and turns on the timeout checks;
	/// finalizada stops the heartbeat and further result handling.
	/// </summary>
	public bool iniciado=false;
	public bool preIniciado=false;
	public bool finalizada=false;
	public bool pause=false;
	public bool muerto=false;
	
	public float tiempoInicio;
	public float tiempoFinal;
	
	public bool comprobandoConex=false;
	
	public GameObject jugadorPrefab;
	public GameObject zonaRespawn;

	/// <summary>
	/// jugadores is indexed by player number minus 1, while conversorPosiciones maps the same index
	/// to a screen slot from 0 to 3 (-1 until assigned), and that slot indexes jugadoresPosiciones
	/// and waitinOpponents.
	/// </summary>
	public GameObject[] jugadores;
	public GameObject[] jugadoresPosiciones;
	public int[] conversorPosiciones;
	public int indiceConversorPosiciones;
	public string[] jugadoresNicks;
	/// <summary>
	/// Survival time per player, used for ranking; 99999 marks a player still alive, so living
	/// players always rank ahead of the local player's recorded time.
	/// </summary>
	public float[] jugadoresTiempoFinal;
	/// <summary>
	/// Time the last heartbeat arrived from each player; CheckDesconectados compares it with
	/// LIMITCHECKCONECTED.
	/// </summary>
	public float[] jugadoresTiempoConectado;

	public float ultimoCheckeoConectados=0f;
	
	public bool[] jugadoresReady;
	public bool[] jugadoresVivos;
	/// <summary>
	/// Player numbers SendMuerte has already handled, so each death is processed only once even
	/// when several clients report it.
	/// </summary>
	public ArrayList jugadoresReportados=new ArrayList();	
	
	public float extraVel=2.5f;

	public static FactoryManager instance;
	
	public UIRoot uiRoot;

	public int bonusExtraMoneda;
	/// <summary>
	/// One queue per player; SendEliminarObjeto fills queue n with the objects whose names begin
	/// with n.
	/// </summary>
	public GestorObjetosClassRoom[] colaObjetos=new GestorObjetosClassRoom[MAXPLAYERS];
	
	//Todo que este aqui es para forzar el ready CUADO abandonan el inicio de la partida.
	public bool testMode=false;
	
	/// <summary>
	/// Per-player experience and rank points taken from SendReady; -1 rank points marks an empty
	/// seat, so JugadorMasValioso prefers any seated player.
	/// </summary>
	public int[]  experienciaUsuarios=new int[MAXPLAYERS];
	public int[]  rankPointsUsuarios=new int[MAXPLAYERS];
	
	/// <summary>
	/// The seven strings this client sends in SendReady: [0] player number, [1] nick cut to 10
	/// characters, [2] outfit fields joined by '_', [3] Photon ID, [4] ranking or "-1", [5] level,
	/// [6] experience. Element 0 stays null until seating finishes, and AwaitToDatos and
	/// SendForzeReady use it as a "configured" check.
	/// </summary>
	string[] misDatosConfiguracion=new string[7];
	
	public int tuPosicionFinal=1;
	public int numJugadorGanador = 1;
	
	public Animation animacionCamara;
	public bool pausar = false;
	public bool forzarMovimientoTutorial = false;
	public int numBloquesGenerados = 0;
    private int bloqueElegidoActual;
    private int bloqueElegidoAnterior;

    public GameObject[] prefabEscenario;
    public Camera camaraGP;

    private int contadorPosicionActual = MAXPLAYERS;
    public GameObject botonTestMode;

    public GameObject textoTestModeReady;
    /// <summary>
    /// Player number currently wearing the crown.
    /// </summary>
    private int jugadorMasValiosoActual = 1;
    /// <summary>
    /// Which players have voted to start early; SendForzeReady keeps only these players in the
    /// match.
    /// </summary>
    public bool[] jugadoresVotosForze = new bool[MAXPLAYERS];
    private int contadorVivos;

    public bool retoGanado = false;

    /// <summary>
    /// Player number (1–4) to Photon ID, with -1 meaning free. The local entry is claimed in
    /// ConfigurandoDatosNET and the others are filled from SendReady, which lets a leaving Photon
    /// player be traced back to a number.
    /// </summary>
    private Dictionary<int,int> playersPositionId=new Dictionary<int, int>();
    /// <summary>
    /// Screen slot (0–3) to player number, with -1 meaning free; slot 0 always holds the local
    /// player and the others take slots 1 to 3 in arrival order.
    /// </summary>
    private Dictionary<int,int> indiceConversionPosicionesLibres = new Dictionary<int, int>();
    /// <summary>
    /// Starts at 1 for this client and goes up on every new SendReady, so it matches the room's
    /// player count once every other member's details have arrived.
    /// </summary>
    private int contadorUsuariosRecibidos = 1;

    private string[] datos;
    private float tiempoEspera;
    private bool voteStart;
    private GameObject padreVote;


    /// <summary>
    /// Resets the static result flags and sets up every per-player array before any RPC can arrive,
    /// because SendReady and the Photon callbacks index these arrays directly.
    /// </summary>
    void Awake(){
		Instantiate(prefabAudioManager);
		GanarGui.tuPosicionFinal = 0;
        GanarGui.empate = false;
        GanarGui.testMode = false;
        retoGanado = false;
        extraVel = 2.0f;
		instance=this;
		jugadores=new GameObject[MAXPLAYERS];
	

		jugadoresReady=new bool[MAXPLAYERS];
		jugadoresVivos=new bool[MAXPLAYERS];
        jugadoresTiempoConectado = new float[MAXPLAYERS];
		jugadoresNicks = new string[MAXPLAYERS];
		jugadoresTiempoFinal = new float[MAXPLAYERS];
		conversorPosiciones = new int[MAXPLAYERS];
		for(int i=0;i<MAXPLAYERS;i++){
			jugadoresReady[i]=false;
			jugadoresVivos[i]=true;
			jugadoresNicks[i]=string.Empty;
            jugadoresTiempoFinal[i] = 99999f;
            jugadoresTiempoConectado[i] = Time.time;
			conversorPosiciones[i] = -1;
            playersPositionId.Add(i+1, -1);
            experienciaUsuarios[i] = 0;
            rankPointsUsuarios[i] = -1;
			colaObjetos[i] = new GestorObjetosClassRoom();
        }
        indiceConversionPosicionesLibres.Add(0,-1);
        indiceConversionPosicionesLibres.Add(1, -1);
        indiceConversionPosicionesLibres.Add(2, -1);
        indiceConversionPosicionesLibres.Add(3, -1);

        // With the tutorial done, the test-mode button is offered after a delay; otherwise the
        // waiting placeholders are destroyed.
        if (GameConfig.GetTutorialHecho((int)Game.Factory))
        {
            tutorialDetector.SetActive(false);
            StartCoroutine(MostrarBotonTestMode());

        }
        else
        {
            tutorialDetector.SetActive(true);
            Destroy(waitinOpponents[0]);
            Destroy(waitinOpponents[1]);
            Destroy(waitinOpponents[2]);
            Destroy(waitinOpponents[3]);
        }
        // Destroy takes effect at the end of the frame, so this loop can still activate
        // placeholders destroyed just above; their child is switched on one frame later, when
        // destroyed ones already compare equal to null.
        for (int i = 0; i < MAXPLAYERS; i++)
        {
            waitinOpponents[i].SetActive(true);
            StartCoroutine(PostActivarParticulaWait(waitinOpponents[i].transform.GetChild(0).gameObject));
        }
    }

    private IEnumerator PostActivarParticulaWait(GameObject go)
    {
        // Waits one frame before activating; the null check skips objects destroyed during that
        // frame.
        yield return 0;
        if (go != null)
            go.SetActive(true);
    }
    
	void Start(){
		GamePlayGui.instance.numMiniJuego = (int)Game.Factory;
		if (!GameConfig.GetTutorialHecho((int)Game.Factory)) {
			GamePlayGui.instance.tutorialActivado=true;
		}

		GamePlayGui.instance.nombreMinijuego="Factory";
		
		// Zero means no player number yet, and EfectoConectarse skips its effect while it stays
		// zero.
		NetworkManager.numJugadorRoom=0;
		PhotonNetwork.isMessageQueueRunning=true; 
		Debug.Log("ENTRA A START RUNNER "+PhotonNetwork.player.ID);
		
		AudioManager.instance.PlayUpComparerLoop(1,true,themeIni,1.0f);
		GamePlayGui.instance.themeAudio=themeAudio;
		GamePlayGui.instance.themeGanar=themeGanar;
		GamePlayGui.instance.themePerder=themePerder;
		GamePlayGui.instance.themeIni=themeIni;
		GamePlayGui.instance.themePerderMedio=themePerderMedio;

		{	
		// Screens taller than 640 pixels get a fixed UI height and a narrower camera field of
		// view.
		if (Screen.height > 640) {
			uiRoot.manualHeight = 868;
			camaraGP.fieldOfView = 11f;
		}
		}
		StartCoroutine(ConfigurandoDatosNET());
	}
    /// <summary>
    /// After 6 seconds, offers test mode only in an unranked room that is neither full nor started,
    /// then waits for a second player before showing the vote button.
    /// </summary>
    private IEnumerator MostrarBotonTestMode()
    {
        yield return new WaitForSeconds(6.0f);
        if (PhotonNetwork.room == null || GamePlayGui.instance.isRankedGame)
            yield break;
        if (testMode || iniciado || PhotonNetwork.room == null ||  PhotonNetwork.room.playerCount == FactoryManager.MAXPLAYERS)
        {
            botonTestMode.SetActive(false);
            GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
            yield break;
        }
        botonTestMode.SetActive(true);
        StartCoroutine(MostrarBotonTrasVotarMasUsuarios());
    }
	
	/// <summary>
	/// The same guard as MostrarBotonTestMode, checked again on press because the room may have
	/// filled or started since the button appeared. Votes are cleared so that ForzarReady later
	/// drops every other player.
	/// </summary>
	public void TestMode(){
		if (testMode || iniciado || PhotonNetwork.room == null || PhotonNetwork.room.playerCount == FactoryManager.MAXPLAYERS || !PhotonNetwork.connected)
		{
            botonTestMode.SetActive(false);
            GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
            return;
		}
        for (int i = 0; i < MAXPLAYERS; i++)
            jugadoresVotosForze[i] = false;
		
		testMode=true;
        GanarGui.testMode = true;
		StartCoroutine(CrearPrivada());

        botonTestMode.SetActive(false);
    }
	
   
	/// <summary>
	/// Common start path for votes and test mode: it waits for a connection, removes every other
	/// player who did not vote, runs the GUI start sequence and then enables the remaining players.
	/// </summary>
	public IEnumerator ForzarReady(int numJugador){

		while (!PhotonNetwork.connected) {
			yield return new WaitForSeconds(0.05f);
		}

        preIniciado = true;

        if (padreVote != null)
        {
            padreVote.SetActive(false);
        }
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
        if (waitinOpponents[0] != null)
		{
            Destroy(waitinOpponents[0]);
            Destroy(waitinOpponents[1]);
            Destroy(waitinOpponents[2]);
            Destroy(waitinOpponents[3]);
        }
        // The local player and voters stay; every other seat loses its nick, ready flag and
        // character (with its shadow) and is marked not alive.
        for (int i= 0;i<MAXPLAYERS;i++){	
			if(jugadores[i]!=null && i+1 != NetworkManager.numJugadorRoom && !jugadoresVotosForze[i]){
				
				jugadoresNicks[i]=string.Empty;
				GamePlayGui.instance.SetNick(string.Empty,conversorPosiciones[i],0,0);
				
				
                jugadoresReady[i] = false;

                Destroy(jugadores[i].GetComponent<PlayerFactory>().sombra);
                	
				Destroy(jugadores[i]);
			}
			
			if(i+1 != NetworkManager.numJugadorRoom && !jugadoresVotosForze[i]){
				jugadoresVivos[i]=false;
				jugadoresTiempoFinal[i]=-1; // an empty place ranks behind the players, as in SendForzeReady
			}
			
		}
		
    	
       
    	yield return StartCoroutine(GamePlayGui.instance.StartGame());
		StartCoroutine(ActivarJugadores(numJugador));
		
		// Heartbeat times are reset because the start sequence can take longer than
		// LIMITCHECKCONECTED, and old timestamps would otherwise report everyone as dead.
		for(int i=0;i<MAXPLAYERS;i++){
			jugadoresTiempoConectado[i]=Time.time;
		}
		ultimoCheckeoConectados = Time.time;
		iniciado=true;
	}

    
    /// <summary>
    /// Leaves the current room, waits at least 2 s and until the room is gone, checks the
    /// connection, then opens a private test room and starts it alone with the player number kept
    /// from the first room.
    /// </summary>
    private IEnumerator CrearPrivada()
    {
        PhotonNetwork.LeaveRoom();
        textoTestModeReady.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        while (PhotonNetwork.room != null)
        {
            yield return new WaitForSeconds(0.1f);
        }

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
    /// Decides this client's player number. It waits until SendReady has arrived from every other
    /// room member, then takes the lowest number still free in playersPositionId and broadcasts its
    /// own details.
    /// </summary>
    private IEnumerator ConfigurandoDatosNET() {
		
		Debug.Log("CONFIGURADOR "+PhotonNetwork.room.playerCount+" "+contadorUsuariosRecibidos);
        float tiempoInicio = Time.time;
        while (PhotonNetwork.room.playerCount != contadorUsuariosRecibidos) {
            yield return 0;
            if (desbloquear)
            {
                Debug.Log("** Desbloquea por PlayerConnected ");
                break;
            }
            // Fallback so one slow member cannot block everyone: after ID/6 seconds (0.5 s for ID
            // 3), lower Photon IDs still in the room are counted against those values i found in
            // indiceConversionPosicionesLibres, and the wait ends when the two counts match.
            if (Time.time - tiempoInicio > PhotonNetwork.player.ID / 6f)
            {
                int contadorEncontradosPrevios=0;
                int tienenPosicionAsignada=0;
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
                Debug.Log("*** contadorEncontradosPrevios=" + contadorEncontradosPrevios+ "   tienenPosicionAsignada="+tienenPosicionAsignada);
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
            // If the room is lost while waiting, the audio stops and scene 0 loads.
            if (PhotonNetwork.room == null)
            {
                AudioManager.instance.StopAudio(1);
                Application.LoadLevel(0);
                yield break;
            }
        }

        // Takes the lowest free number; for example, with numbers 1 and 2 already taken by
        // received SendReady calls, this client becomes player 3.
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
        else {
            Debug.Log("**** NO DEBERIA ENTRAR NUNCA A ESTE ELSE DE LAS POSICIONES E IDS");
            if (PhotonNetwork.room != null)
            {
                PhotonNetwork.LeaveRoom();
            }
            AudioManager.instance.StopAudio(1);
            Application.LoadLevel(0);
        }
        

        NetworkManager.uniqueRoomId = PhotonNetwork.room.name;
		
		misDatosConfiguracion[0]=""+NetworkManager.numJugadorRoom;
        Debug.Log("player.ID " + misDatosConfiguracion[0]);
        if (GameConfig.GetPriorityNick().Length > 10)
        {
            misDatosConfiguracion[1] = GameConfig.GetPriorityNick().Substring(0, 10);
        }
        else {
            misDatosConfiguracion[1] = GameConfig.GetPriorityNick();
        }
		misDatosConfiguracion[2]=PlayerConfig.GetFormatRPCConfig();
		misDatosConfiguracion[3]=""+PhotonNetwork.player.ID;
		if(GameConfig.posicionRankingMundial==-1){
			misDatosConfiguracion[4]="-1";
		}else{
			misDatosConfiguracion[4]= GameConfig.GetRanking();
		}
		misDatosConfiguracion[5] = ""+GameConfig.GetLevel();
		misDatosConfiguracion[6] = "" + GameConfig.GetExperiencia();
		
		
		
		PhotonNetwork.player.name = misDatosConfiguracion[1];

        // Sent to All, including this client, so the local SendReady call seats this player in
        // slot 0 through the same path as everyone else.
        photonView.RPC("SendReady", PhotonTargets.All, misDatosConfiguracion);
        Debug.Log(PhotonNetwork.player.ID  +" ID Network " + misDatosConfiguracion[1]);
	}

    /// <summary>
    /// True when the filled screen slots equal the room's player count minus one.
    /// </summary>
    private bool ChequearEresElUltimoYTusPredecesoresTienePosicion()
    {
        int cont = 0;
        cont = indiceConversionPosicionesLibres[0] != -1 ? cont + 1 : cont;
        cont = indiceConversionPosicionesLibres[1] != -1 ? cont + 1 : cont;
        cont = indiceConversionPosicionesLibres[2] != -1 ? cont + 1 : cont;
        cont = indiceConversionPosicionesLibres[3] != -1 ? cont + 1 : cont;
        return cont == PhotonNetwork.room.playerCount - 1;

    }
    
	/// <summary>
	/// A new FastCheckIn coroutine starts every frame, but its flag lets only one run at a time, so
	/// a check-in goes out about every 6 seconds.
	/// </summary>
	void Update () {
        StartCoroutine(FastCheckIn());
		if(finalizada)return;
		
		CheckDesconectados();
	}


    bool fastCheckIn = false;
    private IEnumerator FastCheckIn()
    {
        if (!fastCheckIn)
        {
            fastCheckIn = true;
            yield return new WaitForSeconds(6.0f);
            StartCoroutine(WebServices.FastCheckin(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
            fastCheckIn = false;
        }
    }
	
	/// <summary>
	/// Every 1.5 s it broadcasts this client's heartbeat. Once the round has started, any other
	/// living player silent too long is killed locally with zero survival time; for example, a last
	/// heartbeat at t=10 and a check at t=13.6 gives 3.6 &gt; 3.5. Empty seats are already not
	/// alive and are skipped.
	/// </summary>
	void CheckDesconectados(){
		if (finalizada || testMode)
			return;
		
		if(Time.time - ultimoCheckeoConectados>ENVIARCONECTADO){
			ultimoCheckeoConectados=Time.time;
			if(photonView != null && PhotonNetwork.room!=null)
			    photonView.RPC("SendConnected",PhotonTargets.All,new object[]{NetworkManager.numJugadorRoom});
			
			if(iniciado){
				for(int i=0;i<MAXPLAYERS;i++){
					if(i != (NetworkManager.numJugadorRoom-1) && (Time.time - jugadoresTiempoConectado[i] > LIMITCHECKCONECTED)){
						Debug.Log(jugadoresTiempoConectado[i]+"Envia Muerte"+NetworkManager.numJugadorRoom+" "+(i+1));
						if(jugadoresVivos[i] && !testMode){
							SendMuerte(i+1,0,0);
						}
                       
					}	
				}
			}
		}
	}
	
	/// <summary>
	/// Runs after every SendReady but starts the round only when all four seats are ready, so this
	/// path needs a full room. It closes the room to new players, reports a ranked game and then
	/// starts the same way ForzarReady does.
	/// </summary>
	IEnumerator CheckAllReady(int numJugador){
		GamePlayGui.instance.PreStartGame(MAXPLAYERS);
		for(int i=0;i<MAXPLAYERS;i++){
			if(!jugadoresReady[i]){
				Debug.Log("TODOS NO! READY");
				yield break;	
			}
		}
		preIniciado=true;
		Debug.Log("INICIA ANIMACION");
		botonTestMode.SetActive(false);
        if (padreVote != null)
        {
            padreVote.SetActive(false);
        }
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);

       
        if (GamePlayGui.instance.isRankedGame)
        {
            StartCoroutine(WebServices.ReportGameRanking(2, NetworkManager.uniqueRoomId, "" + Application.loadedLevel, "1", 0, GameConfig.GetIdUsuario()));
        }
        if (PhotonNetwork.room != null && PhotonNetwork.room.open)
			PhotonNetwork.room.open=false;
			
		yield return StartCoroutine(GamePlayGui.instance.StartGame());
		StartCoroutine(ActivarJugadores(numJugador));
		
		for(int i=0;i<MAXPLAYERS;i++){
			jugadoresTiempoConectado[i]=Time.time;
		}
		ultimoCheckeoConectados = Time.time;
		Debug.Log("TODOS READY");
		iniciado=true;
        Destroy(waitinOpponents[0].transform.parent.gameObject);
        botonTestMode.SetActive(false);
    }
	
	/// <summary>
	/// Counts living players; numJugadorGanador ends on the highest-numbered living player, which
	/// is the winner when only one remains.
	/// </summary>
	bool CheckVivos(){
		contadorVivos=0;
		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadoresVivos[i]){
				Debug.Log("Hay Alguno Vivo "+(i+1));
				contadorVivos++;	
				numJugadorGanador=i+1;
			}
		}
		
		if(contadorVivos>1){
			return true;	
		}else{
			return false;	
		}
	}
	
	
	//CORRUTINAS/ *******************************************//
	IEnumerator ActivarJugadores(int numJugador){
		// Player 4 waits one ping (120 ms ping gives 0.12 s) before enabling; tiempoInicio is set
		// after this wait and is the base for SetTiempoFinal.
		if(numJugador==MAXPLAYERS){
			yield return new WaitForSeconds((float)PhotonNetwork.GetPing()/1000);
		}
		tiempoInicio=Time.time;
		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadores[i]!=null){
				if(jugadores[i].GetComponent<PlayerFactory>()!=null)
				jugadores[i].GetComponent<PlayerFactory>().enabled=true;
			}
		}
	}
	
	//PRIVATE FUNCTIONS
	void InstanciarPlayerLocal(int numJugador,int numOwner,string[] datosVestimenta){
        
		jugadores[numJugador-1] = Instantiate(jugadorPrefab,jugadoresPosiciones[conversorPosiciones[numJugador-1]].transform.position,jugadorPrefab.transform.rotation) as GameObject;
		jugadores[numJugador - 1].transform.position = new Vector3(jugadores[numJugador - 1].transform.position.x, 0.1f, jugadores[numJugador - 1].transform.position.z);
		if (waitinOpponents[conversorPosiciones[numJugador - 1]] != null)
		   waitinOpponents[conversorPosiciones[numJugador - 1]].SetActive(false);
		
		// si el numJugador es mi numOwner la vestimenta es la mia la paso aqui arriba.
		if(numJugador==numOwner){
			jugadores[numJugador-1].GetComponent<PlayerFactory>().ConfigGeneral((numJugador==numOwner),numJugador,PlayerConfig.GetChico());
			jugadores[numJugador-1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico,animacionesChica,(int)Game.Factory,null);	
			jugadores[numJugador-1].tag="PlayerMine";
		}else{
			jugadores[numJugador-1].GetComponent<PlayerFactory>().ConfigGeneral((numJugador==numOwner),numJugador,datosVestimenta[8]=="1");
			jugadores[numJugador-1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico,animacionesChica,(int)Game.Factory,datosVestimenta);
		}
		
		StartCoroutine(EfectoConectarse(conversorPosiciones[numJugador-1]));
	}
	
	/// <summary>
	/// Plays the join sound and shows the join effect on a slot for one second, except before this
	/// client has a player number.
	/// </summary>
	IEnumerator EfectoConectarse(int num){
		if (NetworkManager.numJugadorRoom == 0) {
			yield break;
		}
		
		AudioManager.instance.PlayOneShot(efectos[6]);
		efectosConectarse[num].SetActive(true);
		yield return new WaitForSeconds (1f);
		efectosConectarse[num].SetActive(false);
	}

    /// <summary>
    /// Gives the PlayerMine tag, which the local player normally carries, to the lowest-numbered
    /// living player.
    /// </summary>
    public void AsignarCamaraToVivo(){
		if (testMode)
			return;
        for (int i = 0; i < MAXPLAYERS; i++ )
        {
            if (jugadoresVivos[i])
            {
                jugadores[i].tag = "PlayerMine";
                Debug.Log("Jugador Vivo num " + (i + 1));
                return;
            }
        }
    }
	
	/// <summary>
	/// Final position equals the number of living players, counting the local one; with three
	/// alive, including this client, the result is 3.
	/// </summary>
	public void AsignarPosicion()
    {
        int posicion=0;
		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadoresVivos[i]){
				posicion++;
			}
		}
        tuPosicionFinal = posicion;
        GanarGui.tuPosicionFinal = tuPosicionFinal;
		Debug.Log("Posicion Partida "+ tuPosicionFinal);
    }

    /// <summary>
    /// Handles every player's details, including this client's own. Stats are stored first, and a
    /// number already seated is then ignored, so repeated SendReady calls (from AwaitToDatos, for
    /// example) only refresh stats. New players take slot 0 if local, otherwise the first free slot
    /// from 1 to 3, and then get a nick, character and crown check before CheckAllReady.
    /// </summary>
    [RPC]
    void SendReady(string[] datos) {
		int num;
		if (datos == null || datos.Length < 7 || !int.TryParse(datos[0], out num) || num < 1 || num > MAXPLAYERS)
			return;

        experienciaUsuarios[num-1] = int.Parse(datos[6]);
        rankPointsUsuarios[num-1] = int.Parse(datos[4]);
        if (indiceConversionPosicionesLibres.ContainsValue(num))
        {
            return;
        }
        jugadoresVivos[num - 1] = true;
        contadorUsuariosRecibidos++;
        Debug.Log("RECIBE SEND READY DE " + num + " "+datos[1]+" "+datos[2]+" "+datos[3]);
        {
            if (num == NetworkManager.numJugadorRoom)
            {
                indiceConversionPosicionesLibres[0] = num;
                conversorPosiciones[num - 1] = 0;
            }
            else
            {
                playersPositionId[num] = int.Parse(datos[3]);

                if (indiceConversionPosicionesLibres.ContainsValue(-1))
                {
                    if (indiceConversionPosicionesLibres[1] == -1)
                    {
                        conversorPosiciones[num - 1] = 1; indiceConversionPosicionesLibres[1] = num;
                    }
                    else if (indiceConversionPosicionesLibres[2] == -1)
                    {
                        indiceConversionPosicionesLibres[2] = num;
                        conversorPosiciones[num - 1] = 2;
                    }
                    else if (indiceConversionPosicionesLibres[3] == -1)
                    {
                        indiceConversionPosicionesLibres[3] = num;
                        conversorPosiciones[num - 1] = 3;
                    }
                }

            }

            jugadoresNicks[num - 1] = datos[1];
            GamePlayGui.instance.SetNick(datos[1], conversorPosiciones[num - 1], datos.Length >= 5 ? int.Parse(datos[4]) : 0, datos.Length >= 6 ? int.Parse(datos[5]) : 0);
            jugadoresReady[num - 1] = true;
            InstanciarPlayerLocal(num, NetworkManager.numJugadorRoom, datos[2].Split('_'));
            AsignarCopa(num, rankPointsUsuarios[num - 1], experienciaUsuarios[num - 1]);
            StartCoroutine(CheckAllReady(num));

        }
    }

    /// <summary>
    /// Ignores invalid numbers, repeats and reports that arrive after a pause. It records the
    /// death, works out the local rank if the local player died, and ends the match when at most
    /// one player is alive.
    /// </summary>
    [RPC]
	public void SendMuerte(int numJugador,int posicion, float tiempoVivo){
        if (numJugador < 1 || numJugador > MAXPLAYERS)
            return;
        if (jugadoresReportados.Contains(numJugador))
            return;
		
        if(eventoApplicationPaused)
            return;
		
		jugadoresReportados.Add(numJugador);
		jugadoresTiempoFinal[numJugador-1]=tiempoVivo;
		if(numJugador==NetworkManager.numJugadorRoom){
			muerto=true;
		}
		
		if(jugadores[numJugador-1]==null)return;
		
		if(muerto)
		if(muerto && !GamePlayGui.instance.mostradoMenuGanar){	
			// Rank is 1 plus the number of stored times greater than the local time; with a local
			// time of 42 and others at 99999 (alive), 30 and -1, the result is 2nd.
			int posActual=1;
			foreach(float tiempo in jugadoresTiempoFinal){
				if(tiempo>tiempoFinal){
					posActual++;
				}
			}
			tuPosicionFinal = posActual;
			GanarGui.tuPosicionFinal=tuPosicionFinal;
		}
        jugadores[numJugador - 1].GetComponent<PlayerFactory>().Morir();
        jugadoresVivos[numJugador - 1] = false;
		// At most one player left: the match ends, the result screen appears if the local player
		// just died or is still alive, and outside test mode the remaining player plays the win.
		if(!CheckVivos()){
			finalizada=true;
			if(!GamePlayGui.instance.mostradoMenuGanar){
				if(numJugador==NetworkManager.numJugadorRoom){
					StartCoroutine(GamePlayGui.instance.HasGanado(!muerto,false,bonusExtraMoneda,retoGanado));
				}else if(!muerto){
					StartCoroutine(GamePlayGui.instance.HasGanado(!muerto,false,bonusExtraMoneda, retoGanado));
				}
			}
			if (!testMode) {
				jugadores [numJugadorGanador - 1].GetComponent<PlayerFactory> ().Ganar ();	
			}
		}else{
			// Others still alive: the dying local player gets the loss screen, and whether more
			// than one player remains is passed on.
			if(numJugador==NetworkManager.numJugadorRoom){
				AsignarCamaraToVivo();
				if(!GamePlayGui.instance.mostradoMenuGanar)
					StartCoroutine(GamePlayGui.instance.HasGanado(!muerto,(contadorVivos!=1),bonusExtraMoneda, retoGanado));
				
			}else if(muerto){
				AsignarCamaraToVivo();
			}
		}
	}
	
	[RPC]
	public void SendConnected(int numJugador){
		if(numJugador < 1 || numJugador > MAXPLAYERS)
			return;

        jugadoresTiempoConectado[numJugador - 1] = Time.time;
	}

	/// <summary>
	/// The object name starts with "&lt;queue&gt;_&lt;type&gt;": the named object is hidden, then
	/// added to queue n as type 0 bomb, 1 normal box, 2 bomb box or 3 coin box through the matching
	/// Add method.
	/// </summary>
	[RPC]
	public void SendEliminarObjeto(string objeto){
		datos=objeto.Split('_');
		GameObject e=GameObject.Find(objeto);
		if(e!=null){

			e.SetActive(false);

			int numCola;
			if(datos.Length < 2 || !int.TryParse(datos[0], out numCola) || numCola < 1 || numCola > colaObjetos.Length){
				return;
			}

			if(datos[1]=="0"){
				colaObjetos[numCola-1].AddBomba(e);
			}
			
			if(datos[1]=="1"){
				colaObjetos[numCola-1].AddCajaNormal(e);
			}
			
			if(datos[1]=="2"){
				colaObjetos[numCola-1].AddCajaBomba(e);
			}
			
			if(datos[1]=="3"){
				colaObjetos[numCola-1].AddCajaMoneda(e);
			}
		}
		
	}
	
	#region CONEXIONES***************************************
	
	/// <summary>
	/// Quitting a started match broadcasts the local death before leaving, so the others rank this
	/// player without waiting for the timeout.
	/// </summary>
	public void OnApplicationQuit(){
		if(iniciado){
			if(PhotonNetwork.room!=null){
				NotificarMorir();
				PhotonNetwork.LeaveRoom();
			}

			if(PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
		}
	}
	
	/// <summary>
	/// Sends this client's details to the newcomer once they exist, and repeats this client's vote
	/// to the newcomer if it has already voted.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer){
		StartCoroutine(AwaitToDatos(newPlayer));
		   if(voteStart){
			   photonView.RPC("SendVoto",newPlayer,new object[]{NetworkManager.numJugadorRoom});
		   }
	}	
	
	/// <summary>
	/// Polls each frame because a player can join before ConfigurandoDatosNET has built the
	/// details.
	/// </summary>
	IEnumerator AwaitToDatos(PhotonPlayer newPlayer){
		while (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty){
			Debug.Log("** Esperando a tener tus datos asignados para enviarselos a la gente " + PhotonNetwork.player.ID);
			yield return 0;
		
		}
		photonView.RPC("SendReady",newPlayer,misDatosConfiguracion);		
	}
	
	/// <summary>
	/// Before the start, the leaver's seat is cleared and offered again; after the start, the
	/// leaver is treated as a death.
	/// </summary>
	void OnPhotonPlayerDisconnected (PhotonPlayer outPlayer){
		if(!preIniciado)
		{
            int num = 0;

			if (playersPositionId.ContainsValue(outPlayer.ID))
            {
                if (playersPositionId[1] == outPlayer.ID)
                {
                    num = 1;
                }
                else if (playersPositionId[2] == outPlayer.ID)
                {
                    num = 2;
                }
                else if (playersPositionId[3] == outPlayer.ID)
                {
                    num = 3;
                }
                else if (playersPositionId[4] == outPlayer.ID)
                {
                    num = 4;
                }
                
                // Seats already cleared (by a forced start, for example) are skipped.
                if (!jugadoresVivos[num - 1]) {
                    return;
                }
                playersPositionId[num] = -1;
                              
                waitinOpponents[conversorPosiciones[num - 1]].SetActive(true);


                jugadoresNicks[num - 1] = string.Empty;
                GamePlayGui.instance.SetNick(string.Empty, conversorPosiciones[num - 1], 0, 0);
                jugadoresReady[num - 1] = false;
                jugadoresVivos[num - 1] = false;
                jugadoresTiempoFinal[num - 1] = -1;
                jugadoresVotosForze[num - 1] = false;
                if (padreVote != null)
                {
                    padreVote.transform.GetChild(conversorPosiciones[num - 1]).gameObject.SetActive(false);
                }
                if (voteStart)
                {
                    SendVoto(NetworkManager.numJugadorRoom);
                }

                Destroy(jugadores[num - 1]);

                Destroy(jugadores[num - 1].GetComponent<PlayerFactory>().sombra);
                rankPointsUsuarios[num - 1] = -1;
                experienciaUsuarios[num - 1] = 0;
                // If the leaver wore the crown, it is removed and given to the best remaining
                // player.
                if (jugadorMasValiosoActual == num)
                {

                    Destroy(coronaAsignada);
                    coronaAsignada = null;
                    jugadorMasValiosoActual = JugadorMasValioso();
                    AsignarCopa(jugadorMasValiosoActual, rankPointsUsuarios[jugadorMasValiosoActual - 1], experienciaUsuarios[jugadorMasValiosoActual - 1]);
                    Debug.Log("ENTRA AL RECALCULO DEASIGNAR COPA");
                }
            }
            // Frees the leaver's screen slot; slot 0 is never freed because it holds the local
            // player, and num 0 matches no slot.
            if (indiceConversionPosicionesLibres.ContainsValue(num))
            {

                if (indiceConversionPosicionesLibres[1] == num)
                {
                    indiceConversionPosicionesLibres[1] = -1;
                }
                else if (indiceConversionPosicionesLibres[2] == num)
                {
                    indiceConversionPosicionesLibres[2] = -1;
                }
                else if (indiceConversionPosicionesLibres[3] == num)
                {
                    indiceConversionPosicionesLibres[3] = -1;
                }
            }
		
		}else{
			// After the start, the Photon ID is looked up without the ContainsValue check, and an
			// unknown ID (num 0) or a player already dead is ignored.
			if(finalizada)return;
			  int num=0;
            if (playersPositionId[1] == outPlayer.ID)
            {
                num = 1;
            }
            else if (playersPositionId[2] == outPlayer.ID)
            {
                num = 2;
            }
            else if (playersPositionId[3] == outPlayer.ID)
            {
                num = 3;
            }
            else if (playersPositionId[4] == outPlayer.ID)
            {
                num = 4;
            }
            if (num == 0 || !jugadoresVivos[num - 1]) {
                return;
            }
            jugadoresVivos[num-1]=false;
            jugadoresTiempoFinal[num - 1] = -1;
			SendMuerte(num,0,0);
		}
	}
	
	/// <summary>
	/// Photon connection failure: the local player is marked dead, the match ends and the
	/// disconnection screen is shown.
	/// </summary>
	void OnConnectionFail(DisconnectCause cause){
		if(finalizada) return;
		
		muerto=true;
		finalizada=true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());		
		Debug.Log("/**** OnConnectionFail "+cause);

	}
	
	public void OnDisconnectedFromPhoton(){
		
		if(PhotonNetwork.room!=null){
			PhotonNetwork.LeaveRoom();
		}
			
		muerto=true;
		finalizada=true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
		Debug.Log("/**** Desconectado OnDisconnectedFromPhoton ");
	}
	
	/// <summary>
	/// Runs only when pausing (true). The death goes to Others only, because the flag set here
	/// makes the local SendMuerte ignore it.
	/// </summary>
	void OnApplicationPause(bool _bool){
		if(finalizada)return;
		
		if(_bool){
			eventoApplicationPaused=true;
			muerto=true;
			finalizada=true;
            botonTestMode.SetActive(false);
            if (PhotonNetwork.room != null){
				if(preIniciado||iniciado){
					AsignarPosicion();
					SetTiempoFinal();
					photonView.RPC("SendMuerte",PhotonTargets.Others,new object[]{NetworkManager.numJugadorRoom,tuPosicionFinal,GetTiempoFinal()});
				}
				PhotonNetwork.LeaveRoom();
			}
			GamePlayGui.instance.PararTodaLaGui();
			StartCoroutine(GamePlayGui.instance.Desconectado());
			Debug.Log("/**** APP PAUSED OnApplicationPause ");
			
		}
	}
	
	/// <summary>
	/// Sent to All so that the local copy runs the same SendMuerte path as everyone else.
	/// </summary>
	public void NotificarMorir(){
		AsignarPosicion();
		SetTiempoFinal();
		photonView.RPC("SendMuerte",PhotonTargets.All,new object[]{NetworkManager.numJugadorRoom,tuPosicionFinal,GetTiempoFinal()});
	}
	
	float GetTiempoFinal(){
		return tiempoFinal;	
	}
	
	/// <summary>
	/// Survival time is counted from the moment ActivarJugadores enabled the players.
	/// </summary>
	void SetTiempoFinal(){
		tiempoFinal=Time.time-tiempoInicio;	
	}
	
	/// <summary>
	/// Marks the client as disconnected if a web request fails or takes longer than 2.5 s.
	/// </summary>
	public IEnumerator CheckConnection(){
		float tiempo=0.0f;
		WWW www=new WWW("google.com");
		while(!www.isDone){
			tiempo+=Time.deltaTime;
			if(tiempo>=2.5f){
				desconectado=true;
				break;
			}
			
			yield return null;
		}
		if(!www.isDone || !string.IsNullOrEmpty(www.error)){
			desconectado=true;
		}else{
			desconectado=false;
		}
		
		Debug.Log(desconectado+" Tiempo conn to Google "+tiempo);
	}
	
	#endregion
	public void BonusExtra(){
		bonusExtraMoneda++;	
	}
	

	
	/// <summary>
	/// Highest rank points wins, with ties broken by higher experience, and the player number is
	/// returned. Ranks [-1,500,500,-1] with experience [0,200,350,0] give player 3; with all seats
	/// empty it returns 1.
	/// </summary>
	public int JugadorMasValioso(){
		int valor=-1000;
		int id=0;
		for(int i=0;i<rankPointsUsuarios.Length;i++){
			if(rankPointsUsuarios[i]>valor){
				id=i;
				valor=rankPointsUsuarios[i];
			}else if(rankPointsUsuarios[i]==valor){
				if(experienciaUsuarios[i]>experienciaUsuarios[id]){
					id=i;
				}
			}
		}
        
		return id+1;
	}
	
	/// <summary>
	/// Only players whose experience reaches BalanceoJuego.GetExpParaNivel5 compete. When the given
	/// player is the best, the crown is taken from jugadorMasValiosoActual (if coronaAsignada is
	/// set) and given to this player.
	/// </summary>
	void AsignarCopa(int numJugadorConectado,int ranked,int experiencia){
		if (BalanceoJuego.GetExpParaNivel5 () > experiencia) {
			return;	
		}
		
		int id=JugadorMasValioso();
        if (id==numJugadorConectado){
			
			if(coronaAsignada!=null && jugadores[numJugadorConectado-1]!=null){
				jugadores[jugadorMasValiosoActual-1].GetComponent<PlayerFactory>().QuitarCorona();
			}
            
            jugadorMasValiosoActual= id;
            if (jugadores[numJugadorConectado - 1] != null)
            {
                jugadores[numJugadorConectado - 1].GetComponent<PlayerFactory>().AsignarCorona();
            }
		}
	}
	
	
	/// <summary>
	/// voteStart lets players who join later also receive this vote.
	/// </summary>
	public void VoteStart(){
		voteStart=true;
		photonView.RPC("SendVoto",PhotonTargets.All,new object[]{NetworkManager.numJugadorRoom});
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
	}
	
	int ContadorQuierenEmpezar(){
		int valor=0;
		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadoresVotosForze[i]){
				valor++;
			}
		}
		return valor;
	}
	
	/// <summary>
	/// True when every player in the room is seated, all of them voted and there are at least two;
	/// for example, three players with three votes gives true, while a lone player never does.
	/// </summary>
	bool TodosQuierenEmpezar(){
		int cont=0;
		int quieren=0;
		for(int i=0;i<MAXPLAYERS;i++){
            if (playersPositionId[i + 1] != -1)
            {
                cont++;
            }
			if(jugadoresVotosForze[i]){
				quieren++;	
			}
		}
		
		if(PhotonNetwork.room!=null  && cont == PhotonNetwork.room.playerCount && cont==quieren && PhotonNetwork.room.playerCount > 1){
			return true;	
		}
		return false;
	}
	
	/// <summary>
	/// Shows the vote mark at the voter's screen slot. Any client that sees a unanimous vote closes
	/// the room and broadcasts SendForzeReady, so several may send it.
	/// </summary>
	[RPC]
	public void SendVoto(int numJugador){
        if (numJugador < 1 || numJugador > MAXPLAYERS)
            return;
        if (padreVote == null)
        {
            padreVote = GameObject.Find("VoteOponents");
        }
        {
                padreVote.transform.GetChild(instance.conversorPosiciones[numJugador - 1]).gameObject.SetActive(true);
                jugadoresVotosForze[numJugador - 1] = true;
            if (TodosQuierenEmpezar() && !preIniciado)
            {
                PhotonNetwork.room.open = false;
                photonView.RPC("SendForzeReady", PhotonTargets.All, new object[] { });

            }
		}
		
	}

    /// <summary>
    /// Makes SendForzeReady act once, however many clients send it.
    /// </summary>
    bool enviadoForzeReadyCentinela;

	[RPC]
    public void SendForzeReady()
    {
        // A client still being seated cannot take part in a forced start, so it goes to
        // IniciarRepetirPartida instead.
        if (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty) {
			StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());	
			return;
		}
		
        if (enviadoForzeReadyCentinela)
            return;

        botonTestMode.SetActive(false);
        enviadoForzeReadyCentinela = true;
        Debug.Log("Forzar ready!");
		// Players who did not vote are marked dead with time -1 before ForzarReady removes their
		// characters.
		for(int i=0;i<MAXPLAYERS;i++){
			if(!jugadoresVotosForze[i]){
				jugadoresTiempoFinal[i]=-1;
				jugadoresVivos[i]=false;
			}
		}
        
		padreVote.SetActive(false);
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));	
	}

    /// <summary>
    /// Waits until a second player joins, then shows the vote button unless a start or test mode is
    /// already under way.
    /// </summary>
    IEnumerator MostrarBotonTrasVotarMasUsuarios()
    {
        while (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < 2)
            yield return 0;
        if (preIniciado || testMode)
            yield break;
        GamePlayGui.instance.botonVotaEmpezar.SetActive(true);
    }
}
