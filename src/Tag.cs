/// <summary>
/// Holds the fixed string names of game settings, one constant per setting, and an enum that
/// numbers the same settings plus GAME_TUTORIAL, which has no string constant here.
/// </summary>
public class Tag
{
    public const string GAME_CONTINENTE = "continente";
    public const string GAME_EXPERIENCIA = "experiencia";
    public const string GAME_FACEBOOK = "facebook";
    public const string GAME_GOLD = "gold";
    public const string GAME_GOLDPREMIUM = "goldpremium";
    public const string GAME_IDFACEBOOK = "idFacebook";
    public const string GAME_IDUSUARIO = "idUsuario";
    public const string GAME_INVITADO = "invitado";
    public const string GAME_NICKFACEBOOK = "nickFacebook";
    public const string GAME_NICKUSUARIO = "nickUsuario";
    public const string GAME_NIVEL = "nivel";
    public const string GAME_PAIS = "pais";
    public const string GAME_PRIMERAVEZ = "primeravez";
    public const string GAME_RANKING = "ranking";
    public const string GAME_VERSION = "version";

    /// <summary>
    /// Numbering is explicit from GOLD on: INVITADO is 6, RANKING 7, GOLD 8, GOLDPREMIUM 9,
    /// EXPERIENCIA 10, then NIVEL 11 through TUTORIAL 15.
    /// </summary>
    public enum GameConfigType
    {
        /// <summary>
        /// These first members are numbered implicitly from 0, so inserting a member above
        /// GAME_INVITADO would shift every value up to 6.
        /// </summary>
        GAME_PRIMERAVEZ,
        GAME_VERSION,
        GAME_IDUSUARIO,
        GAME_NICKUSUARIO,
        GAME_CONTINENTE,
        GAME_PAIS,
        GAME_INVITADO,
        GAME_GOLD = 8,
        GAME_GOLDPREMIUM = 9,
        /// <summary>
        /// The explicit 7 fills the gap after GAME_INVITADO at 6, so no two members share a value
        /// even though declaration order differs from numeric order.
        /// </summary>
        GAME_RANKING = 7,
        GAME_EXPERIENCIA = 10,
        GAME_NIVEL,
        GAME_FACEBOOK,
        GAME_NICKFACEBOOK,
        GAME_IDFACEBOOK,
        GAME_TUTORIAL
    }
}
