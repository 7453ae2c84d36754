/*
 * Fills the shop page for coin packs paid with premium gold and for diamond packs bought through
 * IAPManager, and runs both purchase flows. Coin packs are the category-0 items of TiendaConfig,
 * taken in order: the j-th such item maps to the j-th price label, stack label and background. A
 * pack that costs more than GetGoldPremium is dimmed and its button collider turned off. Each
 * purchase shows the blocking loader, waits for WebServices to be idle and calls ShopNoTienda. On
 * success it updates GameConfig, runs RecheckEnableds and refreshes the status bar.
 */
using UnityEngine;
using System.Collections;

public class MenuTiendaNoItem : MonoBehaviour {
	public UILabel[] precio_pack_diamantes;
	public UILabel[] stack_pack_diamantes;

	public UILabel[] precio_pack_monedas;
	public UILabel[] stack_pack_monedas;

	public UISprite[] fondos_pack_monedas;

	/// <summary>
	/// ComprarPackMonedas sets this and AceptarCompraPackMonedas reads it, so a confirm must come
	/// after a selection.
	/// </summary>
	ItemNoTienda itSeleccionado;

	bool repetir;

	public void Ini() {
		int j = 0;

		// The diamond stack labels need at least as many entries as GANANCIA_PACK_DIAMONDS.
		for(int i = 0; i < IAPManager.GANANCIA_PACK_DIAMONDS.Length; i++) {
			stack_pack_diamantes[i].text = IAPManager.GANANCIA_PACK_DIAMONDS[i] + "";
		}

		foreach(ItemNoTienda it in TiendaConfig.GetItemsNoTienda()) {
			// j counts only category-0 items, so the label and background arrays line up with coin
			// packs alone.
			if(it.GetCategoria() == 0) { // pack de monedas
				// Precios
				UILabel lbl = precio_pack_monedas[j];
				lbl.text = it.GetPrecio() + "";

				// Stacks
				stack_pack_monedas[j].text = it.GetToConversion() + "";

				// Activarlo o no
				lbl.transform.parent.gameObject.GetComponent<BotonComprarPack>().item = it;

				// For example, a pack priced 50 while the player holds 30 premium gold gets alpha
				// 0.2 and no collider. Ini never turns a pack back on; RecheckEnableds handles
				// both cases.
				if(it.GetPrecio() > GameConfig.GetGoldPremium()) {
					lbl.transform.parent.gameObject.collider.enabled = false; // votón
					fondos_pack_monedas[j].color = new Color(fondos_pack_monedas[j].color.r, fondos_pack_monedas[j].color.g, fondos_pack_monedas[j].color.b, 0.2f);
				}

				j++;
			}
		}
		StartCoroutine(CargarPreciosDiamantes());
	}

	IEnumerator CargarPreciosDiamantes() { 
		// Checks once per frame until the IAP products are loaded. A product that is still null
		// shows "...".
		while(!IAPManager.GetCargados()) {yield return 0;}
		
		int i = 0;
		
		foreach(UILabel lbl in precio_pack_diamantes) {
			lbl.text = IAPManager.GetProductoIAPP(i) != null ? IAPManager.GetProductoIAPP(i).price : "...";
			if(lbl.text == "...") {
				repetir = true;
			}
			Debug.Log(IAPManager.GetProductosIAPP() + "PRECIO METIDO A LA GUI " + IAPManager.GetProductosIAPP().Length + " " + lbl.text);
			i++;
		}
		yield return 0;
		if(repetir) {
			yield return new WaitForSeconds(3.0f);
			Debug.Log("REPETIR PONER TEXTO");
			repetir = false;
		}
	}

	public void ComprarPackDiamantes(int num) {
		MenuPrincipal.instance.cargandoBloqueante.SetActive(true);
		StartCoroutine(EsperandoResultadoPackDiamantes(num));
	}

	public void ComprarPackMonedas(ItemNoTienda it) {
		itSeleccionado = it;
		// The two strings name this class's accept and cancel methods.
		MenuPrincipal.instance.ActivarVentanaConfirmar("AceptarCompraPackMonedas", "CancelarCompraPackMonedas");
	}

	public void AceptarCompraPackMonedas() {
		StartCoroutine(EsperandoResultadoPackMonedas(itSeleccionado));
		MenuPrincipal.instance.DesactivarVentanaConfirmar();
		MenuPrincipal.instance.cargandoBloqueante.SetActive(true);
	}

	public void CancelarCompraPackMonedas() {
		MenuPrincipal.instance.DesactivarVentanaConfirmar();
	}

	IEnumerator EsperandoResultadoPackMonedas(ItemNoTienda it) {
		// This wait lets any earlier request finish first, so that the second wait and GetError
		// refer to this shop call.
		while(WebServices.GetCargando()) {yield return 0;}
		StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), it.GetId()));
		while(WebServices.GetCargando()) {yield return 0;}
		// On a server error only the loader is hidden, and no currency changes.
		if(WebServices.GetError()) {
			MenuPrincipal.instance.cargandoBloqueante.SetActive(false);
			yield break;
		}

		// Todo bien
		ConvertDiamonds(it);
		MenuPrincipal.instance.RefrescarStatusBar();

		RecheckEnableds();
		
		MenuPrincipal.instance.cargandoBloqueante.SetActive(false);

		// eventos
		MenuPrincipal.instance.flurry.LanzarEventoBotonComprarMonedas(it.GetNombre(), it.GetPrecio() + "", it.GetToConversion() + "");
	}

	IEnumerator EsperandoResultadoPackDiamantes(int num) {
		while(!IAPManager.GetCargados()) {yield return 0;}

		// One frame passes after ComprarItem, then GetComprando is checked every 0.2 seconds.
		IAPManager.ComprarItem(num);

		yield return 0;

		while(IAPManager.GetComprando()) {
			yield return new WaitForSeconds(0.2f);
		}

		if(!IAPManager.GetResultadoCompra()) {
			Debug.Log("FALLO LA COMPRA DIAMANTES");
		} else {
			while(WebServices.GetCargando()) {yield return 0;}
			// The server is told which product was bought: "t_" followed by the id of the last
			// purchase.
			StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), "t_" + IAPManager.GetIdUltimoComprado()));
			while(WebServices.GetCargando()) {yield return 0;}
			if(WebServices.GetError()) {
				// On a server error this coroutine starts again with the same pack number,
				// beginning again from ComprarItem.
				StartCoroutine(EsperandoResultadoPackDiamantes(num));
				yield break;
			}

			// Pack numbers are 1-based, which is why product data is read with GetProductoIAPP(num
			// - 1).
			AddDiamonds(num);
			RecheckEnableds();
			MenuPrincipal.instance.RefrescarStatusBar();
			MenuPrincipal.instance.flurry.LanzarEventoBotonComprarDiamantes(
				IAPManager.GetProductoIAPP(num - 1).title, 
				IAPManager.GetProductoIAPP(num - 1).price, 
				IAPManager.GetProductoIAPP(num - 1).currencySymbol);
		}

		MenuPrincipal.instance.cargandoBloqueante.SetActive(false);

	}

	void AddDiamonds(int numPack) {
		// Pack numbers 1 to 6 map to GANANCIA_PACK_DIAMONDS indexes 0 to 5, and 12 maps to index
		// 6. Any other number adds nothing.
		switch(numPack) {
		case 1:
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[0]);
			break;
		case 2:
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[1]);
			break;
		case 3:
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[2]);
			break;
		case 4:
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[3]);
			break;
		case 5:
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[4]);
			break;
		case 6:
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[5]);
			break;
		case 12:
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[6]);
			break;
		}

		GameConfig.Reini();
	}

	void ConvertDiamonds(ItemNoTienda it) {
		// Affordability was enforced only by the disabled collider, so this subtraction does no
		// check of its own.
		GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() - it.GetPrecio());
		GameConfig.SetGold(GameConfig.GetGold() + it.GetToConversion());
		
		GameConfig.Reini();
	}
	
	void RecheckEnableds() {
		int j = 0;
		// This is the same walk as Ini, so j must line up with the same labels and backgrounds.
		foreach(ItemNoTienda it in TiendaConfig.GetItemsNoTienda()) {
			if(it.GetCategoria() == 0) { // pack de monedas	
				// Activarlo o no
				
				if(it.GetPrecio() > GameConfig.GetGoldPremium()) {
					precio_pack_monedas[j].transform.parent.gameObject.collider.enabled = false; // votón
					fondos_pack_monedas[j].color = new Color(fondos_pack_monedas[j].color.r, fondos_pack_monedas[j].color.g, fondos_pack_monedas[j].color.b, 0.2f);
				} else {
					precio_pack_monedas[j].transform.parent.gameObject.collider.enabled = true;
					fondos_pack_monedas[j].color = new Color(fondos_pack_monedas[j].color.r, fondos_pack_monedas[j].color.g, fondos_pack_monedas[j].color.b, 1.0f);
				}
				
				j++;
			}
		}
	}
}
