// Placeholder until the scene's builder moves here from the tests.
public static class EscenaFactory
{
	public static void Construir () { }
}
