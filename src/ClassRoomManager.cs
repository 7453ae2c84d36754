/*
 * Runs the networked classroom match for up to four Photon players. Each client claims a numbered
 * place and broadcasts its profile through SendReady. The match starts when four players are
 * ready, when everyone votes, or when a private test room is made. The master client broadcasts
 * the shared board steps; each step asks the local player to tap numbers, and a missed step
 * broadcasts SendMuerte. Every client keeps the same per-player arrays, indexed by place minus
 * one, and ends the match once at most one player is alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ClassRoomManager : Photon.MonoBehaviour {

	/// <summary>
	/// Heartbeat period and silence limit, in seconds, used by CheckDesconectados: after the start,
	/// a player last heard from more than 3.5 s ago is killed locally.
	/// </summary>
	public const float ENVIARCONECTADO=1.5f;
	public const float LIMITCHECKCONECTED=3.5f;
	public const int MAXPLAYERS=4;

	public static ClassRoomManager instance;
	public UIRoot uiRoot;

	public GameObject[] prefabsCorona;
	public GameObject coronaAsignada;
	bool eventoApplicationPaused=false;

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

	public bool iniciado=false;
	public bool preIniciado=false;
	public bool finalizada=false;
	public bool muerto=false;
	public bool testMode=false;

	public float tiempoInicio;
	public float tiempoFinal;

	public GameObject jugadorPrefab;
	public GameObject[] jugadores;
	public GameObject[] jugadoresPosiciones;
	/// <summary>
	/// Maps place minus one to an on-screen slot 0..3. Slot 0 is always the local player, and -1
	/// means the place is not shown yet.
	/// </summary>
	public int[] conversorPosiciones;
	public string[] jugadoresNicks;
	/// <summary>
	/// Seconds each place survived. It starts at 99999 while playing and is set to -1 for an empty
	/// or dropped place, so SendMuerte ranks living players ahead of the local player and empty
	/// places behind it.
	/// </summary>
	public float[] jugadoresTiempoFinal;
	public float[] jugadoresTiempoConectado;
	public float ultimoCheckeoConectados=0f;
	public bool[] jugadoresReady;
	public bool[] jugadoresVivos;
	/// <summary>
	/// Places whose death has already been handled. The same death can arrive from the player's own
	/// RPC, from the heartbeat timeout and from a Photon disconnect, and only the first one counts.
	/// </summary>
	public ArrayList jugadoresReportados=new ArrayList();

	/// <summary>
	/// Experience and rank points per place, filled from SendReady. A rank of -1 marks an empty or
	/// unranked place for JugadorMasValioso.
	/// </summary>
	public int[] experienciaUsuarios=new int[MAXPLAYERS];
	public int[] rankPointsUsuarios=new int[MAXPLAYERS];
	public int bonusExtraMoneda;
	public int tuPosicionFinal=1;
	public int numJugadorGanador=1;
	int contadorVivos;
	int jugadorMasValiosoActual=1;

	//Pizarra: los 8 botones, sus efectos, el profesor y el borrador que lanza al que falla
	public BotonPizarraClassRoom[] botonesPizarra;
	public GameObject[] efectoBotonesOk;
	public GameObject[] efectoBotonesWrong;
	public Animation profesorAnimation;
	public GameObject prefabBorrador;
	public GameObject origenBorrador;
	public int numeroJugadorObjetivoBorrador;

	bool realizandoMovimiento;
	bool acertado;
	/// <summary>
	/// Values of the current step, and which values have been tapped. botonesPulsados is indexed by
	/// the value itself, with 0 being the coin, so values must lie in 0..8.
	/// </summary>
	int[] valoresPaso=new int[0];
	bool[] botonesPulsados=new bool[9];

	public GameObject botonTestMode;
	public GameObject textoTestModeReady;
	public bool[] jugadoresVotosForze=new bool[MAXPLAYERS];
	bool voteStart;
	GameObject padreVote;
	bool enviadoForzeReadyCentinela;
	bool fastCheckIn;

	/// <summary>
	/// playersPositionId maps place 1..4 to the Photon player ID holding it.
	/// indiceConversionPosicionesLibres maps slot 0..3 to the place shown there. Both use -1 for
	/// free.
	/// </summary>
	Dictionary<int,int> playersPositionId=new Dictionary<int, int>();
	Dictionary<int,int> indiceConversionPosicionesLibres=new Dictionary<int, int>();
	/// <summary>
	/// Counts the readys received plus one for the local player, whose own ready is sent only after
	/// the wait in ConfigurandoDatosNET ends.
	/// </summary>
	int contadorUsuariosRecibidos=1;
	/// <summary>
	/// This client's ready payload: place, nick cut to 10 characters, clothes string, Photon ID,
	/// ranking, level and experience. While entry 0 is empty, the payload is not built yet.
	/// </summary>
	string[] misDatosConfiguracion=new string[7];

	void Awake(){
		Instantiate(prefabAudioManager);
		GanarGui.tuPosicionFinal=0;
		GanarGui.empate=false;
		GanarGui.testMode=false;
		GanarGui.retoMode=0;
		instance=this;

		jugadores=new GameObject[MAXPLAYERS];
		jugadoresReady=new bool[MAXPLAYERS];
		jugadoresVivos=new bool[MAXPLAYERS];
		jugadoresTiempoConectado=new float[MAXPLAYERS];
		jugadoresNicks=new string[MAXPLAYERS];
		jugadoresTiempoFinal=new float[MAXPLAYERS];
		conversorPosiciones=new int[MAXPLAYERS];
		for(int i=0;i<MAXPLAYERS;i++){
			jugadoresReady[i]=false;
			jugadoresVivos[i]=true;
			jugadoresNicks[i]=string.Empty;
			jugadoresTiempoFinal[i]=99999f;
			jugadoresTiempoConectado[i]=Time.time;
			conversorPosiciones[i]=-1;
			playersPositionId.Add(i+1,-1);
			experienciaUsuarios[i]=0;
			rankPointsUsuarios[i]=-1;
		}
		indiceConversionPosicionesLibres.Add(0,-1);
		indiceConversionPosicionesLibres.Add(1,-1);
		indiceConversionPosicionesLibres.Add(2,-1);
		indiceConversionPosicionesLibres.Add(3,-1);

		// In the tutorial the waiting markers are destroyed. Destroy takes effect only at the end
		// of the frame, so the loop below can still reach them, and the one-frame wait plus null
		// check in PostActivarParticulaWait then skips their particles.
		if(GameConfig.GetTutorialHecho(TF.CLASSROOM)){
			StartCoroutine(MostrarBotonTestMode());
		}else{
			Destroy(waitinOpponents[0]);
			Destroy(waitinOpponents[1]);
			Destroy(waitinOpponents[2]);
			Destroy(waitinOpponents[3]);
		}
		for(int i=0;i<MAXPLAYERS;i++){
			waitinOpponents[i].SetActive(true);
			StartCoroutine(PostActivarParticulaWait(waitinOpponents[i].transform.GetChild(0).gameObject));
		}
	}

	IEnumerator PostActivarParticulaWait(GameObject go){
		yield return 0;
		if(go!=null)
			go.SetActive(true);
	}

	void Start(){
		GamePlayGui.instance.numMiniJuego=(int)Game.Classroom;
		if(!GameConfig.GetTutorialHecho(TF.CLASSROOM)){
			GamePlayGui.instance.tutorialActivado=true;
		}
		GamePlayGui.instance.nombreMinijuego="ClassRoom";

		NetworkManager.numJugadorRoom=0;
		PhotonNetwork.isMessageQueueRunning=true;

		AudioManager.instance.PlayUpComparerLoop(1,true,themeIni,1f);
		GamePlayGui.instance.themeAudio=themeAudio;
		GamePlayGui.instance.themeGanar=themeGanar;
		GamePlayGui.instance.themePerder=themePerder;
		GamePlayGui.instance.themeIni=themeIni;
		GamePlayGui.instance.themePerderMedio=themePerderMedio;

		if(Screen.height>640){
			uiRoot.manualHeight=868;
		}

		//El master genera los numeros, sus posiciones en la pizarra y los tiempos para todos
		if(PhotonNetwork.isMasterClient){
			// Sent as AllBuffered so that players who join later receive the same steps, board
			// positions and time-outs.
			photonView.RPC("SendSecuencia",PhotonTargets.AllBuffered,new object[]{
				ClassRoomGeneracion.instance.GenerarSecuencia(),
				ClassRoomGeneracion.instance.secuenciaMovimientosPosicionesPizarra,
				ClassRoomGeneracion.instance.GenerarSecuenciaTimeOut()});
		}
		StartCoroutine(ConfigurandoDatosNET());
	}

	/// <summary>
	/// Shows the training button after six seconds, but only outside ranked games and only while
	/// the room is neither full nor started.
	/// </summary>
	IEnumerator MostrarBotonTestMode(){
		yield return new WaitForSeconds(6f);
		if(PhotonNetwork.room==null || GamePlayGui.instance.isRankedGame)
			yield break;
		if(testMode || iniciado || PhotonNetwork.room.playerCount==MAXPLAYERS){
			botonTestMode.SetActive(false);
			GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
			yield break;
		}
		botonTestMode.SetActive(true);
		StartCoroutine(MostrarBotonTrasVotarMasUsuarios());
	}

	/// <summary>
	/// Leaves the public room and, through CrearPrivada, starts again alone in a private test room.
	/// Clearing the votes makes ForzarReady drop every other place.
	/// </summary>
	public void TestMode(){
		if(testMode || iniciado || PhotonNetwork.room==null || PhotonNetwork.room.playerCount==MAXPLAYERS || !PhotonNetwork.connected){
			botonTestMode.SetActive(false);
			GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
			return;
		}
		for(int i=0;i<MAXPLAYERS;i++)
			jugadoresVotosForze[i]=false;

		testMode=true;
		GanarGui.testMode=true;
		PhotonNetwork.LeaveRoom();
		StartCoroutine(CrearPrivada());
		botonTestMode.SetActive(false);
	}

	public IEnumerator ForzarReady(int numJugador){
		// Starts without the missing players. Other players who did not vote lose their avatar and
		// nick, and every non-voting place except the local one is marked dead.
		preIniciado=true;
		if(padreVote!=null)
			padreVote.SetActive(false);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
		if(waitinOpponents[0]!=null){
			Destroy(waitinOpponents[0]);
			Destroy(waitinOpponents[1]);
			Destroy(waitinOpponents[2]);
			Destroy(waitinOpponents[3]);
		}
		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadores[i]!=null && i+1!=NetworkManager.numJugadorRoom && !jugadoresVotosForze[i]){
				jugadoresNicks[i]=string.Empty;
				GamePlayGui.instance.SetNick(string.Empty,conversorPosiciones[i],0,0);
				jugadoresReady[i]=false;
				Destroy(jugadores[i].GetComponent<PlayerClassRoom>().sombra);
				Destroy(jugadores[i]);
			}
			if(i+1!=NetworkManager.numJugadorRoom && !jugadoresVotosForze[i]){
				jugadoresVivos[i]=false;
				jugadoresTiempoFinal[i]=-1; // an empty place ranks behind the players, as in SendForzeReady
			}
		}

		yield return StartCoroutine(Empezar(numJugador));
	}

	IEnumerator Empezar(int numJugador){
		// The heartbeat times are reset after StartGame has finished. Without this, the time spent
		// in StartGame would exceed LIMITCHECKCONECTED, and the first check would kill everyone.
		yield return StartCoroutine(GamePlayGui.instance.StartGame());
		StartCoroutine(ActivarJugadores(numJugador));
		for(int i=0;i<MAXPLAYERS;i++){
			jugadoresTiempoConectado[i]=Time.time;
		}
		ultimoCheckeoConectados=Time.time;
		iniciado=true;
	}

	IEnumerator CrearPrivada(){
		textoTestModeReady.SetActive(true);
		yield return new WaitForSeconds(2f);
		// Polls every 0.1 s until LeaveRoom has finished and the room is null, and only then
		// creates the private room.
		while(PhotonNetwork.room!=null){
			yield return new WaitForSeconds(0.1f);
		}
		textoTestModeReady.SetActive(false);

		yield return StartCoroutine(NetworkMiniGamePlay.instance.CheckConexion());
		NetworkManager.CreatePrivateTestRoom();
		GamePlayGui.instance.PartidaPrivada();
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
	}

	IEnumerator ConfigurandoDatosNET(){
		float tiempoIni=Time.time;
		// Waits until readys have come from every other player in the room. After Photon ID / 6
		// seconds (ID 3 waits 0.5 s), it also stops once the number of lower Photon IDs still
		// present equals how many of those numbers already appear as taken slot values.
		while(PhotonNetwork.room.playerCount!=contadorUsuariosRecibidos){
			yield return 0;
			if(Time.time-tiempoIni>PhotonNetwork.player.ID/6f){
				int contadorEncontradosPrevios=0;
				int tienenPosicionAsignada=0;
				for(int i=1;i<PhotonNetwork.player.ID;i++){
					if(PhotonPlayer.Find(i)!=null)
						contadorEncontradosPrevios++;
					if(indiceConversionPosicionesLibres.ContainsValue(i))
						tienenPosicionAsignada++;
				}
				if(contadorEncontradosPrevios==tienenPosicionAsignada)
					break;
				yield return 0;
			}
			// If the room is lost while waiting, the scene goes back to level 0.
			if(PhotonNetwork.room==null){
				AudioManager.instance.StopAudio(1);
				Application.LoadLevel(0);
				yield break;
			}
		}

		// Takes the first place 1..4 still at -1; for example, with places 1 and 3 taken, this
		// client becomes place 2.
		if(playersPositionId.ContainsValue(-1)){
			int position=0;
			if(playersPositionId[1]==-1)
				position=1;
			else if(playersPositionId[2]==-1)
				position=2;
			else if(playersPositionId[3]==-1)
				position=3;
			else if(playersPositionId[4]==-1)
				position=4;
			playersPositionId[position]=PhotonNetwork.player.ID;
			NetworkManager.numJugadorRoom=position;
		}else{
			// When all four places are taken, the client leaves the room and loads level 0.
			if(PhotonNetwork.room!=null)
				PhotonNetwork.LeaveRoom();
			AudioManager.instance.StopAudio(1);
			Application.LoadLevel(0);
		}

		NetworkManager.uniqueRoomId=PhotonNetwork.room.name;
		misDatosConfiguracion[0]=NetworkManager.numJugadorRoom+string.Empty;
		if(GameConfig.GetPriorityNick().Length>10)
			misDatosConfiguracion[1]=GameConfig.GetPriorityNick().Substring(0,10);
		else
			misDatosConfiguracion[1]=GameConfig.GetPriorityNick();
		misDatosConfiguracion[2]=PlayerConfig.GetFormatRPCConfig();
		misDatosConfiguracion[3]=PhotonNetwork.player.ID+string.Empty;
		if(GameConfig.posicionRankingMundial==-1)
			misDatosConfiguracion[4]="-1";
		else
			misDatosConfiguracion[4]=GameConfig.GetRanking();
		misDatosConfiguracion[5]=GameConfig.GetLevel()+string.Empty;
		misDatosConfiguracion[6]=GameConfig.GetExperiencia()+string.Empty;

		PhotonNetwork.player.name=misDatosConfiguracion[1];
		// Sent to All, this client included, so the local player is registered in slot 0 by its
		// own SendReady.
		photonView.RPC("SendReady",PhotonTargets.All,misDatosConfiguracion);
	}

	void Update(){
		// FastCheckIn and MovimientoPizarra are started every frame, but each one returns at once
		// while its own flag shows a run is already in progress.
		StartCoroutine(FastCheckIn());
		if(finalizada)return;

		if(!muerto)
			StartCoroutine(MovimientoPizarra());
		CheckDesconectados();
	}

	IEnumerator FastCheckIn(){
		// The flag stays set during the six-second wait, so at most one check-in is sent every six
		// seconds.
		if(!fastCheckIn){
			fastCheckIn=true;
			yield return new WaitForSeconds(6f);
			StartCoroutine(WebServices.FastCheckin(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
			fastCheckIn=false;
		}
	}

	//Un paso: se muestran los numeros en la pizarra y hay que pulsarlos en orden (y la moneda) antes del tiempo del paso
	IEnumerator MovimientoPizarra(){
		if(realizandoMovimiento || !iniciado || finalizada)
			yield break;
		realizandoMovimiento=true;

		// When the index reaches SECUENCIAMAX it goes back to 70, so later steps repeat from
		// there.
		if(ClassRoomGeneracion.instance.indiceSecuencia==ClassRoomGeneracion.SECUENCIAMAX)
			ClassRoomGeneracion.instance.indiceSecuencia=70;
		int indice=ClassRoomGeneracion.instance.indiceSecuencia;

		// A step is two parallel lists separated by '_': the values and their 1-based board
		// positions. For example, values "4_0" at positions "2_7" show 4 on botonesPizarra[1] and
		// 0 on botonesPizarra[6].
		string[] valores=ClassRoomGeneracion.instance.secuenciaMovimientos[indice].Split('_');
		string[] posiciones=ClassRoomGeneracion.instance.secuenciaMovimientosPosicionesPizarra[indice].Split('_');
		valoresPaso=new int[valores.Length];
		botonesPulsados=new bool[9];
		acertado=false;
		for(int j=0;j<valores.Length;j++){
			valoresPaso[j]=int.Parse(valores[j]);
			int pos=int.Parse(posiciones[j])-1;
			botonesPizarra[pos].Mostrar(valoresPaso[j],pos);
		}

		//En los 4 pasos del tutorial se espera a que acierte; si no, el tiempo del paso
		if(!GameConfig.GetTutorialHecho(TF.CLASSROOM) && indice<4){
			while(!acertado && !muerto && !finalizada)
				yield return 0;
		}else{
			yield return new WaitForSeconds(ClassRoomGeneracion.instance.secuenciaMovimientosTimeOut[indice]);
		}

		// A step that ends without acertado kills the local player; a step solved in time was
		// already broadcast by AddBotonPulsadoPizarra.
		if(!acertado && !muerto && !finalizada)
			NotificarMorir();
		OcultarBotones();
		yield return new WaitForSeconds(0.5f);

		// The index moves on only after the 0.5 s pause. realizandoMovimiento is cleared last so
		// that the next Update starts the next step.
		ClassRoomGeneracion.instance.indiceSecuencia++;
		realizandoMovimiento=false;
	}

	void OcultarBotones(){
		foreach(BotonPizarraClassRoom boton in botonesPizarra)
			boton.Ocultar();
	}

	public bool GetBotonPulsado(int valor){
		return botonesPulsados[valor];
	}

	public void ErrorPulsado(){
		// A wrong tap kills at once, but only while the local player is alive and the match is
		// still running.
		if(!muerto && !finalizada)
			NotificarMorir();
	}

	public void AddBotonPulsadoPizarra(int valor){
		// Marks a tapped value, and a tap on 0 also adds a coin bonus. The step is solved once
		// every non-negative value in valoresPaso is marked; this method accepts them in any
		// order, so {3,0,5} needs 3, 0 and 5. It then hides the board and broadcasts SendAcierto.
		if(muerto || finalizada || acertado || valor<0)
			return;
		botonesPulsados[valor]=true;

		if(valor==0){
			bonusExtraMoneda++;
			ClassRoomGeneracion.instance.DestruirMoneda();
		}

		foreach(int v in valoresPaso){
			if(v>=0 && !botonesPulsados[v])
				return;
		}
		acertado=true;
		OcultarBotones();
		photonView.RPC("SendAcierto",PhotonTargets.All,new object[]{NetworkManager.numJugadorRoom});
	}

	//El profesor lanza el borrador al jugador que ha fallado
	public void DispararBorrador(int numJugador){
		numeroJugadorObjetivoBorrador=numJugador;
		jugadores[numJugador-1].GetComponent<PlayerClassRoom>().collider.enabled=true;
		StartCoroutine(LanzarBorrador(jugadores[numJugador-1].transform.position+Vector3.up));
	}

	IEnumerator LanzarBorrador(Vector3 destino){
		// After a 0.3 s wind-up, the eraser moves by linear interpolation from origenBorrador to
		// one unit above the target over 0.4 s. It is then snapped to the end point, stays for 1 s
		// and is destroyed.
		profesorAnimation.CrossFade("anim_classroom_profesor_lanzar");
		AudioManager.instance.PlayOneShot(efectos[4]);
		yield return new WaitForSeconds(0.3f);

		GameObject borrador=Instantiate(prefabBorrador,origenBorrador.transform.position,prefabBorrador.transform.rotation) as GameObject;
		float tiempoIni=Time.time;
		while(Time.time-tiempoIni<0.4f){
			borrador.transform.position=Vector3.Lerp(origenBorrador.transform.position,destino,(Time.time-tiempoIni)/0.4f);
			yield return 0;
		}
		borrador.transform.position=destino;
		yield return new WaitForSeconds(1f);
		Destroy(borrador);
		profesorAnimation.CrossFade("anim_classroom_profesor_idle");
	}

	void CheckDesconectados(){
		// Every ENVIARCONECTADO seconds, sends this client's heartbeat. After the start, it also
		// kills locally, without an RPC, any other living player silent for longer than
		// LIMITCHECKCONECTED. Test mode and a finished match skip both.
		if(finalizada || testMode)
			return;

		if(Time.time-ultimoCheckeoConectados>ENVIARCONECTADO){
			ultimoCheckeoConectados=Time.time;
			if(photonView!=null && PhotonNetwork.room!=null)
				photonView.RPC("SendConnected",PhotonTargets.All,new object[]{NetworkManager.numJugadorRoom});

			if(iniciado){
				for(int i=0;i<MAXPLAYERS;i++){
					if(i!=NetworkManager.numJugadorRoom-1 && Time.time-jugadoresTiempoConectado[i]>LIMITCHECKCONECTED && jugadoresVivos[i])
						SendMuerte(i+1,0,0);
				}
			}
		}
	}

	IEnumerator CheckAllReady(int numJugador){
		// Started after every SendReady, but it goes on only when all four places are ready. It
		// then closes the room, reports ranked games and starts the match.
		GamePlayGui.instance.PreStartGame(MAXPLAYERS);
		for(int i=0;i<MAXPLAYERS;i++){
			if(!jugadoresReady[i])
				yield break;
		}
		preIniciado=true;
		botonTestMode.SetActive(false);
		if(padreVote!=null)
			padreVote.SetActive(false);
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);

		if(GamePlayGui.instance.isRankedGame)
			StartCoroutine(WebServices.ReportGameRanking(2,NetworkManager.uniqueRoomId,Application.loadedLevel+string.Empty,"1",0,GameConfig.GetIdUsuario()));
		if(PhotonNetwork.room!=null && PhotonNetwork.room.open)
			PhotonNetwork.room.open=false;

		yield return StartCoroutine(Empezar(numJugador));
		Destroy(waitinOpponents[0].transform.parent.gameObject);
		botonTestMode.SetActive(false);
	}

	bool CheckVivos(){
		// Counts the living players and leaves numJugadorGanador at the highest living place,
		// which is the winner when the count is 1.
		contadorVivos=0;
		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadoresVivos[i]){
				contadorVivos++;
				numJugadorGanador=i+1;
			}
		}
		return contadorVivos>1;
	}

	IEnumerator ActivarJugadores(int numJugador){
		// Place 4 waits for its ping before starting its clock; for example, a 120 ms ping means a
		// 0.12 s wait.
		if(numJugador==MAXPLAYERS)
			yield return new WaitForSeconds((float)PhotonNetwork.GetPing()/1000);
		tiempoInicio=Time.time;
		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadores[i]!=null && jugadores[i].GetComponent<PlayerClassRoom>()!=null)
				jugadores[i].GetComponent<PlayerClassRoom>().enabled=true;
		}
	}

	void InstanciarPlayerLocal(int numJugador,int numOwner,string[] datosVestimenta){
		// Spawns the avatar at its slot's position. The local avatar takes its look from
		// PlayerConfig; other avatars take it from the clothes string, where element 8 equal to
		// "1" sets the same flag that PlayerConfig.GetChico gives locally.
		jugadores[numJugador-1]=Instantiate(jugadorPrefab,jugadoresPosiciones[conversorPosiciones[numJugador-1]].transform.position,jugadorPrefab.transform.rotation) as GameObject;
		if (waitinOpponents[conversorPosiciones[numJugador-1]] != null)
			waitinOpponents[conversorPosiciones[numJugador-1]].SetActive(false);

		if(numJugador==numOwner){
			jugadores[numJugador-1].GetComponent<PlayerClassRoom>().ConfigGeneral(true,numJugador,PlayerConfig.GetChico());
			jugadores[numJugador-1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico,animacionesChica,(int)Game.Classroom,null);
		}else{
			jugadores[numJugador-1].GetComponent<PlayerClassRoom>().ConfigGeneral(false,numJugador,datosVestimenta[8]=="1");
			jugadores[numJugador-1].GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico,animacionesChica,(int)Game.Classroom,datosVestimenta);
		}
		StartCoroutine(EfectoConectarse(conversorPosiciones[numJugador-1]));
	}

	IEnumerator EfectoConectarse(int num){
		// Skipped while numJugadorRoom is still 0, so players whose readys arrive before this
		// client has its own place appear without the effect.
		if(NetworkManager.numJugadorRoom==0)
			yield break;
		AudioManager.instance.PlayOneShot(efectos[8]);
		efectosConectarse[num].SetActive(true);
		yield return new WaitForSeconds(1f);
		efectosConectarse[num].SetActive(false);
	}

	public void AsignarPosicion(){
		// The position is the number of places still alive. NotificarMorir counts before the local
		// player is marked dead, so with 3 alive the local player finishes third.
		int posicion=0;
		for(int i=0;i<MAXPLAYERS;i++){
			if(jugadoresVivos[i])
				posicion++;
		}
		tuPosicionFinal=posicion;
		GanarGui.tuPosicionFinal=tuPosicionFinal;
	}

	/// <summary>
	/// The buffered call also reaches clients that join later, and a null sequence is ignored.
	/// </summary>
	[RPC]
	void SendSecuencia(string[] secuencia,string[] posiciones,float[] secuenciaTimeOut){
		if(secuencia==null)
			return;
		ClassRoomGeneracion.instance.secuenciaMovimientos=secuencia;
		ClassRoomGeneracion.instance.secuenciaMovimientosPosicionesPizarra=posiciones;
		ClassRoomGeneracion.instance.secuenciaMovimientosTimeOut=secuenciaTimeOut;
	}

	/// <summary>
	/// Rejects payloads with fewer than seven entries or with a place outside 1..4. Experience and
	/// rank are always refreshed. A place already on screen stops there, because AwaitToDatos sends
	/// every client's ready to each newcomer again, so duplicates arrive.
	/// </summary>
	[RPC]
	void SendReady(string[] datos){
		int num;
		if(datos==null || datos.Length<7 || !int.TryParse(datos[0],out num) || num<1 || num>MAXPLAYERS)
			return;

		experienciaUsuarios[num-1]=int.Parse(datos[6]);
		rankPointsUsuarios[num-1]=int.Parse(datos[4]);
		if(indiceConversionPosicionesLibres.ContainsValue(num))
			return;
		jugadoresVivos[num-1]=true;
		contadorUsuariosRecibidos++;

		// The local player always gets slot 0, and the others take the first free slot 1..3.
		if(num==NetworkManager.numJugadorRoom){
			indiceConversionPosicionesLibres[0]=num;
			conversorPosiciones[num-1]=0;
		}else{
			playersPositionId[num]=int.Parse(datos[3]);
			if(indiceConversionPosicionesLibres[1]==-1){
				conversorPosiciones[num-1]=1;
				indiceConversionPosicionesLibres[1]=num;
			}else if(indiceConversionPosicionesLibres[2]==-1){
				conversorPosiciones[num-1]=2;
				indiceConversionPosicionesLibres[2]=num;
			}else if(indiceConversionPosicionesLibres[3]==-1){
				conversorPosiciones[num-1]=3;
				indiceConversionPosicionesLibres[3]=num;
			}
		}

		jugadoresNicks[num-1]=datos[1];
		GamePlayGui.instance.SetNick(datos[1],conversorPosiciones[num-1],int.Parse(datos[4]),int.Parse(datos[5]));
		jugadoresReady[num-1]=true;
		InstanciarPlayerLocal(num,NetworkManager.numJugadorRoom,datos[2].Split('_'));
		// The crown check and CheckAllReady run again for every new player.
		AsignarCopa(num,rankPointsUsuarios[num-1],experienciaUsuarios[num-1]);
		StartCoroutine(CheckAllReady(num));
	}

	[RPC]
	public void SendAcierto(int numJugador){
		if(numJugador<1 || numJugador>MAXPLAYERS || jugadores[numJugador-1]==null)
			return;
		StartCoroutine(jugadores[numJugador-1].GetComponent<PlayerClassRoom>().Acierto());
	}

	[RPC]
	public void SendMuerte(int numJugador,int posicion,float tiempoVivo){
		if(numJugador<1 || numJugador>MAXPLAYERS)
			return;
		// Each death is recorded once per place. After a pause-triggered exit, every later report
		// is ignored.
		if(jugadoresReportados.Contains(numJugador) || eventoApplicationPaused)
			return;
		jugadoresReportados.Add(numJugador);
		jugadoresTiempoFinal[numJugador-1]=tiempoVivo;
		if(numJugador==NetworkManager.numJugadorRoom){
			muerto=true;
			OcultarBotones();
		}

		if(jugadores[numJugador-1]==null)return;

		if(muerto && !GamePlayGui.instance.mostradoMenuGanar){
			// The local place is 1 plus the number of players whose time is greater than the local
			// time. For example, if the local player dies at 20 s, one opponent died at 12 s and
			// two still hold 99999, the local player is 3rd.
			int posActual=1;
			foreach(float tiempo in jugadoresTiempoFinal){
				if(tiempo>tiempoFinal)
					posActual++;
			}
			tuPosicionFinal=posActual;
			GanarGui.tuPosicionFinal=tuPosicionFinal;
		}
		jugadores[numJugador-1].GetComponent<PlayerClassRoom>().Morir();
		jugadoresVivos[numJugador-1]=false;

		// With one player or none left, the match ends. The result screen opens when the dying
		// player is local, or for a local player still alive. Outside test mode, the last living
		// avatar plays Ganar.
		if(!CheckVivos()){
			finalizada=true;
			OcultarBotones();
			if(!GamePlayGui.instance.mostradoMenuGanar){
				if(numJugador==NetworkManager.numJugadorRoom || !muerto)
					StartCoroutine(GamePlayGui.instance.HasGanado(!muerto,false,bonusExtraMoneda,false));
			}
			if(!testMode)
				jugadores[numJugadorGanador-1].GetComponent<PlayerClassRoom>().Ganar();
		}else if(numJugador==NetworkManager.numJugadorRoom && !GamePlayGui.instance.mostradoMenuGanar){
			StartCoroutine(GamePlayGui.instance.HasGanado(!muerto,contadorVivos!=1,bonusExtraMoneda,false));
		}
	}

	[RPC]
	public void SendConnected(int numJugador){
		if(numJugador<1 || numJugador>MAXPLAYERS)
			return;
		jugadoresTiempoConectado[numJugador-1]=Time.time;
	}

	public void OnApplicationQuit(){
		// Only after the start does quitting broadcast a death, leave the room and disconnect.
		if(iniciado){
			if(PhotonNetwork.room!=null){
				NotificarMorir();
				PhotonNetwork.LeaveRoom();
			}
			if(PhotonNetwork.connected)
				PhotonNetwork.Disconnect();
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer){
		// A newcomer receives this client's ready once it has been built, and this client's vote
		// if it has voted.
		StartCoroutine(AwaitToDatos(newPlayer));
		if(voteStart)
			photonView.RPC("SendVoto",newPlayer,new object[]{NetworkManager.numJugadorRoom});
	}

	IEnumerator AwaitToDatos(PhotonPlayer newPlayer){
		while(misDatosConfiguracion[0]==null || misDatosConfiguracion[0]==string.Empty)
			yield return 0;
		photonView.RPC("SendReady",newPlayer,misDatosConfiguracion);
	}

	int NumJugadorDeId(int id){
		// Returns the place holding the given Photon ID, or 0 when none holds it.
		for(int i=1;i<=MAXPLAYERS;i++){
			if(playersPositionId[i]==id)
				return i;
		}
		return 0;
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer outPlayer){
		int num=NumJugadorDeId(outPlayer.ID);
		// Before the start, the leaver's place is freed and reset, and calling SendVoto again
		// checks whether all the remaining players have voted. After the start and before the end,
		// the leaver dies.
		if(num==0 || !jugadoresVivos[num-1])
			return;

		if(!preIniciado){
			playersPositionId[num]=-1;
			waitinOpponents[conversorPosiciones[num-1]].SetActive(true);
			jugadoresNicks[num-1]=string.Empty;
			GamePlayGui.instance.SetNick(string.Empty,conversorPosiciones[num-1],0,0);
			jugadoresReady[num-1]=false;
			jugadoresVivos[num-1]=false;
			jugadoresTiempoFinal[num-1]=-1;
			jugadoresVotosForze[num-1]=false;
			if(padreVote!=null)
				padreVote.transform.GetChild(conversorPosiciones[num-1]).gameObject.SetActive(false);
			if(voteStart)
				SendVoto(NetworkManager.numJugadorRoom);

			Destroy(jugadores[num-1]);
			Destroy(jugadores[num-1].GetComponent<PlayerClassRoom>().sombra);
			rankPointsUsuarios[num-1]=-1;
			experienciaUsuarios[num-1]=0;
			// If the leaver held the crown, it passes to the next most valuable player.
			if(jugadorMasValiosoActual==num){
				Destroy(coronaAsignada);
				coronaAsignada=null;
				jugadorMasValiosoActual=JugadorMasValioso();
				AsignarCopa(jugadorMasValiosoActual,rankPointsUsuarios[jugadorMasValiosoActual-1],experienciaUsuarios[jugadorMasValiosoActual-1]);
			}
			// Slot 0 is the local player, so only slots 1..3 are searched for the leaver.
			for(int i=1;i<MAXPLAYERS;i++){
				if(indiceConversionPosicionesLibres[i]==num)
					indiceConversionPosicionesLibres[i]=-1;
			}
		}else if(!finalizada){
			jugadoresVivos[num-1]=false;
			jugadoresTiempoFinal[num-1]=-1;
			SendMuerte(num,0,0);
		}
	}

	void OnConnectionFail(DisconnectCause cause){
		// A lost connection ends the match for the local player alone.
		if(finalizada)return;
		muerto=true;
		finalizada=true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	public void OnDisconnectedFromPhoton(){
		if(PhotonNetwork.room!=null)
			PhotonNetwork.LeaveRoom();
		muerto=true;
		finalizada=true;
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	void OnApplicationPause(bool _bool){
		// Pausing the app counts as leaving. The death goes only to Others, because
		// eventoApplicationPaused already makes the local SendMuerte ignore everything.
		if(finalizada || !_bool)return;

		eventoApplicationPaused=true;
		muerto=true;
		finalizada=true;
		botonTestMode.SetActive(false);
		if(PhotonNetwork.room!=null){
			if(preIniciado || iniciado){
				AsignarPosicion();
				SetTiempoFinal();
				photonView.RPC("SendMuerte",PhotonTargets.Others,new object[]{NetworkManager.numJugadorRoom,tuPosicionFinal,tiempoFinal});
			}
			PhotonNetwork.LeaveRoom();
		}
		GamePlayGui.instance.PararTodaLaGui();
		StartCoroutine(GamePlayGui.instance.Desconectado());
	}

	public void NotificarMorir(){
		// Position and time are computed before the broadcast, while the local player still counts
		// as alive.
		AsignarPosicion();
		SetTiempoFinal();
		photonView.RPC("SendMuerte",PhotonTargets.All,new object[]{NetworkManager.numJugadorRoom,tuPosicionFinal,tiempoFinal});
	}

	void SetTiempoFinal(){
		tiempoFinal=Time.time-tiempoInicio;
	}

	public int JugadorMasValioso(){
		// Picks the highest rank points, breaks ties by experience, and returns a place 1..4. For
		// example, ranks {-1,250,250,-1} with experience {0,10,30,0} give place 3.
		int rank=-1000;
		int indice=0;
		for(int i=0;i<rankPointsUsuarios.Length;i++){
			if(rankPointsUsuarios[i]>rank){
				indice=i;
				rank=rankPointsUsuarios[i];
			}else if(rankPointsUsuarios[i]==rank && experienciaUsuarios[i]>experienciaUsuarios[indice]){
				indice=i;
			}
		}
		return indice+1;
	}

	void AsignarCopa(int numJugadorConectado,int ranked,int experiencia){
		// Only a player whose experience reaches GetExpParaNivel5 can get the crown, and only if
		// that player is now the most valuable one.
		if(BalanceoJuego.GetExpParaNivel5()>experiencia)
			return;

		int mejorJugador=JugadorMasValioso();
		if(mejorJugador==numJugadorConectado){
			if(coronaAsignada!=null && jugadores[jugadorMasValiosoActual-1]!=null)
				jugadores[jugadorMasValiosoActual-1].GetComponent<PlayerClassRoom>().QuitarCorona();
			jugadorMasValiosoActual=mejorJugador;
			if(jugadores[numJugadorConectado-1]!=null)
				jugadores[numJugadorConectado-1].GetComponent<PlayerClassRoom>().AsignarCorona();
		}
	}

	public void VoteStart(){
		voteStart=true;
		photonView.RPC("SendVoto",PhotonTargets.All,new object[]{NetworkManager.numJugadorRoom});
		GamePlayGui.instance.botonVotaEmpezar.SetActive(false);
	}

	bool TodosQuierenEmpezar(){
		// True when the occupied places equal the room's player count, every one of them has
		// voted, and there are at least two players.
		int cont=0;
		int quieren=0;
		for(int i=0;i<MAXPLAYERS;i++){
			if(playersPositionId[i+1]!=-1)
				cont++;
			if(jugadoresVotosForze[i])
				quieren++;
		}
		return PhotonNetwork.room!=null && cont==PhotonNetwork.room.playerCount && cont==quieren && PhotonNetwork.room.playerCount>1;
	}

	[RPC]
	public void SendVoto(int numJugador){
		// Shows the voter's marker. Every client runs this check, so several may send
		// SendForzeReady; enviadoForzeReadyCentinela makes only the first start the match.
		if(numJugador<1 || numJugador>MAXPLAYERS || conversorPosiciones[numJugador-1]<0)
			return;
		if(padreVote==null)
			padreVote=GameObject.Find("VoteOponents");
		padreVote.transform.GetChild(conversorPosiciones[numJugador-1]).gameObject.SetActive(true);
		jugadoresVotosForze[numJugador-1]=true;
		if(TodosQuierenEmpezar() && !preIniciado){
			PhotonNetwork.room.open=false;
			photonView.RPC("SendForzeReady",PhotonTargets.All,new object[]{});
		}
	}

	[RPC]
	public void SendForzeReady(){
		// A client whose ready is not built yet calls NetworkMiniGamePlay.IniciarRepetirPartida
		// instead of starting.
		if(misDatosConfiguracion[0]==null || misDatosConfiguracion[0]==string.Empty){
			StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());
			return;
		}
		if(enviadoForzeReadyCentinela)
			return;

		botonTestMode.SetActive(false);
		enviadoForzeReadyCentinela=true;
		for(int i=0;i<MAXPLAYERS;i++){
			if(!jugadoresVotosForze[i]){
				jugadoresTiempoFinal[i]=-1;
				jugadoresVivos[i]=false;
			}
		}
		padreVote.SetActive(false);
		StartCoroutine(ForzarReady(NetworkManager.numJugadorRoom));
	}

	IEnumerator MostrarBotonTrasVotarMasUsuarios(){
		// Waits for a second player before offering the vote button, unless the match has started
		// or test mode is on.
		while(PhotonNetwork.room!=null && PhotonNetwork.room.playerCount<2)
			yield return 0;
		if(preIniciado || testMode)
			yield break;
		GamePlayGui.instance.botonVotaEmpezar.SetActive(true);
	}
}
