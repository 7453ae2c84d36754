// Placeholder until the scene's builder moves here from the tests.
public static class EscenaRope
{
	public static void Construir () { }
}
