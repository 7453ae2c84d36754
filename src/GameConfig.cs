/*
 * Keeps the game's saved settings and this run's state as static members. Ini loads the string
 * arrays info and records from two XML files through XMLManager, and every accessor reads them, so
 * Ini must run before any getter or setter. Each entry in info sits at a Tag.GameConfigType index.
 * Most setters change the array and then write the same value to the file by tag name or by
 * position. Numbers are stored as decimal strings and parsed again on read. The public session
 * fields below are kept in memory only and are never written to a file here.
 */
using UnityEngine;

public class GameConfig {


    public const int MAX_PLAYERS = 4;
    public const int NUM_MINIJUEGOS = 8;
    public const int RECOMPENSA_ORO_BONUS = 1;
    
    /// <summary>
    /// RETO_ESCENARIO, RETO_ESCENARIO_RECOMPENSA, RETO_ESCENARIO_LABEL and RETO_ESCENARIO_INFO each
    /// have 40 entries and line up by position, so an edit to one needs the matching edit in the
    /// others. Each code here matches the prefix of the label at the same position: 0 with RUNNER,
    /// 1 with FITNESS and 2 with BALANCE.
    /// </summary>
    public static readonly int[] RETO_ESCENARIO =
        new int[]{0,1,0,0,1,0,2,0,1,2,0,0,1,2,0,0,1,2,0,0,2,1,0,0,2,1,0,1,2,0,0,1,2,0,0,0,2,1,2,0};
    
    public static readonly int[] RETO_ESCENARIO_RECOMPENSA =
        new int[]{50,80,100,150,150,200,200,250,250,300,300,300,300,300,350,350,400,400,450,
                    800,450,450,450,500,500,600,600,650,650,650,700,700,700,800,800,800,1000,1200,1500,2000};
    
    public static readonly string[] RETO_ESCENARIO_LABEL =
        new string[] {"RETO_RUNNER_1", "RETO_FITNESS_1","RETO_RUNNER_1", "RETO_RUNNER_2", "RETO_FITNESS_2",
        "RETO_RUNNER_1", "RETO_BALANCE_2", "RETO_RUNNER_1",
        "RETO_FITNESS_2", "RETO_BALANCE_1", "RETO_RUNNER_1", "RETO_RUNNER_1",
        "RETO_FITNESS_1", "RETO_BALANCE_1", "RETO_RUNNER_1","RETO_RUNNER_1", "RETO_FITNESS_2",
        "RETO_BALANCE_1","RETO_RUNNER_2","RETO_RUNNER_1","RETO_BALANCE_2",
        "RETO_FITNESS_1","RETO_RUNNER_1","RETO_RUNNER_1","RETO_BALANCE_1",
        "RETO_FITNESS_2","RETO_RUNNER_1","RETO_FITNESS_2","RETO_BALANCE_1","RETO_RUNNER_2",
        "RETO_RUNNER_1","RETO_FITNESS_2","RETO_BALANCE_2","RETO_RUNNER_1",
        "RETO_RUNNER_1","RETO_RUNNER_2", "RETO_BALANCE_1","RETO_FITNESS_2","RETO_BALANCE_1","RETO_RUNNER_1"};

	public static readonly int[] RETO_ESCENARIO_INFO =
        new int[]{0,25,0,40,25,0,35,0,33,2,0,0,1,2,0,0,40,40,75,
                    0,60,1,2,2,0,40,1,40,0,95,0,45,70,0,0,110,2,48,2,0};
	
	public static int ESCENA_MENUINICIO = 0;
	public static int ESCENA_RUNNER = 1;
	
	/// <summary>
	/// info holds the game.xml values by Tag.GameConfigType index, and records holds the
	/// estadisticas.xml values by minigame number. Both stay null until Ini runs.
	/// </summary>
	private static string[] info;
	private static string[] records;

   private static bool iniciado = false;


    
    public static bool versionOk = true;
    public static bool multiCuenta = false;

    private static bool invitadoRealizadoSesion = false;
    public static int posicionRankingMundial = -1;
    public static int posicionRankingNacional = -1;
    public static int rachaEntrarJuego = 1;
    public static int rankedGamesToday = 0;
    public static bool mostrarRachaJuego = false;
    public static int rachaEntrarJuegoLogro = 1;
    public static int partidasNormalesGanadas = 0;
    public static int partidasRankingGanadas = 0;
    public static int articulosComprados = 0;
    public static bool shareFaceTwitterToday = false;
    public static bool invitadoAmigoToday = false;
    
    private static string customNick = string.Empty;
    
    public static int numRepeticiones = 0;
    public static int numVidas = 0;
    public static float ultimoTimeCobradoVidas;
    public static int retoAbierto = 1;

    public static void Ini (){

		// Because of this guard, a second call to Ini keeps the in-memory edits instead of
		// reloading them. Reini is the only way here to reload game.xml.
		if (!iniciado) {
			info = XMLManager.LeerFichero ("/game.xml");
			records = XMLManager.LeerFichero ("/estadisticas.xml");
		}

		Debug.Log ("***SIZE INFO " + records.Length);
		iniciado = true;
    }

    public static void Reini (){
        // Reloads only game.xml. Values that were set only in memory are lost, such as those from
        // SetContinente and SetPais.
        info = XMLManager.LeerFichero("/game.xml");
    }

    public static string GetValue(int position) {
        return info[position];
    }

    /// <summary>
    /// Writes to the file by index, while the named setters below write by tag name through the
    /// other EscribirFichero overload.
    /// </summary>
    public static void SetValue(int pos, string val) {
        info[pos] = val;
        XMLManager.EscribirFichero("/game.xml", pos, val);
    }
    

    /// <summary>
    /// Always marks the account as not a guest by storing "0" both in memory and in the file.
    /// </summary>
    public static void SetUsuario(string id, string nick) {
        info[(int)Tag.GameConfigType.GAME_IDUSUARIO] = id;
        info[(int)Tag.GameConfigType.GAME_NICKUSUARIO] = nick;
        info[(int)Tag.GameConfigType.GAME_INVITADO] = "0";
        XMLManager.EscribirFichero("/game.xml", "idUsuario", id);
        XMLManager.EscribirFichero("/game.xml", "nickUsuario", nick);
        XMLManager.EscribirFichero("/game.xml", "invitado", "0");
    }

    /// <summary>
    /// The flag is stored as its decimal text. IsInvitado counts only an exact "1" as a guest, so a
    /// value of 2 would read as not a guest.
    /// </summary>
    public static void SetUsuario(string id, string nick, int invitado) {
        info[(int)Tag.GameConfigType.GAME_IDUSUARIO] = id;
        info[(int)Tag.GameConfigType.GAME_NICKUSUARIO] = nick;
        info[(int)Tag.GameConfigType.GAME_INVITADO] = invitado + string.Empty;
        XMLManager.EscribirFichero("/game.xml", "idUsuario", id);
        XMLManager.EscribirFichero("/game.xml", "nickUsuario", nick);
        XMLManager.EscribirFichero("/game.xml", "invitado", invitado + string.Empty);
    }

    /// <summary>
    /// Unlike SetUsuario, this leaves the invitado flag unchanged.
    /// </summary>
    public static void SetInvitado(string id, string nick) {
        info[(int)Tag.GameConfigType.GAME_IDUSUARIO] = id;
        info[(int)Tag.GameConfigType.GAME_NICKUSUARIO] = nick;
        XMLManager.EscribirFichero("/game.xml", "idUsuario", id);
        XMLManager.EscribirFichero("/game.xml", "nickUsuario", nick);
    }


    public static void SetGold(int gold) {
        info[(int)Tag.GameConfigType.GAME_GOLD] = gold + string.Empty;
        XMLManager.EscribirFichero("/game.xml", "gold", gold + string.Empty);
    }

    public static void SetGoldPremium(int gold) {
        info[(int)Tag.GameConfigType.GAME_GOLDPREMIUM] = gold + string.Empty;
        XMLManager.EscribirFichero("/game.xml", "goldpremium", gold + string.Empty);
    }

    /// <summary>
    /// int.Parse throws if the entry is empty or not numeric. Unlike GetLevel and GetRanking, this
    /// has no default.
    /// </summary>
    public static int GetGold() {
        return int.Parse(info[(int)Tag.GameConfigType.GAME_GOLD]);
    }

    public static int GetGoldPremium() {
        return int.Parse(info[(int)Tag.GameConfigType.GAME_GOLDPREMIUM]);
    }

    public static string GetIdUsuario() {
        return info[(int)Tag.GameConfigType.GAME_IDUSUARIO];
    }

    public static string GetNickUsuario() {
        return info[(int)Tag.GameConfigType.GAME_NICKUSUARIO];
    }

    public static string GetNickFacebook() {
        return info[(int)Tag.GameConfigType.GAME_NICKFACEBOOK];
    }

    public static bool IsInvitado() {
        return info[(int)Tag.GameConfigType.GAME_INVITADO].Equals("1");
    }

    public static bool IsIntegradoFacebook() {
        return info[(int)Tag.GameConfigType.GAME_FACEBOOK].Equals("1");
    }

    /// <summary>
    /// An empty or null level defaults to 1.
    /// </summary>
    public static int GetLevel() {
        if (info[(int)Tag.GameConfigType.GAME_NIVEL] == null || info[(int)Tag.GameConfigType.GAME_NIVEL].Equals(string.Empty))
            return 1;
        return int.Parse(info[(int)Tag.GameConfigType.GAME_NIVEL]);
    }

    public static int GetExperiencia() {
        
        return int.Parse(info[(int)Tag.GameConfigType.GAME_EXPERIENCIA]);
    }

    /// <summary>
    /// Uses the GAME_NICKFACEBOOK entry when it is non-empty, and otherwise the user nick, cut to
    /// its first 10 characters. For example, "Jugador12345" (12 characters) becomes "Jugador123".
    /// </summary>
    public static string GetNickUsuarioLimited()
    {
        if (info[(int)Tag.GameConfigType.GAME_NICKFACEBOOK] != null && !info[(int)Tag.GameConfigType.GAME_NICKFACEBOOK].Equals(string.Empty))
        {
            if (info[(int)Tag.GameConfigType.GAME_NICKFACEBOOK].Length > 10)
                return info[(int)Tag.GameConfigType.GAME_NICKFACEBOOK].Substring(0, 10);
            else
                return info[(int)Tag.GameConfigType.GAME_NICKFACEBOOK];
        }
        else
        {
            if (info[(int)Tag.GameConfigType.GAME_NICKUSUARIO].Length > 10)
                return info[(int)Tag.GameConfigType.GAME_NICKUSUARIO].Substring(0, 10);
            else
                return info[(int)Tag.GameConfigType.GAME_NICKUSUARIO];
        }
    }

    /// <summary>
    /// Tutorial numbers start at 1. num 1 reads the GAME_TUTORIAL slot and num 3 reads
    /// GAME_TUTORIAL + 2.
    /// </summary>
    public static bool GetTutorialHecho(int num) {
        return info[(int)Tag.GameConfigType.GAME_TUTORIAL + (num - 1)].Equals("1");
    }

    public static void SetTutorialHecho(int num, string val) {
        info[(int)Tag.GameConfigType.GAME_TUTORIAL + (num - 1)] = val;
        // The file write uses a fixed base position of 15. It stays in step with the in-memory
        // slot only while GAME_TUTORIAL equals 15.
        XMLManager.EscribirFichero("/game.xml", 15 + (num - 1), val);
    }

    /// <summary>
    /// The custom nick is kept only in memory, so it resets on each run.
    /// </summary>
    public static bool GetNickCambiado() {
        return (customNick!= string.Empty);
    }

    /// <summary>
    /// Both SetContinente and SetPais change only the in-memory array. Nothing here saves these two
    /// values to game.xml.
    /// </summary>
    public static void SetContinente(string str) {
        info[(int)Tag.GameConfigType.GAME_CONTINENTE] = str;
    }

    public static void SetPais(string str) {
        info[(int)Tag.GameConfigType.GAME_PAIS] = str;
    }

    public static string GetContinente() {
        return info[(int)Tag.GameConfigType.GAME_CONTINENTE];
    }

    public static string GetPais() {
        return info[(int)Tag.GameConfigType.GAME_PAIS];
    }

    /// <summary>
    /// Maps the stored continent code to a server region and builds a host name from it. AF maps to
    /// EU, OC to JP, SA and NA to US, and AS to JP when the country is JP or to ASIA otherwise. Any
    /// other code passes through lowercased. The JP check must run before the general AS rule. For
    /// example, continent AS with country JP gives "jp", while with country CN it gives "asia".
    /// </summary>
    public static string GetContinenteServidorCercano() {
        string continenteServidor = info[(int)Tag.GameConfigType.GAME_CONTINENTE];
        if (continenteServidor.Equals("AF"))
            continenteServidor = "EU";

        if (continenteServidor.Equals("OC"))
            continenteServidor = "JP";

        if (continenteServidor.Equals("SA"))
            continenteServidor = "US";

        if (continenteServidor.Equals("AS") && info[(int)Tag.GameConfigType.GAME_PAIS].Equals("JP"))
            continenteServidor = "JP";

        if (continenteServidor.Equals("AS"))
            continenteServidor = "ASIA";

        if (continenteServidor.Equals("NA"))
            continenteServidor = "US";

        return string.Format("app-{0}.exitgamescloud.com", continenteServidor.ToLower());
    }

    /// <summary>
    /// Records are strings indexed by minigame number. SetRecord stores the value as text in memory
    /// and in estadisticas.xml.
    /// </summary>
    public static string GetRecord(int numMiniJuego) {
        return records[numMiniJuego];
    }

    public static void SetRecord(int numMiniJuego, int valor) {
        records[numMiniJuego] = valor + string.Empty;
        XMLManager.EscribirFichero("/estadisticas.xml", numMiniJuego, valor + string.Empty);
    }

    /// <summary>
    /// An empty or null ranking is reported as "0".
    /// </summary>
    public static string GetRanking() {
        if (info[(int)Tag.GameConfigType.GAME_RANKING] == null || info[(int)Tag.GameConfigType.GAME_RANKING].Equals(string.Empty))
            return "0";
        return info[(int)Tag.GameConfigType.GAME_RANKING];
    }

    public static void SetRanking(int valor) {
        info[(int)Tag.GameConfigType.GAME_RANKING] = valor + string.Empty;
        XMLManager.EscribirFichero("/game.xml", "ranking", valor + string.Empty);
    }

    public static bool GetPrimeraVez() {
        return info[(int)Tag.GameConfigType.GAME_PRIMERAVEZ].Equals("1");
    }

    public static void SetPrimeraVez(int valor) {
        info[(int)Tag.GameConfigType.GAME_PRIMERAVEZ] = valor + string.Empty;
        XMLManager.EscribirFichero("/game.xml", "primeravez", valor + string.Empty);
    }

    /// <summary>
    /// Held in memory only, so it starts false on every run.
    /// </summary>
    public static void SetInvitadosRealizadosEstaSesion(bool st) {
        invitadoRealizadoSesion = st;
    }

    public static bool GetInvitadosRealizadosEstaSesion() {
        return invitadoRealizadoSesion;
    }


    public static void SetCustomNick(string cNick ){
        customNick = cNick;
    }


    /// <summary>
    /// Priority order: the custom nick, then the GAME_NICKFACEBOOK entry when non-empty, then the
    /// user nick. An empty custom nick counts as unset.
    /// </summary>
    public static string GetPriorityNick() {
        if (customNick == null || customNick.Equals(string.Empty)) {
            if ( (GetNickFacebook() != null) && !GetNickFacebook().Equals(string.Empty))
                return GetNickFacebook ();
            else return GetNickUsuario();
        } else
            return customNick;
    }





}
