// Scene 1, Runner: the host's part. The runners skate to the right (x), each on its own lane (z);
// the player swipes up to jump and down to duck. The scene holds the HUD and results screen, the
// touch reader, the camera rig that follows the local runner (with the spawn points ahead of it and
// the cleanup trigger behind it), the four scenery blocks, the manager with its tutorial, the
// obstacle generator with its prefabs, and the host's physics (FisicaRunner).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class EscenaRunner
{
	/// <summary>Lanes sit this far apart in z, so a rival's obstacles pass beside the local runner.</summary>
	public const float Carril = 3f;
	/// <summary>A scenery block's length; its limit trigger sits halfway along it.</summary>
	public const float Bloque = 60f;

	public static void Construir ()
	{
		GamePlayGui gui = Escena.Gui ();
		Escena.Hijo ("InputManager").AddComponent<InputManager> ();
		// The camera rig, which follows the local runner once the run starts.
		SmoothFollow2D rig = Escena.Hijo ("Rig").AddComponent<SmoothFollow2D> ();
		rig.enabled = false;
		GameObject camara = Escena.Hijo ("Camara", rig.transform);
		camara.transform.localPosition = new Vector3 (0, 2, -12);
		camara.AddComponent<Camera> ();
		camara.tag = "MainCamera";
		// Behind the camera, across the lanes, the trigger that hides what the runners left behind.
		GameObject limpieza = Escena.Hijo ("Limpieza", rig.transform);
		limpieza.transform.localPosition = new Vector3 (-15, 0, 0);
		BoxCollider caja = limpieza.AddComponent<BoxCollider> ();
		caja.isTrigger = true;
		caja.size = new Vector3 (1, 20, 5 * Carril);
		limpieza.AddComponent<EscenarioDestruccion> ();
		Escena.Manager<RunnerManager, PlayerRunner> (gui, m => {
			m.animacionCamara = camara.AddComponent<Animation> ();
			m.animacionesChico = Clips ("chico");
			m.animacionesChica = Clips ("chica");
			m.prefabsCorona = Enumerable.Range (0, 4).Select (i => Host.Prefab ("Corona" + i)).ToArray ();
			m.retoLabel = Escena.Widget<UILabel> ("RetoLabel", null, false);
			for (int i = 0; i < 4; i++) m.jugadoresPosiciones [i].transform.position = new Vector3 (0, 0, Carril * i);
			m.tutorialDetector = Tutorial ();
			m.prefabEscenario = Bloques ();
			m.ultimoPrefEscenarioGenerado = m.prefabEscenario [0].GetComponent<EscenarioRunner> ();
			Jugador (m.jugadorPrefab);
		});
		Generacion (rig.transform);
		Escena.Hijo ("FisicaRunner").AddComponent<FisicaRunner> ().limpieza = limpieza;
	}

	static AnimationClip[] Clips (string genero)
	{
		return new[] { "idle_01", "correr_03", "saltar", "agachar_idle", "chocar_02", "ganar" }
			.Select (n => new AnimationClip { name = "anim_runner_" + genero + "_" + n }).ToArray ();
	}

	/// <summary>The player prefab's Runner parts: its landing effect (the dust emitter, child 0, and
	/// the mark left on the ground, child 1).</summary>
	static void Jugador (GameObject j)
	{
		PlayerRunner p = j.GetComponent<PlayerRunner> ();
		p.enabled = false; // the manager turns it on when the run starts
		p.efectoParticulasCaerAlSuelo.SetActive (false);
		Escena.Hijo ("Polvo", p.efectoParticulasCaerAlSuelo.transform).AddComponent<ParticleEmitter> ();
		Escena.Hijo ("Marca", p.efectoParticulasCaerAlSuelo.transform).AddComponent<MeshRenderer> ();
	}

	/// <summary>The tutorial's detector (a trigger just ahead of the runner), its arrows and labels.</summary>
	static GameObject Tutorial ()
	{
		GameObject d = Escena.Hijo ("TutorialDetector");
		d.AddComponent<BoxCollider> ().isTrigger = true;
		TutorialRunner t = d.AddComponent<TutorialRunner> ();
		t.flechaArriba = Flecha ("FlechaArriba");
		t.flechaAbajo = Flecha ("FlechaAbajo");
		Escena.Tutorial (t);
		return d;
	}

	// An arrow with the fade, move and two scale tweens the tutorial plays.
	static GameObject Flecha (string nombre)
	{
		GameObject f = Escena.Widget<UISprite> (nombre, null, false).gameObject;
		Escena.Tween<TweenAlpha> (f);
		Escena.Tween<TweenPosition> (f);
		Escena.Tween<TweenScale> (f);
		Escena.Tween<TweenScale> (f);
		return f;
	}

	/// <summary>The four scenery blocks: the first under the runners, the others waiting behind until
	/// the manager moves each to the end of the last one (nextPositionA) when its limit is crossed.</summary>
	static GameObject[] Bloques ()
	{
		return Enumerable.Range (0, 4).Select (i => {
			EscenarioRunner e = Escena.Hijo ("Escenario" + i).AddComponent<EscenarioRunner> ();
			e.transform.position = new Vector3 (-10 - Bloque * i, 0, 0);
			e.gameObject.AddComponent<MeshRenderer> ();
			e.nextPositionA = Escena.Hijo ("NextPositionA", e.transform);
			e.nextPositionA.transform.localPosition = new Vector3 (Bloque, 0, 0);
			GameObject limite = Escena.Hijo ("Limite", e.transform);
			limite.transform.localPosition = new Vector3 (Bloque / 2, 0, 0);
			limite.AddComponent<BoxCollider> ().isTrigger = true;
			limite.AddComponent<EscenarioTriggerRunner> ().escenarioRunner = e;
			return e.gameObject;
		}).ToArray ();
	}

	/// <summary>The obstacle generator (scene view 3): the 14 obstacle kinds, the coin and the finish
	/// line as prefabs, the kinds of each difficulty, and a spawn point ahead of the camera per lane.</summary>
	static void Generacion (Transform rig)
	{
		GameObject g = Escena.Hijo ("GeneracionObstaculos");
		g.AddComponent<PhotonView> ().viewID = 3;
		GeneracionObstaculosRunner gen = g.AddComponent<GeneracionObstaculosRunner> ();
		gen.obstaculosPrefab = Enumerable.Range (0, 14).Select (i => Prefab ("Obstaculo" + i, "Obstaculos")).ToArray ();
		foreach (GameObject o in gen.obstaculosPrefab) {
			o.GetComponent<Obstaculo> ().colliders = new[] { o.collider };
			o.AddComponent<AutoDestruccion> ().targerRenderer = o;
		}
		gen.monedaExtra = Prefab ("Moneda", "Moneda");
		gen.monedaExtra.collider.isTrigger = true;
		gen.monedaExtra.GetComponent<Obstaculo> ().colliders = new Collider[0];
		// The coin's look (child 0) and the effect shown when taken (child 1).
		Escena.Hijo ("Moneda", gen.monedaExtra.transform);
		Escena.Hijo ("Efecto", gen.monedaExtra.transform, false);
		// The finish line: its arch (the trigger) drops into place and swells once it is seen.
		gen.prefabMeta = Host.Prefab ("Meta");
		GameObject arco = Escena.Hijo ("Arco", gen.prefabMeta.transform);
		arco.AddComponent<MeshRenderer> ();
		arco.AddComponent<BoxCollider> ().isTrigger = true;
		Escena.Tween<TweenPosition> (arco).from = new Vector3 (0, 3, 0);
		Escena.Tween<TweenScale> (arco).from = Vector3.one * 0.5f;
		arco.AddComponent<MetaRunner> ();
		gen.indicePrefabFaciles = new[] { 0, 1, 2, 3 };
		gen.indicePrefabMedios = new[] { 4, 5, 6, 7 };
		gen.indicePrefabDificiles = new[] { 8, 9, 10 };
		gen.indicePrefabMuyDificiles = new[] { 11, 12, 13 };
		gen.respawnPositions = Enumerable.Range (0, 4).Select (i => Escena.Hijo ("Respawn" + i, rig)).ToArray ();
		for (int i = 0; i < 4; i++) gen.respawnPositions [i].transform.localPosition = new Vector3 (25, 0, Carril * i);
	}

	static GameObject Prefab (string nombre, string etiqueta)
	{
		GameObject o = Host.Prefab (nombre);
		o.tag = etiqueta;
		o.AddComponent<MeshRenderer> ();
		o.AddComponent<BoxCollider> ();
		o.AddComponent<Obstaculo> ();
		return o;
	}
}

/// <summary>Stands in for the physics engine in the Runner scene (none runs here). It grounds the
/// character controllers at y 0, as the floor would, and sends from the objects' positions what the
/// engine would: to the local runner (tag PlayerMine) its hits against the obstacles of its own
/// lane (unless it is above them or ducking) and the coins of its lane it reaches; to the tutorial's
/// detector the obstacles coming within 3 units ahead of it; to the scenery blocks' limits and the
/// finish line of its lane the runner crossing them; and to the cleanup trigger behind the camera
/// each obstacle or coin that passes it.</summary>
public class FisicaRunner : MonoBehaviour
{
	public GameObject limpieza;
	readonly HashSet<GameObject> tocados = new HashSet<GameObject> (), limpiados = new HashSet<GameObject> ();
	GameObject anterior;
	float xAnterior;

	void FixedUpdate ()
	{
		Escena.Suelo ();
		Obstaculo[] objetos = FindObjectsOfType (typeof(Obstaculo)).Cast<Obstaculo> ().ToArray ();
		tocados.RemoveWhere (o => o == null || !o.activeInHierarchy);
		limpiados.RemoveWhere (o => o == null || !o.activeInHierarchy);
		foreach (Obstaculo o in objetos)
			if (o.transform.position.x < limpieza.transform.position.x && limpiados.Add (o.gameObject)) limpieza.SendMessage ("OnTriggerEnter", o.collider);
		GameObject yo = GameObject.FindGameObjectWithTag ("PlayerMine");
		PlayerRunner pr = yo == null ? null : yo.GetComponent<PlayerRunner> ();
		if (pr == null) return;
		Vector3 p = yo.transform.position;
		float x0 = yo == anterior ? xAnterior : p.x;
		anterior = yo;
		xAnterior = p.x;
		foreach (EscenarioTriggerRunner t in FindObjectsOfType (typeof(EscenarioTriggerRunner)))
			if (x0 < t.transform.position.x && t.transform.position.x <= p.x) t.SendMessage ("OnTriggerEnter", yo.collider);
		foreach (MetaRunner m in FindObjectsOfType (typeof(MetaRunner)))
			if (Mathf.Abs (m.transform.position.z - p.z) <= 1 && x0 < m.transform.position.x && m.transform.position.x <= p.x) m.SendMessage ("OnTriggerEnter", yo.collider);
		GameObject tuto = RunnerManager.instance.tutorialDetector;
		foreach (Obstaculo o in objetos) {
			float dx = o.transform.position.x - p.x;
			if (Mathf.Abs (o.transform.position.z - p.z) > 1) continue;
			if (o.tag == "Moneda" && Mathf.Abs (dx) < 0.8f && p.y + 2 > o.transform.position.y - 0.5f && tocados.Add (o.gameObject))
				yo.SendMessage ("OnTriggerEnter", o.collider);
			if (o.tag != "Obstaculos") continue;
			if (dx > 0 && dx < 3 && tuto.activeInHierarchy && tocados.Add (o.gameObject)) tuto.SendMessage ("OnTriggerEnter", o.collider);
			if (Mathf.Abs (dx) < 0.8f && p.y < 0.5f && !pr.agachado)
				yo.SendMessage ("OnControllerColliderHit", new ControllerColliderHit { controller = yo.GetComponent<CharacterController> (), collider = o.collider });
		}
	}
}
