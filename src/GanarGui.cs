/*
 * Fills the end-of-match results screen and runs its share actions. Other code sets the static
 * tuPosicionFinal, empate, testMode and retoMode, then calls Inicializacion, which sets the
 * header, the coin count-up, the experience bar tween, the time record and the button layout and,
 * outside training, starts the trophy reveal. ShareFacebook and the ShareTwiter coroutine open a
 * Facebook dialog or a Twitter web intent. The completion handlers, hooked in OnEnable and removed
 * in OnDisable, report the share through WebServices.ReportVarios while
 * GameConfig.shareFaceTwitterToday is false, then set it.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class GanarGui : MonoBehaviour {

	public GameObject botonTwitter;
	public GameObject botonFacebook;

	public Color colorRecordTexto;
	public GameObject estela;
	/// <summary>
	/// Trophy objects: ActivarCopa uses the final position minus one, clamped at zero, or index 4
	/// in challenge mode.
	/// </summary>
	public GameObject[] copa;
	

	public UILabel textCabecera;
	public UILabel textRanking;

	public UILabel textMonedas;

	public UILabel textLevel;
	public UISprite levelVerde;

	public UILabel textPayShare;
	public UISprite icoConPayShare;
	
	public GameObject botonMenu;
	public GameObject botonResume;
	public GameObject botonRepetir;
	
	private string screenshotFilename;
	private string screenshotFilepath;

	/// <summary>
	/// Final placing; 0 and 1 both show as first, 2 to 4 show their own number.
	/// </summary>
	public static int tuPosicionFinal = 0;
	
	public static bool empate;
	public static bool testMode;
	/// <summary>
	/// Any value above 0 switches to the challenge layout; only 2 adds challenge coins and
	/// experience.
	/// </summary>
	public static int retoMode;

	public UILabel tiempoActual;
	public UILabel tiempoRecord;

	public bool pulsadoSocial;

	/// <summary>
	/// Comma-separated tag list, URL-escaped into the tweet intent's hashtags parameter.
	/// </summary>
	string tagsTwitter = "KingOfParty,Zaltanix";

	/// <summary>
	/// rank is shown as the ranking text and passed to the reward formulas; tiempo and the stored
	/// record must parse as whole seconds, or int.Parse throws.
	/// </summary>
	public void Inicializacion(string rank, int monExtra, string lev, float sizeLevel, bool mostrarResume, bool sharePayed, string tiempo) {
		pulsadoSocial = false;

		if (rank == null) {
			textRanking.transform.parent.gameObject.SetActive(false);
		}

		string monedasCompletar = "+";

		int experienciaReto = 0;
		int monedaReto = 0;
		// Challenge bonus: with retoAbierto 5, aux is 10-5+2 = 7, experience is 100/7 = 14 by
		// integer division plus 10*3, giving 44, and coins come from RETO_ESCENARIO_RECOMPENSA[3].
		// From retoAbierto 11 on, aux is clamped to 1. retoAbierto must be at least 2 to index the
		// table.
		if (retoMode == 2) {
			int aux = 10 - GameConfig.retoAbierto +2;
			if (aux < 1) { aux = 1; }
			experienciaReto = (100/aux) + 10*(GameConfig.retoAbierto -2);
			monedaReto = GameConfig.RETO_ESCENARIO_RECOMPENSA[(GameConfig.retoAbierto-2)];
		}

		// Positions 0 and 1 both give a first-place header; a value outside 0 to 4 leaves the
		// header unchanged.
		switch (tuPosicionFinal) {
		case 0:
			if (!empate) {
				textCabecera.text = Language.Get("WINNER_POS")+" 1";
			} else {
				textCabecera.text = Language.Get("DRAW_POS")+" 1";
			}
			monedasCompletar += string.Empty+(BalanceoJuego.RecompensaMonetaria(rank, tuPosicionFinal) + monExtra + monedaReto);
			break;
		case 1:
			if (!empate) {
				textCabecera.text = Language.Get("WINNER_POS")+" 1";
			} else {
				textCabecera.text = Language.Get("DRAW_POS")+" 1";
			}
			monedasCompletar += string.Empty+(BalanceoJuego.RecompensaMonetaria(rank, tuPosicionFinal) + monExtra + monedaReto);
			break;
		case 2:
			if (!empate) {
				textCabecera.text = Language.Get("LOOSER_POS")+" "+tuPosicionFinal;
			} else {
				textCabecera.text = Language.Get("DRAW_POS")+" "+tuPosicionFinal;
			}
			monedasCompletar += string.Empty+(BalanceoJuego.RecompensaMonetaria(rank, tuPosicionFinal) + monExtra + monedaReto);
			break;
		case 3:
			if (!empate) {
				textCabecera.text = Language.Get("LOOSER_POS")+" "+tuPosicionFinal;
			} else {
				textCabecera.text = Language.Get("DRAW_POS")+" "+tuPosicionFinal;
			}
			monedasCompletar += string.Empty+(BalanceoJuego.RecompensaMonetaria(rank, tuPosicionFinal) + monExtra + monedaReto);
			break;
		case 4:
			if (!empate) {
				textCabecera.text = Language.Get("LOOSER_POS")+" "+tuPosicionFinal;
			} else {
				textCabecera.text = Language.Get("DRAW_POS")+" "+tuPosicionFinal;
			}
			monedasCompletar += string.Empty+(BalanceoJuego.RecompensaMonetaria(rank, tuPosicionFinal) + monExtra + monedaReto);
			break;
		}

		textRanking.text = rank;
		textMonedas.text = "0";

		// A lev that differs from the stored level means a level-up, so the old level shows for
		// three seconds first.
		if (lev == GameConfig.GetLevel()+string.Empty) {
			textLevel.text = lev;
		} else {
			StartCoroutine(PonerSubirNivelTrasBarraExp(lev));
		}

		// Both ends are fractions of the way to the next level, before and after adding this
		// match's experience; the end is clamped to 1, so a level-up fills the bar.
		float calculBarraMin = BalanceoJuego.PorcentajeExpSiguienteNivel(GameConfig.GetLevel(), 
		                                                                   GameConfig.GetExperiencia());

		float calculBarraMax = BalanceoJuego.PorcentajeExpSiguienteNivel(GameConfig.GetLevel(), 
				 GameConfig.GetExperiencia() + BalanceoJuego.RecompensaExperiencia(rank, tuPosicionFinal) +experienciaReto);
		if(calculBarraMax > 1) {calculBarraMax = 1;}

		// Repeat is hidden for a non-zero game type or a ranked game; the challenge branch below
		// shows it again.
		if ((int)NetworkManager.customGameProperties["Tipo"] != 0 || GamePlayGui.instance.isRankedGame) { botonRepetir.SetActive(false); }

		// This replaces the null-rank hide above, so the ranking panel is visible exactly for
		// ranked games.
		textRanking.transform.parent.gameObject.SetActive(GamePlayGui.instance.isRankedGame);
		if (testMode) { calculBarraMax = calculBarraMin; }

		tiempoActual.gameObject.transform.parent.gameObject.SetActive(true);

		// Times are whole seconds, with -1 meaning no stored record; 125 formats as 02:05.
		int recordAux = int.Parse(GameConfig.GetRecord((int)NetworkManager.customGameProperties["Map"]));
		int tiempoAux = int.Parse(tiempo);

		tiempoRecord.gameObject.SetActive(true);
		tiempoActual.gameObject.SetActive(true);

		if (recordAux != -1) {
			tiempoRecord.text = Language.Get("BEST_TIME")+" "+string.Format("{0:00}:{1:00}", recordAux/60, recordAux%60);
		} else {
			tiempoRecord.text = Language.Get("FIRST_TIME");
		}

		// Only a stored record above this time keeps the plain display; an equal or higher time,
		// or no record, shows NEW_RECORD and is saved. Example: record 100 with time 90 stays
		// plain, time 100 is a new record.
		if (recordAux > tiempoAux && recordAux != -1) {
			tiempoActual.text = Language.Get("TIME")+" "+string.Format("{0:00}:{1:00}", tiempoAux/60, tiempoAux%60);
		} else {
			if (testMode) {
				tiempoActual.text = Language.Get("NEW_RECORD")+" "+Language.Get("TIME")+" "+string.Format("{0:00}:{1:00}", tiempoAux/60, tiempoAux%60);
			} else {
				tiempoActual.text = Language.Get("NEW_RECORD")+" "+string.Format("{0:00}:{1:00}", tiempoAux/60, tiempoAux%60);
			}
			tiempoActual.color = colorRecordTexto;
			GameConfig.SetRecord((int)NetworkManager.customGameProperties["Map"], tiempoAux);
		}

		// Training hides sharing and retitles the header; otherwise the time labels get fixed
		// positions and scale.
		if (testMode) {
			botonFacebook.SetActive(false);
			botonTwitter.SetActive(false);
			textCabecera.text = Language.Get("TRAINING");
		} else {
			tiempoActual.transform.localPosition = new Vector3(-260, 110, 0);
			tiempoRecord.transform.localPosition = new Vector3(-260,  65, 0);
			tiempoActual.transform.localScale = new Vector3(45, 45, 1);
			tiempoRecord.transform.localScale = new Vector3(45, 45, 1);
		}

		// 163.5 is the full bar width: a fraction of 0.4 gives 65.4, and TweenScale grows the bar
		// from the min width to the max width.
		levelVerde.transform.localScale = new Vector3(calculBarraMin*163.5f, 17.8f, 1);
		levelVerde.GetComponent<TweenScale>().from = new Vector3(calculBarraMin*163.5f, 17.8f, 1);
		levelVerde.GetComponent<TweenScale>().to = new Vector3(calculBarraMax*163.5f, 17.8f, 1);
		
		// Coins count up from 0 after two seconds, one per 0.015 s, so 100 coins take about 1.5 s
		// more; training counts only monExtra.
		if (!testMode) {
			StartCoroutine(ContadorTexto(2f, 0.015f, "+", 0, BalanceoJuego.RecompensaMonetaria(rank, tuPosicionFinal) + monExtra + monedaReto, textMonedas));
		} else {
			StartCoroutine(ContadorTexto(2f, 0.015f, "+", 0, monExtra, textMonedas));
		}

		if (mostrarResume) { botonResume.SetActive(true);
		} else { botonResume.SetActive(false); }

		// The paid-share hint shows only until a share has been rewarded.
		if (GameConfig.shareFaceTwitterToday) {
			textPayShare.gameObject.SetActive(false);
			icoConPayShare.gameObject.SetActive(false);
		} else {
			textPayShare.gameObject.SetActive(true);
			icoConPayShare.gameObject.SetActive(true);
		}

		// Challenge layout: repeat shows, the header reads win or fail, resume hides, and the menu
		// and repeat buttons tween to new positions; at RetoNum 40 with a win, repeat hides.
		if(retoMode > 0)
		{
			botonRepetir.SetActive(true);

			if(GamePlayGui.instance.retoGanado) 
			{
				textCabecera.text = Language.Get("RETO_WIN");
			}
			else
			{
				textCabecera.text = Language.Get("RETO_FAIL");
			}
			
			if((int)NetworkManager.customGameProperties["RetoNum"] == 40 && GamePlayGui.instance.retoGanado)
			{
				botonRepetir.SetActive(false);
			}

			botonResume.SetActive(false);

			botonMenu.GetComponent<TweenPosition>().from = new Vector3(-125f, -600f, 1f);
			botonMenu.GetComponent<TweenPosition>().to = new Vector3(-125f, -250f, 1f);

			botonRepetir.GetComponent<TweenPosition>().from = new Vector3(100f, -600f, 1f);
			botonRepetir.GetComponent<TweenPosition>().to = new Vector3(100f, -250f, 1f);

			Debug.Log(GamePlayGui.instance.retoGanado+" *** "+botonRepetir.transform.GetChild(1).gameObject.GetComponent<LanguageTagLabel>().tag);
			// On a win the repeat button's second child reads NEXT, with its LanguageTagLabel
			// disabled first.
			if(GamePlayGui.instance.retoGanado)
			{
				Debug.Log(" *** "+botonRepetir.transform.GetChild(1).gameObject.GetComponent<LanguageTagLabel>().tag);
				botonRepetir.transform.GetChild(1).gameObject.GetComponent<LanguageTagLabel>().enabled = false;
				botonRepetir.transform.GetChild(1).gameObject.GetComponent<UILabel>().text = Language.Get("NEXT");
			}

			estela.transform.localPosition = new Vector3(0f,150f,estela.transform.localPosition.z);
		}
		
		if (!testMode) {
			StartCoroutine(ActivarCopa());
		}
	}

	/// <summary>
	/// Shows the old level for three seconds, then the new one, and sets the green bar's width to
	/// zero.
	/// </summary>
	private IEnumerator PonerSubirNivelTrasBarraExp(string levelUp) {
		textLevel.text = GameConfig.GetLevel()+string.Empty;
		yield return new WaitForSeconds(3f);
		textLevel.text = levelUp;

		//Seteo la barra a 0 porque subistes de nivel
		levelVerde.transform.localScale = new Vector3(0,17.8f,1);
	}

	/// <summary>
	/// Placings 0 and 1 both use copa[0]. In challenge mode copa[4] shows child 0 on a win or child
	/// 1 on a loss, and child 2's label gets RetoNum. The trail appears 0.15 s after the cup.
	/// </summary>
	private IEnumerator ActivarCopa() {
		yield return new WaitForSeconds(0.5f);
		int cop = tuPosicionFinal - 1;
		if(cop < 0) {cop = 0;}		

		if(retoMode > 0)	
		{
			cop = 4;

			copa[cop].SetActive(true);

			if(GamePlayGui.instance.retoGanado)
			{
				copa[cop].transform.GetChild(0).gameObject.SetActive(true);
			}
			else
			{
				copa[cop].transform.GetChild(1).gameObject.SetActive(true);
			}

			copa[cop].transform.GetChild(2).gameObject.GetComponentInChildren<UILabel>().text = ((int)NetworkManager.customGameProperties["RetoNum"])+string.Empty;
		}

		copa[cop].SetActive(true);
		yield return new WaitForSeconds(0.15f);
		estela.SetActive(true);
	}

	/// <summary>
	/// Hides the paid-share hint and the button's first child, then opens the stream.publish
	/// dialog; the reward comes later through DialogCompleted.
	/// </summary>
	public void ShareFacebook ()
	{
		textPayShare.gameObject.SetActive(false);
		icoConPayShare.gameObject.SetActive(false);
		
		botonFacebook.transform.GetChild(0).gameObject.SetActive(false);

		var parameters = new Dictionary<string, string>  {
			{ "link", "http://www.game.example/kingofparty.php" },
			{ "name", "King of Party" },
			{ "picture", "http://www.game.example/wp-content/uploads/2013/09/social_party_icon_75.png" },
			{ "caption", Language.Get("WELCOME_KOP_2")+string.Empty+Language.Get("EXTRA_4") }
		};
		FacebookCombo.showDialog("stream.publish", parameters);

		Debug.Log("ENVIAR SHARE FACEBOOK");
		pulsadoSocial = true;
	}

	/// <summary>
	/// Must run as a coroutine. It hides the Twitter button, captures a screenshot named after the
	/// minigame, and waits 1.4 s, plus 0.2 s more if the file is not yet in persistentDataPath. It
	/// then opens a tweet intent whose escaped text shows placing 0 as 1.
	/// </summary>
	public IEnumerator ShareTwiter() {
		GameObject.Find("BotonTwiter").SetActive(false);
		textPayShare.gameObject.SetActive(false);
		icoConPayShare.gameObject.SetActive(false);

		screenshotFilename = "KingOfParty_" + GamePlayGui.instance.nombreMinijuego + ".png";
		screenshotFilepath = Application.persistentDataPath + "/" + screenshotFilename;
		Application.CaptureScreenshot (screenshotFilename);

		yield return new WaitForSeconds (1.4f);

		if (!File.Exists (screenshotFilepath)) {
			yield return new WaitForSeconds (0.2f);
		}

		string texto = "Playing #KingOfParty !!! My position in mini-game #"+GamePlayGui.instance.nombreMinijuego+" is "+
		(!testMode ? string.Empty+(tuPosicionFinal==0?1:tuPosicionFinal) +"?? " :(tuPosicionFinal==0?1:tuPosicionFinal) +"?? ");
		string textoFinal = "http://twitter.com/intent/tweet?text="+WWW.EscapeURL(texto)+"&url="+WWW.EscapeURL("http://www.game.example/kingofparty.php")
						+ "&hashtags="+WWW.EscapeURL(tagsTwitter);
		Application.OpenURL(textoFinal);

		Debug.Log("ENVIAR SHARE TWITER");
		pulsadoSocial = true;
	}

	/// <summary>
	/// Logs the error, or the result object when error is null.
	/// </summary>
	private void completionHandler( string error, object result )
	{
		if( error != null )
		{
			Debug.LogError( error );
		}
		else
		{
			Utils.logObject( result );
		}

		Debug.Log("ENTRA A COMPLETITION HANDLER TRAS COMPARTIR "+error);
	}


	/// <summary>
	/// Adds one per wait until the value reaches max; with max equal to min the label is never
	/// written.
	/// </summary>
	private IEnumerator ContadorTexto(float retraso, float velocidad, string prefijo, int min, int max, UILabel label) {
		yield return new WaitForSeconds(retraso);

		int aux = min;
		while(aux != max){
			yield return new WaitForSeconds(velocidad);
			aux ++;
			label.text = prefijo + aux;
		}
	}

	/// <summary>
	/// Calls ReportVarios with 2 and the user id only while the share flag is false, then sets it,
	/// so repeated completions are not reported again.
	/// </summary>
	private void tweetSheetCompletedEvent( bool didSucceed )
	{
		Debug.Log( "tweetSheetCompletedEvent didSucceed: " + didSucceed );

		if (!GameConfig.shareFaceTwitterToday) {
		StartCoroutine(WebServices.ReportVarios(2, GameConfig.GetIdUsuario(), string.Empty));
		GameConfig.shareFaceTwitterToday = true;
		}
	}

	/// <summary>
	/// Same one-time report as the Twitter handler, for a finished Facebook dialog.
	/// </summary>
	void DialogCompleted(string error) {
		Debug.Log("DialogCompleted");
		if (!GameConfig.shareFaceTwitterToday) {
			StartCoroutine(WebServices.ReportVarios(2, GameConfig.GetIdUsuario(), string.Empty));
			GameConfig.shareFaceTwitterToday = true;
		}
	}

	/// <summary>
	/// Handlers are hooked only while the component is enabled; OnDisable removes the same pair, so
	/// a disabled screen gets no events and re-enabling does not double the subscriptions.
	/// </summary>
	void OnEnable()
	{
		//Twitter
		TwitterManager.tweetSheetCompletedEvent += tweetSheetCompletedEvent;
		//Facebook
		FacebookManager.dialogCompletedWithUrlEvent += DialogCompleted;
	}


	void OnDisable()
	{
		//Twitter
		TwitterManager.tweetSheetCompletedEvent -= tweetSheetCompletedEvent;
		//Facebook
		FacebookManager.dialogCompletedWithUrlEvent -= DialogCompleted;
	}
}
