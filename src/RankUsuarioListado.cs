/*
 * Fills one ranking row with position, name and score.
 */
using UnityEngine;

public class RankUsuarioListado : MonoBehaviour {

	public UILabel labelNombre;
	public UILabel labelPosicion;
	public UILabel labelScore;

	public UISprite corona;

	public UISprite cuadro;

	public string[] cuadros;


	public void Iniciar(string posicion, string nombre, string score){
		labelNombre.text = nombre;
		labelPosicion.text = posicion;
		labelScore.text = score;

		// These are exact string comparisons, so "01" does not match. Rows below third keep the
		// frame sprite already set.
		if(posicion == "1"){
			cuadro.spriteName = "posicion_ranking_1";
		}
		else if(posicion == "2"){
			cuadro.spriteName = "posicion_ranking_2";
		}
		else if(posicion == "3"){
			cuadro.spriteName = "posicion_ranking_3";
		}

		// Only the name label switches to the Asian font.
		if(Language.CurrentLanguage() == LanguageCode.JA || Language.CurrentLanguage() == LanguageCode.ZH) {
			labelNombre.font = Inicializacion.fuenteAsiatica.GetComponent<UIFont>();
		}
	}

}
