/*
 * Drives the main menu scene: it builds the friend list and the friend-game buttons, moves between
 * sub-menus by playing position tweens, starts matchmaking for each mini-game, and runs the lives
 * countdown and the diamond and lives purchase flow. Ini must be called first, because it caches
 * the tween components that every navigation method indexes and it starts the long-running
 * coroutines (online counts, periodic check-in, lives timer). NavigatorMenu holds the current
 * page, so each navigation step plays the exit tween of the page still recorded there before it
 * pushes or pops. Server calls go through WebServices one at a time, and coroutines wait while
 * GetCargando is true both before and after each request. The room properties written by the Jugar
 * methods (Tipo, Map, Own, Nick, Ranked) are the same keys that are read back when friend games
 * are listed and open games are counted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuPrincipal : MonoBehaviour {

	// Pivotes en X de cada uno de los botones de partida de amigos
	private const int pivoteIzquierdaBotonesPartidaAmigos = -785;
	private const int pivoteDerechaBotonesPartidaAmigos = -520;

	// Pivote en Y del primer botón de partida amigo
	private const int pivoteAlturaInicio = 265;

	// Margen en Y entre cada botón de partida amigo
	private const float margenAlturaPivote = 130f;

	public GameObject cargandoBloqueante;
	public UILabel textLoadingPanel;
	public UILabel textConsejos;
	public UISprite fondoNegro;	
	public UIButtonMessage botonAceptarMensaje;
	public UIButtonMessage botonCancelarMensaje;
	public GameObject ventanaConfirmar;
	public GameObject barraArribaTienda;
	public GameObject barraAbajoTienda;
	public GameObject botonGameCenter;

	public GameObject mensajeDesconectado;

	public CheckboxBinario checkFriends;

	public GameObject panelLoading;
	public GameObject botonAmigoPrefab;
	public GameObject grid;

	public UILabel ranking;
	public UILabel levelLabel;
	public UILabel levelNum;
	public UISprite levelVerde;
	public UILabel coins;	
	public UILabel coinsPremium;
	public UISprite coinIco;
	public UISprite diamondIco;

	public GameObject connectToFacebook;
	public UILabel mensajeConnectToFacebook;
	public UILabel mensajeInviteFriendsFacebook;
	public UISprite iconoFacebook;
	public UISprite iconoFacebookGoldIcon;
	public UISprite iconoFacebookDiamonddIcon;

	public Popup popup;

	//Contendra cada uno de los botones de partida de amigo que se creen
	private GameObject[] botonesAmigosCreados;
	//Posicion inicial en Y de los botones de partidas de amigos
	Vector3 posDi;
	private int valIniCabeceraFriends;

	/// <summary>
	/// Loop condition of CheckIn; while it stays false the check-in cycle keeps repeating.
	/// </summary>
	private bool pararCheckIn = false;
	/// <summary>
	/// Set at the start of Ini. The Jugar methods reach flurry through it, so it must be assigned
	/// before any of them runs.
	/// </summary>
	public static MenuPrincipal instance;
	private float contadorCargando = 0;

	public GameObject menuPrincipal;

	// **** Referencia a los menus *****
	public GameObject menuPlay;
	public GameObject menuSelectMiniGames;
	public GameObject menuRanking;
	public GameObject menuLogros;
	public GameObject menuTienda;
	public GameObject menuTiendaNoItem;
	public GameObject menuPlayRanking;
	public GameObject menuSetting;
	public GameObject menuRacha;
	public GameObject menuRetos;

	public GameObject refTweenMenuPrincipal1;
	public GameObject refTweenMenuPrincipal2;
	public GameObject refTweenMenuPlay;
	public GameObject refTweenMenuSelectMiniGames;
	public GameObject refTweenMenuRanking;
	public GameObject refTweenMenuLogros;
	public GameObject refTweenMenuTienda;
	public GameObject refTweenMenuTiendaNoItem;
	public GameObject refTweenMenuPlayRanking;
	public GameObject refTweenMenuSetting;
	public GameObject refTweenMenuRetos;

	public TweenPosition ocultarBarra;
	public UIAnchor esquinqIzquierdaBarra;
	public UIAnchor esquinqDerechaBarra;
	
	/// <summary>
	/// Filled in Ini from GetComponents&lt;TweenPosition&gt;, so the index order follows the order
	/// of the components on each ref object. For sub-menus, [0] slides the menu in and [1] slides
	/// it out. For the two main-menu parts, [1] brings them back and [2] takes them away.
	/// </summary>
	TweenPosition[] tweenMenuPrincipal1;
	TweenPosition[] tweenMenuPrincipal2;
	TweenPosition[] tweenMenuPlay;
	TweenPosition[] tweenSelectMiniGames;
	TweenPosition[] tweenRanking;
	TweenPosition[] tweenLogros;
	TweenPosition[] tweenTienda;
	TweenPosition[] tweenTiendaNoItem;
	TweenPosition[] tweenMenuPlayRanking;
	TweenPosition[] tweenMenuSetting;
	TweenPosition[] tweenMenuRetos;

	// ****** PARTIDAS AMIGOS MENU PLAY LOGROS ******
	public UIGrid gridPartidasAmigos;
	public GameObject botonPartidaAmigosPrefab;
	/// <summary>
	/// Sized to the whole Photon room list in CrearGameAmigos, but filled only for rooms that pass
	/// the friend-game filter.
	/// </summary>
	private GameObject[] botonesPartidaAmigosCreados;

	//LabelNumeroJugadores
	public UILabel labelNumJugadoresConectados;
	public string jugadoresConectadosPhoton = "?";
	/// <summary>
	/// Indexed by the room Map value, one label per mini-game; RefrescarJugadoresOnline writes
	/// them.
	/// </summary>
	public UILabel[] labelNumPartidasMiniJuego;

	public UILabel labelCheckAmigos;

	public UISprite imagenCheckAmigos;

	public UILabel precioDiamantesPack;//Para Netherlands y Turkey

	public FlurryManagerCombo flurry;

	public UISprite reconectarFacebookFondo;

	public UIAnchor forzadoPartidasAmigos;

	public UILabel logrosPendientes;
	public UISprite logrosPendientesFondo;

	//***** Sistema de pago de vidas **********//
	public UILabel labelVidas;
	public UILabel numVidasHoras;
	public UISprite icoMiniCorazon;
	public UILabel tiempoRespawnVidas;
	public GameObject popupVidas;
	/// <summary>
	/// Seconds between check-in cycles; Ini passes it to CheckIn.
	/// </summary>
	private int tiempoEsperaCheckIn= 10;

	public UILabel numRetosPorHacer;
	/// <summary>
	/// Horizontal gap between the gold amount and its icon in RefrescarStatusBar. The diamond icon
	/// uses margenIconos - 10, which is 0.
	/// </summary>
	private float margenIconos = 10;

	// Use this for initialization
	public void Ini () {
		// Assigned first so that code reached after Ini, such as the Jugar methods, can use
		// MenuPrincipal.instance.
		instance = this;
		
		/***************** 	DESBLOQUEAR LOGROS MANUALMENTE(Al arrancar menu principal, no hacerlo cuando vuelva del mini juego)		*/
		LogrosConfig.GetInstance().LogrosConseguibles();
		/******************* 																				***************************/
		
		tweenMenuPrincipal1 = refTweenMenuPrincipal1.GetComponents<TweenPosition>();
		// All tween arrays must be cached before any Navigator or MoveBack call, because those
		// methods index them directly.
		tweenMenuPrincipal2 = refTweenMenuPrincipal2.GetComponents<TweenPosition>();
		tweenSelectMiniGames = refTweenMenuSelectMiniGames.GetComponents<TweenPosition>();
		tweenMenuPlay = refTweenMenuPlay.GetComponents<TweenPosition>();
		tweenRanking = refTweenMenuRanking.GetComponents<TweenPosition>();
		tweenLogros = refTweenMenuLogros.GetComponents<TweenPosition>();
		tweenTienda = refTweenMenuTienda.GetComponents<TweenPosition>();
		tweenTiendaNoItem = refTweenMenuTiendaNoItem.GetComponents<TweenPosition>();
		tweenMenuPlayRanking = refTweenMenuPlayRanking.GetComponents<TweenPosition>();
		tweenMenuSetting = refTweenMenuSetting.GetComponents<TweenPosition>();
		tweenMenuRetos = refTweenMenuRetos.GetComponents<TweenPosition>();
		// Loops for as long as this component runs, refreshing the online total and the
		// per-mini-game counts about every two seconds.
		StartCoroutine (RefrescarJugadoresOnline());

		//miraer tipo de usuario para saber el mensaje de los amigos
		if (GameConfig.IsInvitado() && Plataforma.GetPlataforma() == "IOS")
		{
			// Guest on iOS: the Facebook prompt is replaced by the Game Center button, and both
			// reward icons are hidden.
			connectToFacebook.SetActive(false);
			botonGameCenter.SetActive(true);//pongo el GameCenter
			
			iconoFacebookDiamonddIcon.gameObject.SetActive(false);
			iconoFacebookGoldIcon.gameObject.SetActive(false);
			
		}
		else if (GameConfig.IsIntegradoFacebook())
		{
			// Account already linked to Facebook: the button becomes the invite button with its
			// daily gold reward.
			MostrarInvitarAmigosFacebook();
		}
		else
		{
				// Otherwise the connect-to-Facebook message is shown with the diamond reward icon,
				// which CorreccionTexto places after the text one frame later.
				iconoFacebookDiamonddIcon.gameObject.SetActive(true);
				iconoFacebookGoldIcon.gameObject.SetActive(false);
				StartCoroutine(CorreccionTexto(mensajeConnectToFacebook, iconoFacebookDiamonddIcon));
				
		}
		
		
		//cabezera
		RefrescarStatusBar();

		//Checkin
		StartCoroutine(CheckIn(tiempoEsperaCheckIn));
		
		//añadir a friends a los amikis creados
		CrearAmigos();

		// Waits one frame so the anchor can position the friend-games panel, then pins it.
		StartCoroutine( DesactivarForzadoPartidasAmigos() );

		//Check amigos
		if(GameConfig.IsInvitado()){
			// Guests cannot create friend games. The checkbox is faded to half alpha and its
			// collider is turned off so it cannot be clicked; EsperarConectarFacebook restores
			// both after the account is linked.
			imagenCheckAmigos.color = new Color( imagenCheckAmigos.color.r, 
			                                    imagenCheckAmigos.color.g,
			                                    imagenCheckAmigos.color.b, 0.5f);
			imagenCheckAmigos.transform.parent.gameObject.collider.enabled = false;
			labelCheckAmigos.text = Language.Get("FRIENDS_GAME_NEED_FACEBOOK");
		}
		else{
			labelCheckAmigos.text = Language.Get("FRIEND_GAME");
		}
		
		if( GameConfig.mostrarRachaJuego ){
			// The daily streak reward is shown only when GameConfig.mostrarRachaJuego is set.
			GetComponent<MenuRachaDiaria>().MostrarRecompensaDiaria();
		}

		//Lógica de vidas
		StartCoroutine( TiempoVidasRespawn() );
	}

	private void Update() {
			// Escape is ignored while the loading panel is up, so no navigation happens during
			// room entry. On the main page it quits the app; on any other page it goes back one
			// page.
			if(Input.GetKeyDown(KeyCode.Escape) && !panelLoading.activeSelf) {
				NavigatorMenu.PAGINAS_NAV currentMenu = NavigatorMenu.GetMenu();
				if(currentMenu == NavigatorMenu.PAGINAS_NAV.MENU_PRINCIPAL){
					Application.Quit();
				}else{
					MoveBack();
				}
				return;
			}
	}

	private IEnumerator DesactivarForzadoPartidasAmigos() {

		// The one-frame wait lets the UIAnchor position the object first. Then the anchor is
		// switched off and x is fixed at -162, while y and z keep their anchored values.
		yield return 0;

		forzadoPartidasAmigos.desactivar = true;
		forzadoPartidasAmigos.transform.localPosition = new Vector3( 		-162,
		                                                          			forzadoPartidasAmigos.transform.localPosition.y,
		                                                          			forzadoPartidasAmigos.transform.localPosition.z);
	}
	/// <summary>
	/// Uses the same one-frame delay, then centres both shop bars on x = 0 and keeps their anchored
	/// y and z.
	/// </summary>
	private IEnumerator DesactivarAnchorTienda()
	{
		//desactivo el anchor antes del comienzo del juego
		yield return 0;
		//quito aqui todo lo de los anchors
		barraArribaTienda.transform.localPosition = new Vector3(0, barraArribaTienda.transform.localPosition.y, barraArribaTienda.transform.localPosition.z);
		barraAbajoTienda.transform.localPosition = new Vector3(0, barraAbajoTienda.transform.localPosition.y, barraAbajoTienda.transform.localPosition.z);
	}
	
	
	/// <summary>
	/// Places icono just to the right of texto. It measures the printed width, scales it by the
	/// label's x scale and treats the label position as the text centre. Example: a label at x 100
	/// with printed width 80 and icon scale 20 puts the icon at 100 + 40 + 10 + 2 = 152. The
	/// one-frame wait lets text assigned this frame be in place before it is measured.
	/// </summary>
	public IEnumerator CorreccionTexto(UILabel texto, UISprite icono)
	{
		yield return 0;
		
		Vector2 tamaniPerText = texto.font.CalculatePrintedSize(texto.text, false, UIFont.SymbolStyle.None) * texto.transform.localScale.x;
		icono.transform.localPosition = new Vector3( texto.transform.localPosition.x + tamaniPerText.x/2+icono.transform.localScale.x/2 + 2,
		                                                               icono.transform.localPosition.y,
		                                                               icono.transform.localPosition.z);
		
	}

	/// <summary>
	/// Rebuilds the friend-game buttons from the Photon room list. The old buttons are destroyed. A
	/// new button is made for each open room whose Tipo is 1 (set by the Jugar methods when the
	/// friends checkbox is on) and whose Own id is a key of the friend dictionary.
	/// </summary>
	private void CrearGameAmigos(){
		if( botonesPartidaAmigosCreados != null ){
			for( int i = 0; i < botonesPartidaAmigosCreados.Length; i++ ){
				Destroy(botonesPartidaAmigosCreados[i]);
			}
			botonesPartidaAmigosCreados = null;
		}

		// Starts one margin above the first row, so the first left-hand button lowers it to 265.
		// Two buttons share a row: even counts go left at x -785 and start a row 130 lower, and
		// odd counts go right at x -520 at the same height. Example: buttons 0 and 1 sit at y 265,
		// button 2 at y 135.
		float height = 395f;
		float pivotePartidaAmigo;

		RoomInfo[] rooms = PhotonNetwork.GetRoomList();
		botonesPartidaAmigosCreados = new GameObject[rooms.Length];

		int cajas = 0;
		// Recorremos todas las partidas que se estan jugando en Photon(Network)
		foreach( RoomInfo n in rooms){
			// Miramos que el tipo sea el que identifica a una partida de amigos y que este abierta
			if( ((int) n.customProperties["Tipo"] != 1) ||
			    !n.open)
				continue;

			// Miramos que esten en nuestra lista de amigos
			if(!SocialApi.GetFriends().ContainsKey(((string) n.customProperties["Own"])))
				continue;
			
			Debug.Log("** CREA BOTON PARTIDA DEL AMIGO " + n.customProperties["Own"]);

			// Si estamos en el loop 0, 2, 4...
			if( cajas % 2 == 0){
				height -= margenAlturaPivote;
				pivotePartidaAmigo = pivoteIzquierdaBotonesPartidaAmigos;
			}else{
				pivotePartidaAmigo = pivoteDerechaBotonesPartidaAmigos;
			}
			botonesPartidaAmigosCreados[cajas] = (GameObject) Instantiate(botonPartidaAmigosPrefab,
			                                                              Vector3.zero,
			                                                              botonPartidaAmigosPrefab.transform.rotation);
			botonesPartidaAmigosCreados[cajas].transform.parent = gridPartidasAmigos.gameObject.transform;
			botonesPartidaAmigosCreados[cajas].transform.localScale = new Vector3(1,1,1);
			botonesPartidaAmigosCreados[cajas].transform.localPosition = new Vector3(pivotePartidaAmigo,height,0);
			// Map and Nick come from the room properties that the Jugar methods write for friend
			// games; the room name and current player count go along with them.
			botonesPartidaAmigosCreados[cajas].GetComponent<PartidaAmigo>().Ini((int)n.customProperties["Map"],
			                                                                   (string)n.customProperties["Nick"],
			                                                                   n.name,
			                                                                   n.playerCount);
			cajas ++;
		}

		// Lays out the grid's children once all buttons are parented to it.
		gridPartidasAmigos.Reposition();
	}

	// Crea los amigos
	private void CrearAmigos() {
		// Borramos los botones de amigos
		if( botonesAmigosCreados != null ){
			for( int i = 0; i < botonesAmigosCreados.Length; i++ ){
				Destroy(botonesAmigosCreados[i]);
			}
			botonesAmigosCreados = null;
		}
		
		Dictionary<string, string> amigos = SocialApi.GetFriends();
		// Sized to the friend count. Slots are filled in dictionary order, and each slot index is
		// also passed to its Friend button.
		botonesAmigosCreados = new GameObject[amigos.Count];//reseteo los objetos
		
		int cajas = 0;
		// Recorremos todos mis amigos
		foreach( KeyValuePair<string, string> element in amigos ){
			// Creamos los botones de amigos
			botonesAmigosCreados[cajas] = (GameObject) Instantiate(botonAmigoPrefab,
			                                                       Vector3.zero,
			                                                       botonAmigoPrefab.transform.rotation);
			botonesAmigosCreados[cajas].transform.parent = grid.transform;
			botonesAmigosCreados[cajas].transform.localScale = new Vector3(1,1,1);
			botonesAmigosCreados[cajas].transform.localPosition = Vector3.zero;
			// The object name starts with the slot index followed by "Friend " and the friend's
			// display value.
			botonesAmigosCreados[cajas].name = cajas + "Friend " + element.Value;

			bool amigable = false;
			// Miramos si es de facebook para marcarlo como si fuera amigo amigable
			if(SocialApi.GetFriendsFacebook().ContainsKey(element.Key)){
				amigable = true;
			}
			botonesAmigosCreados[cajas].GetComponent<Friend>().Ini(element.Value, cajas, element.Key,amigable,1);
			cajas++;
		}

		// After the grid is laid out, the parent draggable panel's scroll position is reset for
		// the new list.
		grid.GetComponent<UIGrid>().Reposition();
		grid.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();
	}
	
	// Resgistra al usuario cada x segundos
	public IEnumerator CheckIn(int tiempoEsperaCheckIn){
		// Guests (GAME_INVITADO equal to "1") only yield one frame per pass, so no check-in is
		// sent and the flag is read again on the next frame.
		while( !pararCheckIn ){
			if( GameConfig.GetValue((int)Tag.GameConfigType.GAME_INVITADO) == "1" ){
				yield return null;
			}else{
				// Miramos si otras llamadas tiene preferencia
				while( WebServices.GetCargando() ){
					yield return 0;
				}
				// WebServices handles one call at a time. The coroutine waits until it is idle,
				// starts the check-in with the user id and nick, then waits for GetCargando to
				// clear so the steps below see the fresh data.
				StartCoroutine(WebServices.Checkin(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO),GameConfig.GetValue((int)Tag.GameConfigType.GAME_NICKUSUARIO)));

				while( WebServices.GetCargando() ){
					yield return 0;
				}
				// Each cycle rebuilds the friend-game buttons, refreshes friend online states,
				// then sleeps tiempoEsperaCheckIn seconds (10 when started from Ini).
				CrearGameAmigos();

				StartCoroutine( RefreshConectados() );
					
				//Tiempo de espera. Hay que ponerlo en consola
				yield return new WaitForSeconds(tiempoEsperaCheckIn);
			}
		}
	}

	/// <summary>
	/// When SocialApi reports that the friend list changed, the flag is cleared first so the next
	/// cycle does not repeat this. The server refresh then runs to completion and the friend
	/// buttons are rebuilt; online states wait for the next cycle. Otherwise each existing friend
	/// button is marked online or offline from SocialApi.GetFriendConectado with its key.
	/// </summary>
	IEnumerator RefreshConectados() {

		// Miramos si nuestra lista de amigos coincide con la de Facebook
		if(SocialApi.GetRefrescarListadoAmigos()) {

			Debug.Log("No tenemos los mismos amigos, recreamos la gui de amigos");
			SocialApi.SetRefrescarListadoAmigos(false);
			StartCoroutine( WebServices.Refresco(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO), GameConfig.GetValue((int)Tag.GameConfigType.GAME_NICKUSUARIO), false));

			while( WebServices.GetCargando() ){
				yield return null;
			}
			CrearAmigos();

			yield break;
		}
		
		// Coincide nuestras mismas amistades, miramos los que estan conectados o no
		foreach( GameObject n in botonesAmigosCreados)
		{
			if(SocialApi.GetFriendConectado(n.GetComponent<Friend>().key))
			{
				n.GetComponent<Friend>().SetConectado(true);
			}
			else
			{
				n.GetComponent<Friend>().SetConectado(false);
			}
			
		}
	
		grid.GetComponent<UIGrid>().Reposition();
		
	}

	
	public void PreguntarPlayRanking()
	{
		popup.Mostrar(0);
	}
	
	public void ForceCrearAmigos() {
		CrearAmigos();
	}

	// Muestra contador de carga
	public void MostrarLoading(){

		// The corner anchors are flagged off before ocultarBarra is reset and played forward.
		// Reset makes the tween restart from its start on every call.
		esquinqIzquierdaBarra.desactivar = true;
		esquinqDerechaBarra.desactivar = true;
		
		ocultarBarra.enabled = true;
		ocultarBarra.Reset();
		ocultarBarra.Play(true);
		
		//Cerrar menu miniJuegos para evitar un crasheo por cruzar corrutinas de creacion y destruccion
		gameObject.GetComponent<MenuEmergenteMiniJuegos>().HideMenuMiniJuegosDegradado();

		Degradado.Mostrar();
		panelLoading.SetActive( true );
		menuPrincipal.SetActive( false );
 		// Suena el audio
 		AudioManager.instance.PlayDown( 1, 1f, true);
		StartCoroutine( MostrarLoadingAnimado() );
		// Random.Range with int bounds excludes the upper bound, so the tip key ranges from
		// tip_0_0 to tip_0_7.
		textConsejos.text = Language.Get("tip_0_" + Random.Range(0, 8));
	}

	/// <summary>
	/// Cycles the loading label through zero to three trailing dots at 0.2 s each, a full cycle
	/// every 0.8 s. The loop has no exit, so it runs until its coroutine stops.
	/// </summary>
	IEnumerator MostrarLoadingAnimado(){ 
		string load = Language.Get("Loading");
		while( true ){
			textLoadingPanel.text = load; 
			yield return new WaitForSeconds(0.2f);
			textLoadingPanel.text = load + "."; 
			yield return new WaitForSeconds(0.2f); 
			textLoadingPanel.text = load + ".."; 
			yield return new WaitForSeconds(0.2f); 
			textLoadingPanel.text = load + "..."; 
			yield return new WaitForSeconds(0.2f); 
		}
	}

	// Entramos en la partida
	public void JugarRunner() {
		// Tipo 0 is a public mini-game room. The hashtable becomes the room properties read by
		// CrearGameAmigos and RefrescarJugadoresOnline: Map is the mini-game index (0 here), and
		// Ranked 0 marks the room unranked.
		const int TIPO_MINIJUEGO = 0;

		NetworkManager.numIntentos = 0;

		Hashtable data = new Hashtable(){{"Map", 0},
			{"Ranked", 0},
										 {"Tipo", TIPO_MINIJUEGO}};


		// With friends checkbox option 2 set, the room is created as a friend game: Tipo 1 plus
		// the owner id and a limited nick. These are exactly the keys CrearGameAmigos filters on
		// and shows to friends.
		if(checkFriends.IsCheckBox(2)){
			data["Tipo"] = 1;
			data.Add("Own", GameConfig.GetIdUsuario());
			data.Add("Nick", GameConfig.GetNickUsuarioLimited());
		}
		// Loading is shown before the room is entered; Update ignores Escape while panelLoading is
		// active.
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego((int)Game.Runner);

	}

	// Entramos en la partida
	public void JugarFitness() {
		// Same flow as JugarRunner with Map 1, and the flurry event uses Game.Fitness.
		const int TIPO_MINIJUEGO = 0;
		
		NetworkManager.numIntentos = 0;
		
		Hashtable data = new Hashtable(){{"Map", 1},
			{"Ranked", 0},
			{"Tipo", TIPO_MINIJUEGO}};
		
		
		if(checkFriends.IsCheckBox(2)){
			data["Tipo"] = 1;
			data.Add("Own", GameConfig.GetIdUsuario());
			data.Add("Nick", GameConfig.GetNickUsuarioLimited());
		}
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego((int)Game.Fitness);
		
	}

	// Entramos en la partida
	public void JugarBalance() {
		// Same flow as JugarRunner with Map 2 and the Game.Balance event.
		const int TIPO_MINIJUEGO = 0;
		
		NetworkManager.numIntentos = 0;
		
		Hashtable data = new Hashtable(){{"Map", 2},
			{"Ranked", 0},
			{"Tipo", TIPO_MINIJUEGO}};
		
		
		if(checkFriends.IsCheckBox(2)){
			data["Tipo"] = 1;
			data.Add("Own", GameConfig.GetIdUsuario());
			data.Add("Nick", GameConfig.GetNickUsuarioLimited());
		}
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego((int)Game.Balance);
		
	}

	// Entramos en la partida
	public void JugarRope() {
		// Same flow as JugarRunner with Map 3 and the Game.Rope event.
		const int TIPO_MINIJUEGO = 0;
		
		NetworkManager.numIntentos = 0;
		
		Hashtable data = new Hashtable(){{"Map", 3},
			{"Ranked", 0},
			{"Tipo", TIPO_MINIJUEGO}};
		
		
		if(checkFriends.IsCheckBox(2)){
			data["Tipo"] = 1;
			data.Add("Own", GameConfig.GetIdUsuario());
			data.Add("Nick", GameConfig.GetNickUsuarioLimited());
		}
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego((int)Game.Rope);
		
	}

	// Entramos en la partida
	public void JugarClassroom() {
		// Same flow as JugarRunner with Map 4 and the Game.Classroom event.
		const int TIPO_MINIJUEGO = 0;
		
		NetworkManager.numIntentos = 0;
		
		Hashtable data = new Hashtable(){{"Map", 4},
			{"Ranked", 0},
			{"Tipo", TIPO_MINIJUEGO}};
		
		
		if(checkFriends.IsCheckBox(2)){
			data["Tipo"] = 1;
			data.Add("Own", GameConfig.GetIdUsuario());
			data.Add("Nick", GameConfig.GetNickUsuarioLimited());
		}
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego((int)Game.Classroom);
		
	}

	// Entramos en la partida
	public void JugarFactory() {
		// Same flow as JugarRunner with Map 5 and the Game.Factory event.
		const int TIPO_MINIJUEGO = 0;
		
		NetworkManager.numIntentos = 0;
		
		Hashtable data = new Hashtable(){{"Map", 5},
			{"Ranked", 0},
			{"Tipo", TIPO_MINIJUEGO}};
		
		
		if(checkFriends.IsCheckBox(2)){
			data["Tipo"] = 1;
			data.Add("Own", GameConfig.GetIdUsuario());
			data.Add("Nick", GameConfig.GetNickUsuarioLimited());
		}
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego((int)Game.Factory);
		
	}


	// Entramos en la partida
	public void JugarKitchen() {
		// Same flow as JugarRunner with Map 6 and the Game.Kitchen event.
		const int TIPO_MINIJUEGO = 0;
		
		NetworkManager.numIntentos = 0;
		
		Hashtable data = new Hashtable(){{"Map", 6},
			{"Ranked", 0},
			{"Tipo", TIPO_MINIJUEGO}};
		
		
		if(checkFriends.IsCheckBox(2)){
			data["Tipo"] = 1;
			data.Add("Own", GameConfig.GetIdUsuario());
			data.Add("Nick", GameConfig.GetNickUsuarioLimited());
		}
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego((int)Game.Kitchen);
		
	}

	
	// Entramos en la partida
	public void JugarLumberJack() {
		// Same flow as JugarRunner with Map 7 and the Game.LumberJack event.
		const int TIPO_MINIJUEGO = 0;
		
		NetworkManager.numIntentos = 0;
		
		Hashtable data = new Hashtable(){{"Map", 7},
			{"Ranked", 0},
			{"Tipo", TIPO_MINIJUEGO}};
		
		
		if(checkFriends.IsCheckBox(2)){
			data["Tipo"] = 1;
			data.Add("Own", GameConfig.GetIdUsuario());
			data.Add("Nick", GameConfig.GetNickUsuarioLimited());
		}
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego((int)Game.LumberJack);
		
	}
	
	// Entramos en la Ranked
	public void JugarRankedGame() {
		NetworkManager.numIntentos = 0;
		
		// Ranked rooms carry no Map key. RefrescarJugadoresOnline tests Ranked before it reads
		// Map, so these rooms are never counted per mini-game. The flurry event id is -1.
		Hashtable data = new Hashtable(){{"Ranked", 1},
			{"Tipo", 0}};

		// The play-ranking menu is hidden directly, and its exit tween is then played through
		// DesactivarMenuActual.
		menuPlayRanking.SetActive(false);
		DesactivarMenuActual();
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego(-1);
		
	}
	
	// Entramos en el reto
	public void JugarRetoGame(int numReto) {
		NetworkManager.numIntentos = 0;
		
		// numReto is 1-based: challenge 1 uses RETO_ESCENARIO[0] as its map. Tipo 3 with Ranked 0
		// means challenge rooms are included in the per-mini-game counts.
		Hashtable data = new Hashtable(){{"Map", GameConfig.RETO_ESCENARIO[numReto-1]},
			{"Ranked", 0},
			{"Tipo", 3}};
		data["RetoNum"] = numReto;
		
		menuRetos.SetActive(false);
		MostrarLoading();
		StartCoroutine( NetworkManager.instance.EntrarRoom(data) );
		instance.flurry.LanzarEventoMiniJuego(-2);
		
	}

	

	public void ConectarPartidaAmigos( string nombrePartida, int numMapa ){
		// Joins an existing friend room by its name. Tipo 2, like Tipo 1, is left out of the
		// public game counts.
		Hashtable data = new Hashtable(){{"Map", numMapa},
			{"Ranked", 0},
			{"Tipo", 2},
		    {"NombrePartida", nombrePartida}};
		MostrarLoading();
		StartCoroutine(NetworkManager.instance.EntrarRoomAmigo(nombrePartida, data));
	}

	//***Funciones para navegar por los botones***/

	public void NavigatorPrePlayMenu(){
		// Every Navigator method follows the same pattern: return if already on that page, play
		// the current page's exit tween, push the new page, activate it and replay its entry tween
		// [0]. DesactivarMenuActual must run before NextMenu because it picks the exit tween from
		// the page that is still current.
		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_PLAY )
			return;

		// The ranked panel is refreshed first with the ranking parsed as an integer (int.Parse
		// throws if GetRanking returns anything else), the national and world positions and
		// today's ranked game cost.
		GetComponent<MenuJugarRanking>().Actualizar(int.Parse(GameConfig.GetRanking()), GameConfig.posicionRankingNacional, GameConfig.posicionRankingMundial, BalanceoJuego.GetCosteRankedGame(GameConfig.rankedGamesToday));
		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_PLAY);
		menuPlay.SetActive(true);
		tweenMenuPlay[0].enabled = true;
		tweenMenuPlay[0].Reset();
		tweenMenuPlay[0].Play(true);
	}

	public void NavigatorPlayRanking(){
		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_PLAY_RANKING )
			return;

		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_PLAY_RANKING);
		menuPlayRanking.SetActive(true);
		tweenMenuPlayRanking[0].enabled = true;
		tweenMenuPlayRanking[0].Reset();
		tweenMenuPlayRanking[0].Play(true);
	}

	public void NavigatorPlayMiniGameMenu() {
		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_SELECTMINIGAME )
			return;
		
		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_SELECTMINIGAME);
		menuSelectMiniGames.SetActive(true);
		tweenSelectMiniGames[0].enabled = true;
		tweenSelectMiniGames[0].Reset();
		tweenSelectMiniGames[0].Play(true);
		
		//Check amigos
		if(GameConfig.IsInvitado()){
			imagenCheckAmigos.color = new Color( imagenCheckAmigos.color.r, 
			                                    imagenCheckAmigos.color.g,
			                                    imagenCheckAmigos.color.b, 0.5f);
			imagenCheckAmigos.transform.parent.gameObject.collider.enabled = false;
			labelCheckAmigos.text = Language.Get("FRIENDS_GAME_NEED_FACEBOOK");
		}
		else{
			labelCheckAmigos.text = Language.Get("FRIEND_GAME");
		}
	}

	public void NavigatorRanking(){
		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_RANKING )
			return;

		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_RANKING);
		menuRanking.SetActive(true);
		tweenRanking[0].enabled = true;
		tweenRanking[0].Reset();
		tweenRanking[0].Play(true);
	}

	public void NavigatorSetting(){
		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_SETTING )
			return;

		// The reconnect button state is refreshed before the settings page appears.
		ActualizarReconectarFacebookImagen();
		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_SETTING);
		menuSetting.SetActive(true);
		tweenMenuSetting[0].enabled = true;
		tweenMenuSetting[0].Reset();
		tweenMenuSetting[0].Play(true);
	}

	public void NavigatorLogros(){
		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_LOGROS )
			return;

		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_LOGROS);
		menuLogros.SetActive(true);
		
		// Achievement buttons are generated after the menu is active and before its entry tween
		// plays.
		GetComponent<MenuLogros>().GenerarBotonesLogros();
		
		tweenLogros[0].enabled = true;
		tweenLogros[0].Reset();
		tweenLogros[0].Play(true);
	}

	public void NavigatorTienda(){
		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_TIENDA )
			return;

		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_TIENDA);
		menuTienda.SetActive(true);
		// MenuTienda.Ini runs once the shop is active; the anchor fix-up started below waits one
		// frame.
		GetComponent<MenuTienda>().Ini();
		tweenTienda[0].enabled = true;
		tweenTienda[0].Reset();
		tweenTienda[0].Play(true);

		StartCoroutine(DesactivarAnchorTienda());
	}
	
	public void NavigatorTiendaNoItem(){
		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_TIENDANOITEM )
			return;

		// Flurry
		flurry.LanzarEventoBotonPreComprarMoney();
		
		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_TIENDANOITEM);
		menuTiendaNoItem.SetActive(true);
		GetComponent<MenuTiendaNoItem>().Ini();
		tweenTiendaNoItem[0].enabled = true;
		tweenTiendaNoItem[0].Reset();
		tweenTiendaNoItem[0].Play(true);
	}

	public void NavigatorRetos() {

		if( NavigatorMenu.GetMenu() == NavigatorMenu.PAGINAS_NAV.MENU_RETOS )
			return;
		
		DesactivarMenuActual();
		NavigatorMenu.NextMenu(NavigatorMenu.PAGINAS_NAV.MENU_RETOS);
		menuRetos.SetActive(true);
		
		tweenMenuRetos[0].enabled = true;
		tweenMenuRetos[0].Reset();
		tweenMenuRetos[0].Play(true);
	}
	
	/// <summary>
	/// Plays the entry tween of the page being returned to, then the exit tween of the current
	/// page, then pops NavigatorMenu. The play sub-pages (mini-game select, play ranking,
	/// challenges) return to the play page with tweenMenuPlay[0]. Every other page returns to the
	/// main page with index 1 of both main-menu tween sets. On the main page itself nothing is
	/// brought back, but its exit tween still plays.
	/// </summary>
	public void MoveBack() {
		switch(NavigatorMenu.GetMenu()){
		case NavigatorMenu.PAGINAS_NAV.MENU_PLAY:
			tweenMenuPrincipal1[1].enabled = true;
			tweenMenuPrincipal1[1].Reset();
			tweenMenuPrincipal1[1].Play(true);
			
			tweenMenuPrincipal2[1].enabled = true;
			tweenMenuPrincipal2[1].Reset();
			tweenMenuPrincipal2[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_SELECTMINIGAME:
			tweenMenuPlay[0].enabled = true;
			tweenMenuPlay[0].Reset();
			tweenMenuPlay[0].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_RANKING:
			tweenMenuPrincipal1[1].enabled = true;
			tweenMenuPrincipal1[1].Reset();
			tweenMenuPrincipal1[1].Play(true);
			
			tweenMenuPrincipal2[1].enabled = true;
			tweenMenuPrincipal2[1].Reset();
			tweenMenuPrincipal2[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_LOGROS:
			tweenMenuPrincipal1[1].enabled = true;
			tweenMenuPrincipal1[1].Reset();
			tweenMenuPrincipal1[1].Play(true);
			
			tweenMenuPrincipal2[1].enabled = true;
			tweenMenuPrincipal2[1].Reset();
			tweenMenuPrincipal2[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_TIENDA:
			tweenMenuPrincipal1[1].enabled = true;
			tweenMenuPrincipal1[1].Reset();
			tweenMenuPrincipal1[1].Play(true);
			
			tweenMenuPrincipal2[1].enabled = true;
			tweenMenuPrincipal2[1].Reset();
			tweenMenuPrincipal2[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_TIENDANOITEM:
			tweenMenuPrincipal1[1].enabled = true;
			tweenMenuPrincipal1[1].Reset();
			tweenMenuPrincipal1[1].Play(true);
			
			tweenMenuPrincipal2[1].enabled = true;
			tweenMenuPrincipal2[1].Reset();
			tweenMenuPrincipal2[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_PLAY_RANKING:
			tweenMenuPlay[0].enabled = true;
			tweenMenuPlay[0].Reset();
			tweenMenuPlay[0].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_SETTING:
			tweenMenuPrincipal1[1].enabled = true;
			tweenMenuPrincipal1[1].Reset();
			tweenMenuPrincipal1[1].Play(true);
			
			tweenMenuPrincipal2[1].enabled = true;
			tweenMenuPrincipal2[1].Reset();
			tweenMenuPrincipal2[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_RETOS:
			tweenMenuPlay[0].enabled = true;
			tweenMenuPlay[0].Reset();
			tweenMenuPlay[0].Play(true);
			break;
		default:
			break;
		}

		// Must come before BackMenu, because DesactivarMenuActual reads the page that is still
		// current.
		DesactivarMenuActual();
		NavigatorMenu.BackMenu();
	}
	
	/// <summary>
	/// Plays the exit tween of the page NavigatorMenu holds as current. The main page uses index 2
	/// of both of its tween sets; every other page uses index 1. Leaving the shop also calls
	/// MenuTienda.instance.ReiniciarConfigPlayer before its tween.
	/// </summary>
	private void DesactivarMenuActual() {
		switch(NavigatorMenu.GetMenu()){
		case NavigatorMenu.PAGINAS_NAV.MENU_PRINCIPAL:
			tweenMenuPrincipal1[2].enabled = true;
			tweenMenuPrincipal1[2].Reset();
			tweenMenuPrincipal1[2].Play(true);
			
			tweenMenuPrincipal2[2].enabled = true;
			tweenMenuPrincipal2[2].Reset();
			tweenMenuPrincipal2[2].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_PLAY:
			tweenMenuPlay[1].enabled = true;
			tweenMenuPlay[1].Reset();
			tweenMenuPlay[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_SELECTMINIGAME:
			tweenSelectMiniGames[1].enabled = true;
			tweenSelectMiniGames[1].Reset();
			tweenSelectMiniGames[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_RANKING:
			tweenRanking[1].enabled = true;
			tweenRanking[1].Reset();
			tweenRanking[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_LOGROS:
			tweenLogros[1].enabled = true;
			tweenLogros[1].Reset();
			tweenLogros[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_TIENDA:
			//Añadir funcion de acabar pagina
			MenuTienda.instance.ReiniciarConfigPlayer();
			tweenTienda[1].enabled = true;
			tweenTienda[1].Reset();
			tweenTienda[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_TIENDANOITEM:
			tweenTiendaNoItem[1].enabled = true;
			tweenTiendaNoItem[1].Reset();
			tweenTiendaNoItem[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_PLAY_RANKING:
			tweenMenuPlayRanking[1].enabled = true;
			tweenMenuPlayRanking[1].Reset();
			tweenMenuPlayRanking[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_SETTING:
			tweenMenuSetting[1].enabled = true;
			tweenMenuSetting[1].Reset();
			tweenMenuSetting[1].Play(true);
			break;
		case NavigatorMenu.PAGINAS_NAV.MENU_RETOS:
			tweenMenuRetos[1].enabled = true;
			tweenMenuRetos[1].Reset();
			tweenMenuRetos[1].Play(true);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Shows the disconnected message in place of the loading panel, plays a sound after 2.5 s, and
	/// reloads scene 0 one second later.
	/// </summary>
	public IEnumerator Desconectarse() {
		mensajeDesconectado.SetActive(true);
		panelLoading.SetActive(false);
		
		yield return new WaitForSeconds(2.5f);
		// Suena el audio
		AudioManager.instance.PlayDown( 1, 1f, true);
		yield return new WaitForSeconds(1f);
		Application.LoadLevel(0);
	}

	public void UpdateTopBar(int gold, int goldpremium) {
		// A value of -1 leaves that counter unchanged, so callers can update only gold or only
		// diamonds. Unlike RefrescarStatusBar, this does not move the icons.
		if(gold != -1)
			coins.text = "" + gold;
		
		if(goldpremium != -1)
			coinsPremium.text = "" + goldpremium;
	}

	public void MenuConectarGameCenter() {
		// The old id and nick are read before Game Center connects, so the migration below sends
		// the account being replaced.
		string idOld = GameConfig.GetIdUsuario();
		string nickOld = GameConfig.GetNickUsuario();
		
		GetComponent<SocialApi>().ConnectGameCenter();
		
		StartCoroutine( EsperarMigrarGameCenter(idOld, nickOld) );
	}
	

	// Espera a gamecenter y realiza la migración
	IEnumerator EsperarMigrarGameCenter(string idOld, string nickOld) {
		
		// Polls every frame, first until authenticated and then until friends are loaded; neither
		// wait has a timeout.
		while(!SocialApi.GetAutenticado()) {
			Debug.Log("Esperando a Autenticarse");
			yield return 0;
		}
		
		// Cargando amigos
		while(SocialApi.IsCargandoAmigos()) {
			Debug.Log("Esperando Carga de Amigos");
			yield return 0;
		}
		
		// Only a non-guest result migrates. WebServices.Refresco gets the old id and nick with
		// true, and the Game Center button gives way to the Facebook connect button with its
		// diamond icon.
		if(!SocialApi.GetInvitado()) {
			StartCoroutine(WebServices.Refresco(idOld, nickOld, true));
			
			// Opciones de la UI
			botonGameCenter.SetActive(false);
			connectToFacebook.SetActive(true);
			iconoFacebookDiamonddIcon.gameObject.SetActive(true);
			StartCoroutine(CorreccionTexto(mensajeConnectToFacebook, iconoFacebookDiamonddIcon));
			
		}
	}

	// Boton de Facebook sin integrar: entra en Facebook, une la cuenta y el boton pasa a invitar amigos
	public void MenuConectarFacebook() {
		// login starts the session, and EsperarConectarFacebook polls until it is valid.
		FacebookCombo.login();
		StartCoroutine( EsperarConectarFacebook() );
	}

	IEnumerator EsperarConectarFacebook() {
		while(!FacebookCombo.isSessionValid()) {
			yield return 0;
		}
		// Both graph requests are sent at once. Each callback stores its result when it is an
		// IDictionary, and the loop below waits for both.
		IDictionary yo = null, amigos = null;
		FacebookCombo.graphRequest("me", (error, resultado) => yo = resultado as IDictionary);
		FacebookCombo.graphRequest("me/friends", (error, resultado) => amigos = resultado as IDictionary);
		while(yo == null || amigos == null) {
			yield return 0;
		}
		// Todos los amigos de Facebook (id de Facebook, nombre) que se envian al unir la cuenta
		Dictionary<string, string> todos = new Dictionary<string, string>();
		// Builds a map from Facebook id to name from the data list of me/friends; a repeated id
		// keeps the last name.
		foreach(IDictionary amigo in (IList) amigos["data"])
			todos[amigo["id"].ToString()] = amigo["name"].ToString();
		SocialApi.SetFriendsFacebookTodos(todos);

		// Waits for WebServices to be idle, then runs ConnectFacebook to completion with the game
		// id and nick plus the Facebook id and name, before checking whether the account is now
		// linked.
		while( WebServices.GetCargando() ){
			yield return 0;
		}
		yield return StartCoroutine(WebServices.ConnectFacebook(GameConfig.GetIdUsuario(), GameConfig.GetNickUsuario(), yo["id"].ToString(), yo["name"].ToString()));

		if(GameConfig.IsIntegradoFacebook()) {
			MostrarInvitarAmigosFacebook();
			// Ya no es invitado: la casilla de partidas de amigos vuelve a poder pulsarse, como al iniciar
			imagenCheckAmigos.color = new Color(imagenCheckAmigos.color.r, imagenCheckAmigos.color.g, imagenCheckAmigos.color.b, 1f);
			imagenCheckAmigos.transform.parent.gameObject.collider.enabled = true;
		}
	}

	// Con Facebook integrado (al iniciar o al unir la cuenta) el boton pasa a invitar amigos
	void MostrarInvitarAmigosFacebook() {
		mensajeConnectToFacebook.gameObject.SetActive(false);//miro si se deve mostrar de inicio
		mensajeInviteFriendsFacebook.gameObject.SetActive(true);
		// Rewires the button so the next press calls SendInvitationFriends instead of its previous
		// function.
		mensajeInviteFriendsFacebook.transform.parent.gameObject.GetComponent<UIButtonMessage>().functionName = "SendInvitationFriends";
		
		//miro el check de facebook para invitar amigos (si ha pasado 24h le doy la opcion de invitar)
		StartCoroutine(QuitarRecompensaInvitarFacebook());
		
		iconoFacebookGoldIcon.gameObject.SetActive(true);//pongo el icono de recompensa dorada
		
		// The gold icon is placed after the invite text. QuitarRecompensaInvitarFacebook hides it
		// again if today's reward was already taken.
		StartCoroutine(CorreccionTexto(mensajeInviteFriendsFacebook, iconoFacebookGoldIcon));
		iconoFacebookDiamonddIcon.gameObject.SetActive(false);
	}

	// Boton de invitar amigos (Facebook integrado): al terminar el dialogo se cobra la recompensa del dia
	public void SendInvitationFriends() {
		// Subscribes before the request dialog is shown. InvitacionCompletada removes itself, so
		// one dialog yields one callback.
		FacebookManager.dialogCompletedWithUrlEvent += InvitacionCompletada;
		FacebookCombo.showDialog("apprequests", new Dictionary<string, string> {{ "message", Language.Get("WELCOME_KOP_2") }});
	}

	void InvitacionCompletada(string url) {
		FacebookManager.dialogCompletedWithUrlEvent -= InvitacionCompletada;
		// ReportVarios with code 1 is sent only when today's invite reward has not been taken yet.
		if(!GameConfig.invitadoAmigoToday)
			StartCoroutine(WebServices.ReportVarios(1, GameConfig.GetIdUsuario(), string.Empty));
	}
	
	/// <summary>
	/// Reloads the header values from GameConfig and places the icons again, since the label widths
	/// change with the numbers.
	/// </summary>
	public void RefrescarStatusBar(){
		ranking.text =  GameConfig.GetValue((int)Tag.GameConfigType.GAME_RANKING);
		levelLabel.text =  Language.Get("LEVEL");
		levelNum.text =  GameConfig.GetValue((int)Tag.GameConfigType.GAME_NIVEL);
		coins.text = GameConfig.GetValue((int)Tag.GameConfigType.GAME_GOLD);
		// The coin icon sits the printed width of the gold text plus margenIconos to the right of
		// the label, with y unchanged. Example: 40 units of text puts the icon 50 units to the
		// right.
		Vector3 tamaniPerText = coins.font.CalculatePrintedSize(coins.text, false, UIFont.SymbolStyle.None) * coins.transform.localScale.x;
		tamaniPerText.y = 0;
		tamaniPerText.x += margenIconos;

		coinIco.transform.localPosition = coins.transform.localPosition;
		coinIco.transform.localPosition += tamaniPerText;

		coinsPremium.text = GameConfig.GetValue((int)Tag.GameConfigType.GAME_GOLDPREMIUM);
		// The diamond icon gets no extra gap (margenIconos - 10) and is raised 5 on y.
		tamaniPerText = coinsPremium.font.CalculatePrintedSize(coinsPremium.text, false, UIFont.SymbolStyle.None) * coinsPremium.transform.localScale.x;
		tamaniPerText.y = 5; 
		tamaniPerText.x += margenIconos - 10;
		diamondIco.transform.localPosition = coinsPremium.transform.localPosition;
		diamondIco.transform.localPosition += tamaniPerText;

		//Actualizar nivelVerde
		float porcentajeExpSiguienteLevel = BalanceoJuego.PorcentajeExpSiguienteNivel
			(GameConfig.GetLevel(), GameConfig.GetExperiencia());
		
		// The bar width is the progress fraction times 120, so halfway to the next level gives a
		// scale x of 60.
		levelVerde.transform.localScale = new Vector3( porcentajeExpSiguienteLevel*120f,
		                                              levelVerde.transform.localScale.y, 
		                                              levelVerde.transform.localScale.z );

		//Comprobar si LogrosConseguibles != 0 para pintar de rojo algo en el menu principal
		LogrosConfig.GetInstance().RecalcularLogrosConseguibles();
		// Shows the count recalculated just above; when the count is 0, the badge is hidden and
		// its text blanked.
		logrosPendientes.text = LogrosConfig.GetInstance().GetLogrosConseguibles() + "";

		if(LogrosConfig.GetInstance().GetLogrosConseguibles() == 0){
			logrosPendientesFondo.gameObject.SetActive(false);
			logrosPendientes.text = "";
		}else{
			logrosPendientesFondo.gameObject.SetActive(true);
		}

		//Vidas que quedan
		labelVidas.text = GameConfig.numVidas + "";

		//retos no superados;
		numRetosPorHacer.text = "" + (GameConfig.RETO_ESCENARIO.Length - GameConfig.retoAbierto + 1);
	}

	/// <summary>
	/// Opens the confirm window and sets the method names the accept and cancel buttons send when
	/// clicked; DesactivarVentanaConfirmar clears them again.
	/// </summary>
	public void ActivarVentanaConfirmar(string funcionAceptar, string funcionCancelar){
		ventanaConfirmar.SetActive(true);
		botonAceptarMensaje.functionName = funcionAceptar;
		botonCancelarMensaje.functionName = funcionCancelar;
	}

	public void DesactivarVentanaConfirmar(){
		ventanaConfirmar.SetActive(false);
		botonAceptarMensaje.functionName = "";
		botonCancelarMensaje.functionName = "";
	}

	//************** LOGICA DE JUGADORES CONECTADOS a todo
	public IEnumerator RefrescarJugadoresOnline() {
		//Miminos escapecifico de minijuegos;
		int[] contadoresMiniJuegos = new int[GameConfig.NUM_MINIJUEGOS];
		int i = 0;
		for(i = 0; i < contadoresMiniJuegos.Length; i++)
			contadoresMiniJuegos[i] = 0;

		// On each pass: clear the counts, wait 1 s, update the online total, count open visible
		// rooms per Map, write the labels, then wait another second.
		while (true){
			for(i = 0; i < contadoresMiniJuegos.Length; i++)
				contadoresMiniJuegos[i] = 0;

			yield return new WaitForSeconds(1);
			
			if(NetworkManager.UsuariosConectados() != "?")
				labelNumJugadoresConectados.text = Language.Get("ONLINE") + " " + (int.Parse(NetworkManager.UsuariosConectados()) + UnityEngine.Random.Range(1, 5) + 50);
			
			foreach( RoomInfo ri in PhotonNetwork.GetRoomList()){
			    // Friend rooms (Tipo 1 and 2) are skipped, and of the rest only unranked rooms are
			    // counted, by their Map index. The Ranked test comes before Map is read, because
			    // ranked rooms carry no Map key.
			    if( ri != null && ri.open == true && ri.visible == true && 
			       ri.customProperties != null 
			       && ri.customProperties.Contains("Tipo") 
			       && (int) ri.customProperties["Tipo"] != 2
			       && (int) ri.customProperties["Tipo"] != 1){
			    	//Solo pillamos las que no son matchamaking o amigos(sino "no" serán de misiones)
			        if(!ri.customProperties.Contains("Ranked") || (int)ri.customProperties["Ranked"] == 0)
			        	contadoresMiniJuegos[(int)ri.customProperties["Map"]]++;
			    }
			}		

			for(i = 0; i < contadoresMiniJuegos.Length; i++){
				// Labels above index 2, except 6, stay blank unless the mini-game pack is bought
				// or probando is set. Indices 0 to 2 and 6 always show their count.
				if( !MenuEmergenteMiniJuegos.probando && !TiendaConfig.packMinijuegos1Comprado && i>2 && i!=6)
					labelNumPartidasMiniJuego[i].text =  "";
				else
					labelNumPartidasMiniJuego[i].text = contadoresMiniJuegos[i] + " " + Language.Get("games");
			}
			
			yield return new WaitForSeconds(1);
		}
	}
	
	/// <summary>
	/// Waits a frame, then, if the invite reward was already taken today, hides the gold icon and
	/// drops the last three characters of the invite text.
	/// </summary>
	public IEnumerator QuitarRecompensaInvitarFacebook(){
		yield return 0;
		
		if(GameConfig.invitadoAmigoToday){
			iconoFacebookGoldIcon.gameObject.SetActive(false);
			mensajeInviteFriendsFacebook.text = mensajeInviteFriendsFacebook.text.Remove(mensajeInviteFriendsFacebook.text.Length - 3);
		}
	}
	public void RefrescarLogros()
	{
		GetComponent<MenuLogros>().Regenerar();
	}

	public void ActualizarPartidasOnlineRanked( int num )
	{
		GetComponent<MenuJugarRanking>().ActualizarPartidasOnlineRanked( num );
	}

	public void OpenPrivacyPolicy()
	{
		EtceteraAndroid.showWebView ("http://studio.example/?page_id=4101");
	}

	public void ActualizarReconectarFacebookImagen() {

		// Si no esta conectado a Facebook o es iOS desactivamos el botón de reconectar
		if(!GameConfig.IsIntegradoFacebook() || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			reconectarFacebookFondo.gameObject.transform.parent.gameObject.collider.enabled = false;
			reconectarFacebookFondo.color = new Color(reconectarFacebookFondo.color.r, reconectarFacebookFondo.color.g, reconectarFacebookFondo.color.b, 0.4f);
		}
		else // Si esta conectado, el botón se ve y puede pulsarse
		{
			reconectarFacebookFondo.gameObject.transform.parent.gameObject.collider.enabled = true;
			reconectarFacebookFondo.color = new Color(reconectarFacebookFondo.color.r, reconectarFacebookFondo.color.g, reconectarFacebookFondo.color.b, 1f);
		}
	}

	public void ActualizarMenuEmergenMinijuegos()
	{
		StartCoroutine(gameObject.GetComponent<MenuEmergenteMiniJuegos>().Configurar());
	}

	public void OpenVoteNewMinigames() {
		EtcHerramientas.OpenWindow("http://studio.example/king-of-party-minigames-update-1-2/");
	}

	public void OpenHelpWindow() {
		EtcHerramientas.OpenWindow("http://studio.example/help-king-of-party/");
	}
	
	//***** Sistema de pago de vidas **********//
	public IEnumerator TiempoVidasRespawn(){
		// contador is the seconds since the last life payout, measured against Time.time, and
		// contadorAtras is the seconds left in the hour. Example: a payout 600 s ago leaves 3000
		// s, shown as 50:00 after the first second.
		float contador = Time.time - GameConfig.ultimoTimeCobradoVidas;
		float contadorAtras = 3600f - contador;
		while (true) {

			yield return new WaitForSeconds(1);
			// Shows the remaining minutes and seconds, each zero-padded to two digits; 125 s shows
			// as 02:05.
			tiempoRespawnVidas.text =  string.Format("{0:00}:{1:00}", Mathf.FloorToInt(contadorAtras/60), Mathf.FloorToInt(contadorAtras%60));
			contador++;
			contadorAtras--;
			// After a full hour, lives go up by 2 when below 9, from 9 to 10, and not at all above
			// 9. Example: 8 becomes 10 and 7 becomes 9. The hour then restarts from the current
			// Time.time.
			if(contador >= 3600f){

				if(GameConfig.numVidas < 9){
					GameConfig.numVidas += 2;
				}
				else if(GameConfig.numVidas == 9){
					GameConfig.numVidas = 10;
				}

				GameConfig.ultimoTimeCobradoVidas = Time.time;
				contador = 0;
				contadorAtras = 3600f;
				labelVidas.text = GameConfig.numVidas + "";
			}
			// The hint next to the timer shows the next payout: +1 at 9 lives and +2 below that.
			// Above 9 lives, the hint, the timer and the heart icon are all hidden.
			icoMiniCorazon.enabled = true;

			//Actualizar parpadeo en tiempo de recarga con GameConfig.numVidas
			if(GameConfig.numVidas == 9){
				numVidasHoras.text = "+1";
			}
			else if(GameConfig.numVidas > 9){
				numVidasHoras.text = "";
				tiempoRespawnVidas.text = "";
				icoMiniCorazon.enabled = false;
			}
			else{
				numVidasHoras.text = "+2";
			}
		}
	}

	public void MostrarComprarVidas(){
		popupVidas.SetActive(true);


	}

	public void OcultarComprarVidas(){
		popupVidas.SetActive(false);
	}

	// numPackVidas - qué pack de vidas hemos seleccionat (S/M/L) X P BLQ 1 al 3
	// Coste - Coste en diamantes de ese pack 5/20/50
	// Comrpara las vidas deseadas
	public void CompraVidasMatriz(int numPackVidas, int numDiamantesCoste){
		// packDiamondsNecesitas is the diamond shortfall. A shortfall above 20 buys store item 2,
		// 5 or less buys item 12, and 6 to 20 buys item 1. Example: pack 3 costs 50, so with 10
		// diamonds the shortfall of 40 buys item 2. With no shortfall, the lives are bought
		// straight from the current balance.
		int packDiamondsNecesitas = numDiamantesCoste-GameConfig.GetGoldPremium();
		int packDiamantesAComprar = 0;
		if(packDiamondsNecesitas > 0) { // Me faltan diamantes, debo realizar una compra de diamantes
			if(packDiamondsNecesitas > 20){
				IAPManager.ComprarItem(2);	//Por defecto, el especial está en M
				packDiamantesAComprar = 2;
			}
			else if(packDiamondsNecesitas <= 5 ){
				IAPManager.ComprarItem(12);
				packDiamantesAComprar = 12;
			}
			else{
				IAPManager.ComprarItem(1);
				packDiamantesAComprar = 1;
			}
			// The blocking loader stays on until the purchase coroutines finish or the store
			// purchase does not succeed.
			cargandoBloqueante.SetActive(true);
			OcultarComprarVidas();
			Debug.Log("Comprar minijuegos");
			StartCoroutine(LanzarInAppsDiamantes(numPackVidas, numDiamantesCoste, packDiamantesAComprar));
			// Cuando se cargue, compra los diamantes y google + la compra de juegos
		}
		else{
			StartCoroutine(LanzarCompraDiamantes(numPackVidas, numDiamantesCoste, 0));
			OcultarComprarVidas();
		}


	}
	
	/// <summary>
	/// If the store was not loaded when CompraVidasMatriz asked for the item, this waits for
	/// loading and asks again. It then waits for the purchase to end and moves on to the server
	/// steps only on success.
	/// </summary>
	private IEnumerator LanzarInAppsDiamantes(int numPackVidas, int coste, int packDiamondsNecesitas) {
		if( !IAPManager.GetCargados() ){
			
			// Miramos si está cargando
			while( !IAPManager.GetCargados() ){
				yield return 0;
			}
			IAPManager.ComprarItem(packDiamondsNecesitas);
		}
		
		while( IAPManager.GetComprando() ){
			yield return 0;
		}
		
		if(IAPManager.GetResultadoCompra()) {
			StartCoroutine(LanzarCompraDiamantes(numPackVidas, coste, packDiamondsNecesitas));
		}
		else{
			cargandoBloqueante.SetActive(false);
		}
	}
	

	/// <summary>
	/// Runs two server steps, each waiting for WebServices to be idle before and after. First it
	/// records the diamond pack as t_ plus the item number and adds its diamonds; then it records
	/// the lives pack as v_ plus the pack number. On an error each step restarts the coroutine, and
	/// the lives retry passes 0 so diamonds already credited are not added again.
	/// </summary>
	private IEnumerator LanzarCompraDiamantes(int numPackVidas, int coste, int numPackDiamantes) {
		// Compramos los diamantes
		if(numPackDiamantes != 0){
			while( WebServices.GetCargando() ){
				yield return 0;
			}
			
			StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), "t_" + numPackDiamantes));	//COMPRAS 0 en adelante, son items 

			while( WebServices.GetCargando() ){
				yield return 0;
			}
			
			if(WebServices.GetError()){
				StartCoroutine(LanzarCompraDiamantes(numPackVidas, coste,numPackDiamantes));
				yield break;
			}
			// Item 12 takes GANANCIA_PACK_DIAMONDS[6]. Other items use index item - 1, so item 2
			// reads index 1.
			if(numPackDiamantes == 12)//HORRIBLE: descuadrar con el m, formar una matriz medio vacia en el lado derecho
			{
				GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[6]);
			}
			else
			{
				GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[numPackDiamantes-1]);
			}
		}
		
		//Compramos las vidas extras
		while( WebServices.GetCargando() ){
			yield return 0;
		}
		
		StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), "v_" + numPackVidas));		//Los packs de vidas son 1 al 3, // COMPRAS 0 en adelante, son items
		
		while( WebServices.GetCargando() ){
			yield return 0;
		}
		
		if(WebServices.GetError()){
			StartCoroutine(LanzarCompraDiamantes(numPackVidas, coste,0));
			yield break;
		}
		//Quitar coste en diamantes
		GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() - coste);
		// Lives pack 1 adds 10, pack 2 adds 50, pack 3 adds 120, and any other value adds 0. The
		// cost was taken from the diamond balance on the line above.
		GameConfig.numVidas += numPackVidas == 1 ? 10 : numPackVidas == 2 ? 50 : numPackVidas == 3 ? 120 : 0;
		Debug.Log("Comprar Pack de Vidas");
		
		cargandoBloqueante.SetActive(false);
		RefrescarStatusBar();
	}

	/// <summary>
	/// Each button passes its lives pack number and its diamond cost: 5, 20 and 50 for packs 1 to
	/// 3.
	/// </summary>
	public void ComprarPackVidas1(){
		CompraVidasMatriz(1, 5);
	}

	public void ComprarPackVidas2(){
		CompraVidasMatriz(2, 20);
	}

	public void ComprarPackVidas3(){
		CompraVidasMatriz(3, 50);
	}
}
