/*
 * Runs a networked four-player balance minigame. Each player stands on a platform that tilts under
 * a shared wind sequence plus the local accelerometer, and tilting past 30 degrees eliminates that
 * player. Awake resets the per-player arrays and the platforms. Start has the master client
 * broadcast the wind sequence, then ConfigurandoDatosNET waits its turn, claims a player number
 * and broadcasts SendReady. Every SendReady maps a player number (1–4) to a visual slot through
 * conversorPosiciones, spawns that character and checks whether all four are ready; a vote, test
 * mode or challenge can force the start instead. Once running, Update drives the wind steps, the
 * local tilt and the heartbeat checks, and deaths flow through SendMuerte until at most one player
 * is alive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One instance per scene: Awake stores it in the static instance, and SendVoto reads its own
/// fields through that reference. Arrays indexed by player number use numJugador-1; arrays indexed
/// by visual slot use the value from conversorPosiciones.
/// </summary>
public class BalanceManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awoken BalanceManager.
    /// </summary>
    public  static BalanceManager                            instance;
    public  UIRoot                                           uiRoot;
    /// <summary>
    /// Passed unchanged to GamePlayGui.HasGanado whenever a result screen is shown.
    /// </summary>
    public  int                                              bonusExtraMoneda          = 0;
    public  GameObject[]                                     prefabsCorona             = null;

    /// <summary>
    /// Indexed by player number minus one. Filled from SendReady field 6 and reset to 0 when a
    /// player leaves before the start. JugadorMasValioso uses it to break ties on rank points.
    /// </summary>
    public  int[]                                            experienciaUsuarios       = new int[MAXPLAYERS];
    /// <summary>
    /// Indexed by player number minus one. -1 marks an empty or unknown seat. Filled from SendReady
    /// field 4, which is "-1" for players without a world ranking.
    /// </summary>
    public  int[]                                            rankPointsUsuarios        = new int[MAXPLAYERS];
            /// <summary>
            /// Set only by OnApplicationPause. From then on SendMuerte ignores every report, so a
            /// paused client stops reacting to deaths.
            /// </summary>
            bool                                             eventoApplicationPaused   = false;
    /// <summary>
    /// Player numbers already handled by SendMuerte. A player can be reported both by the heartbeat
    /// timeout and by their own RPC, and this list makes only the first report count.
    /// </summary>
    public  ArrayList                                        jugadoresReportados       = new ArrayList();

    /// <summary>
    /// Seconds between SendConnected heartbeats sent from CheckDesconectados.
    /// </summary>
    public  const float                                      ENVIARCONECTADO           = 1.5f;
    /// <summary>
    /// Seconds without a heartbeat after which a remote living player is declared dead. With
    /// heartbeats every 1.5 s, that is a little over two missed beats.
    /// </summary>
    public  const float                                      LIMITCHECKCONECTED        = 3.5f;

    /// <summary>
    /// The if-chains over dictionary keys 1–4 and visual slots 1–3 are written out by hand for this
    /// value, as are the four waitinOpponents entries destroyed in Awake and ForzarReady.
    /// </summary>
    public  const int                                        MAXPLAYERS                = 4;

            int                                              contadorPosicionActual    = MAXPLAYERS;    // si hay 4 players el límite es MAXPLAYERS, para 3 es MAXPLAYERS-1 y así sucesivamente
            /// <summary>
            /// Player number currently holding the crown. OnPhotonPlayerDisconnected recomputes it
            /// when that player leaves before the start.
            /// </summary>
            int                                              jugadorMasValiosoActual   = 1;
            /// <summary>
            /// Maps player number (keys 1..4) to Photon player ID, with -1 meaning free. The local
            /// claim in ConfigurandoDatosNET and SendReady field 3 fill it; disconnect handling
            /// reads it back to find which player number left.
            /// </summary>
            Dictionary<int,int>                              playersPositionId         = new Dictionary<int,int>();
            /// <summary>
            /// Maps visual slot (keys 0..3) to player number, with -1 meaning free. SendReady
            /// always gives slot 0 to the local player, and remote players take slots 1..3 in
            /// arrival order.
            /// </summary>
            Dictionary<int,int>                              indiceConversionPosicionesLibres    = new Dictionary<int,int>();

            /// <summary>
            /// Starts at 1 and SendReady adds one per newly seated player. Before this client's own
            /// ready arrives, it equals the room's player count once every other player's ready has
            /// arrived, which is the condition ConfigurandoDatosNET waits for.
            /// </summary>
            int                                              contadorUsuariosRecibidos = 1;            
            /// <summary>
            /// Payload of SendReady: [0] player number, [1] nick of at most 10 chars, [2]
            /// underscore-separated outfit data, [3] Photon ID, [4] ranking or "-1", [5] level, [6]
            /// experience. While [0] is null or empty this client has no player number yet, which
            /// AwaitToDatos and SendForzeReady test.
            /// </summary>
            string[]                                         misDatosConfiguracion     = new string[7];

    /// <summary>
    /// Destroyed and nulled when the crown holder leaves before the start; AsignarCopa checks it
    /// before removing a crown.
    /// </summary>
    public  GameObject                                       coronaAsignada;

    public      Animation                                    animacionCamara;
    /// <summary>
    /// Rewritten by every CheckVivos call with the number of living players.
    /// </summary>
    public      int                                          contadorVivos             = 0;
    /// <summary>
    /// Local finishing place. AsignarPosicion first sets it to the count of living players;
    /// SendMuerte may then refine it by comparing survival times.
    /// </summary>
    public      int                                          tuPosicionFinal           = 1;
    /// <summary>
    /// Set by CheckVivos to the highest-numbered living player, which is the winner when only one
    /// remains.
    /// </summary>
    public      int                                          numJugadorGanador         = 1;
                /// <summary>
                /// Index into efectosLocuciones for EjecutarSonido. It starts at 1 and wraps to 2,
                /// so index 0 is never played and index 1 only once.
                /// </summary>
                int                                          indiceSonido              = 1;
    public      int                                          anguloEstadoEquilibrado       = 10 ; // 10
    public      int                                          anguloEstadoMedioEquilibrado  = 20 ; // 20
    public      int                                          anguloMaximo                  = 30;  // 30
    public      Animation                                    animationEscenario;
    public      GameObject[]                                 efectosConectarse             = null;
    /// <summary>
    /// Per player number, true once that player's start vote arrived. When a start is forced,
    /// players without a vote are removed and ranked as absent.
    /// </summary>
    public      bool[]                                       jugadoresVotosForze           = new bool[MAXPLAYERS];

    public      ParticleSystem[]                             psIzquierda;
    public      ParticleSystem[]                             psDerecha;

    public      GameObject[]                                 waitinOpponents;

    public      PlayerBalance                                playerPrincipal;
    public      TweenAlpha                                   alphaLabelViento;
    public      UISprite                                     flechaViento;
    public      bool                                         realizandoMovimiento = false;
    /// <summary>
    /// Eight colours, chosen by SelectColor from the magnitude of the current wind value.
    /// </summary>
    public      Color32[]                                    coloresFlechaViento;    // acorde a los estados del viento

    /// <summary>
    /// Awake places each platform in jugadoresPosiciones 1.35 units above the pole with the same
    /// index.
    /// </summary>
    public      GameObject[]                                 palosCorrectores;

                /// <summary>
                /// Per-frame working values of AplicarMovimiento. fuerzaViento is written by
                /// InterpolacionFuerzaViento, and the other three are recomputed every frame from
                /// it.
                /// </summary>
                float                                        acumuladorAcelerometro;
                float                                        acumuladorFuerza;
                float                                        fuerzaViento;
                Vector3                                      ultimaRotAplicada;

    private     bool                                         desbloquear               = false;

    public      TutorialBalance                              tutoMovimiento;
    public      GameObject                                   gTuto;                    //Rotar movil
    public      GameObject                                   botonTestMode;
    public      GameObject                                   textoTestModeReady;
    public      bool                                         retoGanado                = false;
    public      bool                                         testMode                  = false;
    /// <summary>
    /// Tutorial pause. MovimientoViento sets it after each wind change while the tutorial is
    /// unfinished and waits on it; AplicarMovimiento clears it once the platform is back within 10
    /// degrees of level and at least 3 seconds have passed.
    /// </summary>
    public      bool                                         pausar                    = false;
    /// <summary>
    /// Time the current tutorial pause began. The pause length is handed to GamePlayGui so the
    /// round timer excludes it.
    /// </summary>
    private     float                                        tiempoInicioPausa         = 0f;
    public      UILabel                                      retoLabel;
    private     float                                        calcZ;

    public      GameObject                                   prefabAudioManager;
    public      AudioClip                                    themeAudio;
    public      AudioClip                                    themeIni;
    public      AudioClip                                    themeGanar;
    public      AudioClip                                    themePerderMedio;
    public      AudioClip                                    themePerder;
    public      AudioClip[]                                  efectos                   = null;
    public      AudioClip[]                                  efectosLocuciones;
    /// <summary>
    /// Guard for FastCheckIn. Update starts that coroutine every frame, but only one 6-second cycle
    /// runs at a time.
    /// </summary>
    private     bool                                         fastCheckIn               = false;

    public      AnimationClip[]                              animacionesChico         = null;
    public      AnimationClip[]                              animacionesChica         = null;

    /// <summary>
    /// Written by CheckConnection: true after a timeout or an error.
    /// </summary>
    public      bool                                         desconectado              = false;
    private     float                                        tiempoEspera              = 0f;
    
    /// <summary>
    /// True once the round is running: players are enabled and the wind, tilt and heartbeat death
    /// checks apply.
    /// </summary>
    public      bool                                         iniciado                  = false;
    /// <summary>
    /// True once a start sequence began (all ready, forced or challenge). From then on a disconnect
    /// counts as a death instead of freeing the seat.
    /// </summary>
    public      bool                                         preIniciado               = false;
    /// <summary>
    /// Set when this client votes, so OnPhotonPlayerConnected can resend the vote to newcomers.
    /// </summary>
    private     bool                                         voteStart                 =  false;
    private     GameObject                                   padreVote                 = null;
    /// <summary>
    /// True when the match is over for this client; Update then does only the check-in work.
    /// </summary>
    public      bool                                         finalizada                = false;
    public      bool                                         pause                     = false;
    /// <summary>
    /// True once the local player is dead or the connection is lost.
    /// </summary>
    public      bool                                         muerto                    = false;

    /// <summary>
    /// Time at which the players were enabled; survival times are measured from it.
    /// </summary>
    public      float                                        tiempoInicio              = 0f;
    /// <summary>
    /// Local survival time in seconds, set by SetTiempoFinal.
    /// </summary>
    public      float                                        tiempoFinal               = 0f;
    /// <summary>
    /// Makes SendForzeReady act only once even if several clients broadcast it.
    /// </summary>
    private     bool                                         enviadoForzeReadyCentinela = false;

    /// <summary>
    /// Not read or written by the methods of this class.
    /// </summary>
    public      bool                                         comprobandoConex          = false;

    public      GameObject                                   jugadorPrefab;

    public      GameObject[]                                 jugadores;

    public      GameObject[]                                 jugadoresPosiciones;

    /// <summary>
    /// Maps player number minus one to visual slot 0..3; -1 until SendReady assigns a slot. Slot 0
    /// always holds the local player, so each client sees itself in the same place.
    /// </summary>
    public      int[]                                        conversorPosiciones;
    /// <summary>
    /// Not read or written by the methods of this class.
    /// </summary>
    public      int                                          indiceConversorPosiciones = 0;
    
    public      string[]                                     jugadoresNicks;
    /// <summary>
    /// 99999 means still alive, so these players rank ahead of everyone; -1 marks an absent or
    /// departed player, who ranks behind; any other value is survival seconds. SendMuerte counts
    /// entries above the local time to place the local player.
    /// </summary>
    public      float[]                                      jugadoresTiempoFinal;

    // Control de Desconectados
    public      float[]                                      jugadoresTiempoConectado;
    /// <summary>
    /// Time of the last heartbeat round in CheckDesconectados. It is reset when the round starts so
    /// the first timeout check waits a full interval.
    /// </summary>
    public      float                                        ultimoCheckeoConectados  = 0f;

    /// <summary>
    /// Indexed by player number minus one. CheckAllReady starts the normal game only when all four
    /// are true.
    /// </summary>
    public      bool[]                                       jugadoresReady;
    /// <summary>
    /// Indexed by player number minus one. Every seat starts alive, and seats that stay empty are
    /// marked dead when a start is forced.
    /// </summary>
    public      bool[]                                       jugadoresVivos;
    
    void Awake()
    {
        // Instantiated in Awake because Start calls AudioManager.instance.
        GameObject.Instantiate(prefabAudioManager);
        
        // These are static, so they keep values from an earlier match until reset here.
        GanarGui.tuPosicionFinal = 0;
        GanarGui.empate = false;
        GanarGui.testMode = false;
        GanarGui.retoMode = 0;

        retoGanado  = false;

        instance = this;

        jugadores=new GameObject[MAXPLAYERS];
        jugadoresReady = new bool[MAXPLAYERS];
        jugadoresVivos = new bool[MAXPLAYERS];
        jugadoresTiempoConectado = new float[MAXPLAYERS];
        jugadoresNicks=new string[MAXPLAYERS];
        jugadoresTiempoFinal = new float[MAXPLAYERS];
        conversorPosiciones = new int[MAXPLAYERS];

        // Per-seat defaults: not ready, alive, no nick, survival time 99999, no visual slot,
        // heartbeat now, player number free, no experience, rank -1.
        for (int i=0;i < MAXPLAYERS;i++)
        {
            jugadoresReady[i]=false;
            jugadoresVivos[i]=true;
            jugadoresNicks[i]=string.Empty;
            jugadoresTiempoFinal[i]=99999f;
            conversorPosiciones[i] = -1;
            jugadoresTiempoConectado[i]=Time.time;
            playersPositionId.Add((i+1),-1);

            experienciaUsuarios[i]=0;
            rankPointsUsuarios[i]=-1;
        }
        // All four visual slots begin free. SendReady fills slot 0 with the local player and 1..3
        // with the others.
        indiceConversionPosicionesLibres.Add(0,-1);
        indiceConversionPosicionesLibres.Add(1,-1);
        indiceConversionPosicionesLibres.Add(2,-1);
        indiceConversionPosicionesLibres.Add(3,-1);

        // RESET MAP POSITION
        for (int i=0; i<MAXPLAYERS; i++) 
        {
            // Lifts each platform to 1.35 units above its matching pole.
            jugadoresPosiciones[i].transform.position = new Vector3(palosCorrectores[i].transform.position.x,palosCorrectores[i].transform.position.y+1.35f,palosCorrectores[i].transform.position.z);            
        }
        
        // DESTRUIR WAITING EN TUTO
        if (GameConfig.GetTutorialHecho((int)Game.Balance))
        {
            // Custom property "Tipo" 3 starts a challenge: the waiting markers go and IniciarReto
            // forces a solo start. Any other type offers the test-mode button after a delay. A
            // player who has not done the tutorial gets the movement tutorial and no waiting
            // markers.
            if (((int)NetworkManager.customGameProperties["Tipo"] == 3))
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
            tutoMovimiento.enabled = true;
            Destroy(waitinOpponents[0]);
            Destroy(waitinOpponents[1]);
            Destroy(waitinOpponents[2]);
            Destroy(waitinOpponents[3]);
        }

        // ACTIVAR WAITING
        for (int i=0; i<MAXPLAYERS; i++) 
        {
            // In the tutorial and challenge branches these markers were just destroyed. Unity
            // defers Destroy to the end of the frame, so SetActive still works here, and the null
            // check in PostActivarParticulaWait skips them a frame later.
            waitinOpponents[i].SetActive(true);
            StartCoroutine(PostActivarParticulaWait(waitinOpponents[i].transform.GetChild(0).gameObject));
        }     
    }

    /// <summary>
    /// Activates the marker's first child one frame after the marker itself.
    /// </summary>
    private IEnumerator PostActivarParticulaWait(GameObject go)
    {
        yield return 0;
        // SE PUEDE DA EL CASO DE QUE EN UN SÓLO FRAME SE PULSE IR A MENÚ Y EL CONTENIDO DEL ARRAY METIDO EN EL PLAY YA NO EXISTA
        if (go != null)
        {
            go.SetActive(true);
        }
    }

    void Start()
    {
        // Tells the shared GUI which minigame is running and whether its tutorial is active.
        GamePlayGui.instance.numMiniJuego = (int)Game.Balance;

        if (!GameConfig.GetTutorialHecho((int)Game.Balance))
            GamePlayGui.instance.tutorialActivado = true;
        
        GamePlayGui.instance.nombreMinijuego = "Balance";

        // 0 means no player number is claimed yet. EfectoConectarse skips effects while it is 0,
        // and ConfigurandoDatosNET sets the real number.
        NetworkManager.numJugadorRoom = 0; 
        
        // Resumes Photon message delivery, so queued and buffered RPCs such as SendSecuencia and
        // other players' readies reach this scene.
        PhotonNetwork.isMessageQueueRunning = true;

        // Loops the intro theme on audio channel 1. StopAudio(1) in ConfigurandoDatosNET stops it
        // when leaving the scene.
        AudioManager.instance.SetLoop(1,true);  
        AudioManager.instance.PlayUp(1,themeIni,1f);

        GamePlayGui.instance.themeAudio         = themeAudio;
        GamePlayGui.instance.themeGanar         = themeGanar;
        GamePlayGui.instance.themePerder        = themePerder;
        GamePlayGui.instance.themeIni           = themeIni;
        GamePlayGui.instance.themePerderMedio   = themePerderMedio;      

        // Screens taller than 640 pixels get a taller UI reference height.
        if (Screen.height > 640)
        {
            uiRoot.manualHeight = 868;
        }

        if (PhotonNetwork.isMasterClient)
        {
            // Only the master client generates the wind sequence and its timeouts. AllBuffered
            // also delivers them to players who join later, so every client plays the same wind.
            photonView.RPC("SendSecuencia",
                            PhotonTargets.AllBuffered,
                            new object[]
                                        {   BalanceGeneracion.instance.GenerarSecuencia(),
                                            BalanceGeneracion.instance.GenerarSecuenciaTimeOut()
                                        });
        }

        // The arrow starts pointing at z 270, which MovimientoViento treats as the untouched
        // starting orientation.
        flechaViento.transform.parent.eulerAngles = new Vector3(0,0,270);

        // Starts the seat claim and ready broadcast, which in turn drives the start of the match.
        StartCoroutine(ConfigurandoDatosNET());
    }

    /// <summary>
    /// After 6 seconds, offers the test-mode button only in an unranked room that is not full and
    /// not started. It then waits for a second player so the start-vote button can appear as well.
    /// </summary>
    private IEnumerator MostrarBotonTestMode()
    {
        yield return new WaitForSeconds(6f);

        if (PhotonNetwork.room == null)
            yield break;
        if ( GamePlayGui.instance.isRankedGame )
            yield break;

        if (testMode || iniciado || PhotonNetwork.room == null || PhotonNetwork.room.playerCount == MAXPLAYERS) 
        {
            botonTestMode.SetActive(false);
            GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
            yield break;
        }
        
        botonTestMode.SetActive(true);

        StartCoroutine(MostrarBotonTrasVotarMasUsuarios());
    }
    
    /// <summary>
    /// Switches to solo test mode. It clears votes, leaves the current room, and CrearPrivada opens
    /// a private room and forces the start. The guard hides both buttons when test mode no longer
    /// applies.
    /// </summary>
    public void TestMode()
    {
        if (testMode || iniciado || PhotonNetwork.room == null || PhotonNetwork.room.playerCount == MAXPLAYERS || !PhotonNetwork.connected) 
        {
            botonTestMode.SetActive(false);
            GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
            return;
        }

        for (int i=0; i<MAXPLAYERS; i++)
            jugadoresVotosForze[i] = false;

        testMode = true;
        GanarGui.testMode = true;
        PhotonNetwork.LeaveRoom();
        StartCoroutine(CrearPrivada());
        botonTestMode.SetActive(false);
    }

    /// <summary>
    /// Starts the round without a full room. Every other seat without a start vote loses its
    /// character and is marked dead with time -1. Then the GUI start sequence runs and the usual
    /// start steps follow. Used by CrearPrivada, IniciarReto and SendForzeReady.
    /// </summary>
    public IEnumerator ForzarReady(int numJugador)
    {
        // Set first so a disconnect during the countdown is handled as a death, not as a freed
        // seat.
        preIniciado = true;

        if (padreVote != null)
            padreVote.SetActive(false);
        
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);

        // The markers may already be gone in tutorial or challenge games, so only the first entry
        // is tested before destroying all four.
        if (waitinOpponents[0] != null)
        {
            Destroy(waitinOpponents[0]);
            Destroy(waitinOpponents[1]);
            Destroy(waitinOpponents[2]);
            Destroy(waitinOpponents[3]);
        }

        for (int i=0;i<MAXPLAYERS;i++)
        {
            // The local seat is skipped by comparing with numJugadorRoom. Only seats with a
            // spawned character need their nick, ready flag, shadow and object removed.
            if (jugadores[i] != null && (i+1) != NetworkManager.numJugadorRoom)
            {
                if (jugadoresVotosForze[i] == false)
                {
                    jugadoresNicks[i] = string.Empty;
                    GamePlayGui.instance.SetNick(string.Empty,conversorPosiciones[i],0,0);
                    jugadoresReady[i] = false;
                    Destroy(jugadores[i].GetComponent<PlayerBalance>().sombra);
                    Destroy(jugadores[i]);
                }
            }
            if ((i+1) != NetworkManager.numJugadorRoom)
                if (jugadoresVotosForze[i] == false)
                {   // an empty place ranks behind the players, as in SendForzeReady
                    jugadoresVivos[i] = false;
                    jugadoresTiempoFinal[i] = -1f;
                }
        }

        // Waits for the GUI start sequence to finish before the players are enabled.
        yield return StartCoroutine(GamePlayGui.instance.StartGame());
        StartCoroutine(ActivarJugadores(numJugador));

        // Resets every heartbeat timestamp so nobody is declared dead for silence during the
        // countdown.
        for (int i=0;i<MAXPLAYERS;i++)
        {
            jugadoresTiempoConectado[i]=Time.time;
        }

        flechaViento.gameObject.SetActive(true);
        StartCoroutine(EnviarInfoPlayer());
        
        if (GameConfig.GetTutorialHecho((int)Game.Balance))
        {
            alphaLabelViento.enabled = true;
        }

        StartCoroutine(AutoModificadorParticulas()); 

        ultimoCheckeoConectados = Time.time;
        // Set last: Update's tilt and death logic only runs after every start step above is done.
        iniciado = true;
    }
    
    /// <summary>
    /// Shows the ready text, waits at least 2 seconds, then polls every 0.1 s until the room has
    /// actually been left. After the connection check it creates the private room and forces the
    /// start with the existing player number.
    /// </summary>
    private IEnumerator CrearPrivada()
    {
        textoTestModeReady.SetActive(true);

        yield return new WaitForSeconds(2f);

        while (PhotonNetwork.room != null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        textoTestModeReady.SetActive(false);

        yield return StartCoroutine(NetworkMiniGamePlay.instance.CheckConexion());

        NetworkManager.CreatePrivateTestRoom();

        GamePlayGui.instance.PartidaPrivada();

        StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
    }

    /// <summary>
    /// Holds this client back until the readies of all players already in the room have arrived, so
    /// it knows which player numbers are taken. It then claims the lowest free number and
    /// broadcasts its own SendReady.
    /// </summary>
    private IEnumerator ConfigurandoDatosNET()
    {
        float tiempoInicio = Time.time;
        // If some earlier player never sends a ready, this loop would wait forever; the timeout
        // branch below lets this client go ahead.
        while(PhotonNetwork.room.playerCount != contadorUsuariosRecibidos)
        {
            yield return 0;
            // ANTI BLOQUEO DE ID 1 NO EXISTE
            if ((Time.time - tiempoInicio) > (PhotonNetwork.player.ID/6f))
            {   
                // id previos a este jugador que hayan encontrado
                int contadorEncontradosPrevios = 0;
                // posiciones que ocuparía este jugador
                int tienenPosicionAsignada = 0;

                // si hay 4 players entran el 2,3,4 en el bucle
                for (int i=1;i<PhotonNetwork.player.ID;i++)
                {
                    // Counts lower IDs still in the room, and separately counts lower values that
                    // already hold a slot in indiceConversionPosicionesLibres. When both counts
                    // match, this client leaves the wait. Example: ID 3 where ID 1 left and ID 2
                    // is seated gives 1 and 1, so it proceeds.
                    if(PhotonPlayer.Find(i) != null)
                    {
                        contadorEncontradosPrevios++;
                        Debug.Log("*** ENCUENTRA PLAYER ID PREVIO "+i);
                    }
                    if (indiceConversionPosicionesLibres.ContainsValue(i)) 
                    {
                        tienenPosicionAsignada++;
                        Debug.Log("*** ENCUENTRA PLAYER ID CON POSICION LIBRE "+i);
                    }
                }

                Debug.Log("*** contadorEncontradosPrevios="+contadorEncontradosPrevios+"   tienenPosicionAsignada="+tienenPosicionAsignada);
                // si todos se han previamente logeado con posiciones asignadas se desbloquea el primer id libre
                if (contadorEncontradosPrevios == tienenPosicionAsignada)
                {
                    Debug.Log("*** TE DESBLOQUEAS,  ERES EL PRIMER ID CON TODOS SUS PREDECESORES ASIGNADOS");
                    break;
                }
                else
                {
                    Debug.Log("*** NO TE DESBLOQUEAS, NO ERES EL PRIMER ID CON TODOS SUS PREDECESORES ASIGNADOS");
                }
            }

            // Losing the room while waiting stops the music and returns to scene 0.
            if (PhotonNetwork.room == null)
            {
                AudioManager.instance.StopAudio(1);
                Application.LoadLevel(0);
                yield break;
            }
            Debug.Log("ESPERANDO RECIBIR READYS "+PhotonNetwork.room.playerCount+" "+contadorUsuariosRecibidos);
        }

        // Claims the lowest free player number. Example: numbers 1 and 2 taken gives position 3
        // for this client.
        if (playersPositionId.ContainsValue(-1)) 
        {
            int position=0;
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
            NetworkManager.numJugadorRoom=position;
        }
        else
        {
            // Reached only when all four numbers are taken: leave the room and return to scene 0.
            Debug.Log(playersPositionId.ContainsValue(-1)+"**** NO DEBERIA ENTRAR NUNCA A ESTE ELSE DE LAS POSICIONES E IDS");

            if (PhotonNetwork.room != null) 
                PhotonNetwork.LeaveRoom();
            
            AudioManager.instance.StopAudio(1);
            Application.LoadLevel(0);
        }

        // Room name is used as the match identifier for the ranked-game report in CheckAllReady.
        NetworkManager.uniqueRoomId = PhotonNetwork.room.name;
        misDatosConfiguracion[0] = NetworkManager.numJugadorRoom+"";
        Debug.Log("player.ID "+misDatosConfiguracion[0]);

        // Nick is cut to its first 10 characters.
        if (GameConfig.GetPriorityNick().Length > 10)
            misDatosConfiguracion[1] = GameConfig.GetPriorityNick().Substring(0,10);
        else
            misDatosConfiguracion[1] =  GameConfig.GetPriorityNick();
        
        misDatosConfiguracion[2] = PlayerConfig.GetFormatRPCConfig(); // datos vestimenta
        misDatosConfiguracion[3] = PhotonNetwork.player.ID+"";
        // "-1" is sent when there is no world ranking, and SendReady stores it as rank points -1.
        if (GameConfig.posicionRankingMundial == -1)
            misDatosConfiguracion[4] = "-1";
        else
            misDatosConfiguracion[4] =  GameConfig.GetRanking();
        misDatosConfiguracion[5] = GameConfig.GetLevel()+"";
        misDatosConfiguracion[6] = GameConfig.GetExperiencia()+"";

        // Also publishes the shortened nick as the Photon player name.
        PhotonNetwork.player.name = misDatosConfiguracion[1];

        // Sent to All, including this client. The local SendReady call is what seats the local
        // player in slot 0 and spawns its character.
        photonView.RPC("SendReady", PhotonTargets.All, misDatosConfiguracion);
        Debug.Log(PhotonNetwork.player.ID+" ID Network "+misDatosConfiguracion[1]);
    }
    
    /// <summary>
    /// FastCheckIn and MovimientoViento are started every frame, but each returns at once while a
    /// run is already in progress (fastCheckIn and realizandoMovimiento flags). Once finalizada is
    /// set, only the check-in keeps running.
    /// </summary>
    void Update()
    {
        StartCoroutine(FastCheckIn());
        if (finalizada) return;

        StartCoroutine(MovimientoViento());

        AplicarMovimiento();            
        
        CheckDesconectados();
    }

    /// <summary>
    /// Each frame the platform turns about z by (wind + 2 × maxFuerzaViento × accelerometer X) × 3
    /// degrees per second. Example: wind 5, device flat, 60 fps gives 0.25 degrees per frame, so
    /// the 30-degree limit is reached after 2 seconds.
    /// </summary>
    private void AplicarMovimiento()
    {
        if (iniciado == true && finalizada == false && realizandoMovimiento == true && muerto == false)
        {
            acumuladorFuerza = fuerzaViento;

            // ACELEROMETRO EN X SMOOTHEADO
            if (InputManager.GetAcelerometerX() != 0)
            { acumuladorAcelerometro = BalanceGeneracion.instance.maxFuerzaViento*2 * InputManager.GetAcelerometerX(); }
            else acumuladorAcelerometro= 0;

            acumuladorFuerza += acumuladorAcelerometro;

            ultimaRotAplicada = Vector3.forward*acumuladorFuerza*3f*Time.deltaTime;   // CALCULO DE LA ROTACIÓN DEL TABLERO POR TU ACCIÓN DE MOVIMIENTO

            // NO SE APLICA EL CALCULO ANTES PORQUE PUEDE CONFUNDIR LA REFERENCIA A LA COLISION SHAPE
            jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.Rotate(ultimaRotAplicada);     // APLICA LA ROTACION


            // CONDICION DE MUERTE POR PASAR LOS LIMITES DE INCLINACION

            if (jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.z > 30f)
            {
                // eulerAngles.z is in [0,360), and values above 180 mean a tilt to the negative
                // side whose size is 360 - z. Example: z 335 is 25 degrees, inside the limit; z
                // 325 is 35 degrees, which is a death.
                if (jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.z > 180f)
                {
                    if ((360 - jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.z) > 30f)
                    {
                        // After the tutorial, crossing the limit kills the player. During the
                        // tutorial the platform is held at -30 degrees instead.
                        if (GameConfig.GetTutorialHecho((int)Game.Balance))
                            NotificarMorir();
                        else 
                            jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles = new Vector3(jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.x,jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.y,-30f);
                    }

                    // Tutorial pause on the negative side ends once the tilt is under 10 degrees
                    // and the pause has lasted over 3 seconds. Then the voice line plays, the GUI
                    // resumes, and the paused time is taken off the round timer.
                    if (pausar)
                    {
                        if (360 - jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.z < 10f && Time.time - tiempoInicioPausa > 3f)
                        {   
                            pausar = false;
                            EjecutarSonido();
                            GamePlayGui.instance.pausar = false;
                            GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time -tiempoInicioPausa);    
                            tiempoInicioPausa = Time.time;
                        }
                    }
                }
                else
                {
                    // Positive side past 30 degrees: a death after the tutorial, otherwise held at
                    // 30 degrees.
                    if (GameConfig.GetTutorialHecho((int)Game.Balance))
                        NotificarMorir();
                    else 
                    {
                        jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles = new Vector3(jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.x,jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.y,30f);
                    }
                }
            }
            // Tilted to the positive side within the limit: back under 10 degrees ends the tutorial pause.
            else if (pausar)
            {
                if (jugadoresPosiciones[conversorPosiciones[(NetworkManager.numJugadorRoom-1)]].transform.eulerAngles.z < 10f && Time.time - tiempoInicioPausa > 3f)
                {   
                    pausar = false;
                    EjecutarSonido();
                    GamePlayGui.instance.pausar = false;
                    GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time -tiempoInicioPausa);    
                    tiempoInicioPausa = Time.time;
                }
            }
        }    
    }

    /// <summary>
    /// Plays one wind step. It reads the value at indiceSecuencia, turns the arrow and ramps
    /// fuerzaViento to minus that value over a quarter of its timeout, then holds for the full
    /// timeout (or the tutorial pause), frees realizandoMovimiento and advances the index. The flag
    /// keeps Update's per-frame launches from overlapping steps.
    /// </summary>
    private IEnumerator MovimientoViento()
    {
        if (pausar) yield break;

        if (realizandoMovimiento == false && iniciado == true && finalizada == false)
        {
            realizandoMovimiento = true;
            
            // STOPPER PARA POR SI HUBIERA MÁS VALORES DE LOS QUE SE GENERARON EN EL ARRAY DE GENERACION
            if (BalanceGeneracion.instance.indiceSecuencia == BalanceGeneracion.SECUENCIAMAX)
                BalanceGeneracion.instance.indiceSecuencia = 70;

            // Positive values send the arrow to 180 degrees; others send it to 0 or 360. In every
            // branch the force target is minus the value. Example: 6 gives fuerzaViento -6; -4
            // gives 4.
            if (BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia] > 0)    // ENTRA A QUE LA FLECHA DE VIENTO SE INVIERTA
            {
                // From the starting 270 the origin is given as -90, the same orientation, so the
                // Slerp turns the expected way.
                if (flechaViento.transform.parent.eulerAngles.z == 270)
                {   
                    StartCoroutine( InterpolacionFuerzaViento(new Vector3(0, 0, -90),
                                                            new Vector3(0, 0, -180),
                                                            BalanceGeneracion.instance.secuenciaMovimientosTimeOut[BalanceGeneracion.instance.indiceSecuencia]/4,
                                                            flechaViento.color,
                                                            SelectColor(),
                                                            fuerzaViento,
                                                            -BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]));
                }
                else
                {
                    StartCoroutine( InterpolacionFuerzaViento(flechaViento.transform.parent.eulerAngles,
                                                            new Vector3(0,0,-180),
                                                            BalanceGeneracion.instance.secuenciaMovimientosTimeOut[BalanceGeneracion.instance.indiceSecuencia]/4,
                                                            flechaViento.color,
                                                            SelectColor(),
                                                            fuerzaViento,
                                                            -BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]));
                }
            }
            else        // ENTRA A QUE  LA FLECHA DE VIENTO NO SE INVIERTA
            {
                // -99 marks the challenge goal. NotificarRetoPasado ends the run, and
                // realizandoMovimiento stays true, so no later step starts.
                if (BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia] == -99)     // WARNING: ENTRA EN EL RETO
                {
                    NotificarRetoPasado();
                    yield break;
                }

                // When the arrow is not at 180 it turns to 0. When it sits at 180 it turns toward
                // 360, so the turn crosses 0 from the other side.
                if (flechaViento.transform.parent.eulerAngles.z != 180)     // LA FLECHA VIENTO NO ESTA CONTRAPUESTA??
                {
                    if (flechaViento.transform.parent.eulerAngles.z == 270)
                    {   
                        StartCoroutine( InterpolacionFuerzaViento(new Vector3(0, 0, -90),
                                                            new Vector3(0, 0, 0),
                                                            BalanceGeneracion.instance.secuenciaMovimientosTimeOut[BalanceGeneracion.instance.indiceSecuencia]/4,
                                                            flechaViento.color,
                                                            SelectColor(),
                                                            fuerzaViento,
                                                            -BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]));
                    }
                    else
                    {
                        StartCoroutine( InterpolacionFuerzaViento(flechaViento.transform.parent.eulerAngles,
                                                                new Vector3(0,0,0),
                                                                BalanceGeneracion.instance.secuenciaMovimientosTimeOut[BalanceGeneracion.instance.indiceSecuencia]/4,
                                                                flechaViento.color,
                                                                SelectColor(),
                                                                fuerzaViento,
                                                                -BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]));
                    }
                }
                else // SI ESTA CONTRAPUESTA
                {
                    StartCoroutine( InterpolacionFuerzaViento(flechaViento.transform.parent.eulerAngles,
                                                            new Vector3(0,0,360), // 360 para que pase por el z=0 o z=360
                                                            BalanceGeneracion.instance.secuenciaMovimientosTimeOut[BalanceGeneracion.instance.indiceSecuencia]/4,
                                                            flechaViento.color,
                                                            SelectColor(),
                                                            fuerzaViento,
                                                            -BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]));
                }
            }
            // Wind-change sound for each step.
            AudioManager.instance.PlayOneShot(efectos[5]);  
          
            // YIELD MARCA INICIO CAMBIO VIENTO - FIN RECUPERACION
            if (!GameConfig.GetTutorialHecho((int)Game.Balance))
            {
                // Tutorial: after 0.35 s the game pauses until the player brings the platform back
                // near level.
                yield return new WaitForSeconds(0.35f);

                pausar=true;
                tiempoInicioPausa = Time.time;
                GamePlayGui.instance.pausar = true;
                while (pausar)  yield return 0;
            }
            else                yield return new WaitForSeconds(BalanceGeneracion.instance.secuenciaMovimientosTimeOut[BalanceGeneracion.instance.indiceSecuencia]);
            // - FIN YIELD
            
            realizandoMovimiento = false;                   // PAUSA HASTA QUE SE LANCE EL ACELEROMETRO SUAVEMENTE
            BalanceGeneracion.instance.indiceSecuencia++;   // INCREMENTO EL INDICE DE LA SECUENCIA PARA TOMAR EL SIGUIENTE VALOR DE VIENTO GENERADO
        }
    }

    private IEnumerator InterpolacionFuerzaViento(Vector3 anguloOrigen, Vector3 anguloDestino, float tiempoRotacion, Color32 colorOrigen, Color32 colorDestino, float fVientoOri, float fVientoDest)
    {  
        float tiempoIni = Time.time;
        // The duration is rounded to one decimal. Example: timeout 9.5 / 4 = 2.375 becomes 2.4
        // seconds.
        float auxTiempoRota = Mathf.Round(tiempoRotacion*10)/10; // FIJO EL TIEMPO a un decimal para que nunca sean iguales los numeros en la conversion
        
        // Each frame t = elapsed / duration drives the arrow angle, the colour and the wind force
        // together; all three stop changing once t reaches 1. The loop ends when the arrow's z
        // matches the target's z.
        while (Mathf.Abs(flechaViento.transform.parent.eulerAngles.z) != Mathf.Abs(anguloDestino.z))
        {   
            float calcTime = (Time.time - tiempoIni) / auxTiempoRota;
            flechaViento.transform.parent.eulerAngles=Vector3.Slerp(anguloOrigen,anguloDestino,calcTime);
            flechaViento.color=Color32.Lerp(colorOrigen,colorDestino,calcTime);
            fuerzaViento = Mathf.Lerp(fVientoOri,fVientoDest,calcTime);
            yield return null;

            // A target of 360 reads back from eulerAngles as about 0, never 360, so the end check
            // above would not match. This check snaps the arrow to 0 and stops instead.
            if (flechaViento.transform.parent.eulerAngles.z <= 0.01f && anguloDestino.z == 360)
            {
                flechaViento.transform.parent.eulerAngles = new Vector3(0,0,0);
                break;
            }
        }
    }
    
    /// <summary>
    /// Every 0.2 s sends the local platform rotation (the parent of the player) to all clients,
    /// until the local player dies or the match ends.
    /// </summary>
    private IEnumerator EnviarInfoPlayer()
    {
        while (finalizada == false && muerto == false)
        {
            photonView.RPC("SendRota", PhotonTargets.All, NetworkManager.numJugadorRoom, playerPrincipal.gameObject.transform.parent.rotation);
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Picks the arrow colour by the size of the current wind value: under 3 → 0, 5 → 1, 7 → 2, 9 →
    /// 3, 11 → 4, 14 → 5, 17 → 6, else 7. Example: -12 gives index 5. It reads the current index,
    /// so it is called before MovimientoViento advances it.
    /// </summary>
    Color32 SelectColor()
    {
        if (Mathf.Abs(BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]) < 3) // INTERVALO DISTINTIVO DEL ESTADO FACIL
        {
            return coloresFlechaViento[0];
        }
        else if (Mathf.Abs(BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]) < 5) // INTERVALO DISTINTIVO DEL ESTADO MEDIO FACIL
        {
            return coloresFlechaViento[1];
        }
        else if (Mathf.Abs(BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]) < 7) // INTERVALO DISTINTIVO DEL ESTADO MEDIO A MEDIO DIFICIL
        {
            return coloresFlechaViento[2];
        }
        else if (Mathf.Abs(BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]) < 9) // INTERVALO DISTINTIVO DEL ESTADO MEDIO DDIFICIL
        {
            return coloresFlechaViento[3];
        }
        else if (Mathf.Abs(BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]) < 11) // INTERVALO DISTINTIVO DEL ESTADO DIFICIL
        {
            return coloresFlechaViento[4];
        }
        else if (Mathf.Abs(BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]) < 14) // INTERVALO DISTINTIVO DEL ESTADO MEDIO EXPERTO
        {
            return coloresFlechaViento[5];
        }
        else if (Mathf.Abs(BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia]) < 17) // INTERVALO DISTINTIVO DEL ESTADO EXPERTO FACIL
        {
            return coloresFlechaViento[6];
        }
        else                                                                                                                 // INTERVALO DISTINTIVO DEL ESTADO EXPERTO
        {
            return coloresFlechaViento[7];
        }
    }

    /// <summary>
    /// Every 6 seconds at most, sends a check-in web call with the user id. The flag stays true
    /// during the wait so repeated starts from Update return at once.
    /// </summary>
    private IEnumerator FastCheckIn()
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
    /// Every 1.5 s broadcasts this client's heartbeat. Once the round is running, any other living
    /// player silent for over 3.5 s is put through SendMuerte on this client only, with time 0.
    /// Test mode skips all of it.
    /// </summary>
    private void CheckDesconectados()
    {
        if (finalizada || testMode) return;
        
        if (Time.time-ultimoCheckeoConectados > ENVIARCONECTADO )
        {
            ultimoCheckeoConectados = Time.time;
            // SOY QUIEN SOY PEDIR A LOS DEMÁS QUE COJAN MI TIEMPO, DE + DE 1.5 SEG SOY EL WINNER AL FINAL DE LA PARTIDA
            if (photonView != null && PhotonNetwork.room != null)
                photonView.RPC("SendConnected", PhotonTargets.All, NetworkManager.numJugadorRoom);

            if (iniciado)
            {
                for (int i=0; i<MAXPLAYERS;i++)
                {

                    // SI UN JUGADOR TIENE 3 DE TIEMPO CON MUERTE SE DA CUENTA TODO EL MUNDO
                    if (i != (NetworkManager.numJugadorRoom-1) && (Time.time - jugadoresTiempoConectado[i]) > LIMITCHECKCONECTED && jugadoresVivos[i])
                    {
                        SendMuerte(i+1,0,0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after every SendReady and stops unless all four ready flags are set, so the normal
    /// start needs a full room. Then it hides the test and vote buttons, reports ranked games,
    /// closes the room and runs the same start steps as ForzarReady.
    /// </summary>
    IEnumerator CheckAllReady(int numJugador)
    {
        // COMPRUEBO SI TODOS ESTAN READY
        GamePlayGui.instance.PreStartGame(MAXPLAYERS);

        for (int i=0; i<MAXPLAYERS; i++)
        {   if (!jugadoresReady[i]) { Debug.Log("TODOS NO! READY"); yield break;} }

        // SE EJECUTA EL CHECK NÚMERO 4 QUE ES EL DEL ÚLTIMO PLAYER CONECTADO SI DETECTA AL MENOS UNO SIN READY NO ARRANCA LA PARTIDA HASTA QUE VENGA EL NUEVO READY DEL PLAYER

        preIniciado = true;

        botonTestMode.SetActive(false);
        if (padreVote != null)
            padreVote.SetActive(false);
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);

        if (GamePlayGui.instance.isRankedGame)
        {   StartCoroutine(WebServices.ReportGameRanking(2,NetworkManager.uniqueRoomId, ""+Application.loadedLevel, "1", 0, GameConfig.GetIdUsuario())); }

        // Closing the room keeps new players from joining a match that has started.
        if (PhotonNetwork.room != null)
            if (PhotonNetwork.room.open) { PhotonNetwork.room.open = false; }

        // Players are enabled only after the GUI start sequence finishes.
        yield return StartCoroutine(GamePlayGui.instance.StartGame());
        StartCoroutine(ActivarJugadores(numJugador));

        for (int i=0;i<MAXPLAYERS;i++)
        {
            jugadoresTiempoConectado[i]=Time.time;
        }

        ultimoCheckeoConectados = Time.time;

        Debug.Log("TODOS READY");
        iniciado = true;

        flechaViento.gameObject.SetActive(true);
        StartCoroutine(EnviarInfoPlayer());
       
        alphaLabelViento.enabled = true;

        gTuto.SetActive(true);
        StartCoroutine(AutoModificadorParticulas()); 

        // Removes the shared parent of the waiting markers.
        Destroy(waitinOpponents[0].transform.parent.gameObject);
        botonTestMode.SetActive(false);
    }

    /// <summary>
    /// Returns false when one or no player is alive, which SendMuerte treats as the end of the
    /// match. As a side effect it leaves numJugadorGanador at the highest-numbered living player.
    /// </summary>
    private bool CheckVivos()
    {
        contadorVivos = 0;

        for (int i=0;i<MAXPLAYERS;i++)
        {
            if (jugadoresVivos[i])
            {
                Debug.Log("Hay Alguno Vivo "+(i+1));
                contadorVivos++;
                numJugadorGanador = (i+1);
            }
        }
        if (contadorVivos <= 1)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// When the triggering player number is 4, it first waits the Photon ping in seconds (120 ms
    /// gives 0.12 s). It then starts the survival clock and enables every spawned PlayerBalance.
    /// </summary>
    private IEnumerator  ActivarJugadores(int numJugador)
    {
        if (numJugador == MAXPLAYERS)
        {
            float tfake = (float)PhotonNetwork.GetPing()/1000;
            yield return new WaitForSeconds(tfake);
        }

        tiempoInicio = Time.time;

        for (int i=0;i<MAXPLAYERS;i++) 
        {
            if (jugadores[i] != null && jugadores[i].GetComponent<PlayerBalance>() != null)
                jugadores[i].GetComponent<PlayerBalance>().enabled = true;
        }
    }

    /// <summary>
    /// Spawns the character on the platform of that player's visual slot, parents it there and
    /// hides the slot's waiting marker. The local player is dressed from its own config and becomes
    /// playerPrincipal; remote players are dressed from the received outfit fields, where field 8
    /// "1" selects the boy model.
    /// </summary>
    void InstanciarPlayerLocal(int numJugador,int numOwner,string[] datosVestimenta)
    {
        // Instanciar Personaje
        jugadores[numJugador - 1] = GameObject.Instantiate(jugadorPrefab,jugadoresPosiciones[conversorPosiciones[(numJugador-1)]].transform.position, jugadorPrefab.transform.rotation) as GameObject;
        // Parenting makes the character follow its platform's rotation.
        jugadores[numJugador - 1].transform.parent = jugadoresPosiciones[conversorPosiciones[(numJugador-1)]].transform;
        // The marker may already have been destroyed in tutorial or challenge games.
        if (waitinOpponents[conversorPosiciones[(numJugador-1)]] != null)
            waitinOpponents[conversorPosiciones[(numJugador-1)]].SetActive(false);

        if (numJugador == NetworkManager.numJugadorRoom)
        {
            // Configuraciones Generales Player
            jugadores[numJugador - 1].GetComponent<PlayerBalance>().ConfigGeneral((numJugador== numOwner),numJugador,PlayerConfig.GetChico());
            jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico,animacionesChica,(int)Game.Balance,null);
            playerPrincipal = jugadores[numJugador - 1].GetComponent<PlayerBalance>();
        }
        else
        {
            // Configuraciones Generales Player
            jugadores[numJugador - 1].GetComponent<PlayerBalance>().ConfigGeneral((numJugador== numOwner),numJugador, (datosVestimenta[8]=="1"));
            jugadores[numJugador - 1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico,animacionesChica,(int)Game.Balance,datosVestimenta);
        }

        // EFECTO DE LUZ DE CONECTAR
        StartCoroutine(EfectoConectarse(conversorPosiciones[(numJugador-1)]));
    }
    /// <summary>
    /// Lights the connect effect of visual slot num for one second. It is skipped while this client
    /// has no player number, which is the case for readies that arrive before its own claim.
    /// </summary>
    IEnumerator EfectoConectarse(int num)
    {
        if (NetworkManager.numJugadorRoom == 0) yield break;

        AudioManager.instance.PlayOneShot(efectos[7]);  
        efectosConectarse[num].SetActive(true);
        yield return new WaitForSeconds(1f);
        efectosConectarse[num].SetActive(false);

    }
    /// <summary>
    /// Sets the local place to the number of living players, counted before the local death is
    /// applied. Example: three alive including the local player gives third place.
    /// </summary>
    public void AsignarPosicion()
    {
        int playersVivos=0;
        for (int i=0; i<MAXPLAYERS; i++)
        {
            if(jugadoresVivos[i]) playersVivos++;
        }
        
        tuPosicionFinal = playersVivos;

        GanarGui.tuPosicionFinal = tuPosicionFinal;

        Debug.Log("Posicion Partida "+tuPosicionFinal);
    }
    /// <summary>
    /// Installs the master client's wind values and timeouts in the generator on every client; a
    /// null sequence is ignored.
    /// </summary>
    [RPC]
    void SendSecuencia(int[] secuencia, float[] secuenciaTimeOut)
    {
        if (secuencia != null)
        {
            BalanceGeneracion.instance.secuenciaMovimientos = secuencia;
            BalanceGeneracion.instance.secuenciaMovimientosTimeOut = secuenciaTimeOut;
        }
    }
    
    /// <summary>
    /// Guards every array index derived from an RPC player number.
    /// </summary>
    private bool EsNumJugadorValido(int numJugador)
    {
        return numJugador >= 1 && numJugador <= MAXPLAYERS;
    }

    /// <summary>
    /// Seats one player, identified by datos[0]. A payload shorter than misDatosConfiguracion is
    /// dropped. Rank and experience are stored even for repeats, then a player already holding a
    /// slot returns. Otherwise: the local player takes slot 0, others the first free slot 1..3
    /// (example: local player 2, readies from 1 then 3 give slots 1 and 2). Then the character is
    /// spawned, the crown is updated and CheckAllReady runs.
    /// </summary>
    [RPC]
    void SendReady(string[] datos)
    {        
        if (datos == null || datos.Length < misDatosConfiguracion.Length) return;
        int numJugador = Int32.Parse(datos[0]);
        if (!EsNumJugadorValido(numJugador)) return;
        experienciaUsuarios[numJugador-1] = Int32.Parse(datos[6]);
        rankPointsUsuarios[numJugador-1] = Int32.Parse(datos[4]);
        
        // Inicializa posiciones indices y ids
        if (indiceConversionPosicionesLibres.ContainsValue(numJugador)) return; // IMPORTANT Si ya ha llegado el res del user no se vuelve a repetir o se volveria a desbloquear el desbloqueo
        jugadoresVivos[numJugador-1] = true;
        // Counts each seated player once; ConfigurandoDatosNET compares it with the room's player
        // count.
        contadorUsuariosRecibidos++;

            if (numJugador == NetworkManager.numJugadorRoom)   // PRIMERO INICIALIZO MI POSICION PARA QUE NO LE SEA OCUPADA A OTRO JUGADOR
            {
                indiceConversionPosicionesLibres[0] = numJugador;
                conversorPosiciones[numJugador-1] = 0;    
            }
            else
            {
                // Remote Photon IDs are stored here; the local ID was stored when the number was
                // claimed.
                playersPositionId[numJugador] = Int32.Parse(datos[3]);

                // Si todos los indices estan libres es decir quedan mas de 1 users libres
                if (indiceConversionPosicionesLibres.ContainsValue(-1))
                {
                    if (indiceConversionPosicionesLibres[1] == -1)
                    {
                        conversorPosiciones[numJugador-1] = 1;
                        indiceConversionPosicionesLibres[1] = numJugador;
                    }
                    else if (indiceConversionPosicionesLibres[2] == -1)
                    {
                        indiceConversionPosicionesLibres[2] = numJugador;
                        conversorPosiciones[numJugador-1] = 2;
                    }
                    else if (indiceConversionPosicionesLibres[3] == -1)
                    {
                        indiceConversionPosicionesLibres[3] = numJugador;
                        conversorPosiciones[numJugador-1] = 3;
                    }
                }
                Debug.Log("ENTRA A LAS POSIS DE TERCERO Indice ConversioN POS "+conversorPosiciones[numJugador-1]);
            }

        jugadoresNicks[numJugador-1] = datos[1];
        // Shows the nick at the player's visual slot along with ranking (field 4) and level (field
        // 5).
        GamePlayGui.instance.SetNick(datos[1],conversorPosiciones[numJugador-1], datos.Length >= 5 ? Int32.Parse(datos[4]) : 0, datos.Length >= 6 ? Int32.Parse(datos[5]) : 0);
        jugadoresReady[numJugador-1] = true;
        // Outfit fields are split on '_' for dressing the character.
        InstanciarPlayerLocal(numJugador,NetworkManager.numJugadorRoom,datos[2].Split('_'));


        // The crown may move to this player if their rank, or experience on a tie, is the best.
        AsignarCopa(numJugador,ranked:rankPointsUsuarios[numJugador-1],experiencia:experienciaUsuarios[numJugador-1]);

        // COMPRUEBO SI TODOS ESTAN READY
        StartCoroutine(CheckAllReady(numJugador));
    }
    
    /// <summary>
    /// Handles one death, called both as an RPC and directly on this client. Each player is handled
    /// once. It records the survival time, refines the local place if the local player is dead,
    /// kills the character and checks for the end of the match. posicion is only logged; the place
    /// is recomputed locally.
    /// </summary>
    [RPC]
    public void SendMuerte(int numJugador, int posicion, float tiempoVivo)
    {
        if (!EsNumJugadorValido(numJugador)) return;
        if (jugadoresReportados.Contains(numJugador) || eventoApplicationPaused)  return;
        jugadoresReportados.Add(numJugador);

        // Timeout and disconnect reports pass 0, so those players rank by time 0.
        jugadoresTiempoFinal[(numJugador-1)]=tiempoVivo;
        if (numJugador == NetworkManager.numJugadorRoom)
        {
            muerto = true;
            flechaViento.enabled = false;
            tutoMovimiento.enabled = false;
            gTuto.SetActive(false);
        }

        Debug.Log("ENTRA A MUERTE PLAYER "+numJugador+" ERES TU "+(numJugador == NetworkManager.numJugadorRoom));

        if (muerto && !GamePlayGui.instance.mostradoMenuGanar)
        {
            Debug.Log("ENTRA A COMPARACION "+tuPosicionFinal+" vs "+posicion+"  ("+tiempoFinal+" vs "+tiempoVivo+")");
            // Local place = 1 + number of recorded times above the local time. Example: times
            // [99999, 12.5, -1, 20.0] with local 12.5 gives 3.
            int nextPosicion = 1;
            foreach (float a in jugadoresTiempoFinal)
            {
                if (a > tiempoFinal)
                    nextPosicion++;
            }
            Debug.Log(tuPosicionFinal+ " TRAS COMPARAR "+nextPosicion);
            
            tuPosicionFinal = nextPosicion;
            GanarGui.tuPosicionFinal = tuPosicionFinal;
        }

        // DIE
        jugadores[numJugador-1].GetComponent<PlayerBalance>().Morir();
        jugadoresVivos[numJugador-1]=false;

        // One or no players left: the match ends here. The result screen is shown only to a living
        // local player, or when the report is about the local player.
        if (!CheckVivos())
        {
            finalizada = true;
            flechaViento.enabled=false;

            if (!GamePlayGui.instance.mostradoMenuGanar)
            {
                if (numJugador == NetworkManager.numJugadorRoom)
                {
                    StartCoroutine(GamePlayGui.instance.HasGanado(!muerto,false,bonusExtraMoneda,retoGanado));
                }
                else
                {
                    if (!muerto) // SI TENGO QUE GANAR YO Y TODAVÍA NO HE CALCULADO LA POSICION FINAL DE EMPATE DEBO QUEDARME CON LA QUE HABIA ANTES DEL EMPATE, Y SI SE ENTERA DE MI MUERTE CON FORMATO QUE CAMBIE EL MENÚ
                        StartCoroutine(GamePlayGui.instance.HasGanado(!muerto,false,bonusExtraMoneda,retoGanado));
                }
            }
            if (!testMode)
                jugadores[numJugadorGanador-1].GetComponent<PlayerBalance>().Ganar();
        }
        else
        {
            // Others still alive: a local death shows the result screen, and the second argument
            // is true while more than one player remains.
            if (numJugador == NetworkManager.numJugadorRoom)
            {
                if (!GamePlayGui.instance.mostradoMenuGanar)
                    StartCoroutine(GamePlayGui.instance.HasGanado(!muerto,(contadorVivos==1?false:true),bonusExtraMoneda,retoGanado));
            }
        }
    }

    [RPC]
    public void SendConnected(int numJugador)
    {
        if (!EsNumJugadorValido(numJugador)) return;

        // Heartbeat timestamp read by CheckDesconectados.
        jugadoresTiempoConectado[numJugador -1]=Time.time;
    }
        
    [RPC]
    public void SendRota(int numJugador, Quaternion angZ)
    {
        if (!EsNumJugadorValido(numJugador)) return;
        // Only remote platforms are set from the network; the local platform is driven by
        // AplicarMovimiento.
        if (numJugador != NetworkManager.numJugadorRoom)
        {   jugadores[numJugador-1].GetComponent<PlayerBalance>().SetRota(angZ);    }
    }

    /// <summary>
    /// Quitting during a round reports the local death, then leaves the room and disconnects.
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
            {
                PhotonNetwork.Disconnect();
            }
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        // A newcomer gets this client's ready once it exists, and also its start vote if one was
        // already cast.
        StartCoroutine(AwaitToDatos(newPlayer));

        if (voteStart)
            photonView.RPC("SendVoto", newPlayer,NetworkManager.numJugadorRoom);
    }

    /// <summary>
    /// Polls every frame until this client has claimed a player number, then sends its ready only
    /// to the newcomer.
    /// </summary>
    IEnumerator AwaitToDatos(PhotonPlayer newPlayer)
    {
        while (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty)
        {
            Debug.Log("** Esperando a tener tus datos asignados para enviarselos a la gente "+PhotonNetwork.player.ID);
            yield return 0;
        }
        photonView.RPC("SendReady", newPlayer, misDatosConfiguracion);
    }

    /// <summary>
    /// Before the start, a leaving player's number and visual slot are freed so someone else can
    /// take them, and the crown is recomputed if needed. After the start and before the end,
    /// leaving counts as a death with time -1.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer outPlayer)
    {
        Debug.Log("Player Desconectado "+outPlayer.ID+" "+outPlayer.name);
        // SI NO ESTA TODAVÍA INICIADO EL JUEGO DEBE AJUSTAR LAS POSICIONES SUPERIORES DE LOS DESCONECTADOS
        if (!preIniciado) 
        {
            Debug.Log("ENTRA NO INICIADO");
            int ixJugador=0;
            // Only players whose Photon ID was registered can be matched to a player number.
            if (playersPositionId.ContainsValue(outPlayer.ID)) // Para salir es necesario que te hayan registrado tu ID primero
            {
                // saco el índice del player correspondiente
                Debug.Log("ENCUENTRA EL ID ASIGNADO");
                if (playersPositionId[1] == outPlayer.ID)
                {
                    ixJugador = 1;
                }
                else if (playersPositionId[2] == outPlayer.ID)
                {
                    ixJugador = 2;
                }
                else if (playersPositionId[3] == outPlayer.ID)
                {
                    ixJugador = 3;
                }
                else if (playersPositionId[4] == outPlayer.ID)
                {
                    ixJugador = 4;
                }
                
                // A player already marked dead (for example dropped by a forced start) is ignored.
                if (jugadoresVivos[ixJugador-1] == false) return; // si detectara un desconectado de un abandonador return

                // limpio su id asignado
                playersPositionId[ixJugador] = -1; 
                
                // turn on waiting
                waitinOpponents[conversorPosiciones[ixJugador -1]].SetActive(true);
                
                // limpio su ínidice y por tanto se deben mover el resto de jugadores
                jugadoresNicks[ixJugador-1] = string.Empty;
                GamePlayGui.instance.SetNick(string.Empty,conversorPosiciones[ixJugador-1], 0, 0);
                jugadoresReady[ixJugador-1] = false;

                jugadoresVivos[ixJugador-1] = false;
                jugadoresTiempoFinal[ixJugador-1] = -1f;
                jugadoresVotosForze[ixJugador-1] = false;
                if (padreVote != null)
                    padreVote.transform.GetChild(conversorPosiciones[ixJugador-1]).gameObject.SetActive(false);
                
                if (voteStart)
                    SendVoto(NetworkManager.numJugadorRoom);
                    

                Destroy(jugadores[ixJugador-1]);
                rankPointsUsuarios[ixJugador-1] = -1;
                experienciaUsuarios[ixJugador-1]=0;
                // If the crown holder left, the best remaining player is found and crowned.
                if (jugadorMasValiosoActual == ixJugador)
                {
                    Destroy(coronaAsignada);
                    coronaAsignada = null;
                    jugadorMasValiosoActual = JugadorMasValioso();
                    AsignarCopa(jugadorMasValiosoActual,rankPointsUsuarios[jugadorMasValiosoActual-1],experienciaUsuarios[jugadorMasValiosoActual-1]);
                    Debug.Log("ENTRA AL RECALCULO DEASIGNAR COPA");
                }
            }
            // limpio asignacion de slot
            if (indiceConversionPosicionesLibres.ContainsValue(ixJugador))
            {
                if (indiceConversionPosicionesLibres[1] == ixJugador)
                {
                    indiceConversionPosicionesLibres[1] = -1;
                }
                else if (indiceConversionPosicionesLibres[2] == ixJugador)
                {
                    indiceConversionPosicionesLibres[2] = -1;
                }
                else if (indiceConversionPosicionesLibres[3] == ixJugador)
                {
                    indiceConversionPosicionesLibres[3] = -1;
                }
            }
        }
        else if (!finalizada)
        {
            int ixJugador=0;
            if (playersPositionId[1] == outPlayer.ID)
            {
                ixJugador = 1;
            }
            else if (playersPositionId[2] == outPlayer.ID)
            {
                ixJugador = 2;
            }
            else if (playersPositionId[3] == outPlayer.ID)
            {
                ixJugador = 3;
            }
            else if (playersPositionId[4] == outPlayer.ID)
            {
                ixJugador = 4;
            }

            // Unknown IDs and players already dead are ignored.
            if (ixJugador == 0 || jugadoresVivos[ixJugador-1] == false) return;

            jugadoresVivos[ixJugador-1] = false;
            jugadoresTiempoFinal[ixJugador-1]=-1f;

            // Se envia con el ixJugador en lugar de la posicion del slot
            SendMuerte(ixJugador,0,0f);
        }
    }

    /// <summary>
    /// A lost connection ends the match locally and shows the disconnected screen; it does nothing
    /// once the match is over.
    /// </summary>
    void OnConnectionFail(DisconnectCause cause)
    {
        if (finalizada) return;
        muerto     = true;
        finalizada = true;
        GamePlayGui.instance.PararTodaLaGui();
        StartCoroutine(GamePlayGui.instance.Desconectado());
        Debug.Log("/**** OnConnectionFail "+cause);
    }

    /// <summary>
    /// Also leaves the room if it is still set before ending the match locally.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.LeaveRoom();
        }
        muerto     = true;
        finalizada = true;
        GamePlayGui.instance.PararTodaLaGui();
        StartCoroutine(GamePlayGui.instance.Desconectado());
        Debug.Log("/**** Desconectado OnDisconnectedFromPhoton ");
    }

    /// <summary>
    /// Sending the app to the background counts as leaving. If a start had begun, the local death
    /// goes to the others with place and time, then the room is left. eventoApplicationPaused makes
    /// this client ignore later death reports.
    /// </summary>
    void OnApplicationPause(bool _bool)
    {
        if (finalizada) return;

        if (_bool)
        {   
            eventoApplicationPaused = true;
            muerto = true;
            finalizada=true;
            botonTestMode.SetActive(false);
            if (PhotonNetwork.room != null)
            {
                if (preIniciado || iniciado)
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
    /// Order matters: the place is computed while the local player still counts as alive, the time
    /// is stamped, then the report goes to all clients, including this one, which runs SendMuerte.
    /// </summary>
    public void NotificarMorir()
    {
        AsignarPosicion();
        SetTiempoFinal();
        Debug.Log("NOTIFICO MUERTE JUGADOR "+NetworkManager.numJugadorRoom);
        photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom,tuPosicionFinal,GetTiempoFinal());
    }

    private float GetTiempoFinal()
    {
        return tiempoFinal;
    }

    /// <summary>
    /// Survival time in seconds since ActivarJugadores started the clock.
    /// </summary>
    private void SetTiempoFinal()
    {
        tiempoFinal = Time.time - tiempoInicio;
    }

    /// <summary>
    /// Sends a web request and waits at most 2.5 s. desconectado becomes true on timeout or on a
    /// request error.
    /// </summary>
    public IEnumerator CheckConnection()
    {
        float tiempo = 0;
        var www = new WWW ("google.com");
        while(!www.isDone)
        {
            tiempo += Time.deltaTime;
            if (tiempo >= 2.5f)
            { desconectado = true;  break; }
            yield return null;
        }

        if (!www.isDone || !string.IsNullOrEmpty(www.error))    {  desconectado = true; }
        else desconectado=false;

        Debug.Log(desconectado+" Tiempo conn to Google "+tiempo);
    }

    private float cuentaInicial = 3.5f;

    /// <summary>
    /// Each call lowers cuentaInicial from 3.5 with shrinking steps (0.15 above 3, 0.1 above 2,
    /// 0.05 above 1.5, 0.0025 above 1) and never below 1. Example: 3.5, 3.35, 3.2, 3.05, 2.9, 2.8.
    /// </summary>
    public float ConversorIndice()
    {
        if (cuentaInicial > 3f)
        {
            cuentaInicial -= 0.15f;
        }
        else if (cuentaInicial > 2f)
        {
            cuentaInicial -= 0.1f;
        }
        else if (cuentaInicial > 1.5)
        {
            cuentaInicial -= 0.05f;
        }
        else if (cuentaInicial > 1f)
        {
            cuentaInicial -= 0.0025f;
        }
        if (cuentaInicial < 1)
        cuentaInicial = 1;

        Debug.Log("CUENTA "+cuentaInicial);
        return cuentaInicial;

        // a 1 en el maximo nivel
    }

    /// <summary>
    /// Not read by the methods of this class.
    /// </summary>
    int ultimoSigno=-1;
    /// <summary>
    /// Index of the wind step last handled, so the scenery animation is cross-faded once per step
    /// even though this runs every 0.2 s.
    /// </summary>
    int ultimoIndice=-1;

    public IEnumerator ModificarParticulasViento()
    {
        int valor = BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia];
        // porcen = (|value| - 4) / 16: 4 gives 0, 12 gives 0.5, 20 gives 1. The light band covers
        // |value| under 5.6 (including values under 4, which give negative porcen), medium is
        // under 14.4, and strong is above that.
        float porcen = (Mathf.Abs(valor) - 4) / 16f;
        // Positive wind values pick the right-hand animations and the others the left-hand ones.
        int signo = valor >= 0 ? -1 : 1;
        
        if (ultimoIndice != BalanceGeneracion.instance.indiceSecuencia)
        {
            if (signo < 0) // si sopla derecha
            {
                if (porcen < 0.1f)    // facil
                    animationEscenario.CrossFade("anim_balance_escenario_viento_fuerza1");
                else if (porcen < 0.65f) // medio
                    animationEscenario.CrossFade("anim_balance_escenario_viento_fuerza2_derecha");
                else animationEscenario.CrossFade("anim_balance_escenario_viento_fuerza3_derecha");
            }
            else //izquierda
            {
                if (porcen < 0.1f)    // facil
                    animationEscenario.CrossFade("anim_balance_escenario_viento_fuerza1");
                else if (porcen < 0.65f) // medio
                    animationEscenario.CrossFade("anim_balance_escenario_viento_fuerza2_izquierda");
                else animationEscenario.CrossFade("anim_balance_escenario_viento_fuerza3_izquierda");
            }
        }

        ultimoIndice = BalanceGeneracion.instance.indiceSecuencia;
        yield break;
    }

    /// <summary>
    /// Plays the next voice line at full volume. With 5 clips the order is 1,2,3,4,2,3,4…, so index
    /// 0 never plays and index 1 plays once.
    /// </summary>
    private void EjecutarSonido()
    {
        AudioManager.instance.SetVolume(1,1);
        AudioManager.instance.PlayOneShot(efectosLocuciones[indiceSonido]);
        indiceSonido++;
        if (efectosLocuciones.Length == indiceSonido)
            indiceSonido = 2;
    }

    /// <summary>
    /// Updates the scenery wind animation every 0.2 s until the match ends.
    /// </summary>
    IEnumerator AutoModificadorParticulas()
    {
        while(!finalizada)
        {
            yield return new WaitForSeconds(0.2f);
            StartCoroutine(ModificarParticulasViento());
        }
        
        yield break;
    }

    /// <summary>
    /// Returns the player number with the most rank points, with experience breaking ties; an equal
    /// tie keeps the lower number. Empty seats have rank -1. Example: ranks [-1,50,50,-1] with
    /// experience [0,300,900,0] gives player 3.
    /// </summary>
    public int JugadorMasValioso()
    {
        int mejorRank       = -1000;
        int masValiososId   = 0;

        // Busco el que tiene mayor ranking y a él le pongo directamnete el mas valioso
        // cada vez que entre nueva alta tengo que chequear el mayor ranking
        for (int i=0;i<rankPointsUsuarios.Length;i++)
        {
            // si encuentro un mayor enter reiniciar el contador de los mayores por experiencia al del que lo encuentro
            if (rankPointsUsuarios[i] > mejorRank)
            {
               masValiososId = i;
               mejorRank = rankPointsUsuarios[i];
            }
            // si esta empatado rankpoints buscar experiencia
            else if (rankPointsUsuarios[i] == mejorRank)
            {
                if (experienciaUsuarios[i] > experienciaUsuarios[masValiososId])
                    masValiososId = i; 
            }
        } 
        return (masValiososId+1);
    }

    /// <summary>
    /// Only players whose experience reaches the level-5 threshold can take the crown, and only if
    /// they are also the most valuable player. The previous holder's crown is removed first when
    /// coronaAsignada is set.
    /// </summary>
    private void AsignarCopa(int numJugadorConectado, int ranked, int experiencia)
    {
        if (BalanceoJuego.GetExpParaNivel5() <= experiencia)
        {
            int mejorJugador = JugadorMasValioso();
            // Si yo soy el Jugador mas valioso, me asignare una copa brillante el resto NO HAN DE PONER ESTA COPA
            if (mejorJugador == numJugadorConectado)
            {      
                // caso que uno se este desconectando, arreglo de siguientes. quitando la corona de brillante al que la tenia y asignandosela al nuevo
                if (coronaAsignada != null && jugadores[numJugadorConectado-1] != null)
                {
                    jugadores[jugadorMasValiosoActual-1].GetComponent<PlayerBalance>().QuitarCorona();
                }
                jugadorMasValiosoActual = mejorJugador;                         
                if (jugadores[numJugadorConectado-1] != null)
                {
                    jugadores[numJugadorConectado-1].GetComponent<PlayerBalance>().AsignarCorona();
                }
            }
        }
    } 

    /// <summary>
    /// A completed challenge is reported as a death in first place with the current survival time,
    /// so SendMuerte ends the run the usual way.
    /// </summary>
    public void NotificarRetoPasado()
    {
        retoGanado = true;
        SetTiempoFinal();
        tuPosicionFinal = 1;
        photonView.RPC("SendMuerte", PhotonTargets.All, NetworkManager.numJugadorRoom,tuPosicionFinal,GetTiempoFinal());
    }

    /// <summary>
    /// Shows the challenge text for 4 seconds, chosen by the 1-based "RetoNum" property, then
    /// forces a solo start and marks the result as challenge mode.
    /// </summary>
    IEnumerator IniciarReto()
    {
        retoLabel.gameObject.SetActive(true);
        retoLabel.text = string.Format(Language.Get(GameConfig.RETO_ESCENARIO_LABEL[(int)NetworkManager.customGameProperties["RetoNum"]-1]),GameConfig.RETO_ESCENARIO_INFO[(int)NetworkManager.customGameProperties["RetoNum"]-1]);
        yield return new WaitForSeconds(4f);
        retoLabel.gameObject.SetActive(false);

        StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
        GanarGui.retoMode = 1;
        yield return new WaitForSeconds(4f);
    }

     /// <summary>
     /// Broadcasts this client's start vote and hides the button. voteStart lets newcomers receive
     /// the vote too.
     /// </summary>
     public void VoteStart()
    {
        voteStart = true;
        photonView.RPC("SendVoto", PhotonTargets.All,NetworkManager.numJugadorRoom);
        GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
    }

    /// <summary>
    /// Number of start votes received; not called by the methods of this class.
    /// </summary>
    private int ContadorQuierenEmpezar()
    {
        int contador = 0;
        for (int k=0; k<MAXPLAYERS; k++)
        {   
            if (jugadoresVotosForze[k]) contador++;
        }
        return contador;
    }

    /// <summary>
    /// True only when the registered players match the room's count, all of them voted, and there
    /// are at least two. Example: 3 in the room, 3 registered, 2 votes gives false.
    /// </summary>
    private bool TodosQuierenEmpezar()
    {
        int jugadoresTotales = 0;
        int jugadoresQueQuieren = 0;

        for (int k=0; k<MAXPLAYERS; k++)
        {   
            if (playersPositionId[k+1] != -1)
                jugadoresTotales++;
            
            if (jugadoresVotosForze[k]) jugadoresQueQuieren++;
        }

        if (PhotonNetwork.room != null && jugadoresTotales == PhotonNetwork.room.playerCount && jugadoresTotales == jugadoresQueQuieren && PhotonNetwork.room.playerCount > 1)
        {   
            return true;
        }
        return false;
    }

    /// <summary>
    /// Lights the voter's marker at their visual slot. The vote panel is looked up by name on first
    /// use. A client that finds everyone voted before any start closes the room and broadcasts
    /// SendForzeReady; several clients may do so, and enviadoForzeReadyCentinela keeps the extra
    /// calls harmless.
    /// </summary>
    [RPC]
    public void SendVoto(int numJugador)
    {
        if (!EsNumJugadorValido(numJugador)) return;
        if (padreVote == null)
        {
            padreVote = GameObject.Find("VoteOponents");
        }

        instance.padreVote.transform.GetChild(instance.conversorPosiciones[numJugador -1]).gameObject.SetActive(true);
        jugadoresVotosForze[numJugador-1] = true;
        if (TodosQuierenEmpezar() && !preIniciado)
        {
            PhotonNetwork.room.open = false;
            photonView.RPC("SendForzeReady",PhotonTargets.All);
        }
    }

    /// <summary>
    /// A client that has not claimed a player number yet cannot join the forced start and asks for
    /// a new match instead. Otherwise, once only: non-voters are marked dead with time -1 and
    /// ForzarReady starts the round.
    /// </summary>
    [RPC]
    public void SendForzeReady()
    {
        if (misDatosConfiguracion[0] == null || misDatosConfiguracion[0] == string.Empty)
        {
            StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());
            return;
        }

        if (enviadoForzeReadyCentinela) return;

       
        botonTestMode.SetActive(false);
        enviadoForzeReadyCentinela = true;
        Debug.Log("Forzar ready!");
        for (int i=0;i<MAXPLAYERS;i++)
        {
            if (jugadoresVotosForze[i] == false)
            {
                jugadoresTiempoFinal[i]=-1f;
                jugadoresVivos[i] = false;
            }
        }
        padreVote.SetActive(false);   
        StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom )); 
    }

    /// <summary>
    /// Waits while the room has fewer than two players; leaving the room also ends the wait. Then
    /// it shows the start-vote button unless a start or test mode has begun.
    /// </summary>
    private IEnumerator MostrarBotonTrasVotarMasUsuarios()
    {
        // ESPERA A ESTAR CONECTADO
        while (PhotonNetwork.room != null && PhotonNetwork.room.playerCount < 2)
        {
            yield return 0;
        }

        if (preIniciado || testMode)
            yield break;

        GamePlayGui.instance.botonVotaEmpezar.SetActive(true);
    }
}
