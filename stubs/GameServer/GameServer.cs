// Stand-in for the game's web server (http://gameserver.example/*.php: JSON signed with MD5 as
// WebServices makes and checks it) and for the other hosts the game asks: www.geoplugin.net
// (country), graph.facebook.com (pictures), crosspromo.example (cross-promotion). Loopback only.
// The engine stand-in's WWW sends it every request when GAME_WEB_STANDIN is set, with the original
// host in the header X-Original-Host. Players (with the days of their check-ins) are kept in memory
// while it runs; the shop catalogue and the reward tables are in catalogo.json; the key, the
// country, the status flags and the cross-promotion answers come from settings (README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public static class GameServerStandIn
{
	class Jugador
	{
		public string id, nick, nickC = "", pais, cont, idFace = "", nickFace = "", gen = "1";
		public int gold, diam, exp, lvl = 1, puntos, vidas = 10, reto = 1, art, pwN, pwR, nrg;
		// The days of the check-ins, oldest first; the streak days spent on the streak achievement,
		// by the day of the claim; the days of the last daily invite and share.
		public List<DateTime> entradas = new List<DateTime> ();
		public Dictionary<DateTime, int> gastados = new Dictionary<DateTime, int> ();
		public DateTime? invito, compartio;
		public string[] pj = { "1_1", "1_1", "1_1", "1_1" };
		public List<string> amigos = new List<string> (), amigosFace = new List<string> (), noTienda = new List<string> ();
		public Dictionary<string, string> comprados = new Dictionary<string, string> (), logros = new Dictionary<string, string> ();
	}

	/// <summary>The signing key (WebServices.key): setting GAME_SERVER_KEY, or Start's argument.</summary>
	public static string Key = Env ("GAME_SERVER_KEY", "YOUR_SIGNING_KEY");
	static readonly object cerrojo = new object ();
	static readonly byte[] png = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGP4DwQACfsD/fteaysAAAAASUVORK5CYII=");
	static readonly JsonElement catalogo = JsonDocument.Parse (typeof (GameServerStandIn).Assembly.GetManifestResourceStream ("catalogo.json")).RootElement;
	// The days in a row each level of the streak achievement asks (LogroObject).
	static readonly int[] diasLogroRacha = { 5, 10, 20, 50, 100 };
	static readonly int[] monedas = { 20, 20, 15, 10, 5 }, monedasRank = { 250, 250, 100, 0, 0 }, exper = { 25, 25, 15, 10, 5 }, experRank = { 100, 100, 50, 25, 15 }, puntosRank = { 20, 20, 15, 5, 0 };
	static HttpListener listener;
	static int puerto;
	static Dictionary<string, Jugador> jugadores;

	/// <summary>The seeded players, Facebook friends of the Facebook stand-in's account: id, nick,
	/// country, continent, ranking points, Facebook id.</summary>
	public static readonly string[][] Sembrados = {
		new[] { "demo_1", "Lola", "ES", "EU", "140", "100002" }, new[] { "demo_2", "Max", "US", "NA", "95", "100003" },
		new[] { "demo_3", "Yuki", "JP", "AS", "60", "100004" }, new[] { "demo_4", "Pablo", "ES", "EU", "30", "100005" } };

	/// <summary>Run alone: serves until stopped; the command "day" on its input moves every player's
	/// check-ins one day back.</summary>
	public static void Main (string[] args)
	{
		int port = int.Parse (args.Length > 0 ? args [0] : Env ("GAME_SERVER_PORT", "8765"));
		Console.WriteLine ("Game server stand-in on http://127.0.0.1:" + Start (port) + "/");
		string linea;
		while ((linea = Console.ReadLine ()) != null)
			if (linea.Trim () == "day") {
				lock (cerrojo)
					foreach (Jugador j in jugadores.Values.Distinct ().Where (j => j.entradas.Count > 0))
						UltimaEntrada (j.id, j.entradas.Last ().AddDays (-1));
				Console.WriteLine ("every player's check-ins are a day older");
			}
		Thread.Sleep (Timeout.Infinite);
	}

	/// <summary>Listens on the port (0: a free one) with a fresh store of players and returns the port; if it already runs, returns its port.</summary>
	public static int Start (int port = 0, string key = null)
	{
		lock (cerrojo) {
			if (listener == null || key != null)
				Key = key ?? Env ("GAME_SERVER_KEY", "YOUR_SIGNING_KEY");
			if (listener != null)
				return puerto;
			if (port == 0) {
				TcpListener libre = new TcpListener (IPAddress.Loopback, 0);
				libre.Start ();
				port = ((IPEndPoint)libre.LocalEndpoint).Port;
				libre.Stop ();
			}
			jugadores = new Dictionary<string, Jugador> ();
			foreach (string[] s in Sembrados)
				jugadores [s [0]] = new Jugador { id = s [0], nick = s [1], pais = s [2], cont = s [3], puntos = int.Parse (s [4]), lvl = 5, exp = 500, idFace = s [5], nickFace = s [1] };
			HttpListener l = new HttpListener ();
			l.Prefixes.Add ("http://127.0.0.1:" + port + "/");
			l.Start ();
			listener = l;
			puerto = port;
			new Thread (() => Bucle (l)) { IsBackground = true }.Start ();
			return puerto;
		}
	}

	public static void Stop ()
	{
		lock (cerrojo) {
			if (listener != null)
				listener.Close ();
			listener = null;
		}
	}

	static void Bucle (HttpListener l)
	{
		while (true) {
			HttpListenerContext c;
			try {
				c = l.GetContext ();
			} catch (Exception) {
				return;
			}
			try {
				Atender (c);
			} catch (Exception e) {
				// Stopped while answering: the server ends quietly.
				if (!l.IsListening)
					return;
				Console.WriteLine ("GameServer: " + e);
				try {
					c.Response.StatusCode = 500;
					c.Response.Close ();
				} catch (Exception) {
				}
			}
		}
	}

	static void Atender (HttpListenerContext c)
	{
		string host = c.Request.Headers ["X-Original-Host"] ?? "gameserver.example";
		string ruta = c.Request.Url.AbsolutePath;
		string cuerpo = new StreamReader (c.Request.InputStream, Encoding.UTF8).ReadToEnd ();
		string tipo = "text/plain";
		byte[] salida = null;
		if (host == "www.geoplugin.net" && ruta == "/json.gp") {
			salida = Json (new Dictionary<string, object> { { "geoplugin_countryCode", Env ("GAME_SERVER_COUNTRY", "ES") }, { "geoplugin_continentCode", Env ("GAME_SERVER_CONTINENT", "EU") } });
		} else if (host == "graph.facebook.com" && ruta.EndsWith ("/Picture") || host == "crosspromo.example" && ruta.EndsWith (".png")) {
			salida = png;
			tipo = "image/png";
		} else if (host == "crosspromo.example" && ruta == "/cross.php") {
			salida = Encoding.UTF8.GetBytes (Env ("GAME_SERVER_CROSSPROMO_LINK", "http://crosspromo.example/"));
		} else if (host == "crosspromo.example" && ruta == "/crosspopup.php") {
			salida = Encoding.UTF8.GetBytes (Env ("GAME_SERVER_CROSSPROMO_SESSIONS", "3"));
		} else if (host == "gameserver.example" && ruta.EndsWith (".php")) {
			var form = HttpUtility.ParseQueryString (cuerpo);
			Dictionary<string, object> r;
			lock (cerrojo)
				r = Servicio (ruta.Substring (1, ruta.Length - 5), form ["data"], form ["data2"]);
			if (r != null)
				salida = Json (r);
			tipo = "application/json; charset=utf-8";
		}
		c.Response.StatusCode = salida == null ? 404 : 200;
		c.Response.ContentType = tipo;
		salida = salida ?? new byte[0];
		c.Response.ContentLength64 = salida.Length;
		c.Response.OutputStream.Write (salida, 0, salida.Length);
		c.Response.Close ();
	}

	/// <summary>Answers one endpoint of WebServices: r "0" when data2 is not the signature of data.</summary>
	static Dictionary<string, object> Servicio (string nombre, string data, string data2)
	{
		var cero = new Dictionary<string, object> { { "r", "0" } };
		var dos = new Dictionary<string, object> { { "r", "2" } };
		if (data == null || Firma (data) != data2)
			return cero;
		Dictionary<string, string> d = JsonSerializer.Deserialize<Dictionary<string, string>> (data);
		string id = d.GetValueOrDefault ("id_user") ?? "";
		Jugador j = jugadores.GetValueOrDefault (id);
		var r = new Dictionary<string, object> { { "r", "1" }, { "i", id }, { "t", DateTimeOffset.UtcNow.ToUnixTimeSeconds () + "" } };
		string[] firmados = { "i", "t" };
		switch (nombre) {
		case "reg":
			bool nuevo = j == null;
			if (nuevo) {
				j = jugadores [id] = new Jugador { id = id, nick = d ["nick_user"], pais = Texto (d.GetValueOrDefault ("pais"), Env ("GAME_SERVER_COUNTRY", "ES")), cont = Texto (d.GetValueOrDefault ("continente"), Env ("GAME_SERVER_CONTINENT", "EU")) };
				foreach (string item in new[] { "1", "5", "11", "13" })
					j.comprados [item] = Ahora ();
			}
			j.amigos = Amigos (d);
			Datos (j, r);
			r ["d"] = nuevo ? "1" : "0";
			firmados = new[] { "i", "p", "g", "b", "lvl", "t" };
			break;
		case "ref":
			string viejo = d.GetValueOrDefault ("id_user_old");
			if (j == null && viejo != null && jugadores.Remove (viejo, out j)) {
				j.id = id;
				j.nick = d ["nick_user"];
				jugadores [id] = j;
			}
			if (j == null)
				return cero;
			if (viejo != null)
				j.amigos = Amigos (d);
			Datos (j, r);
			r ["rf"] = "0";
			firmados = new[] { "i", "l", "g", "b", "lvl", "t" };
			break;
		case "checkin":
			if (j != null)
				Entrar (j);
			r ["f"] = Lista (Amigos (d), false);
			r ["rf"] = "0";
			break;
		case "fast_checkin":
		case "error":
			break;
		case "status":
			r ["v"] = "1.20";
			r ["e"] = j == null ? "0" : "1";
			r ["o_m"] = Env ("GAME_SERVER_OFFER", "0");
			r ["ma"] = Env ("GAME_SERVER_MAINTENANCE", "0");
			r ["ret_act"] = (j == null ? 1 : j.reto) + "";
			r ["it"] = catalogo.GetProperty ("it");
			r ["itnt"] = catalogo.GetProperty ("itnt");
			if (j != null) {
				r ["itp"] = j.comprados.Select (p => Item ("it", p.Key, p.Value)).ToList ();
				r ["itntp"] = j.noTienda.Select (p => Item ("itnt", p, Ahora ())).ToList ();
				r ["logl"] = j.logros.Select (p => new Dictionary<string, object> { { "id_logro", S (p.Key) }, { "nivel", S (p.Value) } }).ToList ();
			}
			break;
		case "shop":
			JsonElement it = Buscar ("it", d ["id_item"]);
			if (j == null || it.ValueKind == JsonValueKind.Undefined || j.comprados.ContainsKey (d ["id_item"]))
				return cero;
			if (int.Parse (Campo (it, "nivel")) > j.lvl || !Pagar (j, int.Parse (Campo (it, "precio")), Campo (it, "tipo_precio") == "1"))
				return dos;
			j.comprados [d ["id_item"]] = Ahora ();
			r ["art"] = ++j.art + "";
			break;
		case "shopnotienda":
			if (j == null)
				return cero;
			string idItem = d ["id_item"];
			JsonElement pack;
			if (idItem.StartsWith ("t_") && catalogo.GetProperty ("diamantes").TryGetProperty (idItem.Substring (2), out pack)) {
				j.diam += pack.GetInt32 ();
			} else if (idItem.StartsWith ("v_") && catalogo.GetProperty ("vidas").TryGetProperty (idItem.Substring (2), out pack)) {
				if (!Pagar (j, pack [0].GetInt32 (), true))
					return dos;
				j.vidas += pack [1].GetInt32 ();
			} else {
				it = Buscar ("itnt", idItem);
				if (it.ValueKind == JsonValueKind.Undefined)
					return cero;
				string[] valor = Campo (it, "valor").Split ('_');
				if (!Pagar (j, int.Parse (valor [0]), Campo (it, "tipo_precio") == "1"))
					return dos;
				if (valor.Length == 2)
					j.gold += int.Parse (valor [1]);
				if (Campo (it, "id_categoria") == "1" && !j.noTienda.Contains (idItem))
					j.noTienda.Add (idItem);
			}
			break;
		case "equip":
			if (j == null)
				return cero;
			j.pj = new[] { d ["cabeza"], d ["torso"], d ["piernas"], d ["pies"] };
			j.gen = d ["chico"];
			break;
		case "report_game":
			if (j == null)
				return cero;
			if (d ["update"] == "1") {
				int pos = int.Parse (d ["pos"]);
				j.gold += int.Parse (d ["ext"]);
				if (d ["mapa"] != "-1") {
					j.gold += monedas [pos];
					SumarExp (j, exper [pos]);
					j.pwN += pos == 1 ? 1 : 0;
				}
				if (d ["reto"] == "1") {
					j.reto++;
					SumarExp (j, 100 / Math.Max (1, 12 - j.reto) + 10 * (j.reto - 2));
					j.gold += catalogo.GetProperty ("retos") [j.reto - 2].GetInt32 ();
				} else if (d ["reto"] == "2") {
					j.vidas = Math.Max (0, j.vidas - 1);
				}
			}
			r ["n"] = j.lvl + "";
			r ["c"] = j.gold + "";
			r ["e"] = j.exp + "";
			r ["pw_n"] = j.pwN + "";
			break;
		case "report_ranking":
			if (j == null)
				return cero;
			if (d ["acc"] == "2") {
				j.gold -= j.nrg < 4 ? new[] { 0, 50, 100, 150 } [j.nrg] : j.nrg <= 8 ? 200 : 500;
				j.nrg++;
			} else if (d ["acc"] == "3") {
				int pos = int.Parse (d ["pos"]);
				j.puntos += puntosRank [pos];
				j.gold += monedasRank [pos] + int.Parse (d ["ext"]);
				SumarExp (j, experRank [pos]);
				j.pwR += pos == 1 ? 1 : 0;
			}
			r ["n"] = j.lvl + "";
			r ["e"] = j.exp + "";
			r ["c"] = j.gold + "";
			r ["l"] = j.puntos + "";
			r ["pw_r"] = j.pwR + "";
			Posiciones (j, r);
			break;
		case "report_varios":
			if (j == null)
				return cero;
			// The daily invite (acc 1) and share (acc 2) pay 100 coins once a day.
			if (d ["acc"] == "1" && !Hoy (j.invito)) {
				j.invito = DateTime.Today;
				j.gold += 100;
			} else if (d ["acc"] == "2" && !Hoy (j.compartio)) {
				j.compartio = DateTime.Today;
				j.gold += 100;
			} else if (d ["acc"] == "3") {
				j.nickC = d ["val"];
			}
			r ["ifr"] = Hoy (j.invito) ? "1" : "0";
			r ["fus"] = Hoy (j.compartio) ? "1" : "0";
			r ["c"] = j.gold + "";
			break;
		case "report_logros":
			if (j == null)
				return cero;
			JsonElement premios = catalogo.GetProperty ("logros").GetProperty (d ["id_logro"]);
			int premio = premios [Math.Min (int.Parse (d ["nivel"]), premios.GetArrayLength ()) - 1].GetInt32 ();
			j.logros [d ["id_logro"]] = d ["nivel"];
			if (d ["id_logro"] == "1")
				j.gastados [DateTime.Today] = j.gastados.GetValueOrDefault (DateTime.Today) + diasLogroRacha [Math.Min (int.Parse (d ["nivel"]), 5) - 1];
			if (d ["id_logro"] == "5")
				j.diam += premio;
			else
				j.gold += premio;
			r ["g"] = (d ["id_logro"] == "5" ? j.diam : j.gold) + "";
			break;
		case "rank_reports":
			string pais = j == null ? Env ("GAME_SERVER_COUNTRY", "ES") : j.pais;
			r ["ni_w"] = Ranking (null).Take (100).SelectMany (p => new[] { "n_" + Nick (p), "i_" + p.id }).ToList ();
			r ["top_w"] = JsonSerializer.Serialize (Ranking (null).Take (100).Select (p => new[] { p.id, p.puntos + "" }));
			r ["ni_c"] = Ranking (pais).Take (100).SelectMany (p => new[] { "n_" + Nick (p), "i_" + p.id }).ToList ();
			r ["top_c"] = JsonSerializer.Serialize (Ranking (pais).Take (100).Select (p => new[] { p.id, p.puntos + "" }));
			if (j != null)
				Posiciones (j, r);
			break;
		case "connect_face":
			if (j == null)
				return cero;
			j.idFace = d ["id_facebook"];
			j.nickFace = d ["nick_facebook"];
			jugadores [j.idFace] = j;
			List<string> face = Amigos (d), antes = j.amigosFace;
			j.amigosFace = jugadores.Values.Distinct ().Where (p => p != j && face.Contains (p.idFace)).Select (p => p.id).ToList ();
			Datos (j, r);
			r ["f"] = Lista (j.amigosFace, false);
			// New friends: the game rebuilds its friends list.
			r ["rf"] = j.amigosFace.SequenceEqual (antes) ? "0" : "1";
			r ["ct"] = "1";
			r ["ret_act"] = j.reto + "";
			break;
		case "face_graph":
			if (j == null)
				return cero;
			r ["f"] = Lista (j.amigosFace, true);
			break;
		default:
			return null;
		}
		r ["s"] = Firma (string.Concat (firmados.Select (k => (string)r [k])));
		return r;
	}

	/// <summary>The fields Registro and Refresco read about the player.</summary>
	static void Datos (Jugador j, Dictionary<string, object> r)
	{
		r ["p"] = j.pais;
		r ["c"] = j.cont;
		r ["g"] = j.gold + "";
		r ["b"] = j.diam + "";
		r ["lvl"] = j.lvl + "";
		r ["l"] = j.puntos + "";
		r ["e"] = j.exp + "";
		for (int k = 0; k < 4; k++)
			r ["pj" + (k + 1)] = j.pj [k];
		r ["gen"] = j.gen;
		r ["f"] = Lista (j.amigos, false);
		r ["ff"] = Lista (j.amigosFace, false);
		r ["nf"] = j.nickFace;
		r ["if"] = j.idFace;
		r ["vid"] = j.vidas + "";
		r ["svid"] = "0";
		r ["nrg"] = j.nrg + "";
		r ["ifr"] = Hoy (j.invito) ? "1" : "0";
		r ["fus"] = Hoy (j.compartio) ? "1" : "0";
		// The streak: the days in a row up to this check-in. Its popup shows on a day's first
		// check-in (not the very first); the streak achievement counts the days not yet spent on it.
		bool primera = Entrar (j);
		int racha = 0;
		while (j.entradas.Contains (DateTime.Today.AddDays (-racha)))
			racha++;
		r ["stk"] = racha + "";
		r ["sstk"] = primera && j.entradas.Count > 1 ? "1" : "0";
		r ["lstk"] = Math.Max (0, racha - j.gastados.Where (g => g.Key > DateTime.Today.AddDays (-racha)).Sum (g => g.Value)) + "";
		r ["art"] = j.art + "";
		r ["pw_n"] = j.pwN + "";
		r ["pw_r"] = j.pwR + "";
		if (j.nickC != "")
			r ["ni_c"] = j.nickC;
		Posiciones (j, r);
	}

	/// <summary>A check-in: today joins the player's days; true if it is the day's first.</summary>
	static bool Entrar (Jugador j)
	{
		if (j.entradas.Contains (DateTime.Today))
			return false;
		j.entradas.Add (DateTime.Today);
		return true;
	}

	static bool Hoy (DateTime? dia)
	{
		return dia == DateTime.Today;
	}

	/// <summary>Host: the player's last check-in was on that day; the other stored days move with it,
	/// as if the days between had passed.</summary>
	public static void UltimaEntrada (string id, DateTime dia)
	{
		lock (cerrojo) {
			Jugador j = jugadores [id];
			TimeSpan d = dia.Date - j.entradas.Last ();
			j.entradas = j.entradas.Select (e => e + d).ToList ();
			j.gastados = j.gastados.ToDictionary (g => g.Key + d, g => g.Value);
			j.invito += d;
			j.compartio += d;
		}
	}

	static void Posiciones (Jugador j, Dictionary<string, object> r)
	{
		r ["rp_w"] = Ranking (null).IndexOf (j) + "";
		r ["rp_c"] = Ranking (j.pais).IndexOf (j) + "";
	}

	/// <summary>Players with ranking points, most first; of one country unless pais is null.</summary>
	static List<Jugador> Ranking (string pais)
	{
		return jugadores.Values.Distinct ().Where (p => p.puntos > 0 && (pais == null || p.pais == pais)).OrderByDescending (p => p.puntos).ThenBy (p => p.id).ToList ();
	}

	/// <summary>The registered players among ids, as WebServices reads friends: "id_" + id to the nick (or the Facebook id).</summary>
	static Dictionary<string, string> Lista (List<string> ids, bool idFace)
	{
		var f = new Dictionary<string, string> ();
		foreach (string a in ids)
			if (jugadores.ContainsKey (a))
				f ["id_" + a] = idFace ? jugadores [a].idFace : Nick (jugadores [a]);
		return f;
	}

	static List<string> Amigos (Dictionary<string, string> d)
	{
		return d.Where (p => p.Key.StartsWith ("id_friend")).Select (p => p.Value).ToList ();
	}

	static bool Pagar (Jugador j, int precio, bool diamantes)
	{
		if ((diamantes ? j.diam : j.gold) < precio)
			return false;
		if (diamantes)
			j.diam -= precio;
		else
			j.gold -= precio;
		return true;
	}

	/// <summary>BalanceoJuego.CalculoNivel after adding the experience.</summary>
	static void SumarExp (Jugador j, int exp)
	{
		j.exp += exp;
		int k = j.lvl + 1;
		j.lvl = j.exp < 40 ? 1 : j.exp < 90 ? 2 : j.exp < 220 ? 3 : j.exp < 420 ? 4 : j.exp < 1080 ? 5
			: j.exp >= (int)Math.Floor ((k + k) * 6 + k * (k / 2f) * (k / 3f)) * 10 ? k : j.lvl;
	}

	static JsonElement Buscar (string lista, string id)
	{
		return catalogo.GetProperty (lista).EnumerateArray ().FirstOrDefault (e => Campo (e, "id_item") == id);
	}

	/// <summary>A catalogue item as the player's bought list has it: with its date.</summary>
	static Dictionary<string, object> Item (string lista, string id, string fecha)
	{
		var item = Buscar (lista, id).EnumerateObject ().ToDictionary (p => p.Name, p => (object)p.Value);
		item ["fecha"] = S (fecha);
		return item;
	}

	/// <summary>The text of a catalogue field, kept as {"S": text} or {"N": text}.</summary>
	static string Campo (JsonElement e, string campo)
	{
		return e.GetProperty (campo).EnumerateObject ().First ().Value.GetString ();
	}

	static Dictionary<string, string> S (string valor)
	{
		return new Dictionary<string, string> { { "S", valor } };
	}

	static string Nick (Jugador j)
	{
		return j.nickC != "" ? j.nickC : j.nick;
	}

	/// <summary>WebServices.Encrypt: MD5 of the text and the key, in lower-case hex.</summary>
	static string Firma (string texto)
	{
		return Convert.ToHexStringLower (MD5.HashData (Encoding.UTF8.GetBytes (texto + Key)));
	}

	static string Ahora ()
	{
		return DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss");
	}

	static byte[] Json (Dictionary<string, object> r)
	{
		return Encoding.UTF8.GetBytes (JsonSerializer.Serialize (r));
	}

	static string Texto (string valor, string otro)
	{
		return string.IsNullOrEmpty (valor) ? otro : valor;
	}

	static string Env (string nombre, string otro)
	{
		return Texto (Environment.GetEnvironmentVariable (nombre), otro);
	}
}
