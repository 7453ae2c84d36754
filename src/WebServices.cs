/*
 * Exchanges signed JSON requests with the game server through static coroutines, one per endpoint,
 * and copies the replies into static game settings, the local game.xml file, the shop lists and
 * the friend lists. Each call serializes a string dictionary, posts it as form field data, and
 * posts data2, which is Encrypt of that same JSON. It then polls the request each frame until it
 * finishes or a time limit passes. A reply is applied only when its r field is "1" and Encrypt
 * over some of its own fields equals its s field. All calls share the static fields cargando,
 * error, elapsedTime and ultimaRespuesta, so a caller starts one coroutine, waits until
 * GetCargando is false, then reads GetError and GetUltimaRespuesta.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Every member but Awake and Update is static. Each IEnumerator is advanced once per frame by
/// Unity's coroutine runner, and yield return null waits one frame. The component only takes part
/// through Awake.
/// </summary>
public class WebServices : MonoBehaviour
{
	/// <summary>
	/// True from the start of any request until its coroutine reaches an exit, whether it succeeds
	/// or fails. Callers poll it through GetCargando to know when the shared result fields are
	/// final.
	/// </summary>
	private static bool cargando = false;
	/// <summary>
	/// Each call resets it to 0 at the start. On a transport failure several calls store the
	/// seconds waited, which is at or just above the limit after a timeout.
	/// </summary>
	public static float elapsedTime = 0;
	/// <summary>
	/// Cleared at the start of every call and set by a transport failure or a reply that is not a
	/// JSON object. Some calls also set it for r "0". ConnectFacebook clears it again when it
	/// finishes.
	/// </summary>
	private static bool error = false;
	/// <summary>
	/// Only ShopNoTienda reads or writes this. It becomes true when the server answers r "2", so a
	/// caller can tell that answer apart from a failure, because error stays false in that case.
	/// </summary>
	public static bool errorControlado = false;
	/// <summary>
	/// Base address of the server. Each call appends its own script name to it before posting.
	/// </summary>
	private static string url = "http://gameserver.example/";

	/// <summary>
	/// Holds the raw text of the last reply, or an "Error :! " message, or a fixed status string
	/// set by a call. Every new request overwrites it.
	/// </summary>
	private static string ultimaRespuesta = string.Empty;

	/// <summary>
	/// Appended to every string that Encrypt hashes. The server must append the same value, both to
	/// check data2 and to build the s field of its replies.
	/// </summary>
	private static string key = "YOUR_SIGNING_KEY";

	/// <summary>
	/// Static fields outlive this component. Clearing the flag here keeps a request whose coroutine
	/// stopped with an earlier object from leaving cargando stuck at true.
	/// </summary>
	void Awake ()
	{
		cargando = false;
	}

	void Update ()
	{

	}




	/// <summary>
	/// Registers the player, or logs them in, and loads the full profile: look, friends, social
	/// link, lives, rankings, counters and the currency values in game.xml. Only this call passes
	/// true for rebuilding the purchased starter items. The invitado flag is sent as its decimal
	/// text.
	/// </summary>
	public static IEnumerator Registro (string id, string nick, int invitado)
	{
		// Counts the seconds this request has waited, as the sum of frame times. The polling loop
		// compares it with the time limit.
		float tiempo = 0;
		elapsedTime = tiempo;
		cargando = true;
		error = false;

		// The request starts from the friends dictionary supplied by SocialApi. Dictionary.Add
		// throws on a duplicate key, so that dictionary must not already contain any of the keys
		// added below.
		Dictionary<string, string> dic = SocialApi.GetFriendsGameCenter ();

		dic.Add ("id_user", id);
		dic.Add ("nick_user", nick);
		dic.Add ("invitado", invitado + string.Empty);
		dic.Add ("plataforma", Plataforma.GetPlataforma ());
		dic.Add ("ultimo_device_con", SystemInfo.deviceUniqueIdentifier);
		dic.Add ("pais", GameConfig.GetPais ());
		dic.Add ("continente", GameConfig.GetContinente ());



		// The server checks data2 against this exact serialized string. The text that is sent and
		// the text that is hashed must therefore be the same string.
		string json2 = Json.Serialize (dic);
	
		Debug.Log ("Registro " + json2 + " Parametro " + Encrypt (json2));

		var form = new WWWForm ();

		form.AddField ("data", json2);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json2)));
		WWW www3 = new WWW (url + "reg.php", form);

		// Waits until the request is done or 10 seconds of summed frame time have passed, which is
		// about 600 frames at 60 fps. Breaking out leaves isDone false, and the check below treats
		// that as a failure.
		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		// A timeout and a transport error both end here. On a timeout, www3.error is normally
		// empty, so the stored message is just "Error :! ".
		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado Registro :" + ultimaRespuesta);
			error = true;

			cargando = false;
			yield break;
		}

		Debug.Log ("Resultado Registro:" + www3.text);
		ultimaRespuesta = www3.text;

		// Json.Deserialize returns a dictionary only for a JSON object. A plain string, a number,
		// an array or malformed text all make datos2 null.
		IDictionary datos2 = Json.Deserialize (www3.text) as IDictionary;
		Dictionary<string, string> amig = new Dictionary<string, string> ();
		Dictionary<string, string> amigFace = new Dictionary<string, string> ();
		Dictionary<string, string> amigGC = new Dictionary<string, string> ();

		// An unusable reply is treated like a transport failure: error is set and nothing is
		// applied.
		if (datos2 == null) {
			error = true;
			cargando = false;
			yield break;
		}

		// The fields i, p, g, b, lvl and t are joined in that order and hashed with the key, and
		// the result must equal s. If r is not "1" or the hash differs, nothing below runs and
		// error stays false, so callers see a silent no-op.
		if (datos2 ["r"].ToString () == "1" && (Encrypt (datos2 ["i"].ToString () + datos2 ["p"].ToString () + datos2 ["g"].ToString () + datos2 ["b"].ToString () + datos2 ["lvl"].ToString () + datos2 ["t"].ToString ()) == datos2 ["s"].ToString ())) {
			// Each pj string holds a mesh and a texture joined by an underscore. The last argument
			// is true only when d is "1", which also rebuilds the four starter items as purchased.
			SetConfigPlayer (datos2 ["pj1"].ToString (), datos2 ["pj2"].ToString (), datos2 ["pj3"].ToString (), datos2 ["pj4"].ToString (), datos2 ["gen"].ToString (), datos2 ["d"].ToString () == "1");

			// Each entry in f is a friend. The first three characters of the key are cut off to
			// get the id, so "abc42" becomes "42". The value is stored in game.xml with flag "0"
			// and in both the general and the GC dictionaries.
			if (datos2 ["f"] != null && datos2 ["f"] is IDictionary && ((IDictionary)datos2 ["f"]).Values.Count != 0) {
				
				foreach (DictionaryEntry friend in (IDictionary)datos2 ["f"]) {
					XMLManager.AddFriend (friend.Key.ToString ().Substring (3), friend.Value.ToString (), "0");
					amig.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
					amigGC.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());

					Debug.Log (friend.Key.ToString ().Substring (3) + " ID : " + friend.Value.ToString () + " ");
				}
			}
			// Entries in ff are saved with flag "1". When the same id already came from f, its
			// value in amig is replaced, so for a shared id ff wins over f.
			if (datos2 ["ff"] != null && datos2 ["ff"] is IDictionary && ((IDictionary)datos2 ["ff"]).Values.Count != 0) {
				
				foreach (DictionaryEntry friend in (IDictionary)datos2 ["ff"]) {
					XMLManager.AddFriend (friend.Key.ToString ().Substring (3), friend.Value.ToString (), "1");
					if (amig.ContainsKey (friend.Key.ToString ().Substring (3))) {
						amig [friend.Key.ToString ().Substring (3)] = friend.Value.ToString ();
					} else {
						amig.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
					}
					
					amigFace.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
						
					SocialApi.SetFriendsFacebook (amigFace);
				}
			}

			// A non-empty nf marks the account as linked and stores its nick and id. Otherwise the
			// link flag is turned off both in FacebookApi and in game.xml.
			if (datos2 ["nf"] != null && datos2 ["nf"].ToString () != string.Empty) {
				FacebookApi.SetIntegradoFacebook (true);
				XMLManager.EscribirFichero ("/game.xml", "nickFacebook", datos2 ["nf"] + string.Empty);
				XMLManager.EscribirFichero ("/game.xml", "idFacebook", datos2 ["if"] + string.Empty);
				XMLManager.EscribirFichero ("/game.xml", "facebook", "1");
			} else {
				FacebookApi.SetIntegradoFacebook (false);
				XMLManager.EscribirFichero ("/game.xml", "facebook", "0");
			}

			if (datos2 ["ni_c"] != null && datos2 ["ni_c"] != string.Empty) {
					GameConfig.SetCustomNick (datos2 ["ni_c"].ToString ());
			}

			// svid is stored negated. For example, "120" gives -120, and "-4000" gives 4000, which
			// reaches 3600 and is reset to 0. Any value 3600 or above becomes 0.
			if (datos2 ["svid"] != null && datos2 ["svid"] != string.Empty) {
				GameConfig.ultimoTimeCobradoVidas = -int.Parse (datos2 ["svid"].ToString ());
				if (GameConfig.ultimoTimeCobradoVidas >= 3600) {
					GameConfig.ultimoTimeCobradoVidas = 0;
				}
					
			}
			if (datos2 ["vid"] != null && datos2 ["vid"] != string.Empty) {
				GameConfig.numVidas = int.Parse (datos2 ["vid"].ToString ());
			}
			if (datos2 ["nrg"] != null && datos2 ["nrg"] != string.Empty) {	
				GameConfig.rankedGamesToday = int.Parse (datos2 ["nrg"].ToString ());
			}
			// The same guard pattern repeats below: the key must exist, be non-null, be non-empty
			// and not be the text "null". Here rp_c is read only when rp_w passes that guard.
			if (datos2.Contains ("rp_w") && datos2 ["rp_w"] != null && datos2 ["rp_w"].ToString () != string.Empty && datos2 ["rp_w"].ToString () != "null") {
				GameConfig.posicionRankingMundial = int.Parse (datos2 ["rp_w"].ToString ());
				GameConfig.posicionRankingNacional = int.Parse (datos2 ["rp_c"].ToString ());
			}
			if (datos2.Contains ("ifr") && datos2 ["ifr"] != null && datos2 ["ifr"].ToString () != string.Empty && datos2 ["ifr"].ToString () != "null") {
				GameConfig.invitadoAmigoToday = (datos2 ["ifr"].ToString () == "1");
			}
			if (datos2.Contains ("fus") && datos2 ["fus"] != null && datos2 ["fus"].ToString () != string.Empty && datos2 ["fus"].ToString () != "null") {
				GameConfig.shareFaceTwitterToday = (datos2 ["fus"].ToString () == "1");
			}
			if (datos2.Contains ("stk") && datos2 ["stk"] != null && datos2 ["stk"].ToString () != string.Empty && datos2 ["stk"].ToString () != "null") {
				GameConfig.rachaEntrarJuego = int.Parse(datos2 ["stk"].ToString ());
			}
			if (datos2.Contains ("lstk") && datos2 ["lstk"] != null && datos2 ["lstk"].ToString () != string.Empty && datos2 ["lstk"].ToString () != "null") {
				GameConfig.rachaEntrarJuegoLogro = int.Parse(datos2 ["lstk"].ToString ());
			}
			if (datos2.Contains ("sstk") && datos2 ["sstk"] != null && datos2 ["sstk"].ToString () != string.Empty && datos2 ["sstk"].ToString () != "null") {
				GameConfig.mostrarRachaJuego = (datos2 ["sstk"].ToString () == "1");
			}
			if (datos2.Contains ("art") && datos2 ["art"] != null && datos2 ["art"].ToString () != string.Empty && datos2 ["art"].ToString () != "null") {
				GameConfig.articulosComprados = int.Parse(datos2 ["art"].ToString ());
			}
			if (datos2.Contains ("pw_n") && datos2 ["pw_n"] != null && datos2 ["pw_n"].ToString () != string.Empty && datos2 ["pw_n"].ToString () != "null") {
				GameConfig.partidasNormalesGanadas = int.Parse(datos2 ["pw_n"].ToString ());
			}
			if (datos2.Contains ("pw_r") && datos2 ["pw_r"] != null && datos2 ["pw_r"].ToString () != string.Empty && datos2 ["pw_r"].ToString () != "null") {
				GameConfig.partidasRankingGanadas = int.Parse(datos2 ["pw_r"].ToString ());
			}


			// The friend dictionaries are published only after both merges, so amig already holds
			// the f and ff entries combined.
			SocialApi.SetFriends (amig);
			SocialApi.SetFriendsGC (amigGC);
			// Server values are written to game.xml as text, and a null value becomes an empty
			// string through the concatenation. GameConfig.Reini runs only after every write and
			// every static setting above.
			XMLManager.EscribirFichero ("/game.xml", "nivel", datos2 ["lvl"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "continente", datos2 ["c"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "pais", datos2 ["p"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "gold", datos2 ["g"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "goldpremium", datos2 ["b"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "ranking", datos2 ["l"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "experiencia", datos2 ["e"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "pais", datos2 ["p"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "continente", datos2 ["c"] + string.Empty);
			GameConfig.Reini ();
		}
		// Reached on every path that did not exit early, including a failed signature check.
		cargando = false;
	}

	/// <summary>
	/// Refreshes the session and profile for an existing account. When invitado is true, the
	/// request sends the social id and nick from SocialApi as the current identity and the given
	/// guest id and nick as the old ones, so the server can link the two.
	/// </summary>
	public static IEnumerator Refresco (string id, string nick, bool invitado)
	{
		float tiempo = 0;
		elapsedTime = tiempo;
		cargando = true;
		error = false;

		// In the guest case this empty dictionary is replaced by the friends dictionary from
		// SocialApi. The keys added next must not already exist in it.
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		if (invitado) {
			dic = SocialApi.GetFriendsGameCenter ();
			dic.Add ("id_user", SocialApi.GetIdSocial ());
			dic.Add ("nick_user", SocialApi.GetNickSocial ());
			dic.Add ("id_user_old", id);
			dic.Add ("nick_user_old", nick);
		} else {
			dic.Add ("id_user", id);
			dic.Add ("nick_user", nick);
		}
		dic.Add ("ultimo_device_con", SystemInfo.deviceUniqueIdentifier);
		

		string json = Json.Serialize (dic);

		Debug.Log ("Ref " + json + " Parametro " + Encrypt (json));

		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		// This uses the same signed form and 10-second polling scheme as Registro. Only the script
		// name differs.
		WWW www = new WWW (url + "ref.php", form);

		while (www.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		// On failure only ultimaRespuesta, error and cargando change. elapsedTime keeps the 0 that
		// was set at the start.
		if (!www.isDone || !string.IsNullOrEmpty (www.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www.error);
			Debug.Log ("Resultado Refres FAIL:" + www.error);
			error = true;

			cargando = false;
			yield break;
		}

		Debug.Log ("Resultado Refres:" + www.text);
		ultimaRespuesta = www.text;

		IDictionary datos = Json.Deserialize (www.text) as IDictionary;
		Dictionary<string, string> amig = new Dictionary<string, string> ();
		Dictionary<string, string> amigFace = new Dictionary<string, string> ();
		Dictionary<string, string> amigGC = new Dictionary<string, string> ();

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}

		// This signature uses l where Registro uses p: the order is i, l, g, b, lvl, t. The server
		// must hash the same fields in the same order for the check to pass.
		if (datos ["r"].ToString () == "1" && Encrypt (datos ["i"].ToString () + datos ["l"].ToString () + datos ["g"].ToString () + datos ["b"].ToString () + datos ["lvl"].ToString () + datos ["t"].ToString()) == datos ["s"].ToString ()) {
			Debug.Log ("Refres Seguridad basica pasada");
			// A refresh never rebuilds the purchased starter items; it only updates the player's
			// look.
			SetConfigPlayer (datos ["pj1"].ToString (), datos ["pj2"].ToString (), datos ["pj3"].ToString (), datos ["pj4"].ToString (), datos ["gen"].ToString (), false);
			

			if (datos ["f"] != null && datos ["f"] is IDictionary && ((IDictionary)datos ["f"]).Values.Count != 0) {
				
				foreach (DictionaryEntry friend in (IDictionary)datos ["f"]) {
					XMLManager.AddFriend (friend.Key.ToString ().Substring (3), friend.Value.ToString (), "0");
					amig.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
					amigGC.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
				}
			}
			// Merges ff over f the same way Registro does. The combined amig and the ff-only
			// amigFace are collected here for publishing below.
			if (datos ["ff"] != null && datos ["ff"] is IDictionary && ((IDictionary)datos ["ff"]).Values.Count != 0) {
				
				foreach (DictionaryEntry friend in (IDictionary)datos ["ff"]) {
					XMLManager.AddFriend (friend.Key.ToString ().Substring (3), friend.Value.ToString (), "1");
					if (amig.ContainsKey (friend.Key.ToString ().Substring (3))) {
						amig [friend.Key.ToString ().Substring (3)] = friend.Value.ToString ();
					} else {
						amig.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
					}
				
					amigFace.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
				}
			}

			// All three dictionaries are published even when they are empty, so friend lists
			// missing from the reply replace the earlier ones with empty sets.
			SocialApi.SetFriendsFacebook (amigFace);
			SocialApi.SetFriends (amig);
			SocialApi.SetFriendsGC (amigGC);

			if (datos ["ni_c"] != null && datos ["ni_c"] != string.Empty) {
					GameConfig.SetCustomNick (datos ["ni_c"].ToString ());
			}

			if (datos ["nf"] != null && datos ["nf"].ToString () != string.Empty) {

				Debug.Log ("FACEBOOK INTE : " + FacebookApi.GetIntegradoFacebook ());
				FacebookApi.SetIntegradoFacebook (true);
				XMLManager.EscribirFichero ("/game.xml", "nickFacebook", datos ["nf"] + string.Empty);
				XMLManager.EscribirFichero ("/game.xml", "idFacebook", datos ["if"] + string.Empty);
				XMLManager.EscribirFichero ("/game.xml", "facebook", "1");
				Debug.Log ("FACEBOOK INTE : " + FacebookApi.GetIntegradoFacebook ());
			} else {
				FacebookApi.SetIntegradoFacebook (false);
				XMLManager.EscribirFichero ("/game.xml", "facebook", "0");
			}

			if (datos ["nrg"] != null && datos ["nrg"] != string.Empty) {
				GameConfig.rankedGamesToday = int.Parse (datos ["nrg"].ToString ());
			}

			if (datos.Contains ("ifr") && datos ["ifr"] != null && datos ["ifr"].ToString () != string.Empty && datos ["ifr"].ToString () != "null") {
				GameConfig.invitadoAmigoToday = (datos ["ifr"].ToString () == "1");
			}
			if (datos.Contains ("fus") && datos ["fus"] != null && datos ["fus"].ToString () != string.Empty && datos ["fus"].ToString () != "null") {
				GameConfig.shareFaceTwitterToday = (datos ["fus"].ToString () == "1");
			}
			if (datos.Contains ("art") && datos ["art"] != null && datos ["art"].ToString () != string.Empty && datos ["art"].ToString () != "null") {
				GameConfig.articulosComprados = int.Parse(datos ["art"].ToString ());
			}
			if (datos.Contains ("pw_n") && datos ["pw_n"] != null && datos ["pw_n"].ToString () != string.Empty && datos ["pw_n"].ToString () != "null") {
				GameConfig.partidasNormalesGanadas = int.Parse(datos ["pw_n"].ToString ());
			}
			if (datos.Contains ("pw_r") && datos ["pw_r"] != null && datos ["pw_r"].ToString () != string.Empty && datos ["pw_r"].ToString () != "null") {
				GameConfig.partidasRankingGanadas = int.Parse(datos ["pw_r"].ToString ());
			}

			// Same negation and 3600 cut-off as in Registro: "300" gives -300.
			if (datos ["svid"] != null && datos ["svid"] != string.Empty) {
				GameConfig.ultimoTimeCobradoVidas = -int.Parse (datos ["svid"].ToString ());
				if (GameConfig.ultimoTimeCobradoVidas >= 3600) {
					GameConfig.ultimoTimeCobradoVidas = 0;
				}
			}
		
			if (datos ["vid"] != null && datos ["vid"] != string.Empty) {
				GameConfig.numVidas = int.Parse (datos ["vid"].ToString ());
			}


			XMLManager.EscribirFichero ("/game.xml", "continente", datos ["c"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "pais", datos ["p"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "nivel", datos ["lvl"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "gold", datos ["g"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "goldpremium", datos ["b"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "ranking", datos ["l"] + string.Empty);
			XMLManager.EscribirFichero ("/game.xml", "experiencia", datos ["e"] + string.Empty);
			// Reini follows the game.xml writes. The ranking and streak values set after it are
			// static fields that are assigned directly.
			GameConfig.Reini ();
			// rf "1" asks the friend list to refresh. The Contains check lets a reply leave out
			// rf.
			if (datos.Contains ("rf") && datos ["rf"].ToString () == "1") {
				SocialApi.SetRefrescarListadoAmigos (true);
			}
			if (datos.Contains ("rp_w") && datos ["rp_w"] != null && datos ["rp_w"].ToString () != string.Empty && datos ["rp_w"].ToString () != "null") {
				GameConfig.posicionRankingMundial = int.Parse (datos ["rp_w"].ToString ());
				GameConfig.posicionRankingNacional = int.Parse (datos ["rp_c"].ToString ());
			}
			if (datos.Contains ("stk") && datos ["stk"] != null && datos ["stk"].ToString () != string.Empty && datos ["stk"].ToString () != "null") {
				GameConfig.rachaEntrarJuego = int.Parse(datos ["stk"].ToString ());
			}
			if (datos.Contains ("lstk") && datos ["lstk"] != null && datos ["lstk"].ToString () != string.Empty && datos ["lstk"].ToString () != "null") {
				GameConfig.rachaEntrarJuegoLogro = int.Parse(datos ["lstk"].ToString ());
			}
			if (datos.Contains ("sstk") && datos ["sstk"] != null && datos ["sstk"].ToString () != string.Empty && datos ["sstk"].ToString () != "null") {
				GameConfig.mostrarRachaJuego = (datos ["sstk"].ToString () == "1");
			}
		}
		cargando = false;
	}

	/// <summary>
	/// Sends the whole friend list and receives the friends that are currently connected. On every
	/// failure path it still makes sure the connected-friends dictionary is not null.
	/// </summary>
	public static IEnumerator Checkin (string id, string nick)
	{
		float tiempo = 0;
		elapsedTime = tiempo;
		error = false;
		cargando = true;
		// The request body starts from SocialApi's friend dictionary in JSON form. id_user and
		// nick_user must not already be keys in it.
		Dictionary<string, string> dic = SocialApi.GetFriendsAllFormatJson ();

		dic.Add ("id_user", id);
		dic.Add ("nick_user", nick);

		string json = Json.Serialize (dic);

		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www2 = new WWW (url + "checkin.php", form);
		
		while (www2.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www2.isDone || !string.IsNullOrEmpty (www2.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www2.error);
			cargando = false;
			error = true;
			elapsedTime = tiempo;
			// After a failure the connected-friends dictionary becomes an empty one if it was
			// never set. Code that reads it later can then rely on a dictionary being there.
			if (SocialApi.GetFriendsConectados () == null) {
				SocialApi.SetFriendsConectados (new Dictionary<string, string> ());
			}
			yield break;
	
		}
		ultimaRespuesta = www2.text;
		IDictionary datos = Json.Deserialize (www2.text) as IDictionary;

		// The four keys the signature check needs must all be present before any of them is
		// indexed. A reply missing one is handled like a failure.
		if (datos == null || !datos.Contains ("r") || !datos.Contains ("i") || !datos.Contains ("t") || !datos.Contains ("s")) {
			error = true;
			cargando = false;
			if (SocialApi.GetFriendsConectados () == null) {
				SocialApi.SetFriendsConectados (new Dictionary<string, string> ());
			}
			yield break;
		}
		
		
		// r "0" is not counted as an error. The connected list is left as it was and only the
		// status text changes.
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado Checkin vacio";
		} else {
			Dictionary<string, string> amigCon = new Dictionary<string, string> ();
			// Most endpoints use this short signature: Encrypt of i followed by t must equal s.
			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString ())) {

				if (datos.Contains ("f") && datos ["f"] != null && datos ["f"] is IDictionary && ((IDictionary)datos ["f"]).Values.Count != 0) {
					foreach (DictionaryEntry friend in (IDictionary)datos ["f"]) {
							
						// Entries with an empty key are skipped. As elsewhere, the first three
						// characters of each key are removed to get the friend id.
						if (friend.Key != null && friend.Key.ToString () != string.Empty) {
							amigCon.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
						}
						Debug.Log ("ID : " + friend.Key.ToString ().Substring (3) + " " + friend.Value);
					}
				}

				// Replaces the connected list with the friends from this reply only, and does so
				// even when f is missing or empty.
				SocialApi.SetFriendsConectados (amigCon);

				if (datos ["rf"].ToString () == "1") {
					SocialApi.SetRefrescarListadoAmigos (true);
				}
			}
		}
		cargando = false;
	}

	/// <summary>
	/// Sends only the user id. The reply is parsed and r is read, but nothing from it is stored
	/// apart from ultimaRespuesta.
	/// </summary>
	public static IEnumerator FastCheckin (string id)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;

		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", id } });
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www2 = new WWW (url + "fast_checkin.php", form);

		while (www2.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www2.isDone || !string.IsNullOrEmpty (www2.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www2.error);
			Debug.Log ("Resultado FAST Checkin FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		ultimaRespuesta = www2.text;
		IDictionary datos = Json.Deserialize (www2.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		// Both branches only clear cargando. r "0" differs only in the status text, and error
		// stays false.
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado FAST Checkin vacio";
			cargando = false;
		} else {
			cargando = false;
		}
		
	}

	/// <summary>
	/// Checks the app version and account flags, then reloads every shop list and the achievements
	/// from the reply. The device id is sent along with the user id.
	/// </summary>
	public static IEnumerator CheckStatus (string id)
	{
		float tiempo = 0;
		elapsedTime = tiempo;
		error = false;
		cargando = true;

		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", id }, { "ultimo_device_con", SystemInfo.deviceUniqueIdentifier } });
	
		Debug.Log (" STATUS Check IN :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www2 = new WWW (url + "status.php", form);

		while (www2.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www2.isDone || !string.IsNullOrEmpty (www2.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www2.error);
			Debug.Log ("Resultado STATUS FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		Debug.Log ("Resultado STATUS:" + www2.text);
		ultimaRespuesta = www2.text;
		IDictionary datos = Json.Deserialize (www2.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			Debug.Log ("Resultado DATOS vacio");
			yield break;
		}
		
		
		// Unlike Checkin, r "0" counts as an error here and the shop is not reloaded.
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado STATUS vacio";
			error = true;
			cargando = false;
		} else {
			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () )) {
				Debug.Log ("STATUS Seguridad basica pasada");
				// v is compared as a number with 1.20. For example, "1.15" sets versionOk to true
				// and "1.3" sets it to false.
				if (float.Parse (datos ["v"].ToString ()) <= float.Parse ("1.20")) {
					GameConfig.versionOk = true;
				} else {
					GameConfig.versionOk = false;
				}
				// e "0" makes XMLManager treat the XML as just created.
				if(datos ["e"].ToString () == "0")
				{
					XMLManager.SetXMLCreadoPrimeraVez(true);
				}

				// o_m "1" sets the pack price to 20 and "2" sets it to 0. Any other value leaves
				// the current price unchanged.
				if (datos ["o_m"].ToString () == "1") {
					TiendaConfig.precioDiamantesPackMiniJuegos1 = 20;
				} else if (datos ["o_m"].ToString () == "2") {
					TiendaConfig.precioDiamantesPackMiniJuegos1 = 0;
				}

				if (datos ["ma"].ToString () == "1") {
					GameConfig.multiCuenta = true;
				} else {
					GameConfig.multiCuenta = false;
				}

				if (datos ["ret_act"] != null && datos ["ret_act"] != string.Empty) {
						GameConfig.retoAbierto = int.Parse(datos ["ret_act"].ToString ());
				}
			}

			// Runs whenever r is not "0", whether or not the signature matched. The lists are
			// cleared first and then filled from it, itp, itnt and itntp.
			TiendaConfig.ClearDatosTienda ();
			TiendaConfig.GetItemsCompradas ().Clear ();
			TiendaConfig.GetItemsNoTienda ().Clear ();
			TiendaConfig.SetDatosItemsTienda (datos ["it"] as IList);

			if (datos.Contains ("itp") && datos ["itp"] != null) {
				TiendaConfig.SetDatosItemsCompradosTienda (datos ["itp"] as IList);
			}

			if (datos.Contains ("itnt") && datos ["itnt"] != null) {
				TiendaConfig.SetDatosItemsNoTienda (datos ["itnt"] as IList);
			}

			if (datos.Contains ("itntp") && datos ["itntp"] != null) {
				TiendaConfig.SetDatosItemsNoTiendaComprados (datos ["itntp"] as IList);
			}
			if (datos.Contains ("logl") && datos ["logl"] != null) {
				LogrosConfig.GetInstance ().SetLogros (datos ["logl"] as IList);
			}

			// Called after every list is filled, because it sorts the shop lists using the
			// purchases loaded above.
			TiendaConfig.RefrescarListasSegunComprasRealizadas ();

			cargando = false;
		}
	}

	/// <summary>
	/// Buys a shop item. Replies mean the following: r "0" is an error; r "2" returns early without
	/// an error and with the not-enough-money text in ultimaRespuesta; a signed r "1" updates the
	/// count of purchased items.
	/// </summary>
	public static IEnumerator Shop (string idUser, string idItem)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;

		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", idUser }, { "id_item", idItem } });
	
		Debug.Log (" SHOP :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "shop.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado SHOP FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		Debug.Log ("Resultado SHOP:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		// The yield break here exits before the cargando = false at the end, so the flag is
		// cleared inside this branch.
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado SHOP ERROR";
			error = true;
			cargando = false;
			yield break;
		} else {


			if (datos ["r"].ToString () == "2") {
				//No tiene el dinero suficiente
				ultimaRespuesta = "Resultado SHOP ERROR MONEY";
				cargando = false;
				yield break;
			}


			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () )) {
				Debug.Log ("SHOP Seguridad basica pasada");
				Debug.Log ("SHOP OK");
				if (datos.Contains ("art") && datos ["art"] != null && datos ["art"].ToString () != string.Empty && datos ["art"].ToString () != "null") {
					GameConfig.articulosComprados = int.Parse(datos ["art"].ToString ());
				}
			}
		}
		cargando = false;
	}

	/// <summary>
	/// Same flow as Shop for items outside the normal shop. Here r "2" also sets errorControlado,
	/// which is cleared at the start of every call to this method.
	/// </summary>
	public static IEnumerator ShopNoTienda (string idUser, string idItem)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;
		errorControlado = false;	
		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", idUser }, { "id_item", idItem } });
	
		Debug.Log (" SHOPNOTIENDA :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "shopnotienda.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado SHOP FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		Debug.Log ("Resultado SHOPNOTIENDA:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado SHOPNOTIENDA ERROR";
			error = true;
			cargando = false;
			yield break;
		} else {


			if (datos ["r"].ToString () == "2") {
				//No tiene el dinero suficiente
				ultimaRespuesta = "Resultado SHOPNOTIENDA ERROR MONEY";
				cargando = false;
				errorControlado = true;
				Debug.Log("ERROR CONTROLADO " + errorControlado);
				yield break;
			}


			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () )) {
				Debug.Log ("SHOPNOTIENDA Seguridad basica pasada");
				Debug.Log ("SHOPNOTIENDA OK");
			}
		}
		cargando = false;
	}

	/// <summary>
	/// Posts the five equipment values for the user. A successful reply is only logged, and local
	/// state is left to the caller.
	/// </summary>
	public static IEnumerator Equipo (string idUser, string strCabeza, string strTorso, string strPiernas, string strPies, string strChico)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;

		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", idUser }, { "cabeza", strCabeza }, { "torso", strTorso }, { "piernas", strPiernas }, { "pies", strPies }, { "chico", strChico } });
	
		Debug.Log (" EQUIP :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "equip.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado EQUIP FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		Debug.Log ("Resultado EQUIP:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado EQUIP ERROR";
			error = true;
			cargando = false;
			yield break;
		} else {

			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () )) {
				Debug.Log ("EQUIPADOS Seguridad basica pasada");
				Debug.Log ("EQUIPADOS OK");
			}
		}
		cargando = false;
	}

	/// <summary>
	/// Reports the end of a match. pos is sent only when update is true and is replaced by "4"
	/// otherwise. For example, update false with pos "1" still sends "4". Level, gold, experience
	/// and normal wins are applied only for a signed reply when update is true.
	/// </summary>
	public static IEnumerator ReportGame (string id_partida, string mapa, string pos, int bonusExtra, string nplayer, bool ranking, string idUser, bool update, int retoAmpliar = 0)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;

		// Booleans are sent as "1" or "0", and numbers as decimal text. retoAmpliar defaults to 0
		// when the caller leaves it out.
		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", idUser }, { "id_partida", id_partida }, { "mapa", mapa }, { "is_ranked", ((ranking) ? "1" : "0") }, { "update", ((update) ? "1" : "0") }, { "pos", ((update) ? pos : "4") }, { "nplayer", nplayer }, { "ext", bonusExtra + string.Empty }, { "reto", retoAmpliar + string.Empty } });
	
		Debug.Log (" REPORT GAME :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "report_game.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado REPORT GAME FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		Debug.Log ("Resultado REPORT GAME:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado REPORT GAME ERROR";
			error = true;
			cargando = false;
			yield break;
		} else {

			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () ) && update) {
				Debug.Log ("SEG PASADA REPORT GAME:" + www3.text);
				// n, c and e here are written to game.xml as level, gold and experience. Reini
				// runs after those writes.
				XMLManager.EscribirFichero ("/game.xml", "nivel", datos ["n"] + string.Empty);
				XMLManager.EscribirFichero ("/game.xml", "gold", datos ["c"] + string.Empty);
				XMLManager.EscribirFichero ("/game.xml", "experiencia", datos ["e"] + string.Empty);
				if (datos.Contains ("pw_n") && datos ["pw_n"] != null && datos ["pw_n"].ToString () != string.Empty && datos ["pw_n"].ToString () != "null") {
					GameConfig.partidasNormalesGanadas = int.Parse(datos ["pw_n"].ToString ());
				}
				GameConfig.Reini ();

			}
		}
		cargando = false;
	}
	
	/// <summary>
	/// Reports a ranked-match step. id_accion 2 or 3 enables applying the reply. Any other action
	/// is sent but changes nothing locally, even when the reply is valid.
	/// </summary>
	public static IEnumerator ReportGameRanking (int id_accion,string id_partida, string mapa, string pos, int bonusExtra, string idUser)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;
		bool update = false;
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("id_user", idUser);
		dic.Add ("acc", id_accion + string.Empty);
		dic.Add ("id_partida", id_partida);
		dic.Add ("mapa", mapa);
		dic.Add ("pos", pos);
		dic.Add ("ext", bonusExtra + string.Empty);
		// update depends only on the action number. It decides whether a valid reply is written to
		// local state.
		if(id_accion == 2 || id_accion == 3)
		{
			update = true;
		}
		
		string  json = Json.Serialize (dic);
		
		Debug.Log (" REPORT GAME :" + json);
		var form = new WWWForm ();
		
		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "report_ranking.php", form);
		
		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}
		
		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado REPORT GAME FAIL :" + ultimaRespuesta);
			
			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
			
		}
		Debug.Log ("Resultado REPORT GAME:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;
		
		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado REPORT GAME ERROR";
			error = true;
			cargando = false;
			yield break;
		} else {
			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () ) && update) {
				Debug.Log ("SEG PASADA REPORT GAME:" + www3.text);
				// Action 3 stores level, experience, ranking positions and ranked wins. Action 2
				// only adds one to the local count of ranked games today. Both actions then write
				// gold and ranking, and Reini runs last.
				if(id_accion == 3)
				{
				XMLManager.EscribirFichero ("/game.xml", "nivel", datos ["n"] + string.Empty);
				XMLManager.EscribirFichero ("/game.xml", "experiencia", datos ["e"] + string.Empty);
					if (datos.Contains ("rp_w") && datos ["rp_w"] != null && datos ["rp_w"].ToString () != string.Empty && datos ["rp_w"].ToString () != "null") {
						GameConfig.posicionRankingMundial = int.Parse (datos ["rp_w"].ToString ());
						GameConfig.posicionRankingNacional = int.Parse (datos ["rp_c"].ToString ());
					}
					if (datos.Contains ("pw_r") && datos ["pw_r"] != null && datos ["pw_r"].ToString () != string.Empty && datos ["pw_r"].ToString () != "null") {
						GameConfig.partidasRankingGanadas = int.Parse(datos ["pw_r"].ToString ());
					}
				}else
				{
					GameConfig.rankedGamesToday ++;
				}
				XMLManager.EscribirFichero ("/game.xml", "gold", datos ["c"] + string.Empty);
				XMLManager.EscribirFichero ("/game.xml", "ranking", datos ["l"] + string.Empty);
					GameConfig.Reini ();
				
			}
		}
		cargando = false;
	}

	/// <summary>
	/// Reports a miscellaneous action. para is sent as val only for action 3. A signed reply
	/// updates the friend-invite flag and gold for action 1, or the share flag and gold for action
	/// 2.
	/// </summary>
	public static IEnumerator ReportVarios (int id_accion, string idUser, string para)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;
		Dictionary<string, string> dic = new Dictionary<string, string> ();
		dic.Add ("id_user", idUser);
		dic.Add ("acc", id_accion + string.Empty);
		if (id_accion == 3) {
			dic.Add ("val", para);
		}

		string json = Json.Serialize (dic);

		Debug.Log (" REPORT GAME :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "report_varios.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado REPORT VARIOS FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		Debug.Log ("Resultado REPORT VARIOS:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
			
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado REPORT VARIOS ERROR";
			error = true;
			cargando = false;
			yield break;
		} else {
			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () )) {
				Debug.Log ("SEG PASADA REPORT VARIOS:" + www3.text);
				// Gold is applied only when the matching ifr or fus flag is also present, because
				// each check on c is nested inside its flag's check.
				if (id_accion == 1) {
					if (datos.Contains ("ifr") && datos ["ifr"] != null && datos ["ifr"].ToString () != string.Empty && datos ["ifr"].ToString () != "null") {
						GameConfig.invitadoAmigoToday = (datos ["ifr"].ToString () == "1");
						if (datos.Contains ("c") && datos ["c"] != null && datos ["c"].ToString () != string.Empty && datos ["c"].ToString () != "null") {
							GameConfig.SetGold (int.Parse (datos ["c"].ToString ()));
								MenuPrincipal.instance.RefrescarStatusBar ();
						}
					}
				} else if (id_accion == 2) {
					if (datos.Contains ("fus") && datos ["fus"] != null && datos ["fus"].ToString () != string.Empty && datos ["fus"].ToString () != "null") {
						GameConfig.shareFaceTwitterToday = (datos ["fus"].ToString () == "1");
						if (datos.Contains ("c") && datos ["c"] != null && datos ["c"].ToString () != string.Empty && datos ["c"].ToString () != "null") {
							GameConfig.SetGold (int.Parse (datos ["c"].ToString ()));
						}
					}
				}

			}
		}
		cargando = false;
	}

	/// <summary>
	/// Reports an achievement level. A signed reply with g sets premium currency when tipo is 5 and
	/// normal gold for any other tipo, then refreshes the main menu status bar.
	/// </summary>
	public static IEnumerator ReportLogro (int tipo, string idUser, int nivel)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;
		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", idUser }, { "id_logro", tipo + string.Empty }, { "nivel", nivel + string.Empty } });

		Debug.Log (" REPORT LOGRO :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "report_logros.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado REPORT LOGROS FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		Debug.Log ("Resultado REPORT LOGROS:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado REPORT LOGROS ERROR";
			error = true;
			cargando = false;
			yield break;
		} else {
			
			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () )) {
				Debug.Log ("SEG PASADA REPORT LOGROS:" + www3.text);
				if (datos.Contains ("g") && datos ["g"] != null && datos ["g"].ToString () != string.Empty && datos ["g"].ToString () != "null") {
					if(tipo != 5)
					{
						GameConfig.SetGold (int.Parse (datos ["g"].ToString ()));
					}else
					{
						GameConfig.SetGoldPremium (int.Parse (datos ["g"].ToString ()));
					}
					MenuPrincipal.instance.RefrescarStatusBar ();
				}
			}
		}
		cargando = false;
	}

	/// <summary>
	/// Loads the world and country top rankings into MenuListadoRanking. This is the only call with
	/// a 4.5-second limit instead of 10.
	/// </summary>
	public static IEnumerator GetTopRanks (string idUser)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;
		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", idUser } });

		Debug.Log (" GET TOP RANKS :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "rank_reports.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 4.5f) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado GET RANK TOP :" + ultimaRespuesta);

			cargando = false;
			error = true;

			elapsedTime = tiempo;
			yield break;


	
		}
		Debug.Log ("Resultado GET RANK TOP:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado GET RANK TOP";
			error = true;
			cargando = false;
			yield break;
		} else {
			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () )) {
				
				if (datos.Contains ("rp_w") && datos ["rp_w"] != null && datos ["rp_w"].ToString () != string.Empty && datos ["rp_w"].ToString () != "null") {
					GameConfig.posicionRankingMundial = int.Parse (datos ["rp_w"].ToString ());
					GameConfig.posicionRankingNacional = int.Parse (datos ["rp_c"].ToString ());
				}
				// ni_w is a flat list that alternates nick and id. Each entry loses its first two
				// characters, and the loop moves two items per pass because of the extra i++. For
				// example, ["n:abc", "i:9"] gives nick "abc" for id "9".
				IList valores = (IList)datos ["ni_w"];
				ArrayList idsW = new ArrayList ();
				ArrayList nicksW = new ArrayList ();
				if (valores != null) {
					for (int i = 0; i < valores.Count; i++) {
						nicksW.Add(valores [i].ToString ().Substring (2));
						idsW.Add(valores [i + 1].ToString ().Substring (2));
						i++;
					}
					
				}

				// top_w holds JSON text that is parsed again into a list of [id, value] pairs.
				// Entry i becomes rank i+1: id "9" with value 1500 gives "1_abc_1500". An id with
				// no matching nick leaves that slot as it was.
				valores = (IList)Json.Deserialize (datos ["top_w"].ToString ());
				int indiceNick;
				if (valores != null) {
					for (int i = 0; i < valores.Count; i++) {
						indiceNick = idsW.IndexOf (((IList)valores [i]) [0].ToString ());
						if(indiceNick >= 0)
						{
							MenuListadoRanking.topInternacional [i] = (i+1) + "_" + nicksW[indiceNick] + "_" + ((IList)valores [i]) [1];
						}
					}
					
				}

				// The country list follows the same layout and steps, using ni_c and top_c and
				// filling topNacional.
				valores = (IList)datos ["ni_c"];
				ArrayList idsC = new ArrayList ();
				ArrayList nicksC = new ArrayList ();
				if (valores != null) {
					for (int i = 0; i < valores.Count; i++) {
						nicksC.Add(valores [i].ToString ().Substring (2));
						idsC.Add(valores [i + 1].ToString ().Substring (2));
						i++;
					}
					
				}
				valores = (IList)Json.Deserialize (datos ["top_c"].ToString ());
				if (valores != null) {
					for (int i = 0; i < valores.Count; i++) {
						indiceNick = idsC.IndexOf (((IList)valores [i]) [0].ToString ());
						if(indiceNick >= 0)
						{
							MenuListadoRanking.topNacional [i] = (i+1) + "_" + nicksC[indiceNick] + "_" + ((IList)valores [i]) [1];
						}
					}
					
				}
			}
		}
		cargando = false;
	}

	/// <summary>
	/// Links the account to its social login and merges the friends from the reply. On Android,
	/// when ct is "1", it also restores the saved profile and purchases from the server.
	/// </summary>
	public static IEnumerator ConnectFacebook (string id, string nick, string id_face, string nick_face)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;

		// The request starts from SocialApi's social friend dictionary in JSON form. The four keys
		// added next must not already be in it.
		Dictionary<string, string> dic = SocialApi.GetFriendsFacebookFormatJson ();

		dic.Add ("id_user", id);
		dic.Add ("nick_user", nick);
		dic.Add ("id_facebook", id_face);
		dic.Add ("nick_facebook", nick_face);

		string json = Json.Serialize (dic);
	
		Debug.Log (" Connect FACE :" + json);
		var form = new WWWForm ();
		
		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "connect_face.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado FAIL :" + ultimaRespuesta);

			cargando = false;
			elapsedTime = tiempo;
			error = true;
			yield break;

		}
		Debug.Log ("Resultado Facebook:" + www3.text);
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		// r "0" changes only the status text. Execution still reaches the end, where error is
		// cleared.
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Face : Resultado vacio";
			Debug.Log ("Face : Resultado VACIO");
		} else {
			Dictionary<string, string> amigCon = new Dictionary<string, string> ();
			// Friends from the reply are merged into the dictionary returned by
			// SocialApi.GetFriends, replacing values for ids already there, and the result is
			// handed back through SetFriends.
			Dictionary<string, string> amig = SocialApi.GetFriends ();
			
			Debug.Log ("Face : Resultado NO VACIO");
			if (datos ["r"].ToString () == "1" && ((Encrypt (datos ["i"].ToString () + datos ["t"].ToString()) == datos ["s"].ToString ()))) {
				Debug.Log ("Face  : Seguridad basica pasada");
				// The link is marked in both FacebookApi and GameConfig before the friend data is
				// read, so the link flag is set even when f is empty.
				FacebookApi.SetIntegradoFacebook (true);
				GameConfig.SetValue ((int)Tag.GameConfigType.GAME_FACEBOOK, "1");
				if (datos ["f"] != null && datos ["f"] is IDictionary && ((IDictionary)datos ["f"]).Values.Count != 0) {
					foreach (DictionaryEntry friend in (IDictionary)datos ["f"]) {
						
						if (amig.ContainsKey (friend.Key.ToString ().Substring (3))) {
							amig [friend.Key.ToString ().Substring (3)] = friend.Value.ToString ();
						} else {
							amig.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
						}
						amigCon.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
						XMLManager.AddFriend (friend.Key.ToString ().Substring (3), friend.Value.ToString (), "1");

						Debug.Log ("ID : " + friend.Key.ToString ().Substring (3) + " " + friend.Value);
					}
				}
				SocialApi.SetFriendsFacebook (amigCon);
				SocialApi.SetFriends (amig);


				if (datos ["rf"].ToString () == "1") {
					SocialApi.SetRefrescarListadoAmigos (true);
				}
				// On Android, ct "1" restores the look, profile values, purchases and achievements
				// from the server. The ranking, streak, lives and challenge values below are
				// applied on Android whatever ct is.
				if (Plataforma.GetPlataforma () == "Android") {
					if (datos ["ct"].ToString () == "1") {
						SetConfigPlayer (datos ["pj1"].ToString (), datos ["pj2"].ToString (), datos ["pj3"].ToString (), datos ["pj4"].ToString (), datos ["gen"].ToString (), false);
						XMLManager.EscribirFichero ("/game.xml", "nivel", datos ["lvl"] + string.Empty);
						XMLManager.EscribirFichero ("/game.xml", "continente", datos ["c"] + string.Empty);
						XMLManager.EscribirFichero ("/game.xml", "pais", datos ["p"] + string.Empty);
						XMLManager.EscribirFichero ("/game.xml", "goldpremium", datos ["b"] + string.Empty);
						XMLManager.EscribirFichero ("/game.xml", "ranking", datos ["l"] + string.Empty);
						XMLManager.EscribirFichero ("/game.xml", "experiencia", datos ["e"] + string.Empty);
						if (datos.Contains ("itp") && datos ["itp"] != null) {
							// The purchased list is emptied before reloading from itp. The other
							// lists are then refreshed from it, and the current session's
							// purchases are cleared last.
							TiendaConfig.GetItemsCompradas ().Clear ();
							TiendaConfig.SetDatosItemsCompradosTienda (datos ["itp"] as IList);
						}
						TiendaConfig.RefrescarLasOtrasListasDeLosItemsCompradosDeOtraSesion ();
						TiendaConfig.RefrescarListasSegunComprasRealizadas ();
						TiendaConfig.listaCompradosEstaSesion.Clear ();
						if (datos.Contains ("itntp") && datos ["itntp"] != null) {
							TiendaConfig.SetDatosItemsNoTiendaComprados (datos ["itntp"] as IList);
							MenuPrincipal.instance.ActualizarMenuEmergenMinijuegos ();
						}
						if (datos.Contains ("logl") && datos ["logl"] != null) {
							LogrosConfig.GetInstance ().SetLogros (datos ["logl"] as IList);
							MenuPrincipal.instance.RefrescarLogros ();
						}
						if (datos ["ni_c"] != null && datos ["ni_c"] != string.Empty) {
							GameConfig.SetCustomNick (datos ["ni_c"].ToString ());
						}
					}
					if (datos.Contains ("rp_w") && datos ["rp_w"] != null && datos ["rp_w"].ToString () != string.Empty && datos ["rp_w"].ToString () != "null") {
						GameConfig.posicionRankingMundial = int.Parse (datos ["rp_w"].ToString ());
						GameConfig.posicionRankingNacional = int.Parse (datos ["rp_c"].ToString ());
					}
					if (datos.Contains ("ifr") && datos ["ifr"] != null && datos ["ifr"].ToString () != string.Empty && datos ["ifr"].ToString () != "null") {
						GameConfig.invitadoAmigoToday = (datos ["ifr"].ToString () == "1");
					}
					if (datos.Contains ("fus") && datos ["fus"] != null && datos ["fus"].ToString () != string.Empty && datos ["fus"].ToString () != "null") {
						GameConfig.shareFaceTwitterToday = (datos ["fus"].ToString () == "1");
					}
					if (datos.Contains ("stk") && datos ["stk"] != null && datos ["stk"].ToString () != string.Empty && datos ["stk"].ToString () != "null") {
						GameConfig.rachaEntrarJuego = int.Parse (datos ["stk"].ToString ());
					}
					if (datos.Contains ("lstk") && datos ["lstk"] != null && datos ["lstk"].ToString () != string.Empty && datos ["lstk"].ToString () != "null") {
						GameConfig.rachaEntrarJuegoLogro = int.Parse (datos ["lstk"].ToString ());
					}
					if (datos.Contains ("sstk") && datos ["sstk"] != null && datos ["sstk"].ToString () != string.Empty && datos ["sstk"].ToString () != "null") {
						GameConfig.mostrarRachaJuego = (datos ["sstk"].ToString () == "1");

						// When sstk is "1", the daily reward screen on the main menu is shown
						// right away.
						if (GameConfig.mostrarRachaJuego) {
								MenuPrincipal.instance.gameObject.GetComponent<MenuRachaDiaria> ().MostrarRecompensaDiaria ();
						}

					}
					if (datos.Contains ("art") && datos ["art"] != null && datos ["art"].ToString () != string.Empty && datos ["art"].ToString () != "null") {
						GameConfig.articulosComprados = int.Parse (datos ["art"].ToString ());
					}
					if (datos.Contains ("pw_n") && datos ["pw_n"] != null && datos ["pw_n"].ToString () != string.Empty && datos ["pw_n"].ToString () != "null") {
						GameConfig.partidasNormalesGanadas = int.Parse (datos ["pw_n"].ToString ());
					}
					if (datos.Contains ("pw_r") && datos ["pw_r"] != null && datos ["pw_r"].ToString () != string.Empty && datos ["pw_r"].ToString () != "null") {
						GameConfig.partidasRankingGanadas = int.Parse (datos ["pw_r"].ToString ());
					}

					if (datos ["svid"] != null && datos ["svid"] != string.Empty) {
						GameConfig.ultimoTimeCobradoVidas = -int.Parse (datos ["svid"].ToString ());
						if (GameConfig.ultimoTimeCobradoVidas >= 3600) {
							GameConfig.ultimoTimeCobradoVidas = 0;
						}
							
					}
					if (datos ["vid"] != null && datos ["vid"] != string.Empty) {
						GameConfig.numVidas = int.Parse (datos ["vid"].ToString ());
					}
					if (datos ["ret_act"] != null && datos ["ret_act"] != string.Empty) {
						GameConfig.retoAbierto = int.Parse(datos ["ret_act"].ToString ());
					}
					// The social id and nick become the local user, with 0 as the third argument.
					GameConfig.SetUsuario (id_face, nick_face, 0);
					
				}
				// Gold and premium currency are written on every platform, but only when the
				// fields are present and not the text "null".
				if (datos ["g"] != null && datos ["g"].ToString () != "null") {
					XMLManager.EscribirFichero ("/game.xml", "gold", datos ["g"] + string.Empty);
				}
				if (datos ["b"] != null && datos ["b"].ToString () != "null") {
					XMLManager.EscribirFichero ("/game.xml", "goldpremium", datos ["b"] + string.Empty);
				}
				GameConfig.Reini ();
				MenuPrincipal.instance.RefrescarStatusBar ();
			}
		}
		Debug.Log ("Face : Resultado Cargando false");
		// Clears error on every path that reaches here, so a completed call never reports an
		// error.
		cargando = false;error = false;
	}

	/// <summary>
	/// Fetches the ids of the player's social friends. Whenever r is not "0", the id dictionary is
	/// published and cargadaIdsFriendsFacebook becomes true, even if the signature check failed and
	/// the dictionary is empty.
	/// </summary>
	public static IEnumerator ImageFacebookFriends (string id_user)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;

		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", id_user } });
			
			
		var form = new WWWForm ();
		
		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www3 = new WWW (url + "face_graph.php", form);

		while (www3.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www3.isDone || !string.IsNullOrEmpty (www3.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www3.error);
			Debug.Log ("Resultado FAIL Graph :" + ultimaRespuesta);

			cargando = false;
			elapsedTime = tiempo;
			error = true;
			yield break;

		}
		ultimaRespuesta = www3.text;
		IDictionary datos = Json.Deserialize (www3.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Face Graph : Resultado vacio";
			cargando = false;
		} else {
			Dictionary<string, string> amigFaceId = new Dictionary<string, string> ();
			

			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString()) == datos ["s"].ToString ())) {
				
				if (datos ["f"] != null && datos ["f"] is IDictionary && ((IDictionary)datos ["f"]).Values.Count != 0) {
					foreach (DictionaryEntry friend in (IDictionary)datos ["f"]) {
						
						// Keys lose their first three characters to become friend ids, as in the
						// other friend lists.
						amigFaceId.Add (friend.Key.ToString ().Substring (3), friend.Value.ToString ());
						Debug.Log ("ID : " + friend.Key.ToString ().Substring (3) + " " + friend.Value);
					}
				}
			}

			Debug.Log ("CHECK 3 GRAPH FACE");
			SocialApi.SetFriendsFacebookIds (amigFaceId);

			SocialApi.cargadaIdsFriendsFacebook = true;
			Debug.Log ("CHECK 1 GRAPH FACE");
			cargando = false;
			Debug.Log ("CHECK 2 GRAPH FACE");
		}
	}


	/// <summary>
	/// Meaningful only once GetCargando is false. Until then it may still hold the value from the
	/// previous call.
	/// </summary>
	public static bool GetError ()
	{
		return error;
	}

	public static bool GetCargando()
	{
		return cargando;
	}
	
	/// <summary>
	/// Lets a caller set the busy flag directly, for example to mark itself busy before starting a
	/// coroutine.
	/// </summary>
	public static void SetCargando(bool esp)
	{
		cargando = esp;
	}

	/// <summary>
	/// Returns the raw reply or the status text from the most recent call that set it.
	/// </summary>
	public static string GetUltimaRespuesta ()
	{
		return ultimaRespuesta;
	}


	/// <summary>
	/// Despite the name, this returns a one-way MD5 digest of the UTF-8 bytes of the input followed
	/// by key, written as 32 lowercase hex characters. It signs outgoing data and checks the s
	/// field of replies.
	/// </summary>
	public static string Encrypt (string strToEncrypt)    
	{
		UTF8Encoding ue = new UTF8Encoding ();
		byte[] bytes = ue.GetBytes (strToEncrypt + key);
		
		
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
		byte[] hashBytes = md5.ComputeHash (bytes);


		string hash = string.Empty;
		// Each byte becomes two hex digits padded with a zero: 0x0A gives "0a" and 0xFF gives
		// "ff". MD5 always yields 16 bytes, so the result is already 32 characters and the final
		// pad leaves it unchanged.
		for (int i = 0; i < hashBytes.Length; i++) {
			hash += System.Convert.ToString (hashBytes [i], 16).PadLeft (2, '0');
		}
		return hash.PadLeft (32, '0');
	}

	/// <summary>
	/// Applies the player's look. Each of the four part strings is a mesh number and a texture
	/// number joined by an underscore, so "2_5" means mesh 2 and texture 5. A textGenero of "1"
	/// sets chico to true, and any other value sets it to false.
	/// </summary>
	private static void SetConfigPlayer (string textCabeS, string textTorsoS, string textPiernasS, string textPiesS, string textGenero, bool construirItemListaComprados)
	{
		string[] textCabe = textCabeS.Split ('_');
		string textCaMalla = textCabe [0];
		string textCaTextura = textCabe [1];

		string[] textTorso = textTorsoS.Split ('_');
		string textToMalla = textTorso [0];
		string textToTextura = textTorso [1];

		string[] textPiernas = textPiernasS.Split ('_');
		string textPiMalla = textPiernas [0];
		string textPiTextura = textPiernas [1];

		string[] textPies = textPiesS.Split ('_');
		string textPieMalla = textPies [0];
		string textPieTextura = textPies [1];

		int intDdlMallaCabeza = int.Parse (textCaMalla);
		int intDdlMallaTorso = int.Parse (textToMalla);
		int intDdlMallaPiernas = int.Parse (textPiMalla);
		int intDdlMallaPies = int.Parse (textPieMalla);

		PlayerConfig.numMallaCabeza = intDdlMallaCabeza;
		PlayerConfig.numMallaTorso = intDdlMallaTorso;
		PlayerConfig.numMallaPiernas = intDdlMallaPiernas;
		PlayerConfig.numMallaPies = intDdlMallaPies;

		int intDdlTexturaCabeza = int.Parse (textCaTextura);
		int intDdlTexturaTorso = int.Parse (textToTextura);
		int intDdlTexturaPiernas = int.Parse (textPiTextura);
		int intDdlTexturaPies = int.Parse (textPieTextura);

		PlayerConfig.numTexturaCabeza = intDdlTexturaCabeza;
		PlayerConfig.numTexturaTorso = intDdlTexturaTorso;
		PlayerConfig.numTexturaPiernas = intDdlTexturaPiernas;
		PlayerConfig.numTexturaPies = intDdlTexturaPies;
		PlayerConfig.chico  =  (textGenero == "1")?true:false;

		//Si hay acceso a la base de datos reconstruimos lista de cosas compradas
		if (construirItemListaComprados) {
			IDictionary itemValues = new Dictionary<string, IDictionary> ();
			IDictionary item_id = new Dictionary<string, object> ();
			IDictionary categoria = new Dictionary<string, string> ();
			IDictionary malla = new Dictionary<string, string> ();
			IDictionary textura = new Dictionary<string, string> ();
			IDictionary fecha = new Dictionary<string, string> ();
			item_id.Add ("S", "" + intDdlTexturaCabeza);
			categoria.Add ("S", "" + 1);
			malla.Add ("S", "00" + intDdlMallaCabeza);
			textura.Add ("S", "00" + intDdlTexturaCabeza);
			fecha.Add ("S", DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"));
		
			itemValues.Add ("id_item", item_id);
			itemValues.Add ("id_categoria", categoria);
			itemValues.Add ("malla", malla);
			itemValues.Add ("textura", textura);
			itemValues.Add ("fecha", fecha);

			ItemTienda itemCabeza = new ItemTienda (itemValues);
			itemCabeza.SetStringCategoria ("Cabeza");
			itemCabeza.SetComprado (true);

			// The same five inner dictionaries and the same outer dictionary are given new values
			// before each later item is built.
			item_id ["S"] = "" + (intDdlTexturaTorso + 4);
			categoria ["S"] = "" + 2;
			malla ["S"] = "00" + intDdlMallaTorso;
			textura ["S"] = "00" + intDdlTexturaTorso;
			fecha ["S"] = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
		
			itemValues ["id_item"] = item_id;
			itemValues ["id_categoria"] = categoria;
			itemValues ["malla"] = malla;
			itemValues ["textura"] = textura;
			itemValues ["fecha"] = fecha;

			ItemTienda itemTorso = new ItemTienda (itemValues);
			itemTorso.SetStringCategoria ("Torso");
			itemTorso.SetComprado (true);

			item_id ["S"] = "" + (intDdlTexturaPiernas + 10);
			categoria ["S"] = "" + 3;
			malla ["S"] = "00" + intDdlMallaPiernas;
			textura ["S"] = "00" + intDdlTexturaPiernas;
			fecha ["S"] = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
		
			itemValues ["id_item"] = item_id;
			itemValues ["id_categoria"] = categoria;
			itemValues ["malla"] = malla;
			itemValues ["textura"] = textura;
			itemValues ["fecha"] = fecha;

			ItemTienda itemPiernas = new ItemTienda (itemValues);
			itemPiernas.SetStringCategoria ("Piernas");
			itemPiernas.SetComprado (true);

			item_id ["S"] = "" + (intDdlTexturaPies + 12);
			categoria ["S"] = "" + 4;
			malla ["S"] = "00" + intDdlMallaPies;
			textura ["S"] = "00" + intDdlTexturaPies;
			fecha ["S"] = DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
		
			itemValues ["id_item"] = item_id;
			itemValues ["id_categoria"] = categoria;
			itemValues ["malla"] = malla;
			itemValues ["textura"] = textura;
			itemValues ["fecha"] = fecha;

			ItemTienda itemPies = new ItemTienda (itemValues);
			itemPies.SetStringCategoria ("Pies");
			itemPies.SetComprado (true);

			// The four items are added together and the shop lists are refreshed once, after all
			// of them are in.
			TiendaConfig.GetItemsCompradas ().Add (itemCabeza);
			TiendaConfig.GetItemsCompradas ().Add (itemTorso);
			TiendaConfig.GetItemsCompradas ().Add (itemPiernas);
			TiendaConfig.GetItemsCompradas ().Add (itemPies);
			TiendaConfig.RefrescarListasSegunComprasRealizadas ();
		
		}
	}

	/// <summary>
	/// Sends an error report to the server with the type, output and stack text plus the platform
	/// and device id. The reply is only checked and logged.
	/// </summary>
	public static IEnumerator RepError (string id ,string type, string output, string stack)
	{
		float tiempo = 0;
		elapsedTime = tiempo; 
		error = false;
		cargando = true;

		string json = Json.Serialize (new Dictionary<string, string> { { "id_user", id }, { "type", type }, { "output", output }, { "stack", stack }, { "plataforma", Plataforma.GetPlataforma() }, { "device", SystemInfo.deviceUniqueIdentifier } });
	
		Debug.Log ("ERROR IN :" + json);
		var form = new WWWForm ();

		form.AddField ("data", json);
		form.AddField ("data2", WWW.EscapeURL (Encrypt (json)));
		WWW www2 = new WWW (url + "error.php", form);

		while (www2.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}

		if (!www2.isDone || !string.IsNullOrEmpty (www2.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www2.error);
			Debug.Log ("Resultado ERROR FAIL :" + ultimaRespuesta);

			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
	
		}
		Debug.Log ("Resultado ERROR:" + www2.text);
		ultimaRespuesta = www2.text;
		IDictionary datos = Json.Deserialize (www2.text) as IDictionary;

		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		
		// As in CheckStatus, r "0" counts as an error.
		if (datos ["r"].ToString () == "0") {
			ultimaRespuesta = "Resultado STATUS vacio";
			error = true;
			cargando = false;
		} else {
			if (datos ["r"].ToString () == "1" && (Encrypt (datos ["i"].ToString () + datos ["t"].ToString() ) == datos ["s"].ToString () )) {
				Debug.Log ("Seguridad basica pasada ERROR");
			}
			cargando = false;
		}
	}

	/// <summary>
	/// Looks up the continent and country from a public geolocation service using an unsigned GET
	/// with no form and no key. The codes are stored in game.xml and in GameConfig.
	/// </summary>
	public static IEnumerator CheckContinente ()
	{
		float tiempo = 0;
		elapsedTime = tiempo;
		error = false;
		cargando = true;
		// This request does not use the game server address, and the reply carries no signature,
		// so it is applied without a check.
		WWW www = new WWW ("http://www.geoplugin.net/json.gp");
		
		
		while (www.isDone == false) {
			tiempo += Time.deltaTime;
			if (tiempo >= 10) {
				break;
			}
			yield return null;
		}
		
		if (!www.isDone || !string.IsNullOrEmpty (www.error)) {
			ultimaRespuesta = string.Format ("Error :! {0}", www.error);
			Debug.Log ("Resultado CONTINENTE FALLO :" + ultimaRespuesta);
			
			cargando = false;
			error = true;
			elapsedTime = tiempo;
			yield break;
			
		}
		Debug.Log ("Resultado CONTINENTE:" + www.text);
		
		ultimaRespuesta = www.text;
		IDictionary datos = Json.Deserialize (www.text) as IDictionary;		
		if (datos == null) {
			error = true;
			cargando = false;
			yield break;
		}
		
		// The continent code is read once and written to both game.xml and GameConfig, so the two
		// always hold the same text.
		string continente = datos ["geoplugin_continentCode"] + string.Empty;
		XMLManager.EscribirFichero ("/game.xml", "continente", continente);
		XMLManager.EscribirFichero ("/game.xml", "pais", datos ["geoplugin_countryCode"] + string.Empty);
		GameConfig.SetContinente (continente);
		GameConfig.SetPais (datos ["geoplugin_countryCode"] + string.Empty);
		
		cargando = false;
	}

	
}
