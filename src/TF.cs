/// <summary>
/// Tutorial flags, by mini-game number, for GameConfig.Get/SetTutorialHecho.
/// </summary>
public class TF {
	public const int FITNESS = 2;
	public const int ROPE = 4;
	public const int CLASSROOM = 5;
	public const int KITCHEN = 7;
	public const int LUMBERJACK = 8;
}
