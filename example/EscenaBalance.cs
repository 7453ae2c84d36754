// Scene 3, Balance: the host's part. Each player stands on a board on a correcting stick; the wind
// tilts the board and the player tilts the phone (Input.acceleration, read by InputManager) to keep
// it level. The scene holds the HUD and results screen, the input reader, the generator with its
// bonus coins, the manager with the sticks and the wind arrow, and the tutorial. No physics: the
// manager turns the boards itself.
using System.Linq;
using UnityEngine;

public static class EscenaBalance
{
	public static void Construir ()
	{
		GamePlayGui gui = Escena.Gui ();
		Escena.Hijo ("InputManager").AddComponent<InputManager> ();
		Escena.Hijo ("BalanceGeneracion").AddComponent<BalanceGeneracion> ().monedas = Enumerable.Range (0, 3).Select (i => Escena.Moneda (2, "Moneda" + i)).ToArray ();
		Escena.Manager<BalanceManager, PlayerBalance> (gui, m => {
			m.palosCorrectores = Escena.Varios ("Palos");
			foreach (GameObject p in m.palosCorrectores) p.AddComponent<MeshRenderer> ();
			// The wind arrow turns with its parent; both it and its label's fade wait for the match.
			m.flechaViento = Escena.Widget<UISprite> ("FlechaViento", Escena.Hijo ("Viento").transform, false);
			m.coloresFlechaViento = new Color32[8];
			m.alphaLabelViento = Escena.Tween<TweenAlpha> (Escena.Widget<UILabel> ("LabelViento", null).gameObject);
			m.gTuto = Escena.Hijo ("RotarMovil", null, false);
			TutorialBalance t = m.tutoMovimiento = Escena.Hijo ("TutorialBalance").AddComponent<TutorialBalance> ();
			t.enabled = false; // the manager turns it on while the tutorial is not done
			t.rot = Escena.Tween<TweenRotation> (Escena.Hijo ("FlechaTutorial", t.transform));
			t.alpha1 = Escena.Tween<TweenAlpha> (Escena.Hijo ("Alpha1", t.transform));
			t.alpha2 = Escena.Tween<TweenAlpha> (Escena.Hijo ("Alpha2", t.transform));
			t.alpha3 = Escena.Tween<TweenAlpha> (Escena.Hijo ("Alpha3", t.transform));
			Escena.Tutorial (t);
			// The player's clips, by the names its balance and fall play.
			m.animacionesChico = Clips ("chico");
			m.animacionesChica = Clips ("chica");
		});
	}

	static AnimationClip[] Clips (string genero)
	{
		return new[] { "estable_01", "estable_02_derecha", "estable_02_izquierda", "estable_03_derecha", "estable_03_izquierda",
			"caer_derecha", "caer_izquierda", "caer_derecha_idle", "caer_izquierda_idle", "ganar" }
			.Select (n => new AnimationClip { name = "anim_balance_" + genero + "_" + n }).ToArray ();
	}
}
