/*
 * Lets the player set a nickname once and opens external follow pages. Start waits for global
 * initialisation, then locks the nick controls if a change was already made and fills the field
 * with the current nick. A valid submission reports the nick, stores it and applies the same lock.
 */
using UnityEngine;
using System.Collections;

public class MenuSetting : MonoBehaviour {
	public InputText inputNick;
    public UISprite fondoNick;
    public GameObject botonEnviar;
    public UISprite fondoBotonEnviar;


	#region BUTTONS
	
	private void Start(){
		StartCoroutine(Iniciar());
	}

	private IEnumerator Iniciar(){
		// Polls once per frame, so the GameConfig reads below happen only after initialisation has
		// completed.
		while(!Inicializacion.inicializado){
			yield return 0;
		}

        // Same lock as after a submission: colliders off and sprites at half alpha, so neither the
        // field nor the button can be used again.
        if(GameConfig.GetNickCambiado()){
            botonEnviar.collider.enabled = false;
            fondoBotonEnviar.color = new Color(fondoBotonEnviar.color.r, fondoBotonEnviar.color.g, fondoBotonEnviar.color.b, 0.5f);
            fondoNick.transform.parent.gameObject.collider.enabled = false;
            fondoNick.color = new Color(fondoNick.color.r, fondoNick.color.g, fondoNick.color.b, 0.5f);
            inputNick.SetBloqueado(true);
        }

		inputNick.SetText(GameConfig.GetPriorityNick());
	}

	public void ButtonCambioNick(){
        // Invalid input does nothing and leaves the controls enabled for another try.
        if(inputNick.IsValida()){
            botonEnviar.collider.enabled = false;
            fondoBotonEnviar.color = new Color(fondoBotonEnviar.color.r, fondoBotonEnviar.color.g, fondoBotonEnviar.color.b, 0.5f);
            StartCoroutine(WebServices.ReportVarios(3, GameConfig.GetIdUsuario(), inputNick.GetText()));
            GameConfig.SetCustomNick(inputNick.GetText());
            fondoNick.transform.parent.gameObject.collider.enabled = false;
            fondoNick.color = new Color(fondoNick.color.r, fondoNick.color.g, fondoNick.color.b, 0.5f);
            inputNick.SetBloqueado(true);
        }    
	}
	
	public void OpenFollowFacebook(){
		EtcHerramientas.OpenWindow("https://www.facebook.com/ZaltaNix");
	}
	
	public void OpenFollowTwitter(){
		EtcHerramientas.OpenWindow("https://twitter.com/zaltanix");
	}
	
	public void OpenFollowWeb(){
		EtcHerramientas.OpenWindow("http://zaltanix.com/?page_id=595");
	}
	#endregion
}
