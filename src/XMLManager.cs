/*
 * Keeps three save files in the persistent data path: game.xml, friends.xml and estadisticas.xml.
 * Each is stored as a <datos> element whose content is the Base64 Rijndael encryption of the real
 * child elements. Ini loads all three into static strings holding the decrypted <datos> form,
 * creating them from templates when missing and migrating game.xml when its stored version
 * differs. Reads parse these memory strings; writes change the memory copy first and then
 * overwrite the whole file re-encrypted. Ini must run first, since the memory strings start out
 * null.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class XMLManager
{
	public const string version = "1.20";

	/// <summary>
	/// Position of the version element among game.xml's children, as listed in the template.
	/// </summary>
	private const int indiceVersion = 1;

	/// <summary>
	/// Set when the save files had to be created from scratch, on first run or after a broken
	/// game.xml; callers may read and reset it.
	/// </summary>
	private static bool xmlCreadoPrimeraVez = false;
	
	/// <summary>
	/// Must stay declared before the templates: static initialisers run in text order, and the
	/// templates call Encrypt, which reads this key.
	/// </summary>
	private static string key = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";

	private static string dataMemoryGame;
	
	private static string dataMemoryFriends;

	private static string dataMemoryMejoresTiempos;
	
	/// <summary>
	/// Default game.xml, encrypted once at type initialisation; its child order defines the indices
	/// used by the positional EscribirFichero and by migration.
	/// </summary>
	private static string defineFileGame = "<datos>" + Encrypt ("<primeravez>1</primeravez><version>" + version + "</version><idUsuario></idUsuario><nickUsuario></nickUsuario><continente></continente><pais></pais><invitado>1</invitado><ranking>0</ranking><gold>0</gold><goldpremium>0</goldpremium><experiencia>0</experiencia><nivel>1</nivel><facebook>0</facebook><nickFacebook></nickFacebook><idFacebook></idFacebook><tutorial1>0</tutorial1><tutorial2>0</tutorial2><tutorial3>0</tutorial3><tutorial4>0</tutorial4><tutorial5>0</tutorial5><tutorial6>0</tutorial6><tutorial7>0</tutorial7><tutorial8>0</tutorial8><tutorial9>0</tutorial9><tutorial10>0</tutorial10><tutorial11>0</tutorial11><tutorial12>0</tutorial12>") + "</datos>";
	
	/// <summary>
	/// Empty friends list; its empty content passes through Decrypt unchanged.
	/// </summary>
	private static string defineFileFriends = "<datos></datos>";
	
	private static string defineFileMejoresTiempos = "<datos>" + Encrypt ("<recordminijuego1>-1</recordminijuego1><recordminijuego2>-1</recordminijuego2><recordminijuego3>-1</recordminijuego3><recordminijuego4>-1</recordminijuego4><recordminijuego5>-1</recordminijuego5><recordminijuego6>-1</recordminijuego6><recordminijuego7>-1</recordminijuego7><recordminijuego8>-1</recordminijuego8><recordminijuego9>-1</recordminijuego9><recordminijuego10>-1</recordminijuego10>") + "</datos>";
	
	private static bool dataMemoryLoaded = false;
	
	public static void Ini ()
	{
		if (CheckExistFile ()) {
			//Primero cargaremos el archivo que contiene los datos del usuario del juego
			LoadXMLToMemory("/game.xml");
			//Cargaremos los amigos que tiene el usuario de face para mandarles un mensaje
			LoadXMLToMemory("/friends.xml");
			//Cargaremos los tiempos de los minijuegos
			LoadXMLToMemory("/estadisticas.xml");
			
			// Only an existing game.xml is checked for a version change; freshly created files
			// already carry the current one.
			UpdateNewVersion();
		} else {
			xmlCreadoPrimeraVez = true;
			CrearXML ();
			//Primero cargaremos el archivo que contiene los datos del usuario del juego
			LoadXMLToMemory("/game.xml");
			//Cargaremos los amigos que tiene el usuario de face para mandarles un mensaje
			LoadXMLToMemory("/friends.xml");
			//Cargaremos los tiempos de los minijuegos
			LoadXMLToMemory("/estadisticas.xml");
		}
	}

	/// <summary>
	/// Reads the old values from memory, rebuilds game.xml from the template, copies the old values
	/// back by position, and then restores the current version at indiceVersion. Fields must
	/// therefore keep their order between versions: an old file with 20 children overwrites
	/// positions 0 to 19 of the new template.
	/// </summary>
	private static void UpdateNewVersion() {
		string[] valores = LeerFichero ("/game.xml");
		
		if (valores != null) {
			if (valores[indiceVersion] != version) {
				//Nueva version
				Debug.Log("Update Version");
				CrearFile ("/game.xml", defineFileGame);
				LoadXMLToMemory ("/game.xml");
				MigrarDatos("/game.xml", valores);
				EscribirFichero("/game.xml", indiceVersion, version);
			}
		}
	}

	/// <summary>
	/// Only game.xml decides whether the save set exists.
	/// </summary>
	private static bool CheckExistFile ()
	{
		FileInfo newFile = new FileInfo (Path () + "/game.xml");

		return newFile.Exists;
	}



	private static void CrearXML ()
	{
		CrearFile ("/game.xml", defineFileGame);
		CrearFile ("/friends.xml", defineFileFriends);
		CrearFile ("/estadisticas.xml", defineFileMejoresTiempos);
	}



	public static void ReiniciarXMLFriends ()
	{
		CrearFile ("/friends.xml", defineFileFriends);
	}



	/// <summary>
	/// Overwrites the file with the template, then parses the template, which throws if it is not
	/// well-formed; the parsed document is not kept.
	/// </summary>
	private static void CrearFile (string direc, string define)
	{
		StreamWriter sw;
		FileInfo t = new FileInfo (Path () + direc);
		sw = t.CreateText ();
		sw.Write (define);
		sw.Close ();
		
		XmlDocument xmldoc = new XmlDocument ();
		Debug.Log ("*** " + define);
		xmldoc.LoadXml (define);
	}



	/// <summary>
	/// Loads one file into its memory string. If game.xml fails to parse, all three files are
	/// recreated and reloaded and xmlCreadoPrimeraVez is set; a broken friends.xml is only reset to
	/// empty. The return after each recovery keeps this call from using its unloaded reader.
	/// </summary>
	private static void LoadXMLToMemory (string fi)
	{
		XmlDocument xmlReader = new XmlDocument ();
		
		if (!fi.Equals ("/estadisticas.xml")) {
			try {
				xmlReader.Load (Path () + fi);
			} catch (Exception e) {
				if (fi.Equals ("/friends.xml")) {
					ReiniciarXMLFriends ();
					LoadXMLToMemory (fi);
					return;
				}
				xmlCreadoPrimeraVez = true;
				CrearXML ();
				//Primero cargaremos el archivo que contiene los datos del usuario del juego
				LoadXMLToMemory("/game.xml");
				//Cargaremos los amigos que tiene el usuario de face para mandarles un mensaje
				LoadXMLToMemory("/friends.xml");
				//Cargaremos los tiempos de los minijuegos
				LoadXMLToMemory("/estadisticas.xml");
				return;
			}
		}

		// Decrypts the <datos> content, then wraps it in a fresh <datos> element so memory holds
		// parseable plaintext XML.
		if (fi.Equals ("/game.xml")) {
			dataMemoryGame = Decrypt (xmlReader.GetElementsByTagName ("datos").Item (0).InnerXml);
			xmlReader = new XmlDocument ();
			XmlElement xmlInfo;
			xmlInfo = xmlReader.CreateElement ("datos");
			xmlReader.AppendChild (xmlInfo);
			xmlReader.ChildNodes.Item (0).InnerXml = dataMemoryGame;
			dataMemoryGame = xmlReader.InnerXml;
		} else if (fi.Equals ("/friends.xml")) {
			dataMemoryFriends = Decrypt (xmlReader.GetElementsByTagName ("datos").Item (0).InnerXml);
			xmlReader = new XmlDocument ();
			XmlElement xmlInfo;
			xmlInfo = xmlReader.CreateElement ("datos");
			xmlReader.AppendChild (xmlInfo);
			xmlReader.ChildNodes.Item (0).InnerXml = dataMemoryFriends;
			dataMemoryFriends = xmlReader.InnerXml;
		} else if (fi.Equals ("/estadisticas.xml")) {
			// estadisticas.xml is created when missing and recreated once if it fails to parse.
			FileInfo t = new FileInfo (Path () + "/estadisticas.xml");
			if (!t.Exists) {
				//estadisticas.xml no existe se crea
				CrearFile ("/estadisticas.xml", defineFileMejoresTiempos);
			}
			try {
				xmlReader.Load (Path () + fi);
			} catch (Exception e) {
				//estadisticas.xml no existe se crea
				CrearFile ("/estadisticas.xml", defineFileMejoresTiempos);
				xmlReader.Load (Path () + fi);
			}
			dataMemoryMejoresTiempos = Decrypt (xmlReader.GetElementsByTagName ("datos").Item (0).InnerXml);
			xmlReader = new XmlDocument ();
			XmlElement xmlInfo;
			xmlInfo = xmlReader.CreateElement ("datos");
			xmlReader.AppendChild (xmlInfo);
			xmlReader.ChildNodes.Item (0).InnerXml = dataMemoryMejoresTiempos;
			dataMemoryMejoresTiempos = xmlReader.InnerXml;
		}
		
		dataMemoryLoaded = true;
	}

	private static void MigrarDatos (string fichero, string[] contenido)
	{
		int index = 0;
		foreach (string elementoContenido in contenido) {
			EscribirFichero (fichero, index, elementoContenido);
			++index;
		}
	}



	/// <summary>
	/// Sets the first element named tag in the memory copy; with no such element, memory and file
	/// are rewritten unchanged. Setting InnerXml parses val as markup, and val + string.Empty turns
	/// null into an empty string.
	/// </summary>
	public static void EscribirFichero (string tipo, string tag, string val)
	{
		XmlDocument xmlWriter = new XmlDocument ();
		
		try {
			xmlWriter.LoadXml (SwitchTipo (tipo));
		} catch (Exception e) {
			return;
		}
	
		XmlNodeList elemList = xmlWriter.GetElementsByTagName (tag);
		
		if (elemList.Count > 0) {
			elemList.Item(0).InnerXml = val + string.Empty;
		}
		
		// Memory is updated before the disk write, so if the file no longer parses the method
		// returns with only memory changed.
		SaveSwitchTipo (tipo, xmlWriter.InnerXml);
		string dataWrited = xmlWriter.ChildNodes.Item(0).InnerXml;
		
		try {
			xmlWriter.Load (Path () + tipo);
		} catch (Exception e) {
			return;
		}
		
		StreamWriter sw = new StreamWriter (Path () + tipo);
		sw.Write ("<datos>" + Encrypt (dataWrited) + "</datos>");
		sw.Close ();
	}



	/// <summary>
	/// Works like the tag overload but picks the child of &lt;datos&gt; by index, in the order
	/// LeerFichero returns.
	/// </summary>
	public static void EscribirFichero (string tipo, int position, string val)
	{
		XmlDocument xmlWriter = new XmlDocument ();
		
		try {
			xmlWriter.LoadXml (SwitchTipo (tipo));
		} catch (Exception e) {
			return;
		}
		
		XmlNodeList elemList = xmlWriter.GetElementsByTagName ("datos");
		
		if (elemList.Count > 0) {
			elemList.Item(0).ChildNodes.Item(position).InnerXml = val + string.Empty;
		}
		
		SaveSwitchTipo (tipo, xmlWriter.InnerXml);
		string dataWrited = xmlWriter.ChildNodes.Item(0).InnerXml;
		
		try {
			xmlWriter.Load (Path () + tipo);
		} catch (Exception e) {
			return;
		}
		
		StreamWriter sw = new StreamWriter (Path () + tipo);
		sw.Write ("<datos>" + Encrypt (dataWrited) + "</datos>");
		sw.Close ();
	}



	/// <summary>
	/// Each friend is a &lt;friend&gt; element whose id, nick and facebook children are read by
	/// position. An existing id has its nick and facebook replaced; otherwise a new friend is
	/// appended. Nick uses InnerText, so characters such as &lt; are escaped, while id and facebook
	/// are parsed as markup.
	/// </summary>
	public static void AddFriend (string id, string nick, string facebook)
	{
		XmlDocument xmlWriter = new XmlDocument ();
		
		try {
			xmlWriter.LoadXml (SwitchTipo ("/friends.xml"));
		} catch (Exception e) {
			return;
		}
	
		XmlNodeList elemList = xmlWriter.GetElementsByTagName ("datos");
		
		foreach (XmlNode node in elemList) {
			foreach (XmlNode nodeChild in node.ChildNodes) {
				if (nodeChild.ChildNodes.Item (0).InnerXml == id) {
					nodeChild.ChildNodes.Item (1).InnerText = nick;
					nodeChild.ChildNodes.Item (2).InnerXml = facebook;
					SaveSwitchTipo ("/friends.xml", xmlWriter.InnerXml);
					string dataWritedFriend = xmlWriter.ChildNodes.Item (0).InnerXml;
					StreamWriter sw = new StreamWriter (Path () + "/friends.xml");
					sw.Write ("<datos>" + Encrypt (dataWritedFriend) + "</datos>");
					sw.Close ();
					
					Debug.Log ("Modificar POR QUE se hizo amigo de FACE (" + nodeChild.ChildNodes.Item (2).InnerXml + ") " + nodeChild.ChildNodes.Item (1).InnerXml);
					return;
				}
			}
		}
		
		XmlNode xmlFriend = xmlWriter.CreateElement ("friend");
		
		XmlNode xmlId = xmlWriter.CreateElement ("id");
		xmlId.InnerXml = id;
		
		XmlNode xmlNick = xmlWriter.CreateElement ("nick");
		xmlNick.InnerText = nick;
		
		XmlNode xmlFacebook = xmlWriter.CreateElement ("facebook");
		xmlFacebook.InnerXml = facebook;
		
		xmlFriend.AppendChild (xmlId);
		xmlFriend.AppendChild (xmlNick);
		xmlFriend.AppendChild (xmlFacebook);
		
		// With no friends yet, LastChild is null, and InsertAfter with a null reference inserts at
		// the start.
		elemList.Item (0).InsertAfter (xmlFriend, elemList.Item (0).LastChild);
		
		SaveSwitchTipo ("/friends.xml", xmlWriter.InnerXml);
		string dataWrited = xmlWriter.ChildNodes.Item (0).InnerXml;
		StreamWriter sw2 = new StreamWriter (Path () + "/friends.xml");
		sw2.Write ("<datos>" + Encrypt (dataWrited) + "</datos>");
		sw2.Close ();
	}



	/// <summary>
	/// Adds to the caller's dictionary, id to nick, every friend whose facebook value matches, or
	/// all of them when facebook is "-1". An id already present is kept, except in the "-1" case,
	/// where an entry with facebook "1" overwrites its nick. Returns the same dictionary, unchanged
	/// if the memory copy does not parse.
	/// </summary>
	public static Dictionary<string, string> LeerFriends (Dictionary<string, string> friends, string facebook)
	{
		XmlDocument xmlReader = new XmlDocument ();
		
		try {
			xmlReader.LoadXml (SwitchTipo ("/friends.xml"));
		} catch (Exception e) {
			return friends;
		}
		
		XmlNodeList elemList = xmlReader.GetElementsByTagName ("datos");
		
		int total = 0;
		
		foreach (XmlNode node in elemList) {
			foreach (XmlNode nodeChild in node.ChildNodes) {
				if (nodeChild.ChildNodes.Item (2).InnerXml == facebook || facebook == "-1") {
					if (friends.ContainsKey (nodeChild.ChildNodes.Item (0).InnerXml)) {
						if (facebook == "-1" && nodeChild.ChildNodes.Item (2).InnerXml == "1") {
							friends [nodeChild.ChildNodes.Item (0).InnerXml] = nodeChild.ChildNodes.Item (1).InnerText;
						}
					} else {
						friends.Add (nodeChild.ChildNodes.Item (0).InnerXml, nodeChild.ChildNodes.Item (1).InnerText);
					}
				}
				total++;
			}
		}
		
		return friends;
	}



	/// <summary>
	/// Returns the inner XML of each child of &lt;datos&gt; in document order, read from memory; if
	/// the memory copy does not parse, the values come from the default template instead.
	/// </summary>
	public static string[] LeerFichero (string tipo)
	{
		XmlDocument xmlReader = new XmlDocument ();
		XmlNodeList elemList;
		
		try {
			xmlReader.LoadXml (SwitchTipo (tipo));
		} catch (Exception) {
			xmlReader.LoadXml (SwitchTipoCrear (tipo));
		}
		
		elemList = xmlReader.GetElementsByTagName ("datos");

		string[] valores = new string[elemList.Item (0).ChildNodes.Count];
		int index = 0;
		foreach (XmlNode node in elemList) {
			foreach (XmlNode nodeChild in node.ChildNodes) {
				string elemento = nodeChild.InnerXml;
				valores[index] = elemento;
				++index;
			}
		}
		
		return valores;
	}
	
	
	
	/// <summary>
	/// Unknown names give an empty string, which LoadXml rejects, so the writers return without
	/// doing anything.
	/// </summary>
	private static string SwitchTipo (string tipo)
	{
		if (tipo.Equals ("/game.xml")) {
			return dataMemoryGame;
		} else if (tipo.Equals ("/friends.xml")) {
			return dataMemoryFriends;
		} else if (tipo.Equals ("/estadisticas.xml")) {
			return dataMemoryMejoresTiempos;
		}
		
		return string.Empty;
	}
	
	
	
	private static void SaveSwitchTipo (string tipo, string info)
	{
		if (tipo.Equals ("/game.xml")) {
			dataMemoryGame = info;
		} else if (tipo.Equals ("/friends.xml")) {
			dataMemoryFriends = info;
		} else if (tipo.Equals ("/estadisticas.xml")) {
			dataMemoryMejoresTiempos = info;
		}
	}
	
	
	
	private static string SwitchTipoCrear (string tipo)
	{
		if (tipo.Equals ("/game.xml")) {
			return defineFileGame;
		} else if (tipo.Equals ("/friends.xml")) {
			return defineFileFriends;
		} else if (tipo.Equals ("/estadisticas.xml")) {
			return defineFileMejoresTiempos;
		}
		
		return string.Empty;
	}

	
	
	public static bool GetXMLCreadoPrimeraVez() {
		return xmlCreadoPrimeraVez;
	}

	
	
	public static void SetXMLCreadoPrimeraVez(bool creadoPrimera) {
		xmlCreadoPrimeraVez = creadoPrimera;
	}

	
	
	private static string Path ()
	{
		return Application.persistentDataPath + "/";
	}



	/// <summary>
	/// Rijndael in ECB mode with PKCS7 padding needs no IV, so the key alone decrypts; the key's
	/// UTF-8 bytes must number 16, 24 or 32. Output is Base64 so it fits inside the &lt;datos&gt;
	/// element as text.
	/// </summary>
	public static string Encrypt (string toEncrypt)
	{
		byte[] keyArray = Encoding.UTF8.GetBytes (key);
		byte[] toEncryptArray = Encoding.UTF8.GetBytes (toEncrypt);
		
		
				RijndaelManaged rDel = new RijndaelManaged ();
				rDel.Key = keyArray;
				rDel.Mode = CipherMode.ECB;
				rDel.Padding = PaddingMode.PKCS7;


		ICryptoTransform cTransform = rDel.CreateEncryptor ();
		byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);

		return Convert.ToBase64String (resultArray, 0, resultArray.Length);
	}



	/// <summary>
	/// Content containing one of the marker names is taken as plaintext and returned as is, so
	/// unencrypted files are also accepted. Empty content returns empty; anything else must be
	/// valid Base64 encrypted with the same key.
	/// </summary>
	public static string Decrypt (string toDecrypt)
	{
		if (toDecrypt.Contains ("primeravez")
			|| toDecrypt.Contains ("friend")
		    || toDecrypt.Contains ("recordminijuego1")
		    ) {
			return toDecrypt;
		} else {
				if (toDecrypt.Length == 0) {
					return String.Empty;
				}

				byte[] keyArray = Encoding.UTF8.GetBytes (key);
				byte[] toEncryptArray = Convert.FromBase64String (toDecrypt);
			


				RijndaelManaged rDel = new RijndaelManaged ();
				rDel.Key = keyArray;
				rDel.Mode = CipherMode.ECB;
				rDel.Padding = PaddingMode.PKCS7;
			
		

				ICryptoTransform cTransform = rDel.CreateDecryptor ();
				byte[] resultArray = cTransform.TransformFinalBlock (toEncryptArray, 0, toEncryptArray.Length);
			
				return Encoding.UTF8.GetString (resultArray);
		}
	}
}
