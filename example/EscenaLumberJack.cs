// Scene 8, LumberJack: the host's part of the scene. The HUD and results screen, the generator with
// its coin, the manager with the axe button, the meter (its ends, needle and hit range), the logs,
// the tutorial, the pigeon that flies across from its perch, the trigger at the scene's edge and the
// host's physics. No game logic: the game's scripts do the rest.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class EscenaLumberJack
{
	public static void Construir ()
	{
		GamePlayGui gui = Escena.Gui ();
		LumberJackGeneracion gen = Escena.Hijo ("LumberJackGeneracion").AddComponent<LumberJackGeneracion> ();
		gen.monedas = new[] { Escena.Moneda (8) };
		Host.FillReferences (gen);
		gen.efecto.SetActive (false);
		LumberJackManager lm = Escena.Manager<LumberJackManager, PlayerLumberJack> (gui, m => {
			// The axe, shown when the match starts; it acts on press.
			m.guiBotones = Escena.Hijo ("Botones", null, false);
			Escena.Widget<BotonHachaLumberJack> ("Hacha", m.guiBotones.transform).gameObject.AddComponent<BoxCollider> ();
			// The meter: its ends at values 0 and 100, the needle and the hit range.
			Transform medidor = Escena.Hijo ("Medidor").transform;
			m.inicioMedidor = Escena.Hijo ("Inicio", medidor).transform;
			m.finMedidor = Escena.Hijo ("Fin", medidor).transform;
			m.finMedidor.localPosition = new Vector3 (100, 0, 0);
			m.aguja = Escena.Hijo ("Aguja", medidor).transform;
			m.zonaAcierto = Escena.Hijo ("Zona", medidor).transform;
			m.tutoLumber = Escena.Tutorial (Escena.Hijo ("TutorialLumberJack").AddComponent<TutorialLumberJack> ());
			m.tutoLumber.enabled = false;
			m.troncos = Enumerable.Range (0, 4).Select (i => Escena.Widget<Animation> ("Tronco" + i, m.transform)).ToArray ();
		});
		foreach (AnimationClip c in lm.animacionesChico.Concat (lm.animacionesChica)) c.name = "clip";
		foreach (GameObject g in lm.efectoCortar) g.SetActive (false);
		// The pigeon flies from its perch across the scene, to the trigger at its edge.
		PalomoLumberjack palomo = Escena.Hijo ("Palomo").AddComponent<PalomoLumberjack> ();
		palomo.pos = Escena.Hijo ("SalidaPalomo");
		palomo.gameObject.AddComponent<BoxCollider> ();
		palomo.gameObject.AddComponent<Rigidbody> ().isKinematic = true;
		PalomoForward vuelo = Escena.Widget<PalomoForward> ("Vuelo", palomo.transform);
		vuelo.sombra = Escena.Hijo ("Sombra", vuelo.transform);
		// The scene's edge, 15 s of flight from the perch.
		GameObject borde = Escena.Hijo ("BordeEscena");
		borde.transform.position = new Vector3 (30, 0, 0);
		borde.transform.localScale = new Vector3 (1, 100, 100);
		borde.AddComponent<BoxCollider> ().isTrigger = true;
		Escena.Hijo ("Fisica").AddComponent<FisicaLumberJack> ().borde = borde.collider;
	}
}

// Stands in for the physics engine in the LumberJack scene: a body whose collider comes into the
// trigger at the scene's edge gets OnTriggerEnter, once per entry, as the engine sends it.
public class FisicaLumberJack : MonoBehaviour
{
	public Collider borde;
	readonly HashSet<Collider> dentro = new HashSet<Collider> ();

	void FixedUpdate ()
	{
		foreach (Rigidbody r in (Rigidbody[])FindObjectsOfType (typeof(Rigidbody))) {
			Collider c = r.collider;
			if (c == null || !c.enabled) continue;
			if (!Toca (c.bounds, borde.bounds)) dentro.Remove (c);
			else if (dentro.Add (c)) r.gameObject.SendMessage ("OnTriggerEnter", borde, SendMessageOptions.DontRequireReceiver);
		}
	}

	static bool Toca (Bounds a, Bounds b)
	{
		return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
	}
}
