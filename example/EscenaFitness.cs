// Scene 2, Fitness: the host's part. The colossus shows a move and the player answers with the two
// flag buttons (left: moves 0 and 2, right: 1 and 3). The scene holds the HUD and results screen,
// the generator with its bonus coins, the manager, and the tutorial with the flags it pulses and
// the arrows it shows. No physics: the game reads only the taps.
using System.Linq;
using UnityEngine;

public static class EscenaFitness
{
	public static void Construir ()
	{
		GamePlayGui gui = Escena.Gui ();
		Escena.Hijo ("FitnessGeneracion").AddComponent<FitnessGeneracion> ().monedas = Enumerable.Range (0, 3).Select (i => Escena.Moneda (1, "Moneda" + i)).ToArray ();
		Escena.Manager<FitnessManager, PlayerFitness> (gui, m => {
			// The flags' panel, shown when the match starts.
			m.guiBotones = Escena.Hijo ("Botones", null, false);
			TutorialFitness t = m.tutoFit = Escena.Hijo ("TutorialFitness").AddComponent<TutorialFitness> ();
			t.enabled = false; // the manager turns it on while the tutorial is not done
			t.botonIzq = Bandera ("BanderaIzq", m.guiBotones.transform, m, "ButtonBanderaIzq");
			t.botonDer = Bandera ("BanderaDer", m.guiBotones.transform, m, "ButtonBanderaDer");
			t.fleIzq = Escena.Widget<UISprite> ("FleIzq", m.guiBotones.transform).gameObject;
			t.fleIzq.AddComponent<TweenAlpha> ();
			t.fleDer = Escena.Widget<UISprite> ("FleDer", m.guiBotones.transform).gameObject;
			t.fleDer.AddComponent<TweenAlpha> ();
			Escena.Tutorial (t);
			// The player's clips, by the names its moves play.
			m.animacionesChico = Clips ("chico");
			m.animacionesChica = Clips ("chica");
		});
	}

	// A flag: an NGUI button with the scale tween the tutorial pulses.
	static TweenScale Bandera (string nombre, Transform padre, Component destino, string funcion)
	{
		return Escena.Tween<TweenScale> (Escena.Boton (nombre, padre, destino, funcion));
	}

	static AnimationClip[] Clips (string genero)
	{
		return new[] { "idle", "levantar_l", "levantar_r", "ganar", "perder" }.Select (n => new AnimationClip { name = "anim_fitness_" + genero + "_" + n }).ToArray ();
	}
}
