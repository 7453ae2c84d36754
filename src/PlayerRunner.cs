/*
 * Drives one runner character. Each frame it moves the character forward on a CharacterController
 * at the base speed plus RunnerManager's extra speed, applies its own gravity, keeps a shadow
 * under it and chooses the run animation. Only the owner instance reads gestures, and it does not
 * jump or crouch directly: it sends SendSalto or SendAgacharse RPCs to all players. Saltar,
 * Agacharse, Desagacharse, Morir and Ganar share the direccionMovimiento, forceAnimation and
 * capsule-size state. muerteInterna stops all further movement after a death or a win.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (CharacterController))]
public class PlayerRunner : MonoBehaviour {

	public GameObject[] patines;
	public GameObject efectoParticulas;
	public GameObject efectoParticulasCaerAlSuelo;
	/// <summary>
	/// Cached second child of the landing effect; it is detached while the effect plays and
	/// re-parented when the effect stops.
	/// </summary>
	GameObject efectoSueloCaer;

	/// <summary>
	/// The owner's colours are indexed through conversorPosiciones, and non-owner shadows use index
	/// 4, so at least five entries are needed.
	/// </summary>
	public Color32[] colores;

	/// <summary>
	/// [0] is the marker's authored local position, which is restored on a win; [1] is the fixed
	/// raised position used while running.
	/// </summary>
	Vector3[] posicionesRefObject;
	public Mesh[] marcadores;
	
	public GameObject refObject;
	public GameObject sombra;
	public GameObject prefabSombra;
	public Texture imageSombra;
	public Texture imageCircPj;

	public bool owner;
	public int numJugador = 0;
	/// <summary>
	/// Index of the last gesture this runner consumed, so BufferUltimoMovimiento ignores a gesture
	/// it has already seen.
	/// </summary>
	int indiceGesto;

	Vector3 adelante;
	float velocidadActual;

	bool muerteInterna;

	float velocidad = 5.5f;
	float gravedad = 12f;
	float velocidadRotacion = 3f;
	float velocidadSalto = 10f;
	
	Vector3 direccionMovimiento = Vector3.zero;
	public Animation animationTarget;
	
	CharacterController characterController;
	/// <summary>
	/// Frames during which the grounded run animation may not replace a jump, crouch or crash; set
	/// to 3 and decremented only on grounded frames.
	/// </summary>
	int forceAnimation;
	public bool isGrounded;
	public bool agachado;
	/// <summary>
	/// 2 after a new upward gesture, 1 after a new downward one.
	/// </summary>
	public int buffer;
	/// <summary>
	/// Capsule center and height captured in Start, restored after a crouch or a jump.
	/// </summary>
	Vector3 venterCharConIni;
	float heightVenterCharConIni;
	/// <summary>
	/// Set by a downward gesture made in the air; the next landing effect then shows its
	/// ground-impact child.
	/// </summary>
	bool movimientoRectificadoSalto;

	string tagAnimacionesGenero = "chico";

	bool coronaAsignada;

	/// <summary>
	/// Consecutive airborne frames of the owner; landing after more than 4 triggers the landing
	/// sound and particles.
	/// </summary>
	int ultimoEstadoGrounded;
	/// <summary>
	/// Generation counter: each new landing effect increments it, so any older
	/// DesactivarEfectoCaida coroutine exits instead of hiding the new one.
	/// </summary>
	int stopDesactivarEfectoCaida;

	void Awake(){
		StartCoroutine(PostAwake());
		// Quality 1 or lower removes the landing effect, and 0 also removes the crash particles;
		// later code null-checks both.
		if (QualityConfig.levelQuality <= 1){
			Destroy(efectoParticulasCaerAlSuelo);
			if (QualityConfig.levelQuality == 0)
				Destroy(efectoParticulas);
		}
	}

	/// <summary>
	/// Runs one frame after Awake, by which point numJugador must be 1 or more, because it is used
	/// 1-based; 0 would index -1 and throw.
	/// </summary>
	IEnumerator PostAwake(){
		yield return null;

		// Random.Range on ints excludes the upper bound, so this plays one of idle_01 to idle_04.
		animationTarget.Play("anim_runner_" +tagAnimacionesGenero+ "_idle_0"+Random.Range(1,5));
		StartCoroutine(SetColor());
		posicionesRefObject = new Vector3[2];
		posicionesRefObject[0] = refObject.transform.localPosition;
		posicionesRefObject[1] = new Vector3(0.35f, 2.7f, 0);
		refObject.transform.localPosition = posicionesRefObject[1];

		sombra = Instantiate(prefabSombra) as GameObject;
		sombra.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);

		// Non-owners get the plain shadow scaled by 1.8 and tinted with colores[4]; the owner gets
		// the circle tinted with its slot colour, plus a child ring at alpha 0.4.
		if (!owner){
			sombra.renderer.material.mainTexture = imageSombra;
			sombra.transform.localScale = sombra.transform.localScale * 1.8f;
			sombra.renderer.material.SetColor("_Color", colores[4]);
			sombra.transform.GetChild(0).gameObject.SetActive(false);
		}
		else{
			sombra.renderer.material.mainTexture = imageCircPj;
			sombra.renderer.material.SetColor("_Color", colores[RunnerManager.instance.conversorPosiciones[numJugador-1]]);
			sombra.transform.GetChild(0).gameObject.SetActive(true);
			sombra.transform.GetChild(0).renderer.material.SetColor("_Color", colores[RunnerManager.instance.conversorPosiciones[numJugador-1]]);
			sombra.transform.GetChild(0).renderer.material.color = new Color(sombra.transform.GetChild(0).renderer.material.color.r, sombra.transform.GetChild(0).renderer.material.color.g, sombra.transform.GetChild(0).renderer.material.color.b , 0.4f);
		}

		// Keeps only the skate at numJugador-1; for example, player 2 keeps patines[1] and
		// destroys the others.
		int idx = 0;
		foreach (GameObject pat in patines){
			if (idx != (numJugador - 1))
				Destroy(pat);
			idx ++;
		}
	}

	/// <summary>
	/// Swaps the marker mesh for the one matching the player's position slot.
	/// </summary>
	IEnumerator SetColor(){
		yield return null;
		refObject.GetComponent<MeshFilter>().mesh = marcadores[RunnerManager.instance.conversorPosiciones[numJugador-1]];
	}

	/// <summary>
	/// Caches the capsule dimensions before any crouch changes them.
	/// </summary>
	void Start () {
		characterController = GetComponent<CharacterController>();
		venterCharConIni = characterController.center;
		heightVenterCharConIni = characterController.height;
	}
	
	void Update () {
		// No movement before the start, after the finish, while paused, or after this runner's own
		// death or win.
		if (!RunnerManager.instance.iniciado || RunnerManager.instance.finalizada || muerteInterna || RunnerManager.instance.pausar)
			return;

		sombra.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);

		//- Dir a seguir.
		adelante = transform.TransformDirection(Vector3.right); 
		// SimpleMove handles forward speed and ignores y; the jump and fall come from the separate
		// Move at the end.
		velocidadActual = velocidad + RunnerManager.instance.extraVel;
		characterController.SimpleMove(adelante * velocidadActual);

		if (characterController.isGrounded){
			// Cross-fades to running only when the character is not crouched, forceAnimation has
			// run out, and neither the crash nor the run animation is already playing, so the run
			// animation is not restarted every frame.
			if (!agachado && forceAnimation == 0 && !animationTarget.IsPlaying("anim_runner_" +tagAnimacionesGenero+ "_chocar_02") && !animationTarget.IsPlaying("anim_runner_" +tagAnimacionesGenero+ "_correr_03")){
				animationTarget.CrossFade("anim_runner_" +tagAnimacionesGenero+ "_correr_03");
				refObject.transform.localPosition = posicionesRefObject[1];
			}
			if (forceAnimation > 0)
				forceAnimation --;
		}

		if (owner && !RunnerManager.instance.muerto){
			// Input is read only after the tutorial is done, or when the tutorial forces a move; a
			// forced move injects a synthetic up or down gesture and press once, then the flag is
			// cleared.
			if (GameConfig.GetTutorialHecho((int)Game.Runner) || RunnerManager.instance.forzarMovimientoTutorial){
				if (RunnerManager.instance.forzarMovimientoTutorial){
					Debug.Log("**** Forzando Movimiento Runner x TUTO ");

					if (RunnerManager.instance.forzarMovimientoTutorialSalto)
						InputManager.SetGesto(true);	//- Arriba.
					else
						InputManager.SetGesto(false);	//- Abajo.

					InputManager.SetPulsado(true);
				}

				RunnerManager.instance.forzarMovimientoTutorial = false;

				// Each gesture is consumed with ResetPulsados. An upward jump is sent only while
				// grounded and connected; the RPC goes to all players, this one included.
				if (InputManager.GetPulsado()){
					if (InputManager.GetGestoArriba()) {
						indiceGesto = InputManager.GetIndiceGesto();
						InputManager.ResetPulsados();
						if (characterController.isGrounded && PhotonNetwork.connected){
							RunnerManager.instance.photonView.RPC("SendSalto", PhotonTargets.All, NetworkManager.numJugadorRoom);
							AudioManager.instance.PlayOneShot(RunnerManager.instance.efectos[0]);
						}
					}
					else if (InputManager.GetGestoAbajo()) {
						indiceGesto = InputManager.GetIndiceGesto();
						InputManager.ResetPulsados();
						// A downward gesture is accepted in the air as well; it is sent as a
						// crouch that first slams the character down.
						if (!characterController.isGrounded)
							movimientoRectificadoSalto = true;
						if (PhotonNetwork.connected){
							AudioManager.instance.PlayOneShot(RunnerManager.instance.efectos[1]);
							RunnerManager.instance.photonView.RPC("SendAgacharse", PhotonTargets.All, NetworkManager.numJugadorRoom);
						}
					}
				}

				// Audio channel 1 loops while grounded and fades out while airborne.
				if (characterController.isGrounded){
					if (!AudioManager.instance.IsPlaying(1)){
						AudioManager.instance.PlayUp(1, RunnerManager.instance.efectos[4], 0.2f);
					}

					// If the previous landing effect is still active, it is reset and restarted
					// one frame later; otherwise it is activated now.
					if (efectoParticulasCaerAlSuelo != null && ultimoEstadoGrounded > 4){
						AudioManager.instance.PlayOneShot(RunnerManager.instance.efectos[2]);

						if (efectoParticulasCaerAlSuelo.activeSelf){
							DesactivarEfectoCaidaNeutra();
							StartCoroutine(ActivarEfectoCaidaNeutra(true));
						}else{
							efectoParticulasCaerAlSuelo.SetActive(true);
							StartCoroutine(ActivarEfectoCaidaNeutra(false));
						}
					}
					ultimoEstadoGrounded = 0;
				}
				else{
					AudioManager.instance.FadeDown(1, 0.2f);
					ultimoEstadoGrounded ++;
				}
			}
		}
		
		//- Aplicando gravedad.
		direccionMovimiento.y -= gravedad * Time.deltaTime;
		// direccionMovimiento.y loses 12 per second, so a jump's 10 reaches its peak after about
		// 0.83 s.
		characterController.Move(direccionMovimiento * Time.deltaTime);
	}

	/// <summary>
	/// Bumps the generation, shows the ground-impact child only after an in-air down gesture, and
	/// detaches that child so it stays where the character landed. It then schedules a shutdown
	/// after 0.6 s.
	/// </summary>
	IEnumerator ActivarEfectoCaidaNeutra(bool frame){
		stopDesactivarEfectoCaida ++;

		if (frame)
			yield return 0;

		efectoParticulasCaerAlSuelo.SetActive(true);

		if (efectoSueloCaer == null)
			efectoSueloCaer = efectoParticulasCaerAlSuelo.transform.GetChild(1).gameObject;
		if (!movimientoRectificadoSalto)
			efectoSueloCaer.SetActive(false);
		else{
			movimientoRectificadoSalto = false;
			efectoSueloCaer.SetActive(true);
		}

		ParticleEmitter pe = efectoParticulasCaerAlSuelo.GetComponentInChildren<ParticleEmitter>();
		pe.emit = true;

		efectoSueloCaer.transform.parent = null;
		StartCoroutine(DesactivarEfectoCaida(stopDesactivarEfectoCaida));
	}

	/// <summary>
	/// The effect is activated first so GetComponentInChildren can find the emitter, which it skips
	/// on inactive objects. Needs efectoSueloCaer to be cached already.
	/// </summary>
	void DesactivarEfectoCaidaNeutra(){
		efectoParticulasCaerAlSuelo.SetActive(true);
		
		ParticleEmitter pe = efectoParticulasCaerAlSuelo.GetComponentInChildren<ParticleEmitter>();
		pe.emit = false;

		efectoSueloCaer.transform.parent = efectoParticulasCaerAlSuelo.transform;
		// Re-parents the impact child at its resting offset of 0.4 on x.
		efectoSueloCaer.transform.localPosition = new Vector3(0.4f, 0, 0);
		
		efectoParticulasCaerAlSuelo.SetActive(false);
	}
	
	/// <summary>
	/// Waits 0.6 s, but exits early if a newer landing has changed the counter.
	/// </summary>
	IEnumerator DesactivarEfectoCaida(int indice){
		float timeIni = Time.time;
		while (Time.time - timeIni < 0.6f){
			if (stopDesactivarEfectoCaida != indice)
				yield break;
			yield return 0;
		}
		DesactivarEfectoCaidaNeutra();
	}
	
	/// <summary>
	/// Records into buffer only a gesture whose index differs from indiceGesto.
	/// </summary>
	public void BufferUltimoMovimiento(){
		if (InputManager.GetGestoArriba() && !InputManager.MismoGesto(indiceGesto)){
			indiceGesto = InputManager.GetIndiceGesto();
			buffer = 2;
		}
		else if (InputManager.GetGestoAbajo() && !InputManager.MismoGesto(indiceGesto)){
			indiceGesto = InputManager.GetIndiceGesto();
			buffer = 1;
		}
	}

	/// <summary>
	/// Waits a frame, then gives an upward speed of 10 and restores the full capsule, which cancels
	/// any crouch shape.
	/// </summary>
	public IEnumerator Saltar(){
		if (!RunnerManager.instance.iniciado || RunnerManager.instance.finalizada || muerteInterna)
			yield break;
		
		yield return null;

		direccionMovimiento.y = velocidadSalto;
		animationTarget.CrossFade("anim_runner_" +tagAnimacionesGenero+ "_saltar");
		
		forceAnimation = 3;

		characterController.height = heightVenterCharConIni;
		characterController.center = venterCharConIni;
	}
	
	public IEnumerator Agacharse(){
		// Stopping by name works because Desagacharse is always started with a string.
		StopCoroutine("Desagacharse");

		if (!RunnerManager.instance.iniciado || RunnerManager.instance.finalizada || muerteInterna)
			yield break;
		
		yield return null;

		// In the air, the character is driven down at -15 and the coroutine waits for landing,
		// aborting on death.
		if (!characterController.isGrounded)
			direccionMovimiento.y = - velocidadSalto * 1.5f;

		while (!characterController.isGrounded && !muerteInterna)
			yield return null;
		
		if (muerteInterna)
			yield break;

		// Play snaps straight to the crouch when already crouched or mid-jump; otherwise it
		// blends.
		if (agachado || animationTarget.IsPlaying("anim_runner_" +tagAnimacionesGenero+ "_saltar"))
			animationTarget.Play("anim_runner_" +tagAnimacionesGenero+ "_agachar_idle");
		else
			animationTarget.CrossFade("anim_runner_" +tagAnimacionesGenero+ "_agachar_idle");
		
		refObject.transform.localPosition = posicionesRefObject[1];

		// Crouched capsule: height 1.14 and center y 0.58, held for 0.6 s by Desagacharse.
		characterController.height = 1.14f;
		characterController.center = new Vector3(0.7f, 1.18f - 0.6f, 0);

		forceAnimation = 3;
		agachado = true;
		StartCoroutine("Desagacharse");
	}
	
	/// <summary>
	/// After 0.6 s the full capsule comes back, unless the character died, in which case the death
	/// capsule stays.
	/// </summary>
	IEnumerator Desagacharse(){
		yield return new WaitForSeconds(0.6f);
		agachado = false;
		if (muerteInterna)
			yield break;

		characterController.height = heightVenterCharConIni;
		characterController.center = venterCharConIni;
	}
	
	/// <summary>
	/// Ignored after a death or a win; if the challenge was already won, it wins instead.
	/// </summary>
	public void Morir(){
		if (muerteInterna)
			return;
		
		if (RunnerManager.instance.retoGanado){
			Ganar();
			return;
		}

		muerteInterna = true;
		animationTarget.CrossFade("anim_runner_" +tagAnimacionesGenero+ "_chocar_02");
		
		AudioManager.instance.StopOneShotCiclo();
		AudioManager.instance.PlayOneShot(RunnerManager.instance.efectos[3]);

		// The skate gets a Rigidbody, is unparented and flung with a force of (-200, 400, 0) and a
		// spin of 360 about z.
		if (patines[numJugador-1] != null){
			patines[numJugador-1].AddComponent("Rigidbody");
			patines[numJugador-1].transform.parent = null;
			patines[numJugador-1].rigidbody.AddForce(new Vector3(-0.5f, 1f, 0) * 400);
			patines[numJugador-1].rigidbody.AddTorque(new Vector3(0, 0, 1) * 360);
		}
		
		Debug.Log("MUERE");
		forceAnimation = 3;
		refObject.SetActive(false);

		if (coronaAsignada)
			RunnerManager.instance.coronaAsignada.SetActive(false);

		if (efectoParticulas != null && QualityConfig.levelQuality > 0)
			efectoParticulas.SetActive(true);
		
		StartCoroutine(BajarAlSueloPerder());
		StartCoroutine(DestruirPatin());
		StartCoroutine(CheckAnimacionPerder());
	}

	/// <summary>
	/// Re-applies the crash animation one frame later if something replaced it.
	/// </summary>
	IEnumerator CheckAnimacionPerder(){
		yield return 0;
		if (!animationTarget.IsPlaying("anim_runner_" +tagAnimacionesGenero+ "_chocar_02"))
			animationTarget.CrossFade("anim_runner_" +tagAnimacionesGenero+ "_chocar_02");
	}

	/// <summary>
	/// The flung skate is removed after 5 s.
	/// </summary>
	IEnumerator DestruirPatin(){
		yield return new WaitForSeconds(5);

		if (patines[numJugador-1] != null){
			Destroy(patines[numJugador-1]);
		}
	}

	/// <summary>
	/// With Update halted, this lowers the body to y = 0: gravity while airborne, sinking 1 unit
	/// per second while grounded, clamped at 0. It stops if the controller is gone.
	/// </summary>
	IEnumerator BajarAlSueloPerder(){
		yield return null;
		while (transform.position.y > 0){
			yield return null;

			if (characterController == null)
				break;

			if (!characterController.isGrounded){
				direccionMovimiento.y -= gravedad * Time.deltaTime;
				characterController.Move(direccionMovimiento * Time.deltaTime);
				
				if (transform.position.y < 0)
					transform.position = new Vector3(transform.position.x, 0, transform.position.z);
			}else
				transform.position = new Vector3(transform.position.x, transform.position.y - 1 * Time.deltaTime, transform.position.z);
		}
		
		if (transform.position.y < 0)
			transform.position = new Vector3(transform.position.x, 0, transform.position.z);
	}
	
	/// <summary>
	/// Sets muerteInterna so Update stops. If airborne, BajarAlSueloGanar keeps running forward and
	/// falling until it lands, then plays the win animation. The marker and crown return to the
	/// authored position [0].
	/// </summary>
	public void Ganar(){
		if (muerteInterna || characterController == null)
			return;

		forceAnimation = 3;
		
		if (!characterController.isGrounded)
			StartCoroutine(BajarAlSueloGanar());
		else
			animationTarget.CrossFade("anim_runner_" +tagAnimacionesGenero+ "_ganar");

		transform.position = new Vector3(transform.position.x, 0, transform.position.z);
		refObject.transform.localPosition = posicionesRefObject[0];

		if (coronaAsignada)
			RunnerManager.instance.coronaAsignada.transform.localPosition = posicionesRefObject[0];

		muerteInterna = true;
	}

	IEnumerator BajarAlSueloGanar(){
		while (!characterController.isGrounded){
			yield return null;

			adelante = transform.TransformDirection(Vector3.right); 
			velocidadActual = velocidad + RunnerManager.instance.extraVel;
			characterController.SimpleMove(adelante * velocidadActual);

			direccionMovimiento.y -= gravedad * Time.deltaTime;
			characterController.Move(direccionMovimiento * Time.deltaTime);
		}

		animationTarget.CrossFade("anim_runner_" +tagAnimacionesGenero+ "_ganar");
	}

	/// <summary>
	/// Must run before PostAwake, which reads owner and numJugador.
	/// </summary>
	public void ConfigGeneral(bool own, int numJug, bool chico){
		owner = own;
		numJugador = numJug;
		tagAnimacionesGenero = PlayerConfig.GetStringChico(chico);
	}

	/// <summary>
	/// Only the owner's own collisions count. A fatal hit shrinks the capsule to height 0.5, and an
	/// obstacle above y = 1 is also sent by name via SendPajaro.
	/// </summary>
	void OnControllerColliderHit (ControllerColliderHit hit) {
		if (owner && !muerteInterna){

			// Obstacles only kill once the Runner tutorial is done; the capsule then shrinks to lie
			// on the ground.
			if (hit.gameObject.tag == "Obstaculos" && GameConfig.GetTutorialHecho((int)Game.Runner)){
				RunnerManager.instance.NotificarMorir();
				characterController.height = 0.5f;
				characterController.center = new Vector3(-0.09f, 0.25f, 0);
			
				if (hit.gameObject.transform.position.y > 1){
					RunnerManager.instance.photonView.RPC("SendPajaro", PhotonTargets.All, NetworkManager.numJugadorRoom, hit.gameObject.name);
				}
			}
		}
	}

	/// <summary>
	/// Keeps the same coin from counting twice in a row.
	/// </summary>
	GameObject lastHit;
	void OnTriggerEnter(Collider hit) {
		if (owner && hit.gameObject.tag == "Moneda" && lastHit != hit.gameObject){
			lastHit = hit.gameObject;
			AudioManager.instance.PlayOneShot(RunnerManager.instance.efectos[5]);
			RunnerManager.instance.BonusExtra();
			RunnerManager.instance.photonView.RPC("SendMoneda", PhotonTargets.All, NetworkManager.numJugadorRoom, hit.gameObject.name);
		}
	}

	/// <summary>
	/// Hides the marker and spawns the crown prefab for the player's slot, parented at (0.35, 2.6,
	/// 0). RunnerManager holds a single crown reference.
	/// </summary>
	public void AsignarCorona(){
		if (refObject != null)
			refObject.SetActive(false);

		RunnerManager.instance.coronaAsignada = Instantiate(RunnerManager.instance.prefabsCorona[RunnerManager.instance.conversorPosiciones[numJugador-1]]) as GameObject;
		RunnerManager.instance.coronaAsignada.transform.parent = gameObject.transform;
		RunnerManager.instance.coronaAsignada.transform.localPosition = new Vector3(0.35f, 2.6f, 0);

		coronaAsignada = true;
	}

	/// <summary>
	/// Shows the marker again at the crown's height and destroys the crown that RunnerManager
	/// references.
	/// </summary>
	public void QuitarCorona(){
		if (refObject != null){
			refObject.SetActive(true);
			refObject.transform.localPosition = new Vector3(0.35f, 2.6f, 0);
		}

		Destroy(RunnerManager.instance.coronaAsignada);
		coronaAsignada = false;
	}
}
