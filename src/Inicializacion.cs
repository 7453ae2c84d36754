/*
 * Runs the game's startup when the scene loads, using static flags that keep their values across
 * scene reloads. Awake swaps UI labels to an Asian font for Japanese or Chinese, creates the audio
 * manager and keeps the screen awake. On the first run, Start sets up the config and social
 * services and launches CargandoDatos. That coroutine waits for internet, finds the country, waits
 * for platform login and friends, checks status and version, logs in or registers, then connects
 * to Photon and opens the menu. Later loads skip all of this and go straight to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Inicializacion : MonoBehaviour 
{
	
	/// <summary>
	/// Instantiated in Awake, so AudioManager.instance exists before Start plays the theme.
	/// </summary>
	public GameObject prefabAudioManager;
	
	public AudioClip themeAudio;
	public UIRoot uiRoot;
	
	public UILabel label;
	
	private SocialApi socialApi;
	private MenuStart menuStart;
 	private bool				iniciarMenu = false;
 
 
	/// <summary>
	/// Starts from GameConfig.IsInvitado in Start and is cleared once a non-guest social login is
	/// sent in FASE4.
	/// </summary>
	public static bool 	iniComoInvitado = false;
	/// <summary>
	/// Set to true only at the end of CargandoDatos, and Start branches on it.
	/// </summary>
	public static bool	inicializado = false;
	public static bool 	faseNetContinent = false;
	/// <summary>
	/// Failed continent lookups, shared by every retry of CargandoDatos on this component. Three
	/// failures push it to 3, and on the fourth pass the ping-based fallback runs whatever that
	/// request returned.
	/// </summary>
	private int contadorErorresContinente = 0;
	
	/// <summary>
	/// Stays null unless the language is Japanese or Chinese.
	/// </summary>
	public static GameObject fuenteAsiatica = null;

	void Awake()
	{
        if (Language.CurrentLanguage() == LanguageCode.JA || Language.CurrentLanguage() == LanguageCode.ZH)
        {
            //CLonamos la fuente asiatica y recorremos todos los Label para ponerla
            fuenteAsiatica = (GameObject)Instantiate(Resources.Load("Fuentes/idiomas"));
            // FindObjectsOfTypeAll also returns labels on inactive objects.
            UILabel[] allTextLabel = (UILabel[])Resources.FindObjectsOfTypeAll(typeof(UILabel));
            for (int i = 0; i < allTextLabel.Length; i++)
            {
                if (allTextLabel[i].transform.parent != null)
                {
                    // Labels under these parents, or named PrecioText or EstrellaNivelText with
                    // any parent, are left untouched: no font, scale or Z change. A label without
                    // a parent never takes this skip.
                    if (allTextLabel[i].transform.parent.gameObject.name.Equals("BotonGameAmigo") || allTextLabel[i].transform.parent.gameObject.name.Equals("BotonAmigo")
                    || allTextLabel[i].transform.parent.gameObject.name.Equals("RankedUsuario") || allTextLabel[i].transform.parent.gameObject.name.Equals("ItemTiendaGUI")
                    || allTextLabel[i].transform.parent.gameObject.name.Equals("RefPosCabeza") || allTextLabel[i].transform.parent.gameObject.name.Equals("BotonLogro")
                    || allTextLabel[i].gameObject.name.Equals("PrecioText") || allTextLabel[i].gameObject.name.Equals("EstrellaNivelText"))
                    {
                        continue;
                    }
                }
                // reposicionamos en Z
                if (allTextLabel[i].gameObject.name != "LabelConnectToWin" && allTextLabel[i].gameObject.name != "LabelInviteFriends")
                {
                    // Z is set to -1 before the counter-name check below, so those four labels are
                    // still moved even though they keep their font.
                    allTextLabel[i].transform.localPosition = new Vector3(allTextLabel[i].transform.localPosition.x, allTextLabel[i].transform.localPosition.y, -1.0f);
                }
                // These labels end up with only the Z change.
                if (allTextLabel[i].gameObject.name.Equals("__numLevel") || allTextLabel[i].gameObject.name.Equals("__Coins") ||
                allTextLabel[i].gameObject.name.Equals("__Diamonds") || allTextLabel[i].gameObject.name.Equals("__Ranking"))
                {
                    continue;
                }

                //Comprobamos si es japones, y si texto es contador para modificar la escala
                if (Language.CurrentLanguage() == LanguageCode.JA && allTextLabel[i].gameObject.name == "Contador")
                {
                    allTextLabel[i].gameObject.transform.localScale = new Vector3(35.0f, 35.0f, 1.0f);
                }
                
                //Comprobamos si es japones, y si es las letras del reto para hacerlas mas grande
                if (Language.CurrentLanguage() == LanguageCode.JA && allTextLabel[i].gameObject.name == "TextoReto")
                {
                    allTextLabel[i].gameObject.transform.localScale = new Vector3(19.0f, 19.0f, 1.0f);
                }

                //Ponemos un tamaño uniforme a las letras
                if (Language.CurrentLanguage() == LanguageCode.JA)
                {
                    // Japanese labels with X scale of 50 or more shrink. A __LabelTitulo at 60
                    // becomes 48, and any other label at 60 becomes 55. Contador and TextoReto
                    // were just set to 35 and 19, so they fall under the limit.
                    if(allTextLabel[i].transform.localScale.x >=50)
                    {
                        
                        if(allTextLabel[i].gameObject.name.Equals("__LabelTitulo")){
                            allTextLabel[i].transform.localScale = new Vector3(allTextLabel[i].transform.localScale.x-12, allTextLabel[i].transform.localScale.y-12, allTextLabel[i].transform.localScale.z);
                        }else{
                            allTextLabel[i].transform.localScale = new Vector3(allTextLabel[i].transform.localScale.x-5, allTextLabel[i].transform.localScale.y-5, allTextLabel[i].transform.localScale.z);
                        }
                    }
                }

                allTextLabel[i].font = fuenteAsiatica.GetComponent<UIFont>();
                allTextLabel[i].effectStyle = UILabel.Effect.Shadow;
                allTextLabel[i].effectDistance = new Vector2(2f,2f);

                // Resets PrivacyPoli to Z 0, undoing the -1 applied earlier in the loop.
                if(allTextLabel[i].gameObject.name == "PrivacyPoli")
                {
                    allTextLabel[i].transform.localPosition = new Vector3(allTextLabel[i].transform.localPosition.x, allTextLabel[i].transform.localPosition.y,0);
                }
            }
        }
		
		Instantiate(prefabAudioManager);
		
		QualityConfig.CheckQuality();
		// Stops the device from dimming or sleeping while the game runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	private IEnumerator InstaPrefabTest()
	{
		yield return new WaitForSeconds(8.0f);
		Instantiate (prefabAudioManager);
	}
	
	// Use this for initialization
	void Start () 
	{
		// Relies on Awake having already created the audio manager.
		AudioManager.instance.PlayUpComparerLoop (1, true, themeAudio, 1f);
		NavigatorMenu.Reini();
		
		StartCoroutine(NetworkManager.instance.CheckPings());
		
		// On screens taller than 640 pixels, the UI is laid out against a manual height of 868.
		if(Screen.height > 640)
		{
			uiRoot.manualHeight = 868;
		}
		
		if(inicializado == false)
		{
			XMLManager.Ini();
			GameConfig.Ini();
			// SocialApi and MenuStart are read from this same GameObject. menuStart must be set
			// and initialised before CargandoDatos, which writes to it.
			socialApi = this.GetComponent<SocialApi>();
			iniComoInvitado = GameConfig.IsInvitado();

            socialApi.ConnectGameCenter();

			menuStart = this.GetComponent<MenuStart>();
			menuStart.Ini();
			
			StartCoroutine(CargandoDatos());
		}
		else
		{
			// Any later load of the scene: reconnect to Photon if needed, show the main menu at
			// once and load IAP if it is not loaded yet.
			if(!PhotonNetwork.connected)
			{
				StartCoroutine(NetworkManager.instance.Conectar(GameConfig.GetNickUsuario()));

			}
			
			menuStart = this.GetComponent<MenuStart>();
			menuStart.DirectMenuPrincipal();
			if(!IAPManager.GetCargados())
			{
				IAPManager.instance.Ini();
			}
			
		}
	}
	
  private IEnumerator CargandoDatos()
  {
	// Start launches this coroutine only when inicializado is false, so this branch runs only if
	// it is started some other way.
	if(inicializado == true)
	{
		if(!PhotonNetwork.connected)
		{
			StartCoroutine(NetworkManager.instance.Conectar(GameConfig.GetNickUsuario()));
		}
		
  		menuStart.pararTextoLoading = true;
  		menuStart.Ini2();
	}
	else
	{
		//todo el proceso de Login en el juego.
		while(Application.internetReachability == NetworkReachability.NotReachable)
		{
			Debug.Log("NO TIENES INTERNET");
			menuStart.textoLoading = Language.Get("CONNECT_INTERNET");
			yield return new WaitForSeconds(2.0f);
		}

        //Metemos la inicialización de la tienda desde el principio
        IAPManager.instance.Ini();
		
		#region FASE1 - Recoge de Forma excepcional los datos del Paiss
		// The country lookup runs only when the XML was just created or GameConfig still marks a
		// first launch.
		if(XMLManager.GetXMLCreadoPrimeraVez() || GameConfig.GetPrimeraVez())
		{
			StartCoroutine(WebServices.CheckContinente());
			Debug.Log("Saca CONTINENTE Y PAIS");
			while(WebServices.GetCargando()) yield return null;
			
			if(contadorErorresContinente > 2)
			{
				contadorErorresContinente = 0;
				faseNetContinent = true;
				yield return StartCoroutine(NetworkManager.instance.Conectar(GameConfig.GetNickUsuario()));//Nos vinculamos a network para saber el ping
				
				// Photon region indices 0 to 3 map to a fixed country and continent. Any other
				// value leaves both unchanged.
				switch((int)PingPhoton.GetRegionElegidaTrasPing())
				{
					case 0: GameConfig.SetPais("DE"); GameConfig.SetContinente("EU"); break;
					case 1: GameConfig.SetPais("US"); GameConfig.SetContinente("NA"); break;
					case 2: GameConfig.SetPais("JP"); GameConfig.SetContinente("AS"); break;
					case 3: GameConfig.SetPais("CN"); GameConfig.SetContinente("AS"); break;
				}
				
			}
			else
			{
				// On error, a fresh copy of this coroutine starts from the top, again waiting for
				// internet and calling IAPManager.Ini, while this copy ends.
				if(WebServices.GetError() == true)
				{
					StartCoroutine(CargandoDatos());
					menuStart.textoLoading = Language.Get("SERVER_DONT_RESPONSE");
					Debug.Log("** INI FAIL - CONTINENTE");
					contadorErorresContinente++;
					yield return false;
					yield break;
				}
			}
		}
		// Also reached when no lookup was needed.
		faseNetContinent = true;
		#endregion
		

		#region FASE2 - Recogemos datos de la plataforma
		// Polls every frame with no timeout until the platform reports authentication, then until
		// friends finish loading.
		while(!SocialApi.GetAutenticado())
		{
			menuStart.textoLoading = Language.Get("Loading_1");
			yield return null;
		}
		
		while(SocialApi.IsCargandoAmigos())
		{
			menuStart.textoLoading = Language.Get("Loading_2");
			yield return null;
		}
		#endregion
		
		#region FASE3 - Comprobación de la version
		//En el primer login generamos cuenta invitado
		if(GameConfig.GetIdUsuario() == null || GameConfig.GetIdUsuario() == string.Empty)
		{
			GameConfig.SetUsuario (SystemInfo.deviceUniqueIdentifier, SocialApi.GetNickInvitado());
			GameConfig.SetValue((int)Tag.GameConfigType.GAME_INVITADO, "1");
		}
		
		

		//Comprobación del nº de version, comprobando si el usuario esta baneado
		StartCoroutine(WebServices.CheckStatus(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
		while(WebServices.GetCargando()) yield return null;
		
		// Status errors retry the whole coroutine, like the continent step, but without a counter.
		if(WebServices.GetError() == true)
		{
			StartCoroutine(CargandoDatos());
			menuStart.textoLoading = Language.Get("SERVER_DONT_RESPONSE");
			Debug.Log("** INI FAIL - STATUS CHECK IN");
			yield return  false;
			yield break;
		}
		
		// An outdated version shows the forced update window and stops here, so the menu never
		// opens.
		if(GameConfig.versionOk == false)
		{
			Debug.Log("*** NEW VERSION, UPDATE APP");
			EtcHerramientas.WindowForceUpdate();
			menuStart.textoLoading = Language.Get("UPGRADE_APP");
			yield return false;
			yield break;
		}
		
		// Repeats the status check about every 3 seconds until multiCuenta turns false, with no
		// other way out.
		while(GameConfig.multiCuenta == true)
		{	
			menuStart.textoLoading = Language.Get("MULTICUENTA");
			StartCoroutine(WebServices.CheckStatus(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
			while(WebServices.GetCargando()) yield return null;
			yield return new WaitForSeconds(3f);
		}
		#endregion
		
		#region FASE4 - Login o Registro
		// For a social login, a user who started as guest with an existing XML is refreshed by
		// device id with the flag set to true. A new XML registers the social id with type 0, and
		// otherwise the social id is refreshed. For a guest, a new XML registers the device id
		// with type 1, and otherwise the stored id and nick are refreshed.
		if(SocialApi.GetInvitado() == false)
		{
			if(XMLManager.GetXMLCreadoPrimeraVez() == false && iniComoInvitado == true)
			{
				StartCoroutine(WebServices.Refresco(SystemInfo.deviceUniqueIdentifier, SocialApi.GetNickInvitado(), true));
			}
			else
			{
				if(XMLManager.GetXMLCreadoPrimeraVez())
				{
					StartCoroutine(WebServices.Registro(SocialApi.GetIdSocial(), SocialApi.GetNickSocial(),0));
				}
				else
				{
					 StartCoroutine(WebServices.Refresco(SocialApi.GetIdSocial(), SocialApi.GetNickSocial(), false));
				}
			}
			iniComoInvitado = false;
		}
		else
		{
			if(XMLManager.GetXMLCreadoPrimeraVez())
			{   
				StartCoroutine(WebServices.Registro(SystemInfo.deviceUniqueIdentifier, SocialApi.GetNickInvitado(), 1));
			}
			else
			{
				StartCoroutine(WebServices.Refresco(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO), GameConfig.GetValue((int)Tag.GameConfigType.GAME_NICKUSUARIO), false));
			}
		}
		
		while(WebServices.GetCargando()) yield return null;

		// A failed login restarts the whole coroutine, with no limit on retries.
		if(WebServices.GetError() == true)
		{
			StartCoroutine(CargandoDatos());
			Debug.Log("** INI FAIL - REINTENTAMOS");
			yield return false;
			yield break;
		}

		if(GameConfig.IsIntegradoFacebook()==true)
		{
			StartCoroutine(WebServices.ImageFacebookFriends(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
		}
		
		// Only on a mobile data connection does this wait for the Facebook friends image request.
		// On other connections startup goes on without waiting.
		if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
		{
			while(WebServices.GetCargando())
			{
				Debug.Log("Esperando a WEBSERVICE 2");
				menuStart.textoLoading = Language.Get("Loading_3");
				yield return null;
			}
		}
		
		// Waits for NetworkManager.instance to exist before calling Conectar on it.
		while(NetworkManager.instance == null)
		{
			yield return null;
		}
		{
			StartCoroutine(NetworkManager.instance.Conectar(GameConfig.GetNickUsuario()));
		}
		
  		menuStart.pararTextoLoading = true;
		menuStart.Ini2();
		
		// Later Start calls take the direct-menu branch. Clearing the first-launch flag skips the
		// country lookup next time unless the XML is recreated.
		inicializado = true;
		GameConfig.SetPrimeraVez(0);
		
		EtcHerramientas.LaunchRated();
		#endregion
	}
  }
  
  	void OnApplicationPause(bool _bool) 
	{
  	}
}
