// The host's part of scene 0 (the menu scene): the GameObjects Unity would load, with the game's
// components and the inspector references they read. No game logic: the game's scripts do the rest
// when the frame loop wakes and runs them.
using System;
using System.Linq;
using UnityEngine;
using static Escena;

public static class Escena0
{
	public static GameObject menu, uiRoot, barraPrincipal, panelMenuPrincipal;
	public static Inicializacion inicializacion;
	public static MenuStart menuStart;
	public static MenuPrincipal menuPrincipal;
	public static UILabel textLoading;

	/// <summary>Builds scene 0 as Unity loads it: objects first, then Awake/OnEnable.</summary>
	public static void Construir () { Host.Build (() => Objetos (false)); }

	/// <summary>Scene 0 booted by Starter (the shorter boot) on its own object instead of Inicializacion.</summary>
	public static void ConstruirConStarter () { Host.Build (() => Objetos (true)); }

	/// <summary>The main menu is on screen.</summary>
	public static bool MenuVisible () { return panelMenuPrincipal != null && panelMenuPrincipal.activeInHierarchy && barraPrincipal.activeInHierarchy; }

	static void Objetos (bool conStarter)
	{
		// Assets: the AudioManager prefab (two sources) and the font the labels use.
		GameObject audio = Host.Prefab ("AudioManager");
		audio.AddComponent<AudioSource> ();
		audio.AddComponent<AudioSource> ();
		audio.AddComponent<AudioManager> ();
		UIFont fuente = Host.Prefab ("Fuente").AddComponent<UIFont> ();

		uiRoot = new GameObject ("UI Root");
		UIRoot root = uiRoot.AddComponent<UIRoot> ();
		Transform ui = uiRoot.transform;

		// Start screen (MenuStart) and the status bar shown with the main menu.
		textLoading = Widget<UILabel> ("TextLoading", ui, false);
		barraPrincipal = Hijo ("BarraPrincipal", ui, false);
		Transform barra = barraPrincipal.transform;
		panelMenuPrincipal = Hijo ("MenuPrincipal", ui, false);

		// The scripts' object: boot, sign-in, start screen, main menu and its menus.
		menu = new GameObject ("Menu");
		GameObject arranque = conStarter ? new GameObject ("Starter") : menu;
		inicializacion = conStarter ? null : menu.AddComponent<Inicializacion> ();
		if (conStarter) arranque.AddComponent<Starter> ().label = textLoading;
		else {
			inicializacion.prefabAudioManager = audio;
			inicializacion.uiRoot = root;
			inicializacion.label = textLoading;
		}
		arranque.AddComponent<SocialApi> ();
		menuStart = arranque.AddComponent<MenuStart> ();
		menuPrincipal = menu.AddComponent<MenuPrincipal> ();
		Component[] menus = {
			menu.AddComponent<MenuRachaDiaria> (), menu.AddComponent<MenuEmergenteMiniJuegos> (),
			menu.AddComponent<MenuJugarRanking> (), menu.AddComponent<MenuLogros> (), menu.AddComponent<MenuTienda> (),
			menu.AddComponent<MenuTiendaNoItem> (), menu.AddComponent<MenuSetting> (), menu.AddComponent<MenuListadoRanking> (),
			menu.AddComponent<MenuEmergenteRanking> ()
		};

		menuStart.textLoading = textLoading;
		menuStart.alphaTextLoadingTween = Tween<TweenAlpha> (textLoading.gameObject);
		menuStart.barraPrincipal = barraPrincipal;
		menuStart.menuPrincipal = panelMenuPrincipal;
		menuStart.menuPrincipalScript = menuPrincipal;

		MenuPrincipal mp = menuPrincipal;
		mp.menuPrincipal = panelMenuPrincipal;
		mp.refTweenMenuPrincipal1 = Tweens (Hijo ("MenuPrincipal1", panelMenuPrincipal.transform, true));
		mp.refTweenMenuPrincipal2 = Tweens (Hijo ("MenuPrincipal2", panelMenuPrincipal.transform, true));
		mp.menuPlay = mp.refTweenMenuPlay = Tweens (Hijo ("MenuPlay", ui, false));
		mp.menuSelectMiniGames = mp.refTweenMenuSelectMiniGames = Tweens (Hijo ("MenuSelectMiniGames", ui, false));
		mp.menuRanking = mp.refTweenMenuRanking = Tweens (Hijo ("MenuRanking", ui, false));
		mp.menuLogros = mp.refTweenMenuLogros = Tweens (Hijo ("MenuLogros", ui, false));
		mp.menuTienda = mp.refTweenMenuTienda = Tweens (Hijo ("MenuTienda", ui, false));
		mp.menuTiendaNoItem = mp.refTweenMenuTiendaNoItem = Tweens (Hijo ("MenuTiendaNoItem", ui, false));
		mp.menuPlayRanking = mp.refTweenMenuPlayRanking = Tweens (Hijo ("MenuPlayRanking", ui, false));
		mp.menuSetting = mp.refTweenMenuSetting = Tweens (Hijo ("MenuSetting", ui, false));
		mp.menuRetos = mp.refTweenMenuRetos = Tweens (Hijo ("MenuRetos", ui, false));
		mp.menuRacha = Hijo ("MenuRacha", ui, false);
		mp.panelLoading = Hijo ("PanelLoading", ui, false);
		mp.cargandoBloqueante = Hijo ("CargandoBloqueante", ui, false);
		mp.ventanaConfirmar = Hijo ("VentanaConfirmar", ui, false);
		mp.mensajeDesconectado = Hijo ("MensajeDesconectado", ui, false);
		mp.ocultarBarra = Tween<TweenPosition> (barraPrincipal);
		// The status bar: names as the scene gives them (Inicializacion skips these for Asian fonts).
		mp.ranking = Widget<UILabel> ("__Ranking", barra);
		mp.levelLabel = Widget<UILabel> ("LevelLabel", barra);
		mp.levelNum = Widget<UILabel> ("__numLevel", barra);
		mp.coins = Widget<UILabel> ("__Coins", barra);
		mp.coinsPremium = Widget<UILabel> ("__Diamonds", barra);
		mp.labelVidas = Widget<UILabel> ("LabelVidas", barra);
		mp.logrosPendientes = Widget<UILabel> ("LogrosPendientes", barra);
		mp.labelNumJugadoresConectados = Widget<UILabel> ("LabelNumJugadoresConectados", panelMenuPrincipal.transform);
		// Friends list: a grid in a draggable panel; the friends check is a sprite on a button.
		mp.grid = Grid ("GridAmigos", panelMenuPrincipal.transform).gameObject;
		GameObject botonCheck = Hijo ("BotonCheckAmigos", mp.menuSelectMiniGames.transform, true);
		botonCheck.AddComponent<BoxCollider> ();
		mp.imagenCheckAmigos = Widget<UISprite> ("ImagenCheckAmigos", botonCheck.transform);
		// The friends' check's text and each minigame's count of open games, on the minigames page.
		mp.labelCheckAmigos = Widget<UILabel> ("labelCheckAmigos", mp.menuSelectMiniGames.transform);
		mp.labelNumPartidasMiniJuego = Enumerable.Range (0, 8).Select (i => Widget<UILabel> ("labelNumPartidasMiniJuego" + i, mp.menuSelectMiniGames.transform)).ToArray ();
		// The normal or friends' game check: two boxes, the second the friends' button.
		mp.checkFriends = Widget<CheckboxBinario> ("CheckFriends", mp.menuSelectMiniGames.transform);
		mp.checkFriends.checkBox1 = Hijo ("CheckNormal", mp.checkFriends.transform);
		mp.checkFriends.checkBox2 = botonCheck;
		GameObject botonInvitar = Hijo ("BotonInviteFriends", panelMenuPrincipal.transform, true);
		// The Facebook button: connects, then (linked) invites friends; it messages the menu's object.
		UIButtonMessage mensajeFacebook = botonInvitar.AddComponent<UIButtonMessage> ();
		mensajeFacebook.target = menu;
		mensajeFacebook.functionName = "MenuConectarFacebook";
		mp.mensajeInviteFriendsFacebook = Widget<UILabel> ("LabelInviteFriends", botonInvitar.transform);
		mp.mensajeConnectToFacebook = Widget<UILabel> ("LabelConnectToWin", panelMenuPrincipal.transform);
		GameObject botonReconectar = Hijo ("BotonReconectarFacebook", mp.menuSetting.transform, true);
		botonReconectar.AddComponent<BoxCollider> ();
		mp.reconectarFacebookFondo = Widget<UISprite> ("Fondo", botonReconectar.transform);

		// Settings: the nick field (an NGUI input with its label) and its send button.
		GameObject nick = Hijo ("InputNick", mp.menuSetting.transform, true);
		nick.AddComponent<BoxCollider> ();
		nick.AddComponent<UIInput> ().label = Widget<UILabel> ("LabelNick", nick.transform);
		MenuSetting ms = menu.GetComponent<MenuSetting> ();
		ms.inputNick = nick.AddComponent<InputText> ();
		ms.fondoNick = Widget<UISprite> ("FondoNick", nick.transform);
		ms.botonEnviar = Hijo ("BotonEnviar", mp.menuSetting.transform, true);
		ms.botonEnviar.AddComponent<BoxCollider> ();
		ms.fondoBotonEnviar = Widget<UISprite> ("Fondo", ms.botonEnviar.transform);
		// Lists: each a grid in a draggable panel, and the prefabs of their items.
		mp.botonAmigoPrefab = Prefab<Friend> ("BotonAmigo");
		mp.botonPartidaAmigosPrefab = Prefab<PartidaAmigo> ("BotonGameAmigo");
		mp.gridPartidasAmigos = Grid ("GridPartidasAmigos", mp.menuPlay.transform);
		MenuLogros ml = menu.GetComponent<MenuLogros> ();
		// An achievement: a button with its hide/show tweens.
		ml.prefabLogros = Prefab<BotonLogro> ("BotonLogro");
		ml.prefabLogros.AddComponent<BoxCollider> ();
		ml.prefabLogros.AddComponent<UIButtonTween> ();
		ml.contenedor = Grid ("GridLogros", mp.menuLogros.transform);
		MenuListadoRanking mr = menu.GetComponent<MenuListadoRanking> ();
		mr.prefabItemListado = Prefab<RankUsuarioListado> ("RankedUsuario");
		mr.grid = Grid ("GridRanking", mp.menuRanking.transform);
		MenuTienda mt = menu.GetComponent<MenuTienda> ();
		// A shop page and its item: a button whose child 0 holds the renderer and its highlight, and
		// the turning parent the chosen model moves under.
		mt.prefabPagina = Host.Prefab ("PaginaItemGUI");
		GameObject item = Host.Prefab ("ItemTienda");
		item.AddComponent<BoxCollider> ();
		mt.prefabPagina.AddComponent<PaginaItemGUI> ().itemPrefab = item;
		ItemRenderer ir = Widget<ItemRenderer> ("ItemRenderer", item.transform);
		ir.fondoEstelado = Widget<UISprite> ("FondoEstelado", ir.transform);
		item.AddComponent<ItemBoton> ().padreRotacional = Hijo ("PadreRotacional", item.transform);
		item.transform.GetChild (1).gameObject.AddComponent<TweenRotation> ();
		mt.referenciaPaginas = Grid ("Paginas", mp.menuTienda.transform).gameObject;
		// The shop's character: a rig with its animation; no minigame player scripts (the shop drops them).
		mt.prefabPersonaje = Prefab<PlayerConfigurador> ("Personaje");
		PlayerConfigurador pc = mt.prefabPersonaje.GetComponent<PlayerConfigurador> ();
		pc.playerRig.AddComponent<Animation> ();
		foreach (MonoBehaviour j in new MonoBehaviour[] { pc.pr, pc.pf, pc.pb, pc.prope, pc.pcr, pc.pfac, pc.pkit, pc.plum })
			UnityEngine.Object.DestroyImmediate (j.transform.parent.gameObject);
		pc.pr = null; pc.pf = null; pc.pb = null; pc.prope = null; pc.pcr = null; pc.pfac = null; pc.pkit = null; pc.plum = null;
		mt.animacionesChico = new AnimationClip[] { new AnimationClip { name = "idle_chico" } };
		mt.animacionesChica = new AnimationClip[] { new AnimationClip { name = "idle_chica" } };

		// The other scripts of the scene.
		// NetworkManager shares the menu's object: it and PartidaAmigo reach MenuPrincipal through it.
		menu.AddComponent<NetworkManager> ();
		GameObject servicios = new GameObject ("Servicios");
		servicios.AddComponent<IAPManager> ();
		servicios.AddComponent<ChartboostComboManager> ();
		FlurryManagerCombo flurry = servicios.AddComponent<FlurryManagerCombo> ();
		mp.flurry = flurry;
		CrossPromo cross = Hijo ("CrossPromo", ui, true).AddComponent<CrossPromo> ();
		cross.flurry = flurry;
		cross.crossPromoIMG = Widget<UITexture> ("CrossPromoIMG", cross.transform, false);

		// Whatever else the inspector holds: blank objects, as the scene has them; a page's script keeps
		// its blanks on its page, a pop-up's script in its pop-up (itself one of them).
		foreach (Component c in new Component[] { inicializacion, menuStart, menuPrincipal, cross }.Concat (menus))
			if (c != null) Rellenar (c, true, c is MenuTiendaNoItem ? IAPManager.GANANCIA_PACK_DIAMONDS.Length : 8, () => c switch {
				MenuTiendaNoItem => mp.menuTiendaNoItem, MenuTienda => mp.menuTienda, MenuJugarRanking => mp.menuPlayRanking,
				MenuLogros => mp.menuLogros, MenuSetting => mp.menuSetting, MenuListadoRanking => mp.menuRanking,
				MenuEmergenteMiniJuegos em => em.menuMiniJuegos, MenuEmergenteRanking er => er.menuRanking, _ => c.gameObject });
		// The packs' price labels sit on their buy buttons: diamond packs 1-6 and 12, then coin packs.
		MenuTiendaNoItem mn = menu.GetComponent<MenuTiendaNoItem> ();
		for (int i = 0; i < mn.precio_pack_diamantes.Length; i++) {
			Pack (mn, mn.precio_pack_diamantes [i]).numPack = i < 6 ? i + 1 : 12;
			Pack (mn, mn.precio_pack_monedas [i]).numPack = 20 + i;
		}
		// The confirmation window's buttons send to the menu's scripts.
		mp.botonAceptarMensaje.target = mp.botonCancelarMensaje.target = menu;
		Botones (mp, ms, mt, mr, cross);
		foreach (UILabel l in (UILabel[])Resources.FindObjectsOfTypeAll (typeof(UILabel)))
			if (l.font == null) l.font = fuente;
	}

	// A button for each handler, named after it, on its page.
	static void Botones (Transform pagina, Component destino, params string[] funciones)
	{
		foreach (string f in funciones) Boton (f, pagina, destino, f);
	}

	// The pages' buttons and popups, wired as the scene holds them; what the scripts show later
	// starts hidden.
	static void Botones (MenuPrincipal mp, MenuSetting ms, MenuTienda mt, MenuListadoRanking mr, CrossPromo cross)
	{
		Transform principal = mp.refTweenMenuPrincipal1.transform;
		Botones (principal, mp, "NavigatorPrePlayMenu", "NavigatorRetos", "NavigatorTienda", "NavigatorLogros", "NavigatorRanking", "NavigatorSetting");
		Botones (barraPrincipal.transform, mp, "NavigatorTiendaNoItem", "MostrarComprarVidas");
		Boton ("BotonPlayPulsado", uiRoot.transform, menuStart, "BotonPlayPulsado");
		mp.botonGameCenter.transform.parent.parent = principal;
		Boton (mp.botonGameCenter, mp, "MenuConectarGameCenter").SetActive (false);
		mp.connectToFacebook.transform.parent.parent = principal;
		mp.mensajeInviteFriendsFacebook.text = "INVITE_FRIENDS 100";
		mp.mensajeInviteFriendsFacebook.transform.parent.gameObject.AddComponent<BoxCollider> ();
		foreach (GameObject pagina in new[] { mp.menuPlay, mp.menuPlayRanking, mp.menuSelectMiniGames, mp.menuRanking, mp.menuSetting,
			mp.menuLogros, mp.menuTienda, mp.menuTiendaNoItem, mp.menuRetos })
			Boton ("MoveBack", pagina.transform, mp, "MoveBack");

		// Play: the minigames, ranked play (from level 5) and the question that offers it.
		MenuJugarRanking mj = menu.GetComponent<MenuJugarRanking> ();
		Botones (mp.menuPlay.transform, mp, "NavigatorPlayMiniGameMenu");
		// The ranked button, its image and its level notice are on the play page.
		foreach (Component w in new Component[] { mj.botonRankGame.transform, mj.imagenBotonRankGame, mj.needsLevel5 }) w.transform.parent.parent = mp.menuPlay.transform;
		Boton (mj.botonRankGame, mp, "PreguntarPlayRanking");
		Boton (mj.botonEmpezarJugarRanked.gameObject, mj, "LanzarRankedGame");
		Popup popup = mp.popup;
		foreach (GameObject o in new[] { popup.ventana.transform.parent.gameObject, popup.degradado, popup.preguntarPlayRanking }) o.SetActive (false);
		// The question's play button: one button, two messages.
		Boton (Boton ("NavigatorPlayRanking", popup.preguntarPlayRanking.transform, mp, "NavigatorPlayRanking"), popup, "Ocultar");
		Boton ("Ocultar", popup.preguntarPlayRanking.transform, popup, "Ocultar");
		MenuEmergenteRanking er = menu.GetComponent<MenuEmergenteRanking> ();
		Boton ("PlayMenuRanking", mp.menuPlayRanking.transform, er, "PlayMenuRanking");
		er.degradado.SetActive (false);
		er.menuRanking.SetActive (false);
		Boton ("HideMenuRanking", er.menuRanking.transform, er, "HideMenuRanking");

		// The minigames page: quick match of each, normal or friends' game, and the pack's popup.
		Transform juegos = mp.menuSelectMiniGames.transform;
		Botones (juegos, mp, "JugarRunner", "JugarFitness", "JugarBalance", "JugarRope", "JugarClassroom", "JugarFactory", "JugarKitchen", "JugarLumberJack");
		CheckboxBinario check = mp.checkFriends;
		Boton (check.checkBox1, check, "SetCheckBox1");
		Boton (check.checkBox2, check, "SetCheckBox2");
		foreach (GameObject c in new[] { check.checkBox1, check.checkBox2 }) c.AddComponent<UISlicedSprite> ();
		MenuEmergenteMiniJuegos em = menu.GetComponent<MenuEmergenteMiniJuegos> ();
		Boton ("PlayMenuMiniJuegos", juegos, em, "PlayMenuMiniJuegos");
		em.degradado.SetActive (false);
		em.menuMiniJuegos.SetActive (false);
		Boton (em.degradado, em, "HideMenuMiniJuegosDegradado");
		Botones (em.menuMiniJuegos.transform, em, "ComprarPackMiniJuegos", "HideMenuMiniJuegos");

		Botones (mp.menuRanking.transform, mr, "ClickedTopNacional", "ClickedTopInternacional");
		Botones (mp.menuTienda.transform, mt, "BotonTiendaPremium", "BotonTiendaComprados", "BotonTiendaCabeza", "BotonTiendaTorso", "BotonTiendaPiernas",
			"BotonTiendaPies", "BotonGeneroFemenino", "BotonGeneroMasculino", "BotonGetMoreCoins");
		// BUY/EQUIP: the parent of its label and its texture, which the shop hides and shows.
		GameObject comprar = Boton ("BotonComprarEquipar", mp.menuTienda.transform, mt, "BotonComprarEquipar");
		foreach (Component w in new Component[] { mt.textoBotonComprar, mt.texturaBotonComprar }) {
			GameObject caja = w.transform.parent.gameObject;
			w.transform.parent = comprar.transform;
			UnityEngine.Object.DestroyImmediate (caja);
		}

		// Settings: the nick's send button, sound and music, the links.
		Transform ajustes = mp.menuSetting.transform;
		Boton (ms.botonEnviar, ms, "ButtonCambioNick");
		Botones (ajustes, ms, "OpenFollowFacebook", "OpenFollowTwitter", "OpenFollowWeb");
		Botones (ajustes, mp, "OpenHelpWindow", "OpenVoteNewMinigames", "OpenPrivacyPolicy");
		foreach (bool sonido in new[] { true, false }) {
			GameObject g = Hijo (sonido ? "CheckAudio" : "CheckMusica", ajustes);
			g.AddComponent<BoxCollider> ();
			CheckboxAudioMusica c = g.AddComponent<CheckboxAudioMusica> ();
			c.audio = sonido;
			c.imagen = Widget<UISprite> ("Imagen", g.transform);
		}

		// Challenges: a button each, with its popup (scale and alpha tweens), its arrow and its go button.
		for (int n = 1; n <= GameConfig.RETO_ESCENARIO.Length; n++) {
			GameObject g = Hijo ("Reto" + n, mp.menuRetos.transform);
			g.AddComponent<BoxCollider> ();
			BotonReto b = g.AddComponent<BotonReto> ();
			b.numReto = n;
			Host.FillReferences (b);
			b.mensaje.AddComponent<TweenScale> ();
			b.mensaje.AddComponent<TweenAlpha> ();
			b.mensaje.SetActive (false);
			b.flechaIndicador.SetActive (false);
			Boton (b.botonGo, b, "LanzarReto");
		}

		// Popups: lives, the daily streak, the cross-promotion.
		mp.popupVidas.SetActive (false);
		Botones (mp.popupVidas.transform, mp, "ComprarPackVidas1", "ComprarPackVidas2", "ComprarPackVidas3", "OcultarComprarVidas");
		MenuRachaDiaria racha = menu.GetComponent<MenuRachaDiaria> ();
		racha.panel.SetActive (false);
		Boton ("ClickAndCloseDiaria", racha.panel.transform, racha, "ClickAndCloseDiaria");
		foreach (UITexture t in new[] { cross.fondoPopupIMG, cross.botonPopupIMG, cross.botonCancelPopupIMG }) t.gameObject.SetActive (false);
		cross.blackFondo.SetActive (false);
		Boton (cross.botonPopupIMG.gameObject, cross, "OnPulsadoDownload");
		Boton (cross.botonCancelPopupIMG.gameObject, cross, "OnPulsadoCancel");
	}

	// Fills a component's unset references with blanks. Each blank gets its own parent (a button with
	// a collider, as the scene's widgets sit on) on the given page (else on the component's object), a
	// bare object gets a collider (it is a button), and blank scripts of the game get their own
	// references filled too.
	static void Rellenar (Component c, bool scripts, int largo = 8, Func<GameObject> pagina = null)
	{
		Transform[] antes = c.transform.Cast<Transform> ().ToArray ();
		Host.FillReferences (c, largo);
		Transform destino = pagina == null ? c.transform : pagina ().transform;
		foreach (Transform t in c.transform.Cast<Transform> ().Except (antes).ToArray ()) {
			GameObject caja = Hijo (t.name + "Boton", t == destino ? c.transform : destino);
			caja.AddComponent<BoxCollider> ();
			t.parent = caja.transform;
			if (t.GetComponents<Component> ().Length == 1) t.gameObject.AddComponent<BoxCollider> ();
			if (scripts)
				foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour> ())
					if (mb.GetType ().Assembly == typeof(Inicializacion).Assembly) Rellenar (mb, false);
		}
	}

	static BotonComprarPack Pack (MenuTiendaNoItem mn, UILabel precio)
	{
		BotonComprarPack b = precio.transform.parent.gameObject.AddComponent<BotonComprarPack> ();
		b.menuTiendaNoItem = mn;
		return b;
	}

	static GameObject Prefab<T> (string nombre) where T : Component
	{
		GameObject g = Host.Prefab (nombre);
		Rellenar (g.AddComponent<T> (), false);
		return g;
	}

	static UIGrid Grid (string nombre, Transform padre)
	{
		GameObject panel = Hijo (nombre + "Panel", padre, true);
		panel.AddComponent<UIDraggablePanel> ();
		return Widget<UIGrid> (nombre, panel.transform);
	}

	// A menu panel with its slide tweens (in, back in, out), still until played.
	static GameObject Tweens (GameObject g)
	{
		for (int i = 0; i < 3; i++) Tween<TweenPosition> (g);
		return g;
	}
}
