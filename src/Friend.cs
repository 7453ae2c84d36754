/*
 * Fills one friend row. Ini sets the rank label, the shortened name and the Asian-font tweaks,
 * then starts one of two coroutines that poll social data and load the avatar texture once it is
 * available. SetConectado later switches the on/off circle sprites and renames the row's parent
 * with a 0_ or 1_ prefix.
 */
using UnityEngine;
using System.Collections;

public class Friend : MonoBehaviour {

	public UILabel nombre;
	public UILabel nivel;
	public UITexture texture;
	public int index = 0;
	public string key;

	public UISprite circuloActivo;
	public UISprite circuloInactivo;

	private Texture2D momen;

	private bool conectado = false;
	private static Texture2D texturaFotosAmigos;

	// Si es de Facebook entrará True
	private bool facebook;

	private static string urlFace = "http://graph.facebook.com/";
	private static string urlFaceSuf = "/Picture";

	public void Ini(string name, int ind, string id, bool face, int rank) {

		key = id;
		index = ind;
		nivel.text = rank + "";

		// For Japanese or Chinese the name label switches to the Asian font, shrinks its scale by
		// 8 on x and y, and moves to z -1.
		if(Language.CurrentLanguage() == LanguageCode.JA || Language.CurrentLanguage() == LanguageCode.ZH) {
			nombre.font = Inicializacion.fuenteAsiatica.GetComponent<UIFont>();
			nombre.transform.localScale = new Vector3(nombre.transform.localScale.x - 8, nombre.transform.localScale.y - 8, nombre.transform.localScale.z);
			nombre.gameObject.transform.localPosition = new Vector3(nombre.transform.localPosition.x, nombre.transform.localPosition.y, -1);
		}

		// Only the display text is cut, so an 11-letter name keeps its first 10 characters, while
		// the parent object name set below uses the full string.
		if (name.Length > 10) nombre.text = name.Substring(0, 10);
		else nombre.text = name;
		
		nombre.depth = 3;

		facebook = face;

		nombre.gameObject.transform.parent.name = "1_" + name;

		nivel.enabled = false;

		if (facebook == false) {
			StartCoroutine (CheckImagenReady (id));
		} else {
			StartCoroutine (CheckImagenFaceReady (id));
		}
	}
	
	/// <summary>
	/// Waits 1 s, then polls the friends-loaded flag once per second; after 5 failed checks it
	/// gives up and the texture stays unchanged.
	/// </summary>
	IEnumerator CheckImagenReady (string id) {
		yield return new WaitForSeconds(1f);
		
		int contador = 0;
		while (SocialApi.GetAmigosGameCenterCargados() == false) {
			yield return new WaitForSeconds(1f);
			contador++;
			if (contador == 5)
				yield break;
		}
		
		momen = SocialApi.GetFriendImage(id);
		
		if (momen != null) {
			texture.mainTexture = momen;
		}
	}
		
	IEnumerator CheckImagenFaceReady (string id) {
		yield return new WaitForSeconds(1f);
		
		int contador = 0;
		while (SocialApi.cargadaIdsFriendsFacebook == false) {
			yield return new WaitForSeconds(1f);
			contador++;
			if (contador == 8)
				yield break;
		}
		
		// When the id has no Facebook mapping yet, it waits for WebServices to be idle, starts a
		// fetch of the user's friend images and restarts this coroutine, which again allows up to
		// 8 checks.
		if (SocialApi.GetFriendsFacebookIds().ContainsKey(id) == false) {
			while(WebServices.GetCargando() == true) {
				yield return null;
			}
			
			StartCoroutine(WebServices.ImageFacebookFriends(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
			StartCoroutine(CheckImagenFaceReady(id));
		} else {
			string valIdFace = SocialApi.GetFriendsFacebookIds()[id];
			
			WWW www = new WWW(urlFace + valIdFace + urlFaceSuf);
				contador = 0;
				// Download gets about 8 seconds; on timeout or error the previous texture stays.
				while (www.isDone == false) {
					yield return new WaitForSeconds(1f);
					contador++;
					if (contador == 8)
						yield break;
				}
				
				momen = www.texture;
				
				if (momen != null && string.IsNullOrEmpty(www.error)) {
					texture.mainTexture = momen;
				}
		}
	}

	public void SetConectado (bool conec) {
		conectado = conec;
		if (conec == true) {
			// Builds the name from the already truncated nombre.text, so it can differ from the
			// parent name set in Ini.
			nombre.gameObject.transform.parent.name = "0_" + nombre.text;
			circuloActivo.gameObject.SetActive(true);
			circuloInactivo.gameObject.SetActive(false);
		} else {
			nombre.gameObject.transform.parent.name = "1_" + nombre.text;
			circuloInactivo.gameObject.SetActive(true);
			circuloActivo.gameObject.SetActive(false);
		}
	}
}
