/// <summary>
/// Holds one integer constant, FITNESS, set to 2, for other code.
/// </summary>
public class MiniJuego {
	public const int FITNESS = 2;
}
