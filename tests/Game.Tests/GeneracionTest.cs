// The sequence generators written for Fitness and Balance: what they build must be what their
// managers read, with the challenge's end marker at the step count of the challenge.
using System.Linq;
using UnityEngine;
using Xunit;

[Collection ("juego")]
public class GeneracionTest
{
	static T Generador<T> (int juego, int reto) where T : MonoBehaviour
	{
		Juego.Nuevo ();
		Random.seed = 3;
		XMLManager.Ini ();
		GameConfig.Ini ();
		GameConfig.SetTutorialHecho (juego, "1");
		NetworkManager.retoGame = true;
		NetworkManager.numReto = reto;
		return new GameObject ("Generacion").AddComponent<T> ();
	}

	[Fact]
	public void FitnessMovimientosYFinDeReto ()
	{
		// Challenge 2 asks for 25 moves: FitnessManager ends it as passed at the -1 step.
		int[] s = Generador<FitnessGeneracion> (2, 2).GenerarSecuencia ();
		Assert.Equal (100, s.Length);
		Assert.Equal (-1, s [25]);
		Assert.All (s.Where ((v, i) => i != 25), v => Assert.InRange (v, 0, 3));
		Assert.Equal (4, s.Distinct ().Count (v => v >= 0));
	}

	[Fact]
	public void BalanceVientosYFinDeReto ()
	{
		// Challenge 7 asks for 35 winds: BalanceManager ends it as won at the -99 step, which it
		// reads only among the winds blowing the negative way.
		BalanceGeneracion g = Generador<BalanceGeneracion> (3, 7);
		int[] s = g.GenerarSecuencia ();
		float[] t = g.GenerarSecuenciaTimeOut ();
		Assert.Equal (100, t.Length);
		Assert.Equal (-99, s [35]);
		int[] vientos = s.Where ((v, i) => i != 35).ToArray ();
		Assert.All (vientos, v => Assert.InRange (Mathf.Abs (v), 1, g.maxFuerzaViento));
		Assert.Contains (vientos, v => v > 0);
		Assert.Contains (vientos, v => v < 0);
		Assert.All (t, x => Assert.InRange (x, 2f, 4.5f));
	}
}
