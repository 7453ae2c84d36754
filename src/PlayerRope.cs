/*
 * Controls one player's avatar in the rope-jumping minigame through a CharacterController, with
 * vertical motion held in direccionMovimiento and applied in Update. Only the owner reads input
 * and broadcasts jump and fall requests as RPCs through RopeManager's photonView. Saltar and Caer
 * are the coroutines that change the jump state, and other instances also start Caer themselves
 * when a jump reaches height 0.95. Setup is deferred a frame in PostAwake, so ConfigGeneral must
 * run before then. Obstacle hits report a death to the manager, coin triggers report a bonus, and
 * the crown lives in one field on RopeManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerRope : MonoBehaviour {

	public GameObject efectoParticulas;
	public Color32[] colores;
	/// <summary>
	/// Index 0 is refObject's scene position, used by Ganar for the crown; index 1 is the marker's
	/// position after SetColor.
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

	/// <summary>
	/// Gesture index of the last press that sent a jump; -1 means none yet.
	/// </summary>
	private int indiceGesto = -1;
	private bool muerteInterna;

	public Animation animationTarget;
	private CharacterController characterController;
	
	private float gravedad = 10.0f;
	/// <summary>
	/// Vertical speed in units per second: Saltar moves up at 2, while Caer and the descent
	/// coroutines move down at 4 (twice this value).
	/// </summary>
	private float velocidadSalto = 2f;
	private Vector3 direccionMovimiento = Vector3.zero;
	private bool saltando;
	private bool callendo;
	/// <summary>
	/// Time.time when the current jump began; the owner cannot send a fall on release until
	/// saltoMinimo (0.3 s) has passed.
	/// </summary>
	private float saltoInicio;

	public int movimientoElegido = -1;

	private string tagAnimacionesGenero = "chico";

	private float saltoMinimo = 0.3f;

	private bool coronaAsignada;

	/// <summary>
	/// Starts true so no landing sound plays before the first fall; Caer clears it, and the first
	/// grounded frame afterwards plays the sound and sets it back.
	/// </summary>
	private bool sonidoCallendoHecho = true;
	
	void Awake () {
		StartCoroutine (PostAwake());
	}

	private IEnumerator PostAwake () {
		yield return null;
		posicionesRefObject = new Vector3[2];
		posicionesRefObject[0] = refObject.transform.localPosition;
		posicionesRefObject[1] = new Vector3(0.07f, 2.35f, -0.25f);
		sombra = Instantiate(prefabSombra) as GameObject;
		Destroy (sombra.transform.GetChild(0).gameObject);
		
		StartCoroutine (SetColor ());
		sombra.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);
		if (!owner) {
			sombra.renderer.material.mainTexture = imageSombra;		
			sombra.transform.localScale = sombra.transform.localScale * 1.8f;
			sombra.renderer.material.SetColor("_Color", colores[4]);
		} else {
			sombra.renderer.material.mainTexture = imageCircPj;
			sombra.renderer.material.SetColor("_Color", colores[RopeManager.instance.conversorPosiciones[numJugador-1]]);
		}
		
		animationTarget.Play ("anim_rope_"+tagAnimacionesGenero+"_preparar_loop");
	}


	private IEnumerator SetColor () {
		yield return 0;
		refObject.GetComponent<MeshFilter>().mesh = marcadores[RopeManager.instance.conversorPosiciones[numJugador-1]];
		refObject.transform.localPosition = posicionesRefObject[1];
	}

	void Start () {
		// Update needs characterController, so it is fetched here; AjustarAlSueloInicio settles
		// the avatar onto the ground after half a second.
		characterController = GetComponent<CharacterController>();
		StartCoroutine (AjustarAlSueloInicio());
	}

	void Update () {
		if (!RopeManager.instance.iniciado || RopeManager.instance.finalizada || muerteInterna) {
			return;
		}
		// Whenever the jump clip is not playing, the ready loop is restarted, so the idle pose
		// comes back by itself after each jump.
		if (!animationTarget.IsPlaying("anim_rope_"+tagAnimacionesGenero+"_saltar")) {
			animationTarget.Play ("anim_rope_"+tagAnimacionesGenero+"_preparar_loop");
		}


		// Input is read only by the owner, only while alive, and only once the rope tutorial is
		// done or the tutorial forces a move.
		if (owner && !RopeManager.instance.muerto && (GameConfig.GetTutorialHecho(TF.ROPE) || RopeManager.instance.forzarMovimientoTutorial)) {
			if (characterController.isGrounded) {
				if (callendo && !sonidoCallendoHecho) {
					AudioManager.instance.PlayOneShot (RopeManager.instance.efectos[3]);
					sonidoCallendoHecho = true;
				}
				if (InputManager.GetPulsado () || RopeManager.instance.forzarMovimientoTutorial) {
					if (!saltando) {
						// A jump is sent only when the gesture index differs from the last one
						// used, so holding one press does not repeat jumps; the RPC goes to all
						// players, this one included.
						if (indiceGesto != InputManager.GetIndiceGesto()) {
							RopeManager.instance.photonView.RPC("SendSaltar", PhotonTargets.All, NetworkManager.numJugadorRoom);
						}
						indiceGesto = InputManager.GetIndiceGesto();
					}
				}
			} else {
				// While airborne, releasing the press (or a forced tutorial move) after at least
				// 0.3 s sends a fall and clears the tutorial flag; otherwise a jump that reaches y
				// 0.95 sends the fall. A release at 0.2 s has no effect until the 0.3 s mark.
				if ((!InputManager.GetPulsado () || RopeManager.instance.forzarMovimientoTutorial) && (!callendo) && Time.time - saltoInicio > saltoMinimo) {
					RopeManager.instance.photonView.RPC("SendCaer", PhotonTargets.All, NetworkManager.numJugadorRoom);
					RopeManager.instance.forzarMovimientoTutorial = false;
				} else if (saltando) {
					if (transform.position.y >= 0.95f) {
						RopeManager.instance.photonView.RPC("SendCaer", PhotonTargets.All, NetworkManager.numJugadorRoom);							
					}
				}
			}
		} else if (saltando) {
			if (transform.position.y >= 0.95f) {
				StartCoroutine (Caer ());						
			}
		}

		// Scaled by frame time: at speed 2 and 60 fps the avatar rises about 0.033 per frame.
		characterController.Move( direccionMovimiento * Time.deltaTime );
	}
	
	public IEnumerator Saltar () {
		// A second jump while one is under way is ignored, and an avatar still above 0.1 is first
		// brought down through BajarAlSuelo.
		if (saltando) {
			yield break;
		}
		if (transform.position.y > 0.1f) {
			yield return StartCoroutine(BajarAlSuelo());
		}
		// The state flags change before the game check, so a jump that arrives after the end still
		// marks saltando without moving the avatar.
		saltoInicio = Time.time;
		saltando = true;
		callendo = false;
		if (!RopeManager.instance.iniciado || RopeManager.instance.finalizada || muerteInterna) {
			yield break;
		}
		AudioManager.instance.PlayOneShot(RopeManager.instance.efectos[2]);

		// Stopping the clip and waiting one frame restarts the jump clip from its beginning.
		animationTarget.Stop ();
		yield return null;
		animationTarget.Play ("anim_rope_"+tagAnimacionesGenero+"_saltar");
		animationTarget["anim_rope_"+tagAnimacionesGenero+"_saltar"].speed = 1f;
		direccionMovimiento.y = velocidadSalto;
	}

	public IEnumerator Caer () {
		if (callendo) {
			yield break;
		}

		saltando = false;
		callendo = true;
		sonidoCallendoHecho = false;
		if (!RopeManager.instance.iniciado || RopeManager.instance.finalizada || muerteInterna) {
			yield break;
		}

		// The jump clip plays backwards at 1.2 speed while the avatar moves down at 4 units per
		// second.
		animationTarget["anim_rope_"+tagAnimacionesGenero+"_saltar"].speed = -1.2f;
		direccionMovimiento.y = -velocidadSalto * 2f;
	}

	public void Morir () {
		if (muerteInterna) {
			return;
		}

		// Once muerteInterna is set, Update no longer moves the avatar, so BajarAlSueloPerder
		// handles the descent; the marker and any crown are hidden, and the particle effect shows
		// only above quality level 0.
		AudioManager.instance.PlayOneShot(RopeManager.instance.efectos[9]);

		muerteInterna = true;
		StartCoroutine (BajarAlSueloPerder());
		Debug.Log ("MUERE");
		refObject.SetActive (false);

		if (coronaAsignada) {
			RopeManager.instance.coronaAsignada.SetActive (false);	
		}

		if (efectoParticulas != null && QualityConfig.levelQuality > 0) {
			efectoParticulas.SetActive (true);
		}
	}
	
	private IEnumerator BajarAlSueloPerder () {
		yield return null;
		// Moves by direccionMovimiento once per frame without frame-time scaling, so 4 units per
		// frame, then puts a below-ground avatar back at y = 0 before the farewell clip.
		direccionMovimiento.y = -velocidadSalto * 2f;
		while (!characterController.isGrounded) {
			yield return null;
			animationTarget["anim_rope_"+tagAnimacionesGenero+"_saltar"].speed = -1.2f;
			characterController.Move( direccionMovimiento );
		}
		if (transform.position.y < 0) {
			transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
		}
		animationTarget.CrossFade ("anim_rope_"+tagAnimacionesGenero+"_despedir_izquierda");
	}

	public void Ganar () {
		if (muerteInterna) {
			return;
		}
		if (animationTarget == null) {
			return;
		}
		// Hides the marker, puts any crown back at refObject's scene position and lowers the
		// avatar before the win clip plays.
		refObject.SetActive (false);

		if (coronaAsignada) {
			RopeManager.instance.coronaAsignada.transform.localPosition = posicionesRefObject[0];
		}

		StartCoroutine (BajarAlSueloGanar());
	}

	private IEnumerator BajarAlSueloGanar () {
		direccionMovimiento.y = -velocidadSalto * 2f;
		while (!characterController.isGrounded) {
			yield return null;
			animationTarget["anim_rope_"+tagAnimacionesGenero+"_saltar"].speed = -1.2f;
			characterController.Move( direccionMovimiento );
		}
		animationTarget.CrossFade ("anim_rope_"+tagAnimacionesGenero+"_ganar");
	}

	/// <summary>
	/// Used by Saltar so a jump always starts from the ground; it keeps moving down 4 units per
	/// frame until grounded.
	/// </summary>
	private IEnumerator BajarAlSuelo () {
		direccionMovimiento.y = -velocidadSalto * 2f;
		while (!characterController.isGrounded) {
			yield return null;
			characterController.Move( direccionMovimiento );
		}
	}

	public void ConfigGeneral (bool own, int numJug, bool chico) {
		owner = own;
		numJugador = numJug;
		tagAnimacionesGenero = PlayerConfig.GetStringChico(chico);
	}

	void OnControllerColliderHit (ControllerColliderHit hit) {
		// Only the owner, while alive and past the tutorial, reports an obstacle hit; the
		// controller is then shrunk to height 0.5 with a lower center.
		if (owner && !muerteInterna && hit.gameObject.tag == "Obstaculos" && GameConfig.GetTutorialHecho(TF.ROPE)) {
			RopeManager.instance.NotificarMorir();
			characterController.height = 0.5f;
			characterController.center = new Vector3(-0.09f, 0.26f, 0f);
		}
	}

	private IEnumerator AjustarAlSueloInicio () {
		// Creeps down 0.01 per frame until grounded; if the avatar ends up below y 0 it is put
		// back at 0.1 and the loop keeps going.
		yield return new WaitForSeconds(0.5f);
		Vector3 direc = new Vector3(0, -0.01f, 0);
		while (!characterController.isGrounded ) {
			characterController.Move(direc);
			yield return 0;
			if (transform.position.y < 0) {
				transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
			}
		}
	}

	void OnTriggerEnter (Collider hit) {
		// Any instance touching a coin plays the sound and calls BonusExtra; this check does not
		// test owner.
		if (hit.gameObject.tag == "Moneda") {
			AudioManager.instance.PlayOneShot(RopeManager.instance.efectos[4]);
			RopeManager.instance.BonusExtra ();
		} 
	}

	public void AsignarCorona () {
		if (refObject != null) {
			refObject.SetActive (false);
		}
		// Uses the single crown field on the manager; this local position is the same as
		// posicionesRefObject[1].
		RopeManager.instance.coronaAsignada = Instantiate (RopeManager.instance.prefabsCorona[RopeManager.instance.conversorPosiciones[numJugador-1]]) as GameObject;
		RopeManager.instance.coronaAsignada.transform.parent = this.gameObject.transform;
		RopeManager.instance.coronaAsignada.transform.localPosition = new Vector3 (0.07f, 2.35f, -0.25f);
		coronaAsignada = true;
	}

	public void QuitarCorona () {
		if (refObject != null) {
			refObject.SetActive (true);
		}
		
		Destroy (RopeManager.instance.coronaAsignada);
		coronaAsignada = false;
	}
}
