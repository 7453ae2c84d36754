// Placeholder until the scene's builder moves here from the tests.
public static class EscenaRunner
{
	public static void Construir () { }
}
