/// <summary>
/// Body parts, numbered like the shop item categories (1 head to 4 feet).
/// </summary>
public enum Parte {
	Cabeza = 1,
	Torso = 2,
	Piernas = 3,
	Pies = 4
}
