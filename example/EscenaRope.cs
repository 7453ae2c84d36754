// Scene 4, Rope: the host's part. The players stand in a row along the rope, which turns round
// them; the player holds a touch to jump and lets go to come down. The scene holds the HUD and
// results screen, the touch reader, the camera, the floor, the generator with its coin, the manager
// with the rope, the tutorial, and the host's physics (FisicaRope).
using System.Linq;
using UnityEngine;

public static class EscenaRope
{
	public static void Construir ()
	{
		GamePlayGui gui = Escena.Gui ();
		Escena.Hijo ("InputManager").AddComponent<InputManager> ();
		GameObject camara = Escena.Hijo ("Camara");
		camara.transform.position = new Vector3 (0, 2, -12);
		camara.AddComponent<Camera> ();
		camara.tag = "MainCamera";
		// The floor, its top at y 0, which the rope brushes at the bottom of each turn.
		GameObject suelo = Escena.Hijo ("Suelo");
		suelo.tag = "Escenario";
		suelo.AddComponent<BoxCollider> ().center = new Vector3 (0, -0.5f, 0);
		RopeGeneracion gen = Escena.Hijo ("RopeGeneracion").AddComponent<RopeGeneracion> ();
		// The bonus coin, shown by the generator above the local player's place (the first).
		gen.moneda = Escena.Hijo ("Moneda", null, false);
		gen.moneda.tag = "Moneda";
		gen.moneda.transform.position = new Vector3 (-3, 2.7f, 0);
		gen.moneda.AddComponent<MeshRenderer> ();
		gen.moneda.AddComponent<BoxCollider> ().isTrigger = true;
		gen.efecto = Escena.Hijo ("EfectoMoneda", null, false);
		Escena.Hijo ("Particulas", gen.efecto.transform).AddComponent<ParticleEmitter> ();
		Escena.Manager<RopeManager, PlayerRope> (gui, m => {
			m.animacionesChico = Clips ("chico");
			m.animacionesChica = Clips ("chica");
			m.prefabsCorona = Enumerable.Range (0, 4).Select (i => Host.Prefab ("Corona" + i)).ToArray ();
			for (int i = 0; i < 4; i++) m.jugadoresPosiciones [i].transform.position = new Vector3 (2 * i - 3, 0, 0);
			m.cuerda = Cuerda ();
			Jugador (m.jugadorPrefab);
		});
		FisicaRope f = Escena.Hijo ("FisicaRope").AddComponent<FisicaRope> ();
		f.suelo = suelo;
		f.tutorial = Tutorial ();
	}

	static AnimationClip[] Clips (string genero)
	{
		return new[] { "preparar_loop", "saltar", "despedir_izquierda", "ganar" }
			.Select (n => new AnimationClip { name = "anim_rope_" + genero + "_" + n }).ToArray ();
	}

	/// <summary>The rope: it turns round its x axis; its length (child 0), one unit from the axis,
	/// is the obstacle the players jump; its effect shows while it brushes the floor.</summary>
	static Transform Cuerda ()
	{
		CuerdaFx c = Escena.Hijo ("Cuerda").AddComponent<CuerdaFx> ();
		GameObject tramo = Escena.Hijo ("Tramo", c.transform);
		tramo.transform.localPosition = new Vector3 (0, 1, 0);
		tramo.tag = "Obstaculos";
		tramo.AddComponent<BoxCollider> ().isTrigger = true;
		c.fx = Escena.Hijo ("Fx", c.transform);
		c.fx.AddComponent<ParticleSystem> ();
		return c.transform;
	}

	/// <summary>The player prefab's Rope script, off until the match starts.</summary>
	static void Jugador (GameObject j)
	{
		PlayerRope p = j.GetComponent<PlayerRope> ();
		p.enabled = false; // the manager turns it on when the match starts
	}

	/// <summary>The tutorial: a trigger on the floor that the rope's length enters at each turn, the
	/// finger it shows and its labels.</summary>
	static GameObject Tutorial ()
	{
		GameObject g = Escena.Hijo ("TutorialRope");
		g.AddComponent<BoxCollider> ().isTrigger = true;
		TutorialRope t = g.AddComponent<TutorialRope> ();
		t.dedo = Escena.Widget<UISprite> ("Dedo", null, false).gameObject;
		Escena.Tween<TweenAlpha> (t.dedo);
		Escena.Tween<TweenRotation> (t.dedo);
		Escena.Tutorial (t);
		return g;
	}
}

/// <summary>Stands in for the physics engine in the Rope scene (none runs here). It grounds the
/// character controllers at y 0, as the floor would, and when the rope's length sweeps below the
/// floor's top it sends what the engine would: the rope touching the floor (CuerdaFx's enter, and
/// its exit when it rises) and the length entering the tutorial's trigger; and to the local player
/// (tag PlayerMine) the coin it reaches jumping.</summary>
public class FisicaRope : MonoBehaviour
{
	public GameObject suelo, tutorial;
	bool abajo;

	void FixedUpdate ()
	{
		Escena.Suelo ();
		GameObject yo = GameObject.FindGameObjectWithTag ("PlayerMine"), moneda = RopeGeneracion.instance.moneda;
		if (yo != null && moneda.activeInHierarchy && Mathf.Abs (yo.transform.position.x - moneda.transform.position.x) < 0.8f
			&& yo.transform.position.y + 2 > moneda.transform.position.y - 0.5f) yo.SendMessage ("OnTriggerEnter", moneda.collider);
		if (RopeManager.instance == null) return;
		Transform cuerda = RopeManager.instance.cuerda, tramo = cuerda.GetChild (0);
		bool ahora = tramo.position.y < 0;
		if (ahora != abajo) {
			cuerda.SendMessage (ahora ? "OnTriggerEnter" : "OnTriggerExit", suelo.collider);
			if (ahora && tutorial.activeInHierarchy) tutorial.SendMessage ("OnTriggerEnter", tramo.collider);
		}
		abajo = ahora;
	}
}
