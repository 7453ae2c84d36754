/// <summary>
/// Holds the file names, each with a leading slash, for statistics, friends and game data.
/// </summary>
public class Fichero
{
    public const string ESTADISTICAS = "/estadisticas.xml";
    public const string FRIENDS = "/friends.xml";
    public const string GAME = "/game.xml";
}
