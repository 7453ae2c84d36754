// The host's part of scene 6 (Factory): the HUD, the manager with the wave generator on its view,
// the four belt objects (bomb, box, bomb box, coin box), a lane per worker from its respawn to its
// place, the tutorial's detector, the belt, and the physics that sends the belt's triggers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class EscenaFactory
{
	public static void Construir ()
	{
		GamePlayGui gui = Escena.Gui ();
		Escena.Manager<FactoryManager, PlayerFactory> (gui, m => {
			// The generator sends its waves through the manager's view.
			FactoryGeneracion gen = m.gameObject.AddComponent<FactoryGeneracion> ();
			gen.obstaculosPrefab = Enumerable.Range (0, 4).Select (Obstaculo).ToArray ();
			// Lane i runs along x from its respawn to the place of worker i.
			gen.respawnPositions = Enumerable.Range (0, 4).Select (i => Escena.Hijo ("Respawn" + i)).ToArray ();
			for (int i = 0; i < 4; i++) {
				gen.respawnPositions [i].transform.position = new Vector3 (-3, 0, i);
				m.jugadoresPosiciones [i].transform.position = new Vector3 (0, 0, i);
			}
			Host.FillReferences (gen);
			m.animacionesChico = m.animacionesChica = new[] { new AnimationClip { name = "idle" } };
			m.efectosConectarse = Enumerable.Range (0, 4).Select (i => Escena.Hijo ("Conectarse" + i, m.transform)).ToArray ();
			// The tutorial's detector on the player's lane, before its place.
			TutorialFactory t = Escena.Hijo ("TutorialDetector").AddComponent<TutorialFactory> ();
			t.transform.position = new Vector3 (-1, 0, 0);
			t.gameObject.AddComponent<BoxCollider> ().isTrigger = true;
			Escena.Tutorial (t);
			Escena.Tween<TweenAlpha> (t.dedo);
			Escena.Tween<TweenRotation> (t.dedo);
			t.dedo.SetActive (false);
			m.tutorialDetector = t.gameObject;
		});
		Host.FillReferences (Escena.Hijo ("Cinta").AddComponent<CintaFactory> ());
		Escena.Hijo ("Fisica").AddComponent<FisicaFactory> ();
	}

	// An object of the belt (0 bomb, 1 box, 2 bomb box, 3 coin box), turned to ride toward +x: its
	// collider, animations (the box's lid on its first child's first child) and tap effects.
	static GameObject Obstaculo (int tipo)
	{
		GameObject g = Host.Prefab ("Obstaculo" + tipo);
		g.tag = "Obstaculos";
		g.transform.rotation = Quaternion.Euler (0, 180, 0);
		// The lid's default clip is its opening.
		Escena.Hijo ("tapa", Escena.Hijo ("caja", g.transform).transform).AddComponent<Animation> ().clip = new AnimationClip { name = "anim_factory_caja_abrir" };
		g.AddComponent<BoxCollider> ();
		g.AddComponent<Animation> ();
		ObstaculoFactory o = g.AddComponent<ObstaculoFactory> ();
		o.renderer = g.AddComponent<MeshRenderer> ();
		o.colliders = new Collider[0];
		Host.FillReferences (o);
		o.efecto.SetActive (false);
		o.efecto2.SetActive (false);
		return g;
	}
}

/// <summary>Stands in for the physics engine in the factory: an object of the belt (collider on)
/// that crosses a trigger on its lane (the tutorial's detector, a worker's box) sends both
/// OnTriggerEnter.</summary>
public class FisicaFactory : MonoBehaviour
{
	readonly Dictionary<ObstaculoFactory, float> xAntes = new Dictionary<ObstaculoFactory, float> ();

	void FixedUpdate ()
	{
		Collider[] zonas = FindObjectsOfType (typeof(Collider)).Cast<Collider> ().Where (c => c.enabled && c.isTrigger).ToArray ();
		foreach (ObstaculoFactory o in FindObjectsOfType (typeof(ObstaculoFactory))) {
			float x = o.transform.position.x, x0;
			if (xAntes.TryGetValue (o, out x0) && o.collider.enabled)
				foreach (Collider z in zonas.Where (z => x0 < z.transform.position.x && x >= z.transform.position.x
					&& Mathf.Abs (o.transform.position.z - z.transform.position.z) < 0.5f)) {
					z.gameObject.SendMessage ("OnTriggerEnter", o.collider, SendMessageOptions.DontRequireReceiver);
					o.gameObject.SendMessage ("OnTriggerEnter", z, SendMessageOptions.DontRequireReceiver);
				}
			xAntes [o] = x;
		}
	}
}
