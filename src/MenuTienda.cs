/*
 * Runs the shop screen: a paged, draggable grid of items for the selected tab, a preview character
 * dressed in the items being tried, and buy or equip actions. Ini snapshots the player's
 * configuration, then GenerarPaginas splits listaElegida into pages of six and GenerarPersonaje
 * rebuilds the preview. Selecting an item through CustomizePersonaje stores it as
 * ultimoItemSeleccionado, which BotonComprarEquipar then equips or pays for; a bought item moves
 * into the purchased list and the purchase is sent to the server. ultimaPosicionPanel carries the
 * panel offset between page rebuilds, and ReiniciarConfigPlayer restores the snapshot on leaving.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

/// <summary>
/// Scrip que gestiona el menu de la tienda de la app
/// </summary>
public class MenuTienda : MonoBehaviour
{
    /// <summary>
    /// Items per page, and also the stride used when slicing listaElegida in GenerarPaginas.
    /// </summary>
    private const int MAX_ELE_PAG = 6;

    public AudioClip sonidoSeleccionar;
	public AudioClip sonidoComprar;
	public AudioClip sonidoEquipar;

    public GameObject limiteIzquierda, limiteDerecha;

    public GameObject referenciaPaginas;
    public GameObject prefabPagina;

    public GameObject[] botones;

    public GameObject fondoSeleccionadoIcono;

    public GameObject iconoGrandeInfoComprarMoneda;
    public GameObject iconoGrandeInfoComprarDiamante;
    public UILabel precioIconoGrandeComprar;

    public UILabel textoBotonComprar;
    public UISprite texturaBotonComprar;
    public Color32 botonVerdeComprar;
    public Color32 botonAzulEquipar;

    public GameObject posicionPersonaje;
	
	public GameObject prefabPersonaje;
	private GameObject personajeGenerado;
	
	public AnimationClip[] animacionesChico;
	public AnimationClip[] animacionesChica;
    
    /// <summary>
    /// Page GameObjects currently instantiated; they are destroyed and the list cleared whenever
    /// the pages are rebuilt.
    /// </summary>
    private ArrayList paginas = new ArrayList();
    /// <summary>
    /// List shown by the active tab; when it is null, GenerarPaginas falls back to the premium
    /// items.
    /// </summary>
    private ArrayList listaElegida;
    /// <summary>
    /// Item last picked through CustomizePersonaje, or taken from the active trail after a gender
    /// switch; BotonComprarEquipar acts on it, so it must be set before that button is used.
    /// </summary>
    private ItemTienda ultimoItemSeleccionado;
	private GameObject ultimoItemSeleccionadoGO;

	/// <summary>
	/// Panel offset that GenerarPaginas uses to choose the visible page and WaitOneFrame uses to
	/// scroll back after a gender switch; it is reset to zero whenever a tab is opened.
	/// </summary>
	private Vector3 ultimaPosicionPanel = Vector3.zero;

	/// <summary>
	/// Rotation of the preview rig, carried from the old character to the new one so that
	/// regenerating does not reset how it was turned.
	/// </summary>
	private Vector3 eulerAnglesPrev = Vector3.zero;
	
    public static MenuTienda instance;
    private bool iniciada = false;
	
    public UILabel textoPaginado;

    private bool draggingPanelItems;

    public void Ini()
    {
		// A zero offset makes GenerarPaginas treat the first page as the visible one.
		ultimaPosicionPanel = Vector3.zero;

        // Both snapshots are taken on every opening; ReiniciarConfigPlayer later restores the
        // pre-shop one.
        PlayerConfig.SaveConfigInicio();
        PlayerConfig.SaveConfigPreTienda();

        limiteIzquierda.SetActive(true);
        limiteDerecha.SetActive(true);

        textoBotonComprar.gameObject.transform.parent.gameObject.SetActive(false);
        iconoGrandeInfoComprarMoneda.SetActive(false);
        iconoGrandeInfoComprarDiamante.SetActive(false);
        precioIconoGrandeComprar.text = string.Empty;

        // First-time setup runs once per component, so the drag handler is subscribed only once.
        // Later openings reset the tab highlight to the first button, rebuild the character and
        // reload the premium list.
        if (!iniciada)
        {
            iniciada = true;

            instance = this;
            // Kept inactive until ActivarPersonaje re-enables it one frame after the character is
            // instantiated.
            posicionPersonaje.SetActive(false);
            GenerarPersonaje();

            GenerarPaginas(false, null);

            referenciaPaginas.transform.parent.gameObject.GetComponent<UIDraggablePanel>().onDragFinished += CalcularCambioDePagina;
        }
        else
        {
            fondoSeleccionadoIcono.transform.position = new Vector3(botones[0].transform.position.x, fondoSeleccionadoIcono.transform.position.y, fondoSeleccionadoIcono.transform.position.z);
            RegenerarPersonaje();
            listaElegida = null;
            GenerarPaginas(true, null);
        }
    }
	
	/// <summary>
	/// Waits one frame before showing the preview anchor, so the freshly dressed character appears
	/// only after that frame.
	/// </summary>
	private IEnumerator ActivarPersonaje()
	{
		yield return 0;
        posicionPersonaje.SetActive(true);
	}
	
	/// <summary>
	/// Restores the pre-shop configuration and hides the drag limits. Only if a part differs from
	/// the stored outfit, it sends that outfit to the server as one mesh_texture pair per part,
	/// plus "1" or "0" for the gender.
	/// </summary>
	public void ReiniciarConfigPlayer()
	{
		PlayerConfig.LoadConfigPreTiendaGuardada();
		if(PlayerConfig.CheckNecesitoActualizarPartesPlayer())
        {
		    StartCoroutine(WebServices.Equipo(GameConfig.GetIdUsuario(), PlayerConfig.numMallaCabeza + "_" + PlayerConfig.numTexturaCabeza,
		        PlayerConfig.numMallaTorso + "_" + PlayerConfig.numTexturaTorso, PlayerConfig.numMallaPiernas + "_" + PlayerConfig.numTexturaPiernas, 
	                    PlayerConfig.numMallaPies + "_" + PlayerConfig.numTexturaPies, PlayerConfig.chico ? "1" : "0"));
		}
        limiteIzquierda.SetActive(false);
        limiteDerecha.SetActive(false);
	}

    /// <summary>
    /// Genera las paginas con los items del panel
    /// </summary>
    /// <param name="regenerar"></param>
    /// <param name="ultimoItemSelec"></param>
    private void GenerarPaginas(bool regenerar, ItemTienda ultimoItemSelec)
    {
        if (listaElegida == null)
        {
            listaElegida = TiendaConfig.GetItemsPremium();
        }
            
        if (regenerar)
        {
            foreach (GameObject go in paginas)
                if (go != null)
                    Destroy(go);
            paginas.Clear();
        }

        int indicePagina = 0;
        // Page index from the saved offset, at 800 units per page: an offset of -1650 gives
        // 1650/800 = 2.06, which floors to 2, the third page.
        indicePagina = Mathf.FloorToInt(Mathf.Abs(Mathf.Round(this.ultimaPosicionPanel.x))/800);

        // Ceiling of Count/MAX_ELE_PAG, so 13 items give 3 pages.
        int numPaginas = listaElegida.Count/MAX_ELE_PAG;
        if(listaElegida.Count%MAX_ELE_PAG != 0)
            numPaginas++;

        // num stays at six for full pages and shrinks only on the last partial page; for example,
        // 13 items at i = 2 gives 12 + 6 > 13, so num = 13 - 12 = 1.
        int num = MAX_ELE_PAG;
        for(int i = 0; i < numPaginas;  i++)
        {
            // Each page receives its slice of listaElegida, the item to keep marked, and a last
            // flag that is false only for the page whose index matches indicePagina.
            paginas.Add(Instantiate(prefabPagina));

            if (i * MAX_ELE_PAG + MAX_ELE_PAG > listaElegida.Count)
                num = listaElegida.Count - i * MAX_ELE_PAG;

            ((GameObject)paginas[i]).GetComponent<PaginaItemGUI>().Ini(
                    ((GameObject)paginas[i]), i, listaElegida.GetRange(i * MAX_ELE_PAG, num), referenciaPaginas, ultimoItemSelec, (indicePagina == i) ? false : true);
        }

        // The grid is repositioned at the end of the frame, after the pages destroyed above are
        // gone, because Destroy is deferred.
        StartCoroutine(RefrescarGridPanel());

        RefrescarLabelPaginacion(indicePagina, numPaginas);
    }

    //Detecta cuando se deja de mover el panel y manda lanzar el calculo de que pagina se esta viendo
    private void CalcularCambioDePagina()
    {
        // Registered on the draggable panel's onDragFinished in Ini.
        StartCoroutine(EsperarFinishDrag());
    }

    //Coroutina que comprueba la pagina y cambia el texto del contador de paginas
    private IEnumerator EsperarFinishDrag()
    {
        // The position is read 0.4 seconds after the drag ends, so any movement during that delay
        // is included. The index uses the same 800-unit rule as GenerarPaginas, but reads the live
        // panel position rather than ultimaPosicionPanel.
        yield return new WaitForSeconds(0.4f);

        int indicePagina = 0;
        indicePagina = Mathf.FloorToInt(Mathf.Abs(Mathf.Round(referenciaPaginas.transform.parent.localPosition.x)) / 800);

        int numPaginas = listaElegida.Count / MAX_ELE_PAG;
        if (listaElegida.Count % MAX_ELE_PAG != 0)
            numPaginas++;

        RefrescarLabelPaginacion(indicePagina, numPaginas);
    }

    //Modifica el texto del contador de paginas
    private void RefrescarLabelPaginacion(int paginaActual, int maxPaginas)
    {
        // An empty list gives zero pages, which is shown as "1/1" rather than "1/0".
        if(maxPaginas == 0)
            maxPaginas++;
        textoPaginado.text = (paginaActual + 1) + "/" + maxPaginas;
    }

    private IEnumerator RefrescarGridPanel()
    {
        // Waiting for the end of the frame lets new and deferred-destroyed pages settle before the
        // grid is laid out and the panel is reset to its start.
        yield return new WaitForEndOfFrame();
        referenciaPaginas.GetComponent<UIGrid>().repositionNow = true;
        referenciaPaginas.transform.parent.gameObject.GetComponent<UIDraggablePanel>().ResetPosition();

        referenciaPaginas.GetComponent<UIGrid>().Reposition();
    }

    //Acciones a realizar cuando se genera de nuevo el personaje. Esto concidira con los cambios en el panel de la tienda que si no generen de nuevo el personaje.
    private void GenerarPersonaje()
    {
        //para seguir el personaje que gira
        if (personajeGenerado != null)
		    eulerAnglesPrev = personajeGenerado.GetComponent<PlayerConfigurador>().playerRig.transform.eulerAngles;
        else
            eulerAnglesPrev = new Vector3(0,150,0);

        // The old rig's rotation is read above, before personajeGenerado is replaced. This works
        // in RegenerarPersonaje because Destroy removes the object only at the end of the frame. A
        // first character faces 150 degrees about Y.
        personajeGenerado = Instantiate(prefabPersonaje, posicionPersonaje.transform.position, prefabPersonaje.transform.rotation) as GameObject;
        TiendaConfig.modoChico = PlayerConfig.GetChico();

		personajeGenerado.GetComponent<PlayerConfigurador>().VestirPersonaje(animacionesChico, animacionesChica, (int)Game.Tienda, null);
		personajeGenerado.transform.parent = posicionPersonaje.transform;
		personajeGenerado.GetComponent<PlayerConfigurador>().playerRig.transform.eulerAngles = eulerAnglesPrev;
		
		StartCoroutine(ActivarPersonaje());
    }

    //Borrado y recreacion del personaje.
    private void RegenerarPersonaje()
    {
        UnityEngine.Object.Destroy(personajeGenerado);
        GenerarPersonaje();
    }

    /// <summary>
    /// Se ha llamado a la operación de seleccionar un item de tienda
    /// </summary>
    /// <param name="it"></param>
    /// <param name="go"></param>
    public void CustomizePersonaje(ItemTienda it, GameObject go)
    {
        // The current outfit is saved before one part is overwritten; the character is rebuilt
        // below only when DiferenteConfiguracion reports a change.
        PlayerConfig.SaveConfigActual();

        // The category selects which body part takes the item's mesh and texture. int.Parse throws
        // if either string is not a number, and any other category changes no part.
        switch (it.GetCategoria())
        {
            case (int)Parte.Cabeza:
                PlayerConfig.numMallaCabeza = int.Parse(it.GetMalla());
                PlayerConfig.numTexturaCabeza = int.Parse(it.GetTextura());
                break;
            case (int)Parte.Torso:
                PlayerConfig.numMallaTorso = int.Parse(it.GetMalla());
                PlayerConfig.numTexturaTorso = int.Parse(it.GetTextura());
                break;
            case (int)Parte.Piernas:
                PlayerConfig.numMallaPiernas = int.Parse(it.GetMalla());
                PlayerConfig.numTexturaPiernas = int.Parse(it.GetTextura());
                break;
            case (int)Parte.Pies:
                PlayerConfig.numMallaPies = int.Parse(it.GetMalla());
                PlayerConfig.numTexturaPies = int.Parse(it.GetTextura());
                break;
        }

        ColorParteCuerpoNormal();
        ultimoItemSeleccionado = it;
        ultimoItemSeleccionadoGO = go;

        if (PlayerConfig.DiferenteConfiguracion())
        {
            RegenerarPersonaje();
        }

        ColorParteCuerpoSeleccionado();

        // Exactly one currency icon is shown: the diamond for premium prices, the coin otherwise.
        iconoGrandeInfoComprarMoneda.SetActive(!it.GetPrecioPremium());
        iconoGrandeInfoComprarDiamante.SetActive(it.GetPrecioPremium());
        precioIconoGrandeComprar.text = it.GetPrecio() + ("");

        texturaBotonComprar.transform.parent.gameObject.SetActive(true);

        // Owned items turn the button into a blue "EQUIP" and hide the price panel. Unowned items
        // show a green "BUY", dimmed to alpha 100 when the price exceeds the matching balance or
        // the item's level is above the player's; for example, a 500-coin item with 300 coins is
        // dimmed.
        if (it.GetComprado())
        {
            texturaBotonComprar.color = botonAzulEquipar;
            textoBotonComprar.text = Language.Get("EQUIP");
            iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            texturaBotonComprar.color = botonVerdeComprar;
            textoBotonComprar.text = Language.Get("BUY");
            iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(true);

            if (it.GetPrecioPremium())
            {
                texturaBotonComprar.color = new Color32(botonVerdeComprar.r, botonVerdeComprar.g, botonVerdeComprar.b, 255);

                if (it.GetPrecio() > GameConfig.GetGoldPremium() || it.GetNivel() > GameConfig.GetLevel())
                {
                    texturaBotonComprar.color = new Color32(botonVerdeComprar.r, botonVerdeComprar.g, botonVerdeComprar.b, 100);
                }
            }
            else
            {
                texturaBotonComprar.color = new Color32(botonVerdeComprar.r, botonVerdeComprar.g, botonVerdeComprar.b, 255);

                if (it.GetPrecio() > GameConfig.GetGold() || it.GetNivel() > GameConfig.GetLevel())
                {
                    texturaBotonComprar.color = new Color32(botonVerdeComprar.r, botonVerdeComprar.g, botonVerdeComprar.b, 100);
                }
            }
        }
    }

    public void ColorParteCuerpoSeleccionado()
    {
    }

    public void ColorParteCuerpoNormal()
    {
    }

    /// <summary>
    /// Los seis botones de alrededor del personaje
    /// </summary>
    public void BotonTiendaPremium()
    {
        // Each tab moves the selection highlight under its entry in botones (0 premium, 1
        // purchased, 2 head, 3 torso, 4 legs, 5 feet), then returns early when its list is already
        // shown.
        fondoSeleccionadoIcono.transform.position = new Vector3(botones[0].transform.position.x, fondoSeleccionadoIcono.transform.position.y, fondoSeleccionadoIcono.transform.position.z);

        // ArrayList does not override Equals, so this is a reference check: it returns only when
        // listaElegida is the very list object TiendaConfig returned.
        if (listaElegida.Equals(TiendaConfig.GetItemsPremium()))
            return;

		ultimaPosicionPanel = Vector3.zero;

        this.texturaBotonComprar.transform.parent.gameObject.SetActive(false);
        this.iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(false);
        listaElegida = TiendaConfig.GetItemsPremium();

        RegenerarPersonaje();
        GenerarPaginas(true, null);
    }

    public void BotonTiendaComprados()
    {
        fondoSeleccionadoIcono.transform.position = new Vector3(botones[1].transform.position.x, fondoSeleccionadoIcono.transform.position.y, fondoSeleccionadoIcono.transform.position.z);

        if(listaElegida.Equals(TiendaConfig.GetItemsCompradas()))
            return;

		ultimaPosicionPanel = Vector3.zero;

		this.texturaBotonComprar.gameObject.transform.parent.gameObject.SetActive(false);
        this.iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(false);
        listaElegida = TiendaConfig.GetItemsCompradas();

        RegenerarPersonaje();
        GenerarPaginas(true, null);
    }

    public void BotonTiendaCabeza()
    {
        fondoSeleccionadoIcono.transform.position = new Vector3(botones[2].transform.position.x, fondoSeleccionadoIcono.transform.position.y, fondoSeleccionadoIcono.transform.position.z);

        if (listaElegida.Equals(TiendaConfig.GetItemsCabeza()))
            return;

		ultimaPosicionPanel = Vector3.zero;

        this.texturaBotonComprar.gameObject.transform.parent.gameObject.SetActive(false);
        this.iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(false);

        listaElegida = TiendaConfig.GetItemsCabeza();

        // ArrayList.Sort reorders this list object in place using its elements' IComparable, so
        // the head items are shown in that order.
        listaElegida.Sort();

        RegenerarPersonaje();
        GenerarPaginas(true, null);
    }

    public void BotonTiendaTorso()
    {
        fondoSeleccionadoIcono.transform.position = new Vector3(botones[3].transform.position.x, fondoSeleccionadoIcono.transform.position.y, fondoSeleccionadoIcono.transform.position.z);

        if (listaElegida.Equals(TiendaConfig.GetItemsTorso()))
            return;

		ultimaPosicionPanel = Vector3.zero;

        this.texturaBotonComprar.gameObject.transform.parent.gameObject.SetActive(false);
        this.iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(false);
        listaElegida = TiendaConfig.GetItemsTorso();

        RegenerarPersonaje();
        GenerarPaginas(true, null);
    }

    public void BotonTiendaPiernas()
    {
        fondoSeleccionadoIcono.transform.position = new Vector3(botones[4].transform.position.x, fondoSeleccionadoIcono.transform.position.y, fondoSeleccionadoIcono.transform.position.z);

        if(listaElegida.Equals(TiendaConfig.GetItemsPiernas()))
            return;

		ultimaPosicionPanel = Vector3.zero;

        this.texturaBotonComprar.gameObject.transform.parent.gameObject.SetActive(false);
        this.iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(false);
        listaElegida = TiendaConfig.GetItemsPiernas();

        RegenerarPersonaje();
        GenerarPaginas(true, null);
    }

    public void BotonTiendaPies()
    {
        fondoSeleccionadoIcono.transform.position = new Vector3(botones[5].transform.position.x, fondoSeleccionadoIcono.transform.position.y, fondoSeleccionadoIcono.transform.position.z);

        if (listaElegida.Equals(TiendaConfig.GetItemsPies()))
            return;

		ultimaPosicionPanel = Vector3.zero;

        this.texturaBotonComprar.gameObject.transform.parent.gameObject.SetActive(false);
        this.iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(false);
        listaElegida = TiendaConfig.GetItemsPies();

        RegenerarPersonaje();
        GenerarPaginas(true, null);
    }

    public void BotonGeneroFemenino()
    {
        // Already in female mode, so there is nothing to do.
        if (!PlayerConfig.GetChico())
            return;

        PlayerConfig.ActualizarNecesitaUpdateGenero(false);

		// The current scroll offset is kept so that GenerarPaginas opens on the same page and
		// WaitOneFrame scrolls back to it after the rebuild.
		ultimaPosicionPanel = referenciaPaginas.transform.parent.localPosition;
		//No se por que pero el valor que asigno da un pixel de falta al panel final y es suficiente para seguir viendo que hay mas paginas y quitar el efecto
		//de bote en el panel.
		ultimaPosicionPanel = new Vector3(ultimaPosicionPanel.x + 27.9985f, 0, 0);

        // The outfit is saved before the gender changes. Category 0 of the pre-shop config
        // receives the gender flag: "0" here and "1" in BotonGeneroMasculino.
        PlayerConfig.SaveConfigActual();
        PlayerConfig.chico = false;
        TiendaConfig.modoChico = false;
        PlayerConfig.SetElementConfigPreTienda(0, "0", null);
        GenerarPaginas(true, ultimoItemSeleccionado);
		
		RegenerarPersonaje();
		// After the rebuild, the selection is taken from the active trail: its grandparent holds
		// the ItemBoton whose item becomes ultimoItemSeleccionado.
		if(ItemBoton.ultimaEstelaActiva != null)
		{
			ultimoItemSeleccionado = ItemBoton.ultimaEstelaActiva.transform.parent.parent.gameObject.GetComponent<ItemBoton>().GetItemAsociado();
			ultimoItemSeleccionadoGO = ItemBoton.ultimaEstelaActiva.transform.parent.parent.gameObject;
			ColorParteCuerpoSeleccionado();
		}

		//use StartCoroutine since you need to wait one frame before you check the position
		StartCoroutine(WaitOneFrame());
    }

    public void BotonGeneroMasculino()
    {
        if (PlayerConfig.GetChico())
            return;

        PlayerConfig.ActualizarNecesitaUpdateGenero(true);

		ultimaPosicionPanel = referenciaPaginas.transform.parent.localPosition;
		ultimaPosicionPanel = new Vector3(ultimaPosicionPanel.x + 27.9985f, 0, 0);

        PlayerConfig.SaveConfigActual();
        PlayerConfig.chico = true;
        TiendaConfig.modoChico = true;
        PlayerConfig.SetElementConfigPreTienda(0, "1", null);
        GenerarPaginas(true, ultimoItemSeleccionado);
		
		RegenerarPersonaje();
		if(ItemBoton.ultimaEstelaActiva != null)
		{
			ultimoItemSeleccionado = ItemBoton.ultimaEstelaActiva.transform.parent.parent.gameObject.GetComponent<ItemBoton>().GetItemAsociado();
			ultimoItemSeleccionadoGO = ItemBoton.ultimaEstelaActiva.transform.parent.parent.gameObject;
			ColorParteCuerpoSeleccionado();
		}
		//use StartCoroutine since you need to wait one frame before you check the position
		StartCoroutine(WaitOneFrame());
    }

    public IEnumerator WaitOneFrame() 
	{
	    //wait until the end of the frame
	    yield return new WaitForEndOfFrame();
		// MoveRelative shifts the panel by the saved offset rather than placing it at that
		// position.
		referenciaPaginas.transform.parent.GetComponent<UIDraggablePanel>().MoveRelative(ultimaPosicionPanel);
	}
	
    public void BotonGetMoreCoins()
    {
		//para lanzar el panel de conseguir monedas tiene que pasar por aqui
		MenuPrincipal.instance.NavigatorTiendaNoItem();
    }

    /// <summary>
    /// Boton de comprar o equipar el item actual
    /// </summary>
    public void BotonComprarEquipar()
    {
        // For an owned item, equipping records it in the pre-shop config, which
        // ReiniciarConfigPlayer restores on leaving, and then hides the button.
        if (ultimoItemSeleccionado.GetComprado())
        {
            PlayerConfig.ActualizarNecesitaUpdate(ultimoItemSeleccionado);
            PlayerConfig.SetElementConfigPreTienda(ultimoItemSeleccionado.GetCategoria(), ultimoItemSeleccionado.GetMalla(), ultimoItemSeleccionado.GetTextura());

            texturaBotonComprar.transform.parent.gameObject.SetActive(false);
			AudioManager.instance.PlayOneShot(sonidoEquipar);
			ColorParteCuerpoNormal();
        }
        else
        {
            // If the player's level is too low, this returns silently; the button was already
            // shown dimmed for this case.
            if (ultimoItemSeleccionado.GetNivel() > GameConfig.GetLevel())
                return;

            if (ultimoItemSeleccionado.GetPrecioPremium())
            {
                // Without enough diamonds, the player is sent to the get-more-coins screen instead
                // of buying.
                if(GameConfig.GetGoldPremium() < ultimoItemSeleccionado.GetPrecio())
                {
                    MenuPrincipal.instance.NavigatorTiendaNoItem();
                    
					return;
                }                    

                GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() - ultimoItemSeleccionado.GetPrecio());

                // -1 is passed for the currency that did not change.
                this.gameObject.GetComponent<MenuPrincipal>().UpdateTopBar(-1, GameConfig.GetGoldPremium());
            }
            else
            {
                if(GameConfig.GetGold() < ultimoItemSeleccionado.GetPrecio())
                {
                    MenuPrincipal.instance.NavigatorTiendaNoItem();

					return;
                }                    

                GameConfig.SetGold(GameConfig.GetGold() - ultimoItemSeleccionado.GetPrecio());

                this.gameObject.GetComponent<MenuPrincipal>().UpdateTopBar(GameConfig.GetGold(), -1);
            }

			// A new purchase is dated one hour after the first item in the purchased list; when
			// that list is empty, the item keeps its own date.
			if(TiendaConfig.GetItemsCompradas().Count > 0) {
                DateTime initDate = ((ItemTienda)TiendaConfig.GetItemsCompradas()[0]).GetDate();
                initDate = initDate.AddHours(1);
				ultimoItemSeleccionado.SetDate(initDate);
			}
            
			TiendaConfig.listaCompradosEstaSesion.Add(ultimoItemSeleccionado);
            ultimoItemSeleccionado.SetComprado(true);      
            
            // Premium items are also listed under their body-part tab, so the purchase is removed
            // from whichever of the two lists is not listaElegida. Categories 1 to 4 map to head,
            // torso, legs and feet.
            if (ultimoItemSeleccionado.GetPremium())
            {
			    if (listaElegida.Equals(TiendaConfig.GetItemsPremium()))
				{
		            	switch (ultimoItemSeleccionado.GetCategoria())
		            {
		                case 1:
		                    TiendaConfig.GetItemsCabeza().Remove(ultimoItemSeleccionado);
		                    break;
		                case 2:
		                    TiendaConfig.GetItemsTorso().Remove(ultimoItemSeleccionado);
		                    break;
		                case 3:
		                    TiendaConfig.GetItemsPiernas().Remove(ultimoItemSeleccionado);
		                    break;
		                case 4:
		                    TiendaConfig.GetItemsPies().Remove(ultimoItemSeleccionado);
		                    break;
		            }
			    }
	            else
	                TiendaConfig.GetItemsPremium().Remove(ultimoItemSeleccionado);
            }
			
            // The item is removed from the shown list and added to the purchased list, which is
            // then reordered.
            listaElegida.Remove(ultimoItemSeleccionado);
            TiendaConfig.GetItemsCompradas().Add(ultimoItemSeleccionado);

			TiendaConfig.OrdenarListaComprados();
            // Storing the item in the pre-shop config and reloading that config makes the bought
            // item part of the outfit kept when the shop closes.
            PlayerConfig.SetElementConfigPreTienda(ultimoItemSeleccionado.GetCategoria(), ultimoItemSeleccionado.GetMalla(), ultimoItemSeleccionado.GetTextura());
			PlayerConfig.LoadConfigPreTiendaGuardada();

            RegenerarPersonaje();
			AudioManager.instance.PlayOneShot(sonidoComprar);
			
			ColorParteCuerpoNormal();

            texturaBotonComprar.transform.parent.gameObject.SetActive(false);
            iconoGrandeInfoComprarDiamante.transform.parent.gameObject.SetActive(false);
			
			GameConfig.articulosComprados++;
			
			// The server report runs as a coroutine; the local balance and lists are already
			// updated whether or not it succeeds.
			StartCoroutine(LanzarCompra());
			
			// Detaching before DestroyImmediate removes the button from the grid's children at
			// once, so a reposition this frame does not include it.
			ultimoItemSeleccionadoGO.transform.parent = null;
		    DestroyImmediate(ultimoItemSeleccionadoGO);

            // With more than two items left, the pages are rebuilt; otherwise the remaining grid
            // is only repositioned.
            if(listaElegida.Count > 2)
                GenerarPaginas(true, null);
            else
                StartCoroutine(RefrescarGridPanel());
        }
    }
	
	public IEnumerator LanzarCompra()
	{
		// Waits while another request is loading, starts the shop request with the user and item
		// ids, waits for it to finish, and only logs if it reports an error.
		while(WebServices.GetCargando())
		{
			yield return 0;
		}
		
		StartCoroutine(WebServices.Shop(GameConfig.GetIdUsuario(), ultimoItemSeleccionado.GetId()));
		
		while(WebServices.GetCargando())
		{
			yield return 0;
		}
		if(WebServices.GetError())
		{
			Debug.Log("** ERROR EN LA COMPRA");
		}
	}
}
