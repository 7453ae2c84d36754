// Placeholder until the scene's builder moves here from the tests.
public static class EscenaClassRoom
{
	public static void Construir () { }
}
