/*
 * Runs the in-match overlay of a networked minigame: status messages, the countdown, the match
 * clock, the end-of-match result flow, repeats and purchases. Other scripts reach it through the
 * static instance, start its coroutines (StartGame, HasGanado, Desconectado) and call its button
 * handlers. Shared flags order the flow: iniciada and finalizada gate the clock, and pararTodo and
 * mostradoMenuGanar stop the result flow from running twice. RepetirDelayed polls
 * respuestaCompraMiniJuegos until a purchase coroutine or a decline handler sets it. Each purchase
 * chains coroutines: it waits for the store, then for the in-app result, then for each server
 * call, and retries on server error before crediting diamonds or lives.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GamePlayGui : MonoBehaviour
{
		public TweenAlpha consejoAlpha;
		public GameObject botonSalir;
        public string nombreMinijuego = "Skate Runner";
		
		public GameObject contenedorBotonesGanar;

        public AudioClip themeAudio;
		public AudioClip themeIni;
        public AudioClip themeGanar;
        public AudioClip themePerder;
		public AudioClip themePerderMedio;
        public AudioClip secuencia321;
		public AudioClip audioLoop;
		/// <summary>
		/// Only PararTodaLaGui sets this. Once it is true, MostrarBotonMenuInicio and HasGanado do
		/// nothing more.
		/// </summary>
		private bool pararTodo;
        public Animation cuentaAtrasAnimacion;
		public UIRoot uiRoot;
		public UILabel ping;
		public UILabel time;
		public UILabel mensaje;
		public TweenAlpha degraMensaje;
		public UILabel[] nicksLabels;
		public GameObject botonMenuInicio;
        public GameObject msgDC;
		public GameObject degradadoStart;
		
		/// <summary>
		/// Awake assigns this, so the most recently awakened overlay is the one other scripts
		/// reach.
		/// </summary>
		public static GamePlayGui instance;

		public GameObject menuGanar;
		public GanarGui ganarGui;
		public GameObject botonMenuTrasResume;
		public int numMiniJuego;

		public bool tutorialActivado;

		public bool mostradoMenuGanar;
		
		public bool iniciada;
		public bool finalizada;
		public bool cuentraAtrasActivada;
		/// <summary>
		/// Time.time at the moment the clock started. CorregirTiempoIniPorPausa pushes it forward
		/// after pauses.
		/// </summary>
		public float tiempoInicio;
		/// <summary>
		/// When this is positive and GanarGui.retoMode is above 0, Update shows a countdown from
		/// this many seconds.
		/// </summary>
		public int tiempoCounter;
		
		public GameObject mensajeConfirmar;
		
		public bool isRankedGame;
		
		public GameObject fuenteAsiatica;
		
		public GameObject compraMiniJuegos;
		public UILabel labelPrecioDiamantes;
		public UISprite iconoDiamantes;
    public GameObject zonaOcultarLoadingMiniJuegos;
		public GameObject loadingCompraMiniJuegos;
		private bool repitiendoGame;
		/// <summary>
		/// -1 means no answer yet. RepetirDelayed waits while it stays -1. A decline sets it to 0,
		/// and a finished or cancelled purchase sets it to 1. Only Awake sets it back to -1.
		/// </summary>
		private int respuestaCompraMiniJuegos = -1;
		/// <summary>
		/// Set when the lives pop-up opens and cleared by NoComprarVidas. While it is true,
		/// RepetirDelayed shows no mini-games offer and RepetirPartidaBoton does not reopen the
		/// pop-up.
		/// </summary>
		private bool retoRepetirAccionado = false;
    public GameObject comprarVidasPopUp;
		
		public bool retoGanado = false;
		public GameObject botonVotaEmpezar;
		
		private Vector3 posLabel;
		
		// Use this for initialization
		void Awake(){
			instance = this;
			mostradoMenuGanar = false;
			respuestaCompraMiniJuegos = -1;
			retoRepetirAccionado = false;
			repitiendoGame = false;
			retoGanado = false;
			// The game is ranked only when the room properties hold a "Ranked" key whose boxed int
			// value is 1.
			isRankedGame = NetworkManager.customGameProperties.Contains("Ranked") && (int)NetworkManager.customGameProperties["Ranked"] == 1 ? true : false;
			
			// Resources.FindObjectsOfTypeAll also returns inactive labels and loaded assets, so
			// labels not yet shown get the swapped font too.
			if(Language.CurrentLanguage() == LanguageCode.JA || Language.CurrentLanguage() == LanguageCode.ZH){ //cargamos la fuente asiatica
				fuenteAsiatica = (GameObject) Instantiate( Resources.Load("Fuentes/idiomas") );	
				
				UILabel[] labels = (UILabel[])Resources.FindObjectsOfTypeAll(typeof(UILabel));
				
				for(int i = 0; i < labels.Length; i++){
                    // Labels with no parent are always converted. Labels under the listed parents,
                    // or with one of the two listed names, keep their font and layout.
                    if (labels[i].transform.parent == null ||
                        (!labels[i].transform.parent.gameObject.name.Equals("BotonGameAmigo")
                            && !labels[i].transform.parent.gameObject.name.Equals("BotonAmigo")
                            && !labels[i].transform.parent.gameObject.name.Equals("RankedUsuario")
                            && !labels[i].transform.parent.gameObject.name.Equals("RefPosCabeza")
                            && !labels[i].transform.parent.gameObject.name.Equals("ItemTiendaGUI")
                            && !labels[i].transform.parent.gameObject.name.Equals("BotonLogro")
                            && !labels[i].gameObject.name.Equals("PrecioText")
                            && !labels[i].gameObject.name.Equals("EstrellaNivelTextTienda"))){
						// Each converted label moves to z -1, gets the loaded font and gets a
						// 2-unit shadow.
						labels[i].transform.localPosition = new Vector3(labels[i].transform.localPosition.x, labels[i].transform.localPosition.y, -1);
						labels[i].font = fuenteAsiatica.GetComponent<UIFont>();
						labels[i].effectStyle = UILabel.Effect.Shadow;
						labels[i].effectDistance = new Vector2(2,2);
						
						// Large labels shrink by 7 on x and y, so a scale of 60 becomes 53. The z
						// scale is kept.
						if(labels[i].transform.localScale.x > 50){
							labels[i].transform.localScale = new Vector3(labels[i].transform.localScale.x - 7, labels[i].transform.localScale.y - 7, labels[i].transform.localScale.z);
						}
					}
				}
			}
		}

        /// <summary>
        /// Waits one frame so the text set in Start is in place. It then places the exit button
        /// left of the time label: label x, minus the printed width times the label's x scale,
        /// minus a 6-unit gap, minus half the button's x scale. For example, x 400, width 120 and
        /// button scale 40 give 254.
        /// </summary>
        private IEnumerator ReajustarPause() { //Para que no se salga de la pantalla
            yield return 0;
            Vector2 time_medida = time.font.CalculatePrintedSize(time.text,false,UIFont.SymbolStyle.None)*time.transform.localScale.x;
            botonSalir.transform.localPosition = new Vector3((time.gameObject.transform.localPosition.x - time_medida.x) - 6 - (botonSalir.transform.localScale.x / 2),botonSalir.transform.localPosition.y,botonSalir.transform.localPosition.z);
        }
		
		// Use this for initialization
		void Start ()
		{
            GanarGui.empate = false;
			// The button offset is measured on this placeholder text, so a longer localized word
			// moves the button further left.
			time.text = Language.Get("TIME")+" 00:00";
            StartCoroutine(ReajustarPause());
		}
		
		// Update is called once per frame
		void Update ()
		{
			ping.text = "Ping :" + PhotonNetwork.GetPing() +"  ";
			// The clock updates only after StartGame has set iniciada, before HasGanado sets
			// finalizada, and while not paused.
			if(iniciada && !finalizada && !pausar){
				// In countdown mode with tiempoCounter 90 and 25 seconds elapsed, timeF is 65 and
				// the label shows 01:05. Otherwise timeF is the seconds elapsed since
				// tiempoInicio.
				if(GanarGui.retoMode > 0 && tiempoCounter > 0){
					timeF = tiempoCounter-(int)(Time.time-tiempoInicio);
				}else{
					timeF = (int)(Time.time-tiempoInicio);
				}
				// timeF also goes to the win menu in HasGanado. Because finalizada stops these
				// updates, it holds the last value shown.
				time.text = Language.Get("TIME")+" "+string.Format("{0:00}:{1:00}", timeF / 60, timeF % 60);
			}
			
			// Escape toggles the exit confirmation panel open or closed.
			if(Input.GetKeyDown(KeyCode.Escape)){
				if(mensajeConfirmar.activeSelf){
					mensajeConfirmar.SetActive(false);
				}else{
					mensajeConfirmar.SetActive(true);
				}	
			}
		}

        public void MostrarMensajeConfirmar() {
            mensajeConfirmar.SetActive(true);
        }

        public void OcultarMensajeConfirmar() {
            mensajeConfirmar.SetActive(false);
        }
		
		/// <summary>
		/// Leaves the Photon room if one is joined, then loads scene 0 right away.
		/// </summary>
		public void SalirMenuPrincipal(){
			if (PhotonNetwork.room != null){
                PhotonNetwork.LeaveRoom();
			}
			Application.LoadLevel(0);
		     	
		}
		
		/// <summary>
		/// Both fade methods reuse one TweenAlpha and reset from and to before playing forward, so
		/// the latest call decides the direction.
		/// </summary>
		public void OcultarMensaje(){
			degraMensaje.from = 1;
			degraMensaje.to = 0;
			degraMensaje.Play(true);
		}

		/// <summary>
		/// With invertir true, InvertirMostrar fades the message out again after 3 seconds.
		/// </summary>
		public void MostrarMensaje(bool invertir){
			degraMensaje.from = 0;
			degraMensaje.to = 1;
			degraMensaje.Play(true);
			
			if(invertir){
				StartCoroutine(InvertirMostrar(true));
			}
		}
		
		public void TextoMensajeCentral(string msg){
			mensaje.text = msg;
			MostrarMensaje(false);
		}
		
		/// <summary>
		/// After 3 seconds, true hides the message and false shows it again.
		/// </summary>
		IEnumerator InvertirMostrar(bool mostrar){
			yield return new WaitForSeconds(3);
				if(mostrar){
					OcultarMensaje();
				}else{
					MostrarMensaje(false);
				}
		}

        /// <summary>
        /// Needs a joined room. With maxPlayers 4 and 3 players in the room it shows the waiting
        /// text followed by "(1)". It shows the starting text only when the room is exactly full.
        /// </summary>
        public void PreStartGame(int maxPlayers)
        {
			if(maxPlayers - PhotonNetwork.room.playerCount == 0){
				TextoMensajeCentral(Language.Get("STARTING_GAME"));
			}else{
				TextoMensajeCentral(Language.Get("WAITING_OPPONENTS")+" ("+(maxPlayers - PhotonNetwork.room.playerCount) + ")");
			}
            MostrarMensaje(false);
        }

        /// <summary>
        /// Shows the main-menu button after 12 seconds, unless the GUI was stopped or the countdown
        /// began in the meantime.
        /// </summary>
        public IEnumerator MostrarBotonMenuInicio() {
            yield return new WaitForSeconds(12);
            if (!pararTodo && !cuentraAtrasActivada) {
                botonMenuInicio.SetActive(true);
            }
        }
		
		public IEnumerator StartGame(){
			// Set before the first wait so a pending MostrarBotonMenuInicio sees it and keeps the
			// menu button hidden.
			cuentraAtrasActivada = true;
			yield return new WaitForSeconds(0.1f);

			AudioManager.instance.PlayOneShot(secuencia321);

            botonMenuInicio.SetActive(false);
			AudioManager.instance.PlayDown(1,1f,false);

            cuentaAtrasAnimacion.Play();

			// The tip is shown only outside the tutorial. It is faded out 4 seconds later either
			// way.
			if(!tutorialActivado){
					consejoAlpha.gameObject.SetActive(true);
			}
			
			yield return new WaitForSeconds(4f);
            consejoAlpha.Play(false);
			
			// If the countdown object is gone, the player is sent back to scene 0.
			if (cuentaAtrasAnimacion == null) {
				Application.LoadLevel(0);
			}
			Destroy(cuentaAtrasAnimacion.gameObject);

			// The theme loop starts, and the clock starts 0.1 seconds later, about 4.2 seconds
			// after StartGame began.
			AudioManager.instance.PlayUpComparerLoop(2, true, themeAudio, 1f);
			yield return new WaitForSeconds(0.1f);
			// iniciada and tiempoInicio are set together so the clock starts at 00:00.
			iniciada = true;
			tiempoInicio = Time.time;
			degradadoStart.SetActive(false);
			degraMensaje.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Runs its body once per match. It returns at once if the GUI was stopped or the results
		/// were already shown. finalizada freezes the clock at once. After about 2.7 seconds it
		/// plays the win theme, the mid-place theme for positions 2 or 3, or the loss theme,
		/// without looping. LoopFinalPartida switches to the loop track 5 seconds later.
		/// </summary>
		public IEnumerator HasGanado(bool ganado, bool masVivos, int bonusExtra, bool retoGameGanado){
			int retoAmpliarBD = 0;
			if(!pararTodo && !mostradoMenuGanar){
				retoGanado = retoGameGanado;
				finalizada = true;
				yield return new WaitForSeconds(.5f);
				
				yield return new WaitForSeconds(2.1f);
				AudioManager.instance.PlayDown(0.1f, false);
				yield return new WaitForSeconds(0.1f);

				AudioManager.instance.PlayUpDown(ganado?(themeGanar):GanarGui.tuPosicionFinal == 2 || GanarGui.tuPosicionFinal == 3?themePerderMedio:themePerder,1f);
				AudioManager.instance.SetLoop(2, false);
				
				StartCoroutine(LoopFinalPartida());
					
				if(!pararTodo){
					yield return 0;
					
					// Results are reported only while connected and in a room. The win menu below
					// is shown in either case.
					if(PhotonNetwork.connected && PhotonNetwork.room != null && !mostradoMenuGanar){
	
							// In ranked games position 0 is reported as "1". The local ranking
							// string is parsed and raised by 20, 15, 5 or 0 for positions 1 to 4.
							if(isRankedGame){
							botonMenuTrasResume.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
							//--ENVIAMOS SERVIDOR EL NUMERO DEL JUGADOR PARA NUEVA RANKED
							StartCoroutine(WebServices.ReportGameRanking(3, NetworkManager.uniqueRoomId, Application.loadedLevel+"", GanarGui.tuPosicionFinal == 0?"1":GanarGui.tuPosicionFinal+"", bonusExtra, GameConfig.GetIdUsuario()));
							
								switch(GanarGui.tuPosicionFinal == 0?1:GanarGui.tuPosicionFinal){ //SI POR SI ACASO
									case 1 : GameConfig.SetRanking(int.Parse(GameConfig.GetRanking())+20);
											break;
									case 2 : GameConfig.SetRanking(int.Parse(GameConfig.GetRanking())+15);
											break;
									case 3 : GameConfig.SetRanking(int.Parse(GameConfig.GetRanking())+5);
											break;
									case 4 : GameConfig.SetRanking(int.Parse(GameConfig.GetRanking()));
											break;
								}
						}else{
							if(retoGanado){
								// A won challenge raises retoAbierto only when it is at or below
								// the current RetoNum. In that case retoAmpliarBD becomes 1 and
								// retoMode becomes 2.
								if(GameConfig.retoAbierto <= (int) NetworkManager.customGameProperties["RetoNum"]){
									GameConfig.retoAbierto++;
									retoAmpliarBD = 1;
									GanarGui.retoMode = 2;
								}
							}else{
								// A lost challenge sends 2 in the report and costs one life. Lives
								// never drop below 0.
								if(GanarGui.retoMode > 0){
									retoAmpliarBD = 2;
									GameConfig.numVidas--;
									if(GameConfig.numVidas < 0){
										GameConfig.numVidas = 0;
									}
								}
							}
							
							// In test mode the map is reported as "-1". Otherwise it is the room's
							// Map property plus 1.
							if(!GanarGui.testMode){
								StartCoroutine(WebServices.ReportGame(NetworkManager.uniqueRoomId, (((int)NetworkManager.customGameProperties["Map"])+1)+"", GanarGui.tuPosicionFinal == 0?"1":GanarGui.tuPosicionFinal+"", bonusExtra, NetworkManager.numJugadorRoom+"", false, GameConfig.GetIdUsuario(), true, retoAmpliarBD));
							}else{
								StartCoroutine(WebServices.ReportGame(NetworkManager.uniqueRoomId, -1+"", GanarGui.tuPosicionFinal == 0?"1":GanarGui.tuPosicionFinal+"", bonusExtra, NetworkManager.numJugadorRoom+"", false, GameConfig.GetIdUsuario(), true, retoAmpliarBD));
							}
						}
					}
				
					// Set before the menu is filled, so later HasGanado calls, Desconectado and
					// PararTodaLaGui all see the results as shown.
					mostradoMenuGanar = true;
				
					// In test mode the level passed is the current one. Otherwise
					// BalanceoJuego.CalculoNivel receives current experience plus the reward for
					// this position, which for ranked games also uses the ranking.
					ganarGui.Inicializacion(isRankedGame?GameConfig.GetRanking():null, bonusExtra, (GanarGui.testMode?GameConfig.GetLevel():BalanceoJuego.CalculoNivel(GameConfig.GetLevel(), (GameConfig.GetExperiencia() + BalanceoJuego.RecompensaExperiencia(isRankedGame?GameConfig.GetRanking():null, GanarGui.tuPosicionFinal))))+"", 12, masVivos, true, timeF+"");
					
					menuGanar.SetActive(true);
					yield return new WaitForSeconds(0.1f);
				}
			}
		}
		
		IEnumerator LoopFinalPartida(){
			yield return new WaitForSeconds(5);
			AudioManager.instance.PlayUpDown(audioLoop, 1f);
			AudioManager.instance.SetLoop(2, true);
		}
		
		/// <summary>
		/// A non-empty nick is shown with its level in parentheses, for example "Player (7)". An
		/// empty nick clears the label.
		/// </summary>
		public void SetNick(string nick, int numjugador, int puntRank, int nivel){
			if(nick != string.Empty){
				nicksLabels[numjugador].text = nick+" ("+nivel+")";
			}else{
				nicksLabels[numjugador].text = nick;
			}

            // Lays out every label left to right from label 0's x, 50 units apart after each
            // printed width. Widths 80 and 100 put label 1 at x0+130 and label 2 at x0+280.
            // nicksLabels needs at least GameConfig.MAX_PLAYERS entries.
            float desplazamientoX = 0;
            float separacionEntreNicks = 50;
            for (int i = 0; i < GameConfig.MAX_PLAYERS;i++)
            {
                Vector3 nickSize = nicksLabels[i].font.CalculatePrintedSize(nicksLabels[i].text, false, UIFont.SymbolStyle.None) * nicksLabels[i].transform.localScale.x;
                if (i != 0){
                    nicksLabels[i].transform.localPosition = new Vector3(nicksLabels[0].transform.localPosition.x+desplazamientoX, nicksLabels[i].transform.localPosition.y, nicksLabels[i].transform.localPosition.z);
                }
                desplazamientoX += nickSize.x + separacionEntreNicks;
            }
		}
		
		/// <summary>
		/// Hides the results and shows the resume-menu button after 1.5 seconds.
		/// </summary>
		public void ContinueViewingGame(){
			menuGanar.SetActive(false);
			StartCoroutine(ActivarBotonMenuTrasResume());
		}
		
		IEnumerator ActivarBotonMenuTrasResume(){
			yield return new WaitForSeconds(1.5f);
			botonMenuTrasResume.SetActive(true);
		}
		
		/// <summary>
		/// Makes ExitToMenu act only once, even if the button is pressed repeatedly.
		/// </summary>
		private bool exiting;
		public void ExitToMenu(){
			if(exiting) return;
			botonMenuTrasResume.SetActive(false);
			exiting = true;
			
			// Enabling the TweenPosition slides the result buttons away before the scene changes.
			if(contenedorBotonesGanar.activeSelf){ //Fuera los botones
				contenedorBotonesGanar.GetComponent<TweenPosition>().enabled = true;
			}
			
			if(PhotonNetwork.room != null && PhotonNetwork.connected){
				PhotonNetwork.LeaveRoom();
			}
			AudioManager.instance.PlayDown(1, true);
			// The scene loads 0.1 seconds later, after the room is left and the audio fade has
			// started.
			StartCoroutine(ConsumarExitToMenu());
		}
		
		IEnumerator ConsumarExitToMenu(){
			yield return new WaitForSeconds(0.1f);
			
			Application.LoadLevel(0);
		}
		
		/// <summary>
		/// Does nothing once results are shown, so a later disconnect leaves the player on the
		/// results screen. Otherwise it shows the disconnect message, fades audio after 2.5
		/// seconds, and leaves the room and loads scene 0 one second after that.
		/// </summary>
		public IEnumerator Desconectado(){
            if (!mostradoMenuGanar) { 
                Debug.Log("/**** APP DESCCO ");
                msgDC.SetActive(true);
                yield return new WaitForSeconds(2.5f);
                AudioManager.instance.PlayDown(1, true);
                yield return new WaitForSeconds(1f);
                if (PhotonNetwork.room != null)
                    PhotonNetwork.LeaveRoom();

                Application.LoadLevel(0);
            }
		}
		
		/// <summary>
		/// Hides every overlay and sets pararTodo. If results were already shown, it offers the
		/// resume-menu button.
		/// </summary>
		public void PararTodaLaGui(){
			menuGanar.SetActive(false);
			pararTodo = true;
			mensaje.gameObject.SetActive(false);
			degraMensaje.gameObject.SetActive(false);
			botonMenuInicio.SetActive(false);
			degradadoStart.SetActive(false);
			
			if(mostradoMenuGanar){
				botonMenuTrasResume.SetActive(true);
			}
		}
		
		public void PartidaPrivada(){
			// A private game is reported with position "1", bonus 0 and player "1" on the selected
			// level.
			StartCoroutine(WebServices.ReportGame(NetworkManager.uniqueRoomId, NetworkManager.SeleccionNivel ()+"", "1", 0, "1", false, GameConfig.GetIdUsuario(), false, 0));
		}
		
		public void RepetirPartidaBoton(){
			// The first repeat of a non-ranked game of Tipo 0 passes straight through. After that,
			// only Tipo 3 continues and every other Tipo returns.
			if(repitiendoGame || isRankedGame || (int)NetworkManager.customGameProperties["Tipo"] != 0){
				if((int)NetworkManager.customGameProperties["Tipo"] == 3){
					// With a lost challenge and no lives, the lives pop-up opens once and the
					// repeat stops here. A won challenge moves the room on to the next RetoNum.
					if(!retoRepetirAccionado && !retoGanado && GameConfig.numVidas == 0){
						comprarVidasPopUp.SetActive(true);
						retoRepetirAccionado = true;
						return;
					}else if(retoGanado){
						NetworkManager.customGameProperties["RetoNum"] = ((int) NetworkManager.customGameProperties["RetoNum"]) + 1;
						NetworkManager.numReto = ((int) NetworkManager.customGameProperties["RetoNum"]);
					}
				}else{
					return;
				}
			}
      
			botonMenuTrasResume.gameObject.SetActive(false);
			// numRepeticiones decides, in RepetirDelayed, when the mini-games offer appears.
			GameConfig.numRepeticiones++;
			repitiendoGame = true;
			StartCoroutine(RepetirDelayed());
		}
		
		IEnumerator RepetirDelayed(){
			// The offer appears on every fifth repeat (5, 10, ...) when the pack is not owned. It
			// waits one frame after activating the panel before formatting the price into the
			// label's placeholder text. A price of 0 is shown as 50.
			if(!retoRepetirAccionado && !TiendaConfig.packMinijuegos1Comprado && GameConfig.numRepeticiones % 5 == 0){
				compraMiniJuegos.SetActive(true);
				yield return 0;
				labelPrecioDiamantes.text = string.Format(labelPrecioDiamantes.text, TiendaConfig.precioDiamantesPackMiniJuegos1 == 0?50:TiendaConfig.precioDiamantesPackMiniJuegos1);
				Vector3 textSize = (Vector3) (labelPrecioDiamantes.font.CalculatePrintedSize(labelPrecioDiamantes.text, false, UIFont.SymbolStyle.None) * labelPrecioDiamantes.transform.localScale.x); 
				// Puts the diamond icon at half the printed price width.
				iconoDiamantes.transform.localPosition = new Vector3(textSize.x / 2, iconoDiamantes.transform.localPosition.y, iconoDiamantes.transform.localPosition.z);
				
				//Esperar respuesta
				while(respuestaCompraMiniJuegos == -1){
					yield return 0;
				}
				compraMiniJuegos.SetActive(false);
			}
			
			// Runs after the offer is answered, or right away when no offer was shown.
			contenedorBotonesGanar.GetComponent<TweenPosition>().enabled = true;
			StartCoroutine(NetworkMiniGamePlay.instance.IniciarRepetirPartida());
		}
		
		public void NoComprarMiniJuegos(){
			respuestaCompraMiniJuegos = 0;
		}
		
		/// <summary>
		/// The shortfall is the pack price minus premium gold. Above 20 requests item 2, and 20 or
		/// less, including none, requests item 1. For example, price 50 with 10 owned gives 40 and
		/// item 2.
		/// </summary>
		public void ComprarMiniJuegos(){
			int diamantesNecesitas = TiendaConfig.precioDiamantesPackMiniJuegos1 - GameConfig.GetGoldPremium();
			int numPackDiamantesNecesitas = 0;
			if(diamantesNecesitas > 20){ //Packa 3
				IAPManager.ComprarItem(2);
				numPackDiamantesNecesitas = 2;
			}else{ //Pack 2
				IAPManager.ComprarItem(1);
				numPackDiamantesNecesitas = 1;
			}
			loadingCompraMiniJuegos.SetActive(true);
      zonaOcultarLoadingMiniJuegos.SetActive(false);
			
			Debug.Log("Comprar minijuegos");
			StartCoroutine(LanzarInApps(numPackDiamantesNecesitas));
		}
		
		public void NoComprarVidas(){
			respuestaCompraMiniJuegos = 0;
			comprarVidasPopUp.gameObject.SetActive(false);
			retoRepetirAccionado = false;
		}

		/// <summary>
		/// If the store is not loaded yet, it waits and requests the item again. It then waits for
		/// the purchase to finish. A cancel answers 1, so RepetirDelayed continues without the
		/// pack.
		/// </summary>
		IEnumerator LanzarInApps(int packDiamantesNecesitas){
		 if(!IAPManager.GetCargados()){
				while(!IAPManager.GetCargados()){
					yield return 0;
				}
				IAPManager.ComprarItem(packDiamantesNecesitas); //Arrancamos posiblemente la compra si aun no estaba arrancada
			}

			while(IAPManager.GetComprando()){
				yield return 0;
			}
			if(!IAPManager.GetResultadoCompra()){ //Cancelada
				respuestaCompraMiniJuegos = 1;
			}else{
				//Loading hasta que pague
				StartCoroutine(LanzarCompra(TiendaConfig.itemPackReferencia.GetPrecio(), packDiamantesNecesitas));
			}
		}
		
		/// <summary>
		/// Waits for any pending web call, then registers the diamond pack "t_n". On error it
		/// restarts the whole coroutine. Afterwards it credits GANANCIA_PACK_DIAMONDS[n-1].
		/// </summary>
		IEnumerator LanzarCompra(int coste, int numPackDiamantes){
		
      if(numPackDiamantes != 0){
        while (WebServices.GetCargando()) {
          yield return 0;
        }
        StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), "t_"+numPackDiamantes));
        while (WebServices.GetCargando()) {
          yield return 0;
        }
        if (WebServices.GetError()) {
          StartCoroutine(LanzarCompra(coste, numPackDiamantes));
          yield break;
        }
        GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[numPackDiamantes - 1]);
      }
      
      //Comprar el miniJueguito
    
			//Loading hasta que pague
			while(WebServices.GetCargando()){
				yield return 0;
			}
			
			// Registers item "1". It runs only after the pack step, so premium gold already
			// includes the bought diamonds when the cost is taken off.
			StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), "1"));
			
			while(WebServices.GetCargando()){
				yield return 0;
			}

			if(WebServices.GetError()){
			 // Retries with pack 0 so the diamond step and its credit are not repeated.
			 StartCoroutine(LanzarCompra(coste, 0));
			 yield break;
			}
			// The pack's cost is subtracted, the pack is marked owned, and the answer 1 releases
			// RepetirDelayed.
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() - coste);
			TiendaConfig.packMinijuegos1Comprado = true;
			respuestaCompraMiniJuegos = 1;
			
			Debug.Log("6 Comprar minijuegos");
		}
		
		/// <summary>
		/// The shortfall is cost minus premium gold. Above 20 requests item 2, 5 or less requests
		/// item 12, and anything else requests item 1. For example, cost 20 with 12 owned gives 8
		/// and item 1. With no shortfall it pays directly and skips the store.
		/// </summary>
		public void CompraVidasMatriz(int numPackVidas, int numDiamantesCoste){
			int diamantesNecesitas = numDiamantesCoste - GameConfig.GetGoldPremium();
			int numPackDiamantesNecesitas = 0;
			if(diamantesNecesitas > 0){
				if(diamantesNecesitas > 20){ //Packa 3
					IAPManager.ComprarItem(2);
					numPackDiamantesNecesitas = 2;
				}else if(diamantesNecesitas <= 5) { //Pack 1
					IAPManager.ComprarItem(12);
					numPackDiamantesNecesitas = 12;
				}else{ //Pack 2
					IAPManager.ComprarItem(1);
					numPackDiamantesNecesitas = 1;
				}
				loadingCompraMiniJuegos.SetActive(true);
				comprarVidasPopUp.SetActive(false);
				
				Debug.Log("Comprar minijuegos");
				StartCoroutine(LanzarInAppsDiamantes(numPackVidas,numDiamantesCoste,numPackDiamantesNecesitas));
			}else{
				StartCoroutine(LanzarCompraDiamantes(numPackVidas,numDiamantesCoste, 0));
			}
		}
		
		IEnumerator LanzarInAppsDiamantes(int numPackVidas, int coste, int packDiamantesNecesitas){
		 if(!IAPManager.GetCargados()){
				while(!IAPManager.GetCargados()){
					yield return 0;
				}
				IAPManager.ComprarItem(packDiamantesNecesitas); //Arrancamos posiblemente la compra si aun no estaba arrancada
			}

			while(IAPManager.GetComprando()){
				yield return 0;
			}
			if(!IAPManager.GetResultadoCompra()){ //Cancelada: fuera el loading, y repetir vuelve a pedir vidas
				loadingCompraMiniJuegos.SetActive(false); NoComprarVidas();
			}else{
				//Loading hasta que pague
				StartCoroutine(LanzarCompraDiamantes(numPackVidas, coste, packDiamantesNecesitas));
			}
		}
		
		/// <summary>
		/// Like LanzarCompra, but it registers "v_n" for lives. Item 12 credits entry 6 of
		/// GANANCIA_PACK_DIAMONDS, and other items credit entry n-1.
		/// </summary>
		IEnumerator LanzarCompraDiamantes(int numPackVidas, int coste, int numPackDiamantes){
      if(numPackDiamantes != 0){
        while (WebServices.GetCargando()) {
          yield return 0;
        }
        StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), "t_"+numPackDiamantes));
        while (WebServices.GetCargando()) {
          yield return 0;
        }
        if (WebServices.GetError()) {
          StartCoroutine(LanzarCompraDiamantes(numPackVidas, coste, numPackDiamantes));
          yield break;
        }
				if(numPackDiamantes == 12){
					GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[6]);
				}else{
        	GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + IAPManager.GANANCIA_PACK_DIAMONDS[numPackDiamantes - 1]);
				}
      }
      
			//Loading hasta que pague
			while(WebServices.GetCargando()){
				yield return 0;
			}
			
			StartCoroutine(WebServices.ShopNoTienda(GameConfig.GetIdUsuario(), "v_"+numPackVidas));
			
			while(WebServices.GetCargando()){
				yield return 0;
			}

			if(WebServices.GetError()){
			 // Retries with pack 0 so the diamond credit is not applied twice.
			 StartCoroutine(LanzarCompraDiamantes(numPackVidas,coste,0));
			 yield break;
			}
			GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() - coste);
			// Packs 1, 2 and 3 add 10, 50 and 120 lives. Any other number adds none.
			GameConfig.numVidas += numPackVidas == 1?10:numPackVidas == 2?50:numPackVidas == 3?120:0;
			respuestaCompraMiniJuegos = 1;
			
			Debug.Log("Comprar Pack de Vidas");
			comprarVidasPopUp.gameObject.SetActive(false);
			loadingCompraMiniJuegos.SetActive(false);
			// Lives are now above zero, so the Tipo 3 check in RepetirPartidaBoton lets the repeat
			// start.
			RepetirPartidaBoton();
		}
		
		/// <summary>
		/// Pack 1 costs 5 diamonds for 10 lives.
		/// </summary>
		public void ComprarPackVidas1(){
			CompraVidasMatriz(1,5);
		}
		
		/// <summary>
		/// Pack 2 costs 20 diamonds for 50 lives.
		/// </summary>
		public void ComprarPackVidas2(){
			CompraVidasMatriz(2,20);
		}
		
		/// <summary>
		/// Pack 3 costs 50 diamonds for 120 lives.
		/// </summary>
		public void ComprarPackVidas3(){
			CompraVidasMatriz(3,50);
		}
		
		/// <summary>
		/// Moves the start time forward by the pause length so elapsed time leaves the pause out. A
		/// start of 10 with a 4-second pause becomes 14.
		/// </summary>
		public void CorregirTiempoIniPorPausa(float time){
			tiempoInicio += time;
		}
		
		private float tiempoInicioPausa;
		/// <summary>
		/// While true, Update stops advancing the clock.
		/// </summary>
		public bool pausar;
		/// <summary>
		/// The last clock value in seconds, counting up or down.
		/// </summary>
		private int timeF;
}
