/*
 * Drives the mini-games pop-up and its pack purchase. Configurar waits for initialization and
 * picks one of three button layouts. ComprarPackMiniJuegos then either marks a free trial, pays
 * with premium diamonds, or first buys a diamond in-app pack through LanzarInApps. LanzarCompra
 * reports the purchase to the web service, adjusts the premium balance and hides the pack button,
 * while comprandoPackMiniJuegos blocks repeat taps.
 */
using UnityEngine;
using System.Collections;

public class MenuEmergenteMiniJuegos : MonoBehaviour {

	public UILabel precioDiamantesPack;
	public UISprite fondoNegro;
	public GameObject menuPrincipal;
	public GameObject degradado;
	public GameObject menuMiniJuegos;
	public TweenAlpha tAlpha;
	public CheckboxBinario checkBoxNormalFriend;
	public GameObject iconoDiamantes;
	public UILabel precioDiamantes;
	public UILabel textoBoton;
	public GameObject oferta;

	public static bool probando = false;

	private bool comprandoPackMiniJuegos = false; // Comprando el Pack de Mini Juegos

	void Start()
	{
		StartCoroutine(this.Configurar());
	}

	public IEnumerator Configurar()
	{
		while (!Inicializacion.inicializado)
		{
			yield return 0;
		}
		this.textoBoton.text = Language.Get("GET_3_MINIGAMES", null);
		// There are three cases. An unbought pack with a non-zero price shows the price, plus the
		// offer badge when the price isn't 50. An unbought free pack with no trial taken shows the
		// try text and hides the diamond icon. Anything else hides the background and the offer's
		// parent.
		if (!TiendaConfig.packMinijuegos1Comprado && TiendaConfig.precioDiamantesPackMiniJuegos1 != 0)
		{
			this.precioDiamantes.text = TiendaConfig.precioDiamantesPackMiniJuegos1 + string.Empty;
			if (TiendaConfig.precioDiamantesPackMiniJuegos1 != 50)
			{
				this.oferta.SetActive(true);
			}
		}
		else if (!TiendaConfig.packMinijuegos1Comprado && !MenuEmergenteMiniJuegos.probando)
		{
			this.textoBoton.text = Language.Get("GET_3_MINIGAMES_TRY", null);
			this.textoBoton.transform.localPosition = new Vector3(this.textoBoton.transform.localPosition.x, 0f, this.textoBoton.transform.localPosition.z);
			this.textoBoton.transform.localScale = new Vector3(80f, 80f, 80f);
			this.precioDiamantes.text = string.Empty;
			this.iconoDiamantes.SetActive(false);
		}
		else
		{
			this.fondoNegro.gameObject.SetActive(false);
			this.oferta.transform.parent.gameObject.SetActive(false);
		}
		yield break;
	}

	public void PlayMenuMiniJuegos()
	{
		Degradado.Ini(this.degradado);
		Degradado.Mostrar();
		this.menuMiniJuegos.SetActive(true);
	}

	public void HideMenuMiniJuegos()
	{
		Degradado.Ocultar();
		this.menuMiniJuegos.SetActive(false);
	}

	public void HideMenuMiniJuegosDegradado()
	{
		Degradado.Ocultar();
		this.menuMiniJuegos.SetActive(false);
	}

	public void ComprarPackMiniJuegos()
	{
		if (this.comprandoPackMiniJuegos)
		{
			return;
		}
		// A price of 0 makes the pack a trial: it sets the static probando flag and hides the
		// button without any purchase.
		if (TiendaConfig.precioDiamantesPackMiniJuegos1 == 0)
		{
			MenuEmergenteMiniJuegos.probando = true;
			this.OcultarBotonPack();
			return;
		}
		MenuPrincipal.instance.cargandoBloqueante.SetActive(true);
		this.comprandoPackMiniJuegos = true;
		if (GameConfig.GetGoldPremium() >= TiendaConfig.precioDiamantesPackMiniJuegos1)
		{
			this.comprandoPackMiniJuegos = true;
			base.StartCoroutine(this.LanzarCompra(TiendaConfig.precioDiamantesPackMiniJuegos1, 0));
			MenuPrincipal.instance.flurry.LanzarEventoCompraPackMiniJuego(1);
		}
		else
		{
			// Picks the diamond pack by the shortfall. With a price of 50 and 35 diamonds the
			// player lacks 15, so item 1; with 20 diamonds they lack 30, which is over 20, so item
			// 2.
			int diamantesQueFaltan = TiendaConfig.precioDiamantesPackMiniJuegos1 - GameConfig.GetGoldPremium();
			int packNecesario = 0;
			if (diamantesQueFaltan > 20)
			{
				IAPManager.ComprarItem(2);
				packNecesario = 2;
			}
			else
			{
				IAPManager.ComprarItem(1);
				packNecesario = 1;
			}
			base.StartCoroutine(this.LanzarInApps(packNecesario));
		}
	}

	private IEnumerator LanzarInApps(int packDiamantesNecesitas)
	{
		// If the store catalogue isn't loaded yet, waits for it and issues the purchase request
		// again before waiting on the result.
		if (!IAPManager.GetCargados())
		{
			while (!IAPManager.GetCargados())
			{
				yield return 0;
			}
			IAPManager.ComprarItem(packDiamantesNecesitas);
		}
		while (IAPManager.GetComprando())
		{
			yield return 0;
		}
		if (!IAPManager.GetResultadoCompra())
		{
			Debug.Log("FALLO LA COMPRA PACK MINIJUEGOS");
			this.comprandoPackMiniJuegos = false;
			MenuPrincipal.instance.cargandoBloqueante.SetActive(false);
		}
		else
		{
			base.StartCoroutine(this.LanzarCompra(TiendaConfig.itemPackReferencia.GetPrecio(), packDiamantesNecesitas));
			MenuPrincipal.instance.flurry.LanzarEventoCompraPackMiniJuego(1);
		}
		yield break;
	}

	private IEnumerator LanzarCompra(int coste, int numPackDiamantes)
	{
		// A non-zero pack number first reports the diamond pack as "t_" plus the number, then
		// credits GANANCIA_PACK_DIAMONDS[number - 1], so pack 2 reads index 1.
		if (numPackDiamantes != 0)
		{
			while (WebServices.GetCargando())
			{
				yield return 0;
			}
			base.StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), "t_" + numPackDiamantes));
			while (WebServices.GetCargando())
			{
				yield return 0;
			}
			if (WebServices.GetError())
			{
				// On a service error this run starts a fresh copy of itself with the same
				// arguments and ends, so the pack is reported again.
				base.StartCoroutine(this.LanzarCompra(coste, numPackDiamantes));
				yield break;
			}
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[numPackDiamantes - 1]);
		}
		while (WebServices.GetCargando())
		{
			yield return 0;
		}
		base.StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), 1 + string.Empty));
		while (WebServices.GetCargando())
		{
			yield return 0;
		}
		if (WebServices.GetError())
		{
			// Retries only the mini-games report, passing 0 so the pack report and the diamond
			// credit above are not repeated.
			base.StartCoroutine(this.LanzarCompra(coste, 0));
			yield break;
		}
		GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() - coste);
		MenuPrincipal.instance.RefrescarStatusBar();
		this.comprandoPackMiniJuegos = false;
		TiendaConfig.packMinijuegos1Comprado = true;
		this.OcultarBotonPack();
		MenuPrincipal.instance.cargandoBloqueante.SetActive(false);
		yield break;
	}

	private void OcultarBotonPack()
	{
		this.precioDiamantesPack.gameObject.transform.parent.gameObject.SetActive(false);
		this.fondoNegro.gameObject.SetActive(false);
	}
}
