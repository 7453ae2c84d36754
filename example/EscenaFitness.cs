// Placeholder until the scene's builder moves here from the tests.
public static class EscenaFitness
{
	public static void Construir () { }
}
