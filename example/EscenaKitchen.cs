// Placeholder until the scene's builder moves here from the tests.
public static class EscenaKitchen
{
	public static void Construir () { }
}
