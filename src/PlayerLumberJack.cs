/*
 * Drives one player's avatar in the lumberjack minigame, reading shared state from
 * LumberJackManager.instance and playing clips whose names include the gender tag. Awake defers
 * setup by a frame into PostAwake, so ConfigGeneral must already have set owner, numJugador and
 * the tag by then. numJugador is 1-based and becomes a slot index through
 * conversorPosiciones[numJugador-1]; that slot picks colors, markers, crowns, logs and cut
 * effects. Acierto plays a chop, Morir and Ganar play the ending, and AsignarCorona and
 * QuitarCorona work on the one crown reference held by the manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerLumberJack : MonoBehaviour {

	public GameObject efectoParticulas;
	public Color32[] colores;
	/// <summary>
	/// Index 0 keeps refObject's local position as placed in the scene, which Ganar later uses to
	/// seat the crown; index 1 is where the marker sits once SetColor runs.
	/// </summary>
	private Vector3[] posicionesRefObject;
	public Mesh[] marcadores;
	public GameObject refObject;

	public GameObject sombra;
	public GameObject prefabSombra;
	public Texture imageSombra;
	public Texture imageCircPj;

	public bool owner;
	public int numJugador;

	private int indiceGesto;
	private bool muerteInterna;

	public Animation animationTarget;
	private bool idleAnimation;

	public int movimientoElegido = -1;
	
	private string tagAnimacionesGenero = "chico";

	private bool coronaAsignada;

	void Awake () {
		StartCoroutine (PostAwake());
	}

	private IEnumerator PostAwake () {
		yield return null;
		posicionesRefObject = new Vector3[2];
		posicionesRefObject[0] = refObject.transform.localPosition;
		posicionesRefObject[1] = new Vector3(0f, 2.7f, 0.3f);

		// The shadow is instantiated without a parent, so it does not follow the player; its
		// position is set here at ground height 0.01.
		sombra = Instantiate(prefabSombra) as GameObject;
		Destroy (sombra.transform.GetChild(0).gameObject);

		StartCoroutine (SetColor ());
		sombra.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);
		
		// Other players get a plain shadow scaled by 1.8 and tinted colores[4], while the owner
		// gets the circle texture in their own slot's color.
		if (!owner) {
			sombra.renderer.material.mainTexture = imageSombra;
			sombra.transform.localScale = sombra.transform.localScale * 1.8f;
			sombra.renderer.material.SetColor("_Color", colores[4]);
		} else {
			sombra.renderer.material.mainTexture = imageCircPj;
			sombra.renderer.material.SetColor("_Color", colores[LumberJackManager.instance.conversorPosiciones[numJugador-1]]);
		}

		// Faces the player the same way as the manager's position object for this slot.
		transform.rotation = LumberJackManager.instance.jugadoresPosiciones[LumberJackManager.instance.conversorPosiciones[numJugador-1]].transform.rotation;
		
		Debug.Log (" PostAwake " + tagAnimacionesGenero);
		animationTarget.CrossFade ("anim_lumberjack_"+tagAnimacionesGenero+"_ready");
	}

	private IEnumerator SetColor () {
		// Waiting one more frame means posicionesRefObject is already filled when the marker mesh
		// for this slot is swapped in and moved.
		yield return 0;
		refObject.GetComponent<MeshFilter>().mesh = marcadores[LumberJackManager.instance.conversorPosiciones[numJugador-1]];
		refObject.transform.localPosition = posicionesRefObject[1];
	}

	void Start () {
		
	}

	void Update () {
		if (!LumberJackManager.instance.iniciado || LumberJackManager.instance.finalizada) {
			return;
		}

		// idleAnimation makes the ready pose cross-fade only on the first frame after the game
		// starts.
		if (LumberJackManager.instance.iniciado && !idleAnimation) {
			idleAnimation = true;
			animationTarget.CrossFade ("anim_lumberjack_"+tagAnimacionesGenero+"_ready");
		}
	}

	/// <summary>
	/// Ignored before the start or after the end. Only the owner hears the sound, but every
	/// instance plays the chop, turns on its slot's cut effect and log animation, then after 1
	/// second turns the effect off and returns to the ready pose.
	/// </summary>
	public IEnumerator Acierto () {
		if (!LumberJackManager.instance.iniciado || LumberJackManager.instance.finalizada) {
			yield break;
		}
		if (owner) {
			AudioManager.instance.PlayOneShot(LumberJackManager.instance.efectos[2]);
		}
		animationTarget.CrossFade ("anim_lumberjack_"+tagAnimacionesGenero+"_cortar");

		LumberJackManager.instance.efectoCortar[LumberJackManager.instance.conversorPosiciones[numJugador-1]].SetActive (true);
		LumberJackManager.instance.troncos[LumberJackManager.instance.conversorPosiciones[numJugador-1]].Play ("lumberjack_madera");
		yield return new WaitForSeconds (1f);
		LumberJackManager.instance.efectoCortar[LumberJackManager.instance.conversorPosiciones[numJugador-1]].SetActive (false);
		animationTarget.CrossFade ("anim_lumberjack_"+tagAnimacionesGenero+"_ready");
	}

	public void Morir () {
		// muerteInterna makes death happen once, and it also makes Ganar do nothing afterwards.
		if (muerteInterna) {
			return;
		}
		
		AudioManager.instance.PlayOneShot(LumberJackManager.instance.efectos[3]);

		if (coronaAsignada) {
			LumberJackManager.instance.coronaAsignada.SetActive (false);	
		}
		muerteInterna = true;
		StartCoroutine (MorirAnimacion());
	}

	/// <summary>
	/// The lose clip runs for 2 seconds, then switches to its looping version.
	/// </summary>
	private IEnumerator MorirAnimacion () {
		animationTarget.CrossFade ("anim_lumberjack_"+tagAnimacionesGenero+"_perder");
		yield return new WaitForSeconds (2f);
		animationTarget.CrossFade ("anim_lumberjack_"+tagAnimacionesGenero+"_perder_loop");
	}

	public void Ganar () {
		if (muerteInterna) {
			return;
		}
		if (animationTarget == null) {
			return;
		}
		animationTarget.CrossFade ("anim_lumberjack_"+tagAnimacionesGenero+"_ganar");
		// Snaps the player to ground height y = 0 for the win pose; an assigned crown goes back to
		// refObject's scene position from posicionesRefObject[0].
		transform.position = new Vector3(transform.position.x, 0f, transform.position.z);

		if (coronaAsignada) {
			LumberJackManager.instance.coronaAsignada.transform.localPosition = posicionesRefObject[0];
		}
	}

	public void ConfigGeneral (bool own, int numJug, bool chico) {
		owner = own;
		numJugador = numJug;
		tagAnimacionesGenero = PlayerConfig.GetStringChico(chico);
	}

	public void AsignarCorona () {
		if (refObject != null) {
			refObject.SetActive (false);
		}
		// The crown is stored on the manager rather than here, so that field holds one crown at a
		// time; QuitarCorona destroys whatever it points to, and refObject stays hidden while the
		// crown is shown.
		LumberJackManager.instance.coronaAsignada = Instantiate (LumberJackManager.instance.prefabsCorona[LumberJackManager.instance.conversorPosiciones[numJugador-1]]) as GameObject;
		LumberJackManager.instance.coronaAsignada.transform.parent = this.gameObject.transform;
		LumberJackManager.instance.coronaAsignada.transform.localPosition = new Vector3 (0, 2.35f, 0);
		coronaAsignada = true;
	}

	public void QuitarCorona () {
		if (refObject != null) {
			refObject.SetActive (true);
		}

		Destroy (LumberJackManager.instance.coronaAsignada);
		coronaAsignada = false;
	}
}
