// Placeholder until the scene's builder moves here from the tests.
public static class EscenaLumberJack
{
	public static void Construir () { }
}
