// The shop and the store (issue 7), from the main menu of scene 0 as example/ builds it, with the
// catalogue of the web server stand-in.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Shares the "juego" collection with the other game tests so that their static state is never
/// touched in parallel.
/// </summary>
[Collection ("juego")]
public class ShopTest : IDisposable
{
	readonly string carpeta;
	MenuTienda mt;
	MenuTiendaNoItem mn;

	/// <summary>
	/// xUnit calls this before each test, so each test gets a new data folder and its own server,
	/// and boots the menu.
	/// </summary>
	public ShopTest ()
	{
		carpeta = Juego.Nuevo ();
		WWW.standIn = "http://127.0.0.1:" + GameServerStandIn.Start ();
		Arrancar ();
	}

	public void Dispose () { GameServerStandIn.Stop (); WWW.standIn = null; }

	void Arrancar ()
	{
		Juego.Menu ();
		mt = Escena0.menu.GetComponent<MenuTienda> ();
		mn = Escena0.menu.GetComponent<MenuTiendaNoItem> ();
		// Clears the log so that Log only sees lines written after boot.
		Debug.lines.Clear ();
	}

	static bool Log (string texto) { return Debug.lines.ToArray ().Any (l => l.Contains (texto)); }
	/// <summary>
	/// Returns Host.Run's result instead of asserting, so callers wrap it in Assert.True.
	/// </summary>
	static bool Esperar (Func<bool> c, float s = 10f) { return Host.Run (s, () => { System.Threading.Thread.Sleep (1); return c (); }); }
	ItemBoton[] Items () { return mt.referenciaPaginas.GetComponentsInChildren<ItemBoton> (); }
	ItemBoton Item (string nombre) { return Items ().FirstOrDefault (i => i.GetItemAsociado ().GetNombre () == nombre); }
	/// <summary>
	/// Lists the shown items' models by name, with "(Clone)" removed, separated by spaces.
	/// </summary>
	string Modelos () { return string.Join (" ", Items ().Select (i => i.GetComponentInChildren<ItemRenderer> ().objeto.name.Replace ("(Clone)", ""))); }
	GameObject Cabeza () { return mt.posicionPersonaje.GetComponentInChildren<PlayerConfigurador> ().cabeza; }
	/// <summary>
	/// Taps, then runs two frames before the caller checks.
	/// </summary>
	void Boton (string nombre) { Juego.Tocar (nombre); Host.Step (); Host.Step (); }
	void Tocar (Component c) { Juego.Tocar (c.gameObject); Host.Step (); Host.Step (); }
	/// <summary>
	/// A price label's parent is the pack's tappable object.
	/// </summary>
	GameObject Pack (UILabel[] precios, int i) { return precios [i].transform.parent.gameObject; }
	/// <summary>
	/// True while the blocking loading panel is shown.
	/// </summary>
	bool Cargando () { return MenuPrincipal.instance.cargandoBloqueante.activeSelf; }

	// On the store page, the test's own call makes the store answer the first diamond pack (20) paid.
	void PagarPackDiamantes ()
	{
		Boton ("NavigatorTiendaNoItem");
		// Makes the next purchase answer as paid.
		IAP.testNextPurchaseSucceeds = true;
		Tocar (Pack (mn.precio_pack_diamantes, 0).transform);
		Assert.True (Esperar (() => !Cargando ()));
	}

	void ComprarCabeza4 ()
	{
		PagarPackDiamantes ();
		Boton ("MenuTiendaNoItem/MoveBack");
		Boton ("NavigatorTienda");
		Boton ("BotonTiendaCabeza");
		Tocar (Item ("Cabeza 4"));
		Boton ("BotonComprarEquipar");
		// The purchase ends when the server's answer logs SHOP OK.
		Assert.True (Esperar (() => Log ("SHOP OK")));
	}

	[Fact]
	public void PagesFollowCategoryGenderAndDrag ()
	{
		Boton ("NavigatorTienda");
		Assert.Empty (Comandos.Buscar ("BotonComprarEquipar")); // BUY shows once an item is chosen
		Assert.Equal ("1/1", mt.textoPaginado.text);
		Assert.Equal ("t_chico_cabeza_002 t_chico_torso_002 t_chico_pies_002", Modelos ());
		// The avatar starts with chico_cabeza_001.
		Assert.Equal ("chico_cabeza_001(Clone)", Cabeza ().name);
		GameObject avatar = Cabeza ();
		Boton ("BotonTiendaTorso");
		Assert.Equal ("1/2", mt.textoPaginado.text);
		Assert.Equal (7, Items ().Length);
		// 7 torso items over pages of 6 give 6 on the first page and 1 on the second, hence "1/2".
		Assert.Equal (6, mt.referenciaPaginas.transform.GetChild (0).childCount);
		// Changing category rebuilds the avatar. The old head is destroyed, so it compares equal
		// to null.
		Assert.True (avatar == null && Cabeza () != null);
		Transform panel = mt.referenciaPaginas.transform.parent;
		panel.localPosition = new Vector3 (-800, 0, 0);
		panel.GetComponent<UIDraggablePanel> ().Press (false);
		// After the drag is released at x = -800, half a second lets the panel settle on page 2.
		Host.Run (0.5f);
		Assert.Equal ("2/2", mt.textoPaginado.text);
		Boton ("BotonGeneroFemenino");
		Assert.StartsWith ("t_chica_torso_", Modelos ());
		Assert.Equal ("chica_cabeza_001(Clone)", Cabeza ().name);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void PreviewAndBuyFollowPriceAndLevel ()
	{
		ComprarCabeza4 ();
		// Bought with diamonds: 20 - 15, saved, moved to the bought list, reported to the server.
		Assert.Equal (5, GameConfig.GetGoldPremium ());
		Assert.Equal ("5", XMLManager.LeerFichero ("/game.xml") [9]);
		Assert.Equal ("5", Escena0.menuPrincipal.coinsPremium.text);
		Assert.Contains (Debug.lines.ToArray (), l => l.StartsWith (" SHOP :") && l.Contains ("\"id_item\":\"21\""));
		// A bought item leaves the shop list.
		Assert.Null (Item ("Cabeza 4"));
		Assert.Contains (TiendaConfig.GetItemsCompradas ().Cast<ItemTienda> (), i => i.GetId () == "21");
		Assert.Equal ("chico_cabeza_002(Clone)", Cabeza ().name);
		// Preview: the avatar wears the tapped item; the button says BUY, faded when it cannot be paid.
		Tocar (Item ("Cabeza 2"));
		Assert.Equal ("chico_cabeza_001(Clone)", Cabeza ().name);
		Assert.Equal (2, PlayerConfig.numTexturaCabeza);
		Assert.Equal ("BUY", mt.textoBotonComprar.text);
		Assert.Contains (Comandos.Etiquetas (), l => l.EndsWith ("/BotonComprarEquipar/textoBotonComprar: BUY"));
		// 100 out of 255 alpha: the button is faded because Cabeza 2 cannot be paid.
		Assert.Equal (100, mt.texturaBotonComprar.color.a * 255, 0);
		// Above the player's level: refused.
		Tocar (Item ("Cabeza 3"));
		Boton ("BotonComprarEquipar");
		// Still listed and still on the shop page, so nothing was bought.
		Assert.NotNull (Item ("Cabeza 3"));
		Assert.Equal (NavigatorMenu.PAGINAS_NAV.MENU_TIENDA, NavigatorMenu.GetMenu ());
		// Too little gold: the store page opens instead.
		Tocar (Item ("Cabeza 2"));
		Boton ("BotonComprarEquipar");
		Assert.Equal (NavigatorMenu.PAGINAS_NAV.MENU_TIENDANOITEM, NavigatorMenu.GetMenu ());
		Assert.True (mt.GetComponent<MenuPrincipal> ().menuTiendaNoItem.activeSelf);
		Assert.Equal (0, GameConfig.GetGold ());
		// Only the Cabeza 4 purchase was reported.
		Assert.Equal (1, Debug.lines.ToArray ().Count (l => l.StartsWith (" SHOP :")));
	}

	[Fact]
	public void EquipIsSentOnLeavingAndShownAtTheNextStart ()
	{
		ComprarCabeza4 ();
		Boton ("BotonTiendaComprados");
		Tocar (Item ("Cabeza 4"));
		Assert.Equal ("EQUIP", mt.textoBotonComprar.text);
		Boton ("BotonComprarEquipar");
		// Equipping alone sends nothing. The report goes when the page is left.
		Assert.False (Log ("EQUIP :"));
		Boton ("MenuTienda/MoveBack");
		Assert.True (Esperar (() => Log ("EQUIPADOS OK")));
		Assert.Contains (Debug.lines.ToArray (), l => l.StartsWith (" EQUIP :") && l.Contains ("\"cabeza\":\"2_2\""));
		Juego.Nuevo ();
		Application.persistentDataPath = carpeta;
		// Restarts on the same folder. Arrancar clears the log, so the EQUIP line from before does
		// not count below.
		Arrancar ();
		Assert.Equal (2, PlayerConfig.numMallaCabeza);
		Assert.Equal (2, PlayerConfig.numTexturaCabeza);
		Boton ("NavigatorTienda");
		Assert.Equal ("chico_cabeza_002(Clone)", Cabeza ().name);
		// Leaving without a change sends nothing.
		Boton ("MenuTienda/MoveBack");
		Host.Run (1f);
		Assert.False (Log ("EQUIP :"));
	}

	[Fact]
	public void StoreSellsDiamondsOnlyWhenPaidAndConvertsThem ()
	{
		Boton ("NavigatorTiendaNoItem");
		// Waits until the catalogue from the server fills the seventh pack price.
		Assert.True (Esperar (() => mn.precio_pack_diamantes [6].text == "0.99"));
		Assert.Equal ("20", mn.stack_pack_diamantes [0].text);
		Assert.Equal ("500", mn.stack_pack_monedas [0].text);
		// With 0 diamonds, the first gold pack cannot be tapped.
		Assert.False (Pack (mn.precio_pack_monedas, 0).collider.enabled);
		// Unpaid: nothing added, nothing sent.
		Tocar (Pack (mn.precio_pack_diamantes, 1).transform);
		Assert.True (Esperar (() => !Cargando ()));
		// The store was asked for product "2", and it answered unpaid.
		Assert.Contains ("2", IAP.purchasesAsked);
		Assert.Equal (0, GameConfig.GetGoldPremium ());
		Assert.False (Log ("SHOPNOTIENDA"));
		// Paid by the test's own call: the pack is reported and its diamonds added.
		IAP.testNextPurchaseSucceeds = true;
		Tocar (Pack (mn.precio_pack_diamantes, 0).transform);
		Assert.True (Esperar (() => !Cargando ()));
		Assert.True (Log ("\"id_item\":\"t_1\"") && Log ("SHOPNOTIENDA OK"));
		Assert.Equal (20, GameConfig.GetGoldPremium ());
		Assert.True (Pack (mn.precio_pack_monedas, 0).collider.enabled);
		// 20 diamonds open the first gold pack but not the second.
		Assert.False (Pack (mn.precio_pack_monedas, 1).collider.enabled);
		// Diamonds to gold, after the confirmation.
		Tocar (Pack (mn.precio_pack_monedas, 0).transform);
		Assert.True (MenuPrincipal.instance.ventanaConfirmar.activeSelf);
		// Only the confirmation shows. Nothing is spent until it is accepted.
		Assert.Equal (20, GameConfig.GetGoldPremium ());
		Tocar (MenuPrincipal.instance.botonAceptarMensaje);
		Assert.True (Esperar (() => !Cargando () && GameConfig.GetGold () == 500));
		Assert.True (Log ("\"id_item\":\"2\"") && Log ("SHOPNOTIENDA OK"));
		// Converting spends 10 of the 20 diamonds for 500 gold.
		Assert.Equal (10, GameConfig.GetGoldPremium ());
		Assert.Equal ("500", Escena0.menuPrincipal.coins.text);
		Assert.DoesNotContain (Debug.lines.ToArray (), l => l.StartsWith ("Exception"));
	}

	[Fact]
	public void LivesAndMinigamesPacksAskTheStoreWhenShort ()
	{
		PagarPackDiamantes ();
		// Clears the log so that the count below only covers this test's purchases after the
		// diamond pack.
		Debug.lines.Clear ();
		int vidas = GameConfig.numVidas;
		// 50 lives for 20 diamonds: paid from the 20.
		Boton ("MostrarComprarVidas");
		Boton ("ComprarPackVidas2");
		// 20 diamonds pay for 50 lives exactly, leaving 0.
		Assert.True (Esperar (() => !Cargando () && GameConfig.numVidas == vidas + 50));
		Assert.True (Log ("\"id_item\":\"v_2\""));
		Assert.Equal (0, GameConfig.GetGoldPremium ());
		// 10 lives for 5: short, the store is asked and answers unpaid.
		IAP.purchasesAsked.Clear ();
		Boton ("MostrarComprarVidas");
		Boton ("ComprarPackVidas1");
		Assert.True (Esperar (() => !Cargando ()));
		// With 0 diamonds the store is asked only for product "12".
		Assert.Equal (new[] { "12" }, IAP.purchasesAsked);
		Assert.Equal (vidas + 50, GameConfig.numVidas);
		// The minigames pack (50): short, unpaid, not bought.
		MenuEmergenteMiniJuegos me = Escena0.menu.GetComponent<MenuEmergenteMiniJuegos> ();
		foreach (string b in new[] { "NavigatorPrePlayMenu", "NavigatorPlayMiniGameMenu", "PlayMenuMiniJuegos", "ComprarPackMiniJuegos" }) Boton (b);
		Assert.True (Esperar (() => Log ("FALLO LA COMPRA PACK MINIJUEGOS")));
		Assert.False (TiendaConfig.packMinijuegos1Comprado || Cargando ());
		// The paid lives pack sent the one store report. The short purchases sent none.
		Assert.Equal (1, Debug.lines.ToArray ().Count (l => l.StartsWith (" SHOPNOTIENDA :")));
		// At price 0 it is a free trial.
		TiendaConfig.precioDiamantesPackMiniJuegos1 = 0;
		Boton ("ComprarPackMiniJuegos");
		// At price 0, tapping starts a trial and hides the price.
		Assert.True (MenuEmergenteMiniJuegos.probando);
		Assert.False (me.precioDiamantesPack.transform.parent.gameObject.activeSelf);
	}
}
