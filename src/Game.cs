/// <summary>
/// Mini-game numbers; 0 is the shop.
/// </summary>
public enum Game {
	Tienda = 0,
	Runner = 1,
	Fitness = 2,
	Balance = 3,
	Rope = 4,
	Classroom = 5,
	Factory = 6,
	Kitchen = 7,
	LumberJack = 8
}
