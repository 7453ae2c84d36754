/*
 * Manages the Photon connection from the menu. CheckPings runs the region pings once. Conectar
 * connects to the region they chose. EntrarRoom and EntrarRoomAmigo wait for the ping result and
 * for a connection, then create or join a room. The request is kept in the static
 * customGameProperties, which the Photon callbacks below read again for three things: to fall back
 * from a failed random join to creating a room, to choose the scene once a room is joined, and to
 * replay the request after a disconnect through ConectarDelay.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class NetworkManager : MonoBehaviour {

    public const int LIMITE_PING = 300;

    /// <summary>
    /// Shared by OnConnectionFail and OnDisconnectedFromPhoton. This class never resets it, so the
    /// limit of three retries counts failures over the whole run.
    /// </summary>
    public static int numIntentos;

    /// <summary>
    /// Set in both Awake and Start. ConectarDelay reaches Conectar through it.
    /// </summary>
    public static NetworkManager instance;

    private void Awake(){
        instance = this;
    }

    public static string uniqueRoomId = string.Empty;

    /// <summary>
    /// Player count taken when the room is joined, so 1 for a player who has just created the room.
    /// </summary>
    public static int numJugadorRoom;

    /// <summary>
    /// Set once a room request starts and cleared when the room is joined, joining fails or
    /// ConectarDelay replays the request. While it is set, a disconnect either replays the request
    /// or, past the retry limit, calls MenuPrincipal.Desconectarse.
    /// </summary>
    public static bool entrandoRoom;

    /// <summary>
    /// Holds the last room request. Ranked, Tipo and Map are read as ints, RetoNum for Tipo 3 and
    /// NombrePartida when a Tipo 2 request is replayed. Reading a missing key this way throws,
    /// because a null cannot be unboxed to int.
    /// </summary>
    public static Hashtable customGameProperties = null;

    public static bool regionComprobada = false;
    
    /// <summary>
    /// Runs at most once per run because of regionComprobada. It needs
    /// Inicializacion.faseNetContinent before it pings.
    /// </summary>
    public IEnumerator CheckPings(){
        if(!regionComprobada){
            regionComprobada = true;
            yield return new WaitForSeconds(0.2f);

            while(!Inicializacion.faseNetContinent){
                yield return new WaitForSeconds(0.3f);
            }

            
            // numPingsHechos is shared by all four loops. Each region is pinged until it has two
            // successes or 13 pings have been made in total. With every ping succeeding, EU, US,
            // JP and ASIA take two each, which is 8 pings. A region that never answers uses up the
            // rest of the 13, and later regions then get no pings.
            while(PingPhoton.contadorExitosEuropa<2 && PingPhoton.numPingsHechos<13){
                yield return StartCoroutine(PingPhoton.PingRegion(PingPhoton.Region.EU));
            }
            while(PingPhoton.contadorExitosAmerica<2 && PingPhoton.numPingsHechos<13){
                yield return StartCoroutine(PingPhoton.PingRegion(PingPhoton.Region.US));
            }
            while(PingPhoton.contadorExitosJapon<2 && PingPhoton.numPingsHechos<13){
                yield return StartCoroutine(PingPhoton.PingRegion(PingPhoton.Region.JP));
            }
            while(PingPhoton.contadorExitosAsia<2 && PingPhoton.numPingsHechos<13){
                yield return StartCoroutine(PingPhoton.PingRegion(PingPhoton.Region.ASIA));
            }

            
            yield return StartCoroutine(PingPhoton.BestRegion());

            // Reaching 13 pings means at least one region failed repeatedly. The chosen address is
            // then replaced by the configured nearest continent's server.
            if(PingPhoton.numPingsHechos==13){
                PingPhoton.regionElegida = GameConfig.GetContinenteServidorCercano();
            }

            yield return 0;
        }
    }

    /// <summary>
    /// Waits for PingPhoton.BestRegion to set comprobado, so regionElegida is final before it is
    /// used as the server address.
    /// </summary>
    public IEnumerator Conectar(string nick){

        while(!PingPhoton.comprobado){
            yield return 0;
        }

        // Photon counts this timeout in milliseconds, so a silent server is dropped after 4.5
        // seconds.
        PhotonNetwork.networkingPeer.DisconnectTimeout = 4500;

        // Keeps a leaving player's networked objects in the room instead of destroying them.
        PhotonNetwork.autoCleanUpPlayerObjects = false;

        // Because of this check, the repeated calls from EntrarRoom and ConectarDelay never start
        // a second connection while one is open or in progress.
        if(!PhotonNetwork.connected && PhotonNetwork.connectionState != ConnectionState.Connecting){

            PhotonNetwork.playerName = nick;

            PhotonNetwork.PhotonServerSettings.ServerAddress = PingPhoton.regionElegida;
            PhotonNetwork.ConnectUsingSettings(GameConfig.GetValue((int)Tag.GameConfigType.GAME_VERSION)+"");

        }
    }


    public void Start(){
        instance = this;
        entrandoRoom = false;
    }
    

    public static bool tutorialGame = false;

    public static bool retoGame = false;
    public static int numReto;

    /// <summary>
    /// Records the kind of request in the static flags. It then waits for the ping check, makes
    /// sure there is a connection and finally creates or joins a room. A Ranked value of 0 marks a
    /// tutorial game when the tutorial for Map+1 is not done.
    /// </summary>
    public IEnumerator EntrarRoom(Hashtable c){

        retoGame = false;
        tutorialGame = false;
        if((int)c["Ranked"]==0){
            tutorialGame = !GameConfig.GetTutorialHecho((int)c["Map"]+1);
        }
        if((int)c["Tipo"]==3){
            retoGame = true;
            numReto = (int)c["RetoNum"];
        }
        

        while(!PingPhoton.comprobado){
            yield return 0;
        }

        // Loads scene 0 after 15 seconds. It runs beside the rest of this method and is not
        // stopped here.
        StartCoroutine(Restart());
            if(!IsGoodConexion()){
                StartCoroutine(gameObject.GetComponent<MenuPrincipal>().Desconectarse());
            }else{
            
            // Leaves any current room first, so the create or join below does not run while still
            // inside a room.
            if(PhotonNetwork.room!=null)
                PhotonNetwork.LeaveRoom();

            customGameProperties = c;

            entrandoRoom = true;

            int contador =0;
            Debug.Log("** EntrarRoom 0 "+PhotonNetwork.connected);    
            // Reconnects only when idle, after waiting up to about 3 seconds for a disconnect or
            // start-up to finish.
            if(PhotonNetwork.connectionState != ConnectionState.Connected && PhotonNetwork.connectionState != ConnectionState.Connecting){
                while(PhotonNetwork.connectionState == ConnectionState.Disconnecting || PhotonNetwork.connectionState == ConnectionState.InitializingApplication && contador<3){
                    yield return new WaitForSeconds(1.0f);
                    contador++;
                    Debug.Log("** EntrarRoom DESCONECTANDO");
                }
                StartCoroutine(Conectar(GameConfig.GetNickUsuario()));
            }

            Debug.Log("** EntrarRoom 1 "+PhotonNetwork.connected); 

            contador =0;
            // Allows about 4 seconds, 3 × 1.33 s, for a connection already in progress.
            while(PhotonNetwork.connectionState == ConnectionState.Connecting && contador<3){
                yield return new WaitForSeconds(1.33f);
                contador++;
                Debug.Log("** EntrarRoom CONECTANDO, ESPERANDO");
            }
            
            // The counter reaches 3 only when the wait above ran out; unless connected by then, the
            // method ends there.
            if(contador==3 && !PhotonNetwork.connected){
                Debug.Log("** EntrarRoom CONECTANDO, CANSADOS DE ESPERAR, LANZO DESCONECTARSE");
                StartCoroutine(gameObject.GetComponent<MenuPrincipal>().Desconectarse());
                yield break;
            }

            Debug.Log("** EntrarRoom 2 "+PhotonNetwork.connected); 
            if(PhotonNetwork.connectionState != ConnectionState.Connected && PhotonNetwork.connectionState != ConnectionState.Connecting){
                
                StartCoroutine(Conectar(GameConfig.GetNickUsuario()));
                // contador carries over from the loop above. If that loop never ran, this waits up
                // to 3 seconds.
                while(!PhotonNetwork.connected && contador< 3){
                    Debug.Log("** EntrarRoom MANDE CONECTAR; ESPERANDO CONNECTED TRUE"+PhotonNetwork.connected);                       
                    yield return new WaitForSeconds(1.0f);
                    contador++;
                }
                
            }
            Debug.Log(customGameProperties["Tipo"]+"** EntrarRoom 3 "+PhotonNetwork.connected);

            // Checked in order: tutorial, then challenge, then Tipo 1 creates a room, and anything
            // else tries a random room that matches the properties.
            if(tutorialGame){
                CreatePrivateTestRoom();
            }else if(retoGame){
                CreatePrivateRetoRoom();

            }else if((int)customGameProperties["Tipo"] == 1){

                CrearPartida();

            }else{
                
                // If no room matches, Photon calls OnPhotonRandomJoinFailed, which creates one.
                PhotonNetwork.JoinRandomRoom(customGameProperties, GameConfig.MAX_PLAYERS);

            }

        }
        
    }


    /// <summary>
    /// Same connection steps as EntrarRoom, but joins the named room. Map must be present, because
    /// the tutorial check reads it without looking at Ranked. Tipo 2 replays in ConectarDelay read
    /// the room name from NombrePartida.
    /// </summary>
    public IEnumerator EntrarRoomAmigo(string nombreRoom, Hashtable c){

        tutorialGame = false;
        tutorialGame = !GameConfig.GetTutorialHecho((int)c["Map"]+1);

        while(!PingPhoton.comprobado){
            yield return 0;
        }

        StartCoroutine(Restart());
            if(!IsGoodConexion()){
                StartCoroutine(gameObject.GetComponent<MenuPrincipal>().Desconectarse());
            }else{

            customGameProperties = c;

            entrandoRoom = true;

            int contador =0;
            Debug.Log("** EntrarRoom AMIGO 0 "+PhotonNetwork.connected);    
            if(PhotonNetwork.connectionState != ConnectionState.Connected && PhotonNetwork.connectionState != ConnectionState.Connecting){
                while(PhotonNetwork.connectionState == ConnectionState.Disconnecting || PhotonNetwork.connectionState == ConnectionState.InitializingApplication && contador<3){
                    yield return new WaitForSeconds(1.0f);
                    contador++;
                    Debug.Log("** EntrarRoom DESCONECTANDO");
                }
                StartCoroutine(Conectar(GameConfig.GetNickUsuario()));
            }

            Debug.Log("** EntrarRoom AMIGO 1 "+PhotonNetwork.connected); 

            contador =0;
            while(PhotonNetwork.connectionState == ConnectionState.Connecting && contador<3){
                yield return new WaitForSeconds(1.0f);
                contador++;
                Debug.Log("** EntrarRoom AMIGO CONECTANDO, ESPERANDO");
            }
            
            if(contador==3 && !PhotonNetwork.connected){
                Debug.Log("** EntrarRoom CONECTANDO, CANSADOS DE ESPERAR, LANZO DESCONECTARSE");
                StartCoroutine(gameObject.GetComponent<MenuPrincipal>().Desconectarse());
                yield break;
            }

            Debug.Log("** EntrarRoom AMIGO 2 "+PhotonNetwork.connected); 
            if(PhotonNetwork.connectionState != ConnectionState.Connected && PhotonNetwork.connectionState != ConnectionState.Connecting){
                
                StartCoroutine(Conectar(GameConfig.GetNickUsuario()));
                while(!PhotonNetwork.connected && contador< 3){
                    Debug.Log("** EntrarRoom AMIGO MANDE CONECTAR; ESPERANDO CONNECTED TRUE"+PhotonNetwork.connected);                       
                    yield return new WaitForSeconds(1.0f);
                    contador++;
                }
                
            }
            Debug.Log("** EntrarRoom AMIGO 3 "+PhotonNetwork.connected);

            
            // A player who has not done the tutorial for this map gets a private tutorial room
            // instead of the friend's room.
            if(tutorialGame){
                CreatePrivateTestRoom();
            }else{
                PhotonNetwork.JoinRoom(nombreRoom);
            }
        }
    }

    /// <summary>
    /// Photon callback for a random join with no matching open room; a new room is created with the
    /// same properties.
    /// </summary>
    public void OnPhotonRandomJoinFailed(){
        CrearPartida();
    }

    /// <summary>
    /// On a failed named join the request is dropped and scene 0 is loaded.
    /// </summary>
    public void OnPhotonJoinRoomFailed(){
        entrandoRoom = false;       
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Clears the id of the room that could not be created. It then falls back to a random join,
    /// which in turn can end in CrearPartida again through OnPhotonRandomJoinFailed.
    /// </summary>
    public void OnPhotonCreateGameFailed(){
        uniqueRoomId = string.Empty;
        Debug.Log("OnPhotonCreateGameFailed "+PhotonNetwork.connected);
        PhotonNetwork.JoinRandomRoom(customGameProperties, GameConfig.MAX_PLAYERS);
    }

    public void OnJoinedRoom()
    {
        numJugadorRoom = PhotonNetwork.room.playerCount;
        Debug.Log("JOINED ROOM "+numJugadorRoom+" "+PhotonNetwork.room.name); 
        // Pauses network message handling so none are processed while the level loads.
        PhotonNetwork.isMessageQueueRunning = false;
        
        entrandoRoom = false;
        // Ranked rooms carry their map in the first character of the room name. For a room named
        // "5_…", mapa is 5, Map becomes 4, tutorial 5 is marked done and scene 5 is loaded.
        if((int)customGameProperties["Ranked"]!=1){
            Application.LoadLevel(SeleccionNivel());
        }else{
            int mapa = int.Parse(PhotonNetwork.room.name[0]+"");
            GameConfig.SetTutorialHecho(mapa,1+"");
            customGameProperties["Map"] = mapa-1;
            Application.LoadLevel(mapa);
        }
                
    }

    
    public void OnConnectionFail(DisconnectCause cause){
        numIntentos++;
        Debug.Log("/** "+numIntentos+"** Desconectado FAIL "+cause);

        // The fourth failure stops the retries. The player is sent back only if a room request was
        // in progress.
        if(numIntentos>3){
            if(entrandoRoom){
                StartCoroutine(gameObject.GetComponent<MenuPrincipal>().Desconectarse());
            }
            return;
        }

        StartCoroutine(ConectarDelay());
    }

    public void OnDisconnectedFromPhoton(){
        numIntentos++;

        Debug.Log("/**"+numIntentos+"** Desconectado FROM PHOTON ");

        if(numIntentos>3){
            if(entrandoRoom){
                StartCoroutine(gameObject.GetComponent<MenuPrincipal>().Desconectarse());
            }
            return;
        }

        StartCoroutine(ConectarDelay());
        
    }

    private void CrearPartida(){
        
        // A new room id is the user id followed by the seconds since DateTime's zero point,
        // fractions included.
        uniqueRoomId = GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO) + new TimeSpan(DateTime.Now.Ticks).TotalSeconds+"";

        string [] propiedadesLobby;
        // propiedadesLobby lists which room properties are shown in the lobby for matchmaking; a key
        // listed but missing from the properties is simply not shown.
        if((int)customGameProperties["Tipo"]==0){
            propiedadesLobby = new string[3]{"Map","Tipo","Ranked"};
            Debug.Log("** Partida No Amigos");
            
        }else if((int)customGameProperties["Tipo"]==3){
            propiedadesLobby = new string[4]{"Map","Tipo","Ranked","RetoNum"};

        }else{
            propiedadesLobby = new string[4]{"Map","Tipo","Own","Nick"};

        }

        if((int)customGameProperties["Ranked"]!=1){

            StartCoroutine(WebServices.ReportGame(uniqueRoomId, SeleccionNivel()+"", "1", 0 , "1", false, GameConfig.GetIdUsuario(),false,0));

            PhotonNetwork.CreateRoom(uniqueRoomId,true, true, GameConfig.MAX_PLAYERS, customGameProperties, propiedadesLobby);
        }else{
            //RANKED
            propiedadesLobby[0]="Ranked";
            // For ranked games the first two lobby entries become Ranked and Tipo, so Map is no
            // longer shown in the lobby.
            propiedadesLobby[1]="Tipo";
            // The map is put in front of the room id, so joiners can read it back in OnJoinedRoom.
            // Example: map 3 gives "3_<id>".
            int mapaElegido = SeleccionNivelRandom();
            customGameProperties["Map"]=mapaElegido;
            uniqueRoomId = mapaElegido+"_"+uniqueRoomId;

            // The ranked report sends the zero-based map, while the unranked one sends the scene
            // number from SeleccionNivel.
            StartCoroutine(WebServices.ReportGameRanking(1, uniqueRoomId, mapaElegido-1+"", "1", 0, GameConfig.GetIdUsuario()));

            PhotonNetwork.CreateRoom(uniqueRoomId,true, true, GameConfig.MAX_PLAYERS, customGameProperties, propiedadesLobby);
        }
        
    }

    /// <summary>
    /// Called after each connection failure. It waits out start-up and any disconnect, reconnects,
    /// then replays an interrupted room request or, if none was pending, calls Conectar again.
    /// </summary>
    public IEnumerator ConectarDelay(){
        Debug.Log("**Conecta Delay -1");
        while(PhotonNetwork.connectionState == ConnectionState.InitializingApplication){
            yield return null;
        }
        Debug.Log("**Conecta Delay 0");
        if(PhotonNetwork.connectionState == ConnectionState.Connecting){
            Debug.Log("**Conecta Delay 1");
            // A connection is already in progress, so this yields once and ends without
            // reconnecting.
            yield return false;
            
        }else{
            while(PhotonNetwork.connectionState == ConnectionState.Disconnecting){
                yield return null;
            }

            Debug.Log("**Conecta Delay 2");
            if(!PhotonNetwork.connected)
                PhotonNetwork.ConnectUsingSettings(GameConfig.GetValue((int)Tag.GameConfigType.GAME_VERSION)+"");
            
            // entrandoRoom is cleared here, and the replayed EntrarRoom or EntrarRoomAmigo sets it
            // again once it sends its request.
            if(entrandoRoom){               
                Debug.Log("Conecta Delay 3 Corrige una Desconexion tratando de crear una Room");
                entrandoRoom = false;
                if(tutorialGame){
                    StartCoroutine(EntrarRoom(customGameProperties));
                }
                else if((int)customGameProperties["Tipo"] == 2){
                    StartCoroutine(EntrarRoomAmigo((string)customGameProperties["NombrePartida"], customGameProperties));

                }else{
                    StartCoroutine(EntrarRoom(customGameProperties));
                }
            }else if(!PhotonNetwork.connected){
                // The reconnect just above is usually still in progress here; Conectar's own state
                // check keeps it from connecting twice.
                StartCoroutine(NetworkManager.instance.Conectar(GameConfig.GetNickUsuario()));
            }
        }
        
    }


    /// <summary>
    /// Photon's count of players on the server as text, or "?" while offline.
    /// </summary>
    public static string UsuariosConectados(){
        
        if(PhotonNetwork.connected){
            return PhotonNetwork.countOfPlayers+"";
        }

        return "?";
    }
    

    public bool IsGoodConexion(){
        return true;
    }
    
    
    public int SeleccionNivelRandom(){
        // The int overload of Range excludes its upper bound, so this gives maps 1 to 8. That is
        // always one digit, which OnJoinedRoom relies on when it reads the room name.
        return UnityEngine.Random.Range(1,9);
             
    }

    /// <summary>
    /// Maps zero-based Map 0 to 7 to scenes 1 to 8; any other value gives scene 1. A missing Map is
    /// set to 0 or 1 at random. With no properties it loads the menu and gives its scene, 0.
    /// </summary>
    public static int SeleccionNivel(){
        
        //No estamoes viniendo del lobby...
        if(customGameProperties == null){
            // Scene load is deferred to the end of the frame, so the method returns at once.
            Application.LoadLevel(0);
            return 0;
        }

        if(!customGameProperties.Contains("Map")){
            customGameProperties.Add("Map", UnityEngine.Random.Range(0, 2));
        }


        if((int)customGameProperties["Map"]==0)
            return 1;
        if((int)customGameProperties["Map"]==1)
            return 2;
        if((int)customGameProperties["Map"]==2)
            return 3;
        if((int)customGameProperties["Map"]==3)
            return 4;
        if((int)customGameProperties["Map"]==4)
            return 5;
        if((int)customGameProperties["Map"]==5)
            return 6;
        if((int)customGameProperties["Map"]==6)
            return 7;
        if((int)customGameProperties["Map"]==7)
            return 8;

        return 1;
    }

    public static void CreatePrivateTestRoom(){

        // Prefixed "test_" and limited to one player, so the tutorial is played alone.
        uniqueRoomId = "test_" + GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO) + new TimeSpan(DateTime.Now.Ticks).TotalSeconds+"";
        string [] propiedadesLobby;
        
        // Ranked is forced to 0, so OnJoinedRoom picks the scene through SeleccionNivel rather
        // than from the room name.
        customGameProperties["Ranked"]=0;

        if((int)customGameProperties["Tipo"]==0){
            propiedadesLobby = new string[2]{"Map","Tipo"};
        }else{
            propiedadesLobby = new string[4]{"Map","Tipo","Own","Nick"};
        }
        Debug.Log("PARTIDA PRIVADA");
        PhotonNetwork.CreateRoom(uniqueRoomId,false, false, 1, customGameProperties, propiedadesLobby);
        
    }

    public static void CreatePrivateRetoRoom(){

        // Same as the tutorial room but prefixed "reto_", with RetoNum shown in the lobby.
        uniqueRoomId = "reto_" + GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO) + new TimeSpan(DateTime.Now.Ticks).TotalSeconds+"";
        string [] propiedadesLobby;
        customGameProperties["Ranked"]=0;
        propiedadesLobby = new string[3]{"Map","Tipo","RetoNum"};
        Debug.Log("PARTIDA PRIVADA");
        PhotonNetwork.CreateRoom(uniqueRoomId,false, false, 1, customGameProperties, propiedadesLobby);
        
    }
    
    


    /// <summary>
    /// Creates a fresh room with the stored properties for a rematch. Challenge rooms, Tipo 3, are
    /// made closed and hidden; other kinds stay open and visible.
    /// </summary>
    public static void CreateRepetirPartida(){


        bool visible = true;
        bool open = true;
        uniqueRoomId = GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO) + new TimeSpan(DateTime.Now.Ticks).TotalSeconds+"";
        
        string [] propiedadesLobby;
        if((int)customGameProperties["Tipo"]==0){
            propiedadesLobby = new string[3]{"Map","Tipo","Ranked"};
        }else if((int)customGameProperties["Tipo"]==3){ //RETO
            propiedadesLobby = new string[3]{"Map","Tipo","RetoNum"};
            open =false;
            visible = false;
        }else{
            propiedadesLobby = new string[4]{"Map","Tipo","Own","Nick"};

        }
        PhotonNetwork.CreateRoom(uniqueRoomId,open, visible, GameConfig.MAX_PLAYERS, customGameProperties, propiedadesLobby);
        
        Debug.Log("REPETIR PARTIDA");
    }

    /// <summary>
    /// Returns to scene 0 after 15 seconds, unless the coroutine has stopped before then.
    /// </summary>
    private IEnumerator Restart(){
        yield return new WaitForSeconds(15f);
        Application.LoadLevel(0);
    }

}
