// Placeholder until the scene's builder moves here from the tests.
public static class EscenaBalance
{
	public static void Construir () { }
}
