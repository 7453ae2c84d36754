// The host's part of scene 5 (ClassRoom): the HUD, the manager with the board's eight number buttons
// and their effects, the teacher and the eraser he throws, the pupils' desks, the sequence generator,
// the tutorial, and the physics that tells a pupil when the eraser reaches it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class EscenaClassRoom
{
	public static void Construir ()
	{
		GamePlayGui gui = Escena.Gui ();
		ClassRoomManager cm = Escena.Manager<ClassRoomManager, PlayerClassRoom> (gui, m => {
			m.animacionesChico = m.animacionesChica = new[] { new AnimationClip { name = "idle" } };
			// The desks sit apart, facing the board; the teacher throws from the board.
			for (int i = 0; i < 4; i++) m.jugadoresPosiciones [i].transform.position = new Vector3 (2 * i - 3, 0, 0);
			Transform pizarra = Escena.Hijo ("Pizarra").transform;
			pizarra.position = new Vector3 (0, 2, 4);
			m.botonesPizarra = Enumerable.Range (0, 8).Select (i => BotonPizarra (i, pizarra)).ToArray ();
			m.efectoBotonesOk = Escena.Varios ("Ok", 8);
			m.efectoBotonesWrong = Escena.Varios ("Wrong", 8);
			m.profesorAnimation = Escena.Hijo ("Profesor", pizarra).AddComponent<Animation> ();
			m.origenBorrador = Escena.Hijo ("OrigenBorrador", m.profesorAnimation.transform);
			m.prefabBorrador = Host.Prefab ("Borrador");
			m.prefabBorrador.tag = "Obstaculos";
			m.prefabBorrador.AddComponent<BoxCollider> ();
			m.efectosConectarse = Enumerable.Range (0, 4).Select (i => Escena.Hijo ("Conectarse" + i, m.transform)).ToArray ();
		});
		// Shown later by the game.
		foreach (GameObject g in cm.efectoBotonesOk.Concat (cm.efectoBotonesWrong)) g.SetActive (false);
		ClassRoomGeneracion gen = Escena.Hijo ("ClassRoomGeneracion").AddComponent<ClassRoomGeneracion> ();
		Host.FillReferences (gen);
		gen.efecto.SetActive (false);
		Escena.Tutorial (Escena.Hijo ("Tutorial").AddComponent<TutorialClassRoom> ());
		Escena.Hijo ("Fisica").AddComponent<FisicaClassRoom> ();
	}

	// A number of the board (slot i+1), hidden until the manager shows it: the circle and the
	// number, each with its fade in (0 to 1) and fade out (1 to 0).
	static BotonPizarraClassRoom BotonPizarra (int i, Transform pizarra)
	{
		GameObject b = Escena.Hijo ("Boton" + i, pizarra, false);
		b.AddComponent<BoxCollider> ();
		BotonPizarraClassRoom bp = b.AddComponent<BotonPizarraClassRoom> ();
		bp.circulo = Escena.Widget<UISprite> ("circulo", b.transform);
		bp.numero = Escena.Widget<UISprite> ("numero", b.transform);
		foreach (UISprite s in new[] { bp.circulo, bp.numero }) {
			Escena.Tween<TweenAlpha> (s.gameObject).from = 0f;
			Escena.Tween<TweenAlpha> (s.gameObject).to = 0f;
		}
		return bp;
	}
}

/// <summary>Stands in for the physics engine in the classroom: a thrown object (tagged Obstaculos,
/// collider on: the teacher's eraser) that reaches a pupil's capsule, when that is on, sends the
/// pupil OnCollisionEnter, once per contact.</summary>
public class FisicaClassRoom : MonoBehaviour
{
	readonly HashSet<(Collider, GameObject)> contactos = new HashSet<(Collider, GameObject)> ();

	void FixedUpdate ()
	{
		GameObject[] lanzados = GameObject.FindGameObjectsWithTag ("Obstaculos").Where (g => g.collider != null && g.collider.enabled).ToArray ();
		foreach (CapsuleCollider c in FindObjectsOfType (typeof(CapsuleCollider)))
			foreach (GameObject b in lanzados) {
				if (!c.enabled || Vector3.Distance (b.transform.position, c.transform.position + c.center) > c.radius + 0.25f) contactos.Remove ((c, b));
				else if (contactos.Add ((c, b))) c.gameObject.SendMessage ("OnCollisionEnter", new Collision { gameObject = b }, SendMessageOptions.DontRequireReceiver);
			}
	}
}
