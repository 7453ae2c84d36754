/*
 * Sets up one shared player object for a single mini game or for the shop. VestirPersonaje runs
 * one Configurar branch, which destroys the gameplay components, props and colliders that mode
 * does not use and turns the rig. It then calls InicializarPersonaje, which loads the head, torso,
 * legs and feet meshes and textures from Resources, parents them under playerMerge, keeps one bone
 * set and one set of animation clips, and finally calls mergeSkin.Ini(). The outfit and sex come
 * from PlayerConfig, or from datosConfig when it is given: indices 0 to 7 hold mesh and texture
 * values, and index 8 equal to "1" means chico. SetColorOutLine later recolors one part's outline.
 */
using UnityEngine;
using System.Collections;

public class PlayerConfigurador : MonoBehaviour {
	/// <summary>
	/// Its Ini() is the last call in InicializarPersonaje, made after the four parts are parented
	/// under playerMerge and the animation clips are loaded.
	/// </summary>
	public SkinnedMeshCombiner mergeSkin;
	public GameObject player;
	public GameObject playerRig;
	public GameObject playerMerge;
	/// <summary>
	/// One bone set per sex. InicializarPersonaje activates the selected one and destroys the
	/// other.
	/// </summary>
	public GameObject huesosChica;
	public GameObject huesosChico;
	/// <summary>
	/// The eight per-mode behaviours. Each mini game Configurar method destroys the other seven and
	/// keeps its own. ConfigurarTienda destroys all eight.
	/// </summary>
	public PlayerRunner pr;
	public PlayerFitness pf;
	public PlayerBalance pb;
	public PlayerRope prope;
	public PlayerClassRoom pcr;
	public PlayerFactory pfac;
	public PlayerKitchen pkit;
	public PlayerLumberJack plum;
	
	/// <summary>
	/// Runner and Rope keep this controller and only move its center. Every other mode destroys it,
	/// and Fitness and ClassRoom replace it with a CapsuleCollider.
	/// </summary>
	public CharacterController characterController;
		
	/// <summary>
	/// Runner keeps the selected sex's skates, Fitness keeps its weights, and every other mode
	/// destroys both arrays for that sex.
	/// </summary>
	public GameObject[] pesasChico;
	public GameObject[] patinesChico;
	public GameObject[] pesasChica;
	public GameObject[] patinesChica;
	
	/// <summary>
	/// Factory, Kitchen and LumberJack each activate the matching prop for the selected sex. The
	/// other modes destroy the props they do not use.
	/// </summary>
	public GameObject selloChico;
	public GameObject selloChica;
	public GameObject cucharonChico;
	public GameObject cucharonChica;
	
	public GameObject hachaChico;
	public GameObject hachaChica;
	
	/// <summary>
	/// InicializarPersonaje assigns these four. SetColorOutLine checks whether cabeza is null to
	/// decide which objects to recolor.
	/// </summary>
	public GameObject cabeza;
	public GameObject torso;
	public GameObject piernas;
	public GameObject pies;

	// Use this for initialization
	void Start () {	
		
	}
	
	/// <summary>
	/// miniJuego is compared with Game values cast to int. Any other value skips every Configurar
	/// branch but still runs InicializarPersonaje. Each mini game branch takes its sex from
	/// datosConfig when that array exists and from PlayerConfig otherwise. The Tienda branch
	/// ignores datosConfig.
	/// </summary>
	public void VestirPersonaje (AnimationClip[] animacionesChico, AnimationClip[] animacionesChica, int miniJuego, string[] datosConfig) {
		switch (miniJuego) {
		case (int)Game.Tienda:
			ConfigurarTienda(animacionesChico, animacionesChica);
			break;
		case (int)Game.Runner:
			// Only the exact string "1" selects chico. For example, "0", "" or "2" all configure
			// the chica props.
			if (datosConfig != null) 
				ConfigurarRunner( datosConfig[8] == "1" );
			else 
				ConfigurarRunner(PlayerConfig.GetChico());
			break;
		case (int)Game.Fitness:
			if (datosConfig != null) 
				ConfigurarFitness( datosConfig[8] == "1" );
			else 
				ConfigurarFitness(PlayerConfig.GetChico());
			break;
		case (int)Game.Balance:
			if (datosConfig != null) 
				ConfigurarBalance( datosConfig[8] == "1" );
			else 
				ConfigurarBalance(PlayerConfig.GetChico());
			break;
		case (int)Game.Rope:
			if (datosConfig != null) 
				ConfigurarRope( datosConfig[8] == "1" );
			else 
				ConfigurarRope(PlayerConfig.GetChico());
			break;
		case (int)Game.Classroom:
			if (datosConfig != null) 
				ConfigurarClassRoom( datosConfig[8] == "1" );
			else 
				ConfigurarClassRoom(PlayerConfig.GetChico());
			break;
		case (int)Game.Factory:
			if (datosConfig != null) 
				ConfigurarFactory( datosConfig[8] == "1" );
			else 
				ConfigurarFactory(PlayerConfig.GetChico());
			break;
		case (int)Game.Kitchen:
			if (datosConfig != null) 
				ConfigurarKitchen( datosConfig[8] == "1" );
			else 
				ConfigurarKitchen(PlayerConfig.GetChico());
			break;
		case (int)Game.LumberJack:
			if (datosConfig != null) 
				ConfigurarLumberJack( datosConfig[8] == "1" );
			else 
				ConfigurarLumberJack(PlayerConfig.GetChico());
			break;
		}

		// Runs after the mode-specific cleanup, so the parts are loaded onto a player that already
		// has only one mode's components.
		InicializarPersonaje(animacionesChico, animacionesChica, miniJuego, datosConfig);
	}
	
	public void VestirPersonajeExterno(bool chico, int[] numMaya, int[] numTextura) {
	}
	
	/// <summary>
	/// Builds resource paths from the folder, part and sex prefix plus mesh and texture values. For
	/// example, a chico head with mesh value m and texture value t loads mesh
	/// "Mallas/Chico/Cabeza/chico_cabeza_"+m and texture
	/// "Texturas/Chico/Cabeza/chico_cabeza_"+m+"_"+t. A missing resource makes Resources.Load
	/// return null, and the later cast or Instantiate call then fails.
	/// </summary>
	public void InicializarPersonaje(AnimationClip[] animacionesChico, AnimationClip[] animacionesChica, int miniJuego, string[] datosConfig) {
		string ruta = string.Empty;
		string rutaTextura = string.Empty;
		string nombre = "chico_";
		
		// This first selection always runs and activates a bone set from PlayerConfig, even when
		// datosConfig is supplied. If datosConfig picks the other sex, both sets end up active
		// until the destroy step below removes one.
		if (PlayerConfig.GetChico()) {
			ruta = "Mallas/Chico/";
			rutaTextura = "Texturas/Chico/";
			huesosChico.SetActive(true);
		}
		else {
			ruta = "Mallas/Chica/";
			rutaTextura = "Texturas/Chica/";
			huesosChica.SetActive(true);
			nombre = "chica_";
		}

		if (datosConfig == null) {
			cabeza = (GameObject)Instantiate( Resources.Load(ruta+"Cabeza/"+nombre+"cabeza_"+PlayerConfig.GetMallaCabeza()) );
			torso = (GameObject)Instantiate( Resources.Load(ruta+"Torso/"+nombre+"torso_"+PlayerConfig.GetMallaTorso()) );
			piernas = (GameObject)Instantiate( Resources.Load(ruta+"Piernas/"+nombre+"piernas_"+PlayerConfig.GetMallaPiernas()) );
			pies = (GameObject)Instantiate( Resources.Load(ruta+"Pies/"+nombre+"pies_"+PlayerConfig.GetMallaPies()) );

			cabeza.renderer.material.mainTexture = (Texture)Resources.Load(rutaTextura+"Cabeza/"+nombre+"cabeza_"+PlayerConfig.GetMallaCabeza()+"_"+PlayerConfig.GetTexturaCabeza());
			torso.renderer.material.mainTexture = (Texture)Resources.Load(rutaTextura+"Torso/"+nombre+"torso_"+PlayerConfig.GetMallaTorso()+"_"+PlayerConfig.GetTexturaTorso());
			piernas.renderer.material.mainTexture = (Texture)Resources.Load(rutaTextura+"Piernas/"+nombre+"piernas_"+PlayerConfig.GetMallaPiernas()+"_"+PlayerConfig.GetTexturaPiernas());
			pies.renderer.material.mainTexture = (Texture)Resources.Load(rutaTextura+"Pies/"+nombre+"pies_"+PlayerConfig.GetMallaPies()+"_"+PlayerConfig.GetTexturaPies());
		}
		else { //Este bloque es para cargar la ropa de la tienda pero mostrando el rig y las animaciones de cada mini juego
			// Resets the prefix, because the first selection may already have set it to "chica_".
			nombre = "chico_";
			if (datosConfig[8] == "1") {
				ruta = "Mallas/Chico/";
				rutaTextura = "Texturas/Chico/";
				huesosChico.SetActive(true);
			}
			else {
				ruta = "Mallas/Chica/";
				rutaTextura = "Texturas/Chica/";
				huesosChica.SetActive(true);
				nombre = "chica_";
			}

			// Even indices of datosConfig hold mesh values and odd indices hold texture values, in
			// the order head, torso, legs, feet. Each value passes through
			// PlayerConfig.StringTresDigitos before being joined into the path.
			cabeza = (GameObject)Instantiate( Resources.Load(ruta+"Cabeza/"+nombre+"cabeza_"+PlayerConfig.StringTresDigitos(datosConfig[0])) );
			torso = (GameObject)Instantiate( Resources.Load(ruta+"Torso/"+nombre+"torso_"+PlayerConfig.StringTresDigitos(datosConfig[2])) );
			piernas = (GameObject)Instantiate( Resources.Load(ruta+"Piernas/"+nombre+"piernas_"+PlayerConfig.StringTresDigitos(datosConfig[4])) );
			pies = (GameObject)Instantiate( Resources.Load(ruta+"Pies/"+nombre+"pies_"+PlayerConfig.StringTresDigitos(datosConfig[6])) );

			cabeza.renderer.material.mainTexture = (Texture)Resources.Load(rutaTextura+"Cabeza/"+nombre+"cabeza_"+PlayerConfig.StringTresDigitos(datosConfig[0])+"_"+PlayerConfig.StringTresDigitos(datosConfig[1]));
			torso.renderer.material.mainTexture = (Texture)Resources.Load(rutaTextura+"Torso/"+nombre+"torso_"+PlayerConfig.StringTresDigitos(datosConfig[2])+"_"+PlayerConfig.StringTresDigitos(datosConfig[3]));
			piernas.renderer.material.mainTexture = (Texture)Resources.Load(rutaTextura+"Piernas/"+nombre+"piernas_"+PlayerConfig.StringTresDigitos(datosConfig[4])+"_"+PlayerConfig.StringTresDigitos(datosConfig[5]));
			pies.renderer.material.mainTexture = (Texture)Resources.Load(rutaTextura+"Pies/"+nombre+"pies_"+PlayerConfig.StringTresDigitos(datosConfig[6])+"_"+PlayerConfig.StringTresDigitos(datosConfig[7]));
		}
		
		//Outline
		if (miniJuego != (int)Game.Tienda) {
			// _Outline is a float on the part material. Mini games use 0.02 and the shop uses
			// 0.01, which IniciarAnimacion also applies later to the skinned renderers under the
			// rig.
			cabeza.renderer.material.SetFloat("_Outline", 0.02f);
			torso.renderer.material.SetFloat("_Outline", 0.02f);
			piernas.renderer.material.SetFloat("_Outline", 0.02f);
			pies.renderer.material.SetFloat("_Outline", 0.02f);
		}
		else {
			cabeza.renderer.material.SetFloat("_Outline", 0.01f);
			torso.renderer.material.SetFloat("_Outline", 0.01f);
			piernas.renderer.material.SetFloat("_Outline", 0.01f);
			pies.renderer.material.SetFloat("_Outline", 0.01f);
		}

		// All four parts must sit under playerMerge before mergeSkin.Ini() runs at the end of this
		// method.
		cabeza.transform.parent = playerMerge.transform;
		torso.transform.parent = playerMerge.transform;
		piernas.transform.parent = playerMerge.transform;
		pies.transform.parent = playerMerge.transform;
		
		
		if (datosConfig == null) { //Este bloque es por si se prueba directamente desde el editor el mini juego
			if (PlayerConfig.GetChico()) {
				Destroy (huesosChica);
				// The first clip of the array becomes the default clip, so the array must have at
				// least one entry. Null entries are skipped, and every other clip is registered
				// under its own name.
				playerRig.animation.clip = animacionesChico[0];
				foreach (AnimationClip a in animacionesChico) {
					if (a != null) {
						playerRig.animation.AddClip(a, a.name);
					}
				}
			}
			else {
				Destroy (huesosChico);
				playerRig.animation.clip = animacionesChica[0];
				foreach (AnimationClip a in animacionesChica) {
					if (a != null) {
						playerRig.animation.AddClip(a, a.name);
					}
				}
			}			
		}
		else {
			// Uses the same index 8 rule as VestirPersonaje, so the bone set and clips kept here
			// match the props that method configured.
			if ( datosConfig[8] == "1" ) {
				Destroy (huesosChica);
				playerRig.animation.clip = animacionesChico[0];
				foreach (AnimationClip a in animacionesChico) {
					if (a != null) {
						playerRig.animation.AddClip(a, a.name);
					}
				}
			}
			else {
				Destroy (huesosChico);
				playerRig.animation.clip = animacionesChica[0];
				foreach (AnimationClip a in animacionesChica) {
					if (a != null) {
						playerRig.animation.AddClip(a, a.name);
					}
				}
			}
		}
		
		mergeSkin.Ini();
	}
	
	/// <summary>
	/// The runner keeps PlayerRunner and the CharacterController. It clears the player's rotation,
	/// turns the rig 90 degrees around Y and shifts the controller center forward and up. The skate
	/// objects are handed to the PlayerRunner found on this object, and the weights are destroyed.
	/// </summary>
	public void ConfigurarRunner(bool chico) {
		Destroy (pf);
		Destroy (pb);
		Destroy (prope);
		Destroy (pcr);
		Destroy (pfac);
		Destroy (pkit);
		Destroy (plum);
		Destroy (hachaChica);
		Destroy (hachaChico);
		Destroy (selloChico);
		Destroy (selloChica);
		Destroy (cucharonChico);
		Destroy (cucharonChica);
		
		player.transform.rotation = Quaternion.identity;
		playerRig.transform.eulerAngles = new Vector3(0,90,0);
		player.GetComponent<CharacterController>().center = new Vector3(0.4f, 0.95f, 0);
		
		if (chico) {
			GetComponent<PlayerRunner>().patines = patinesChico;
			
			foreach (GameObject g in pesasChico) {
				Destroy (g);
			}
		}
		else {
			GetComponent<PlayerRunner>().patines = patinesChica;
			foreach (GameObject g in pesasChica) {
				Destroy (g);
			}
		}
	}
	
	/// <summary>
	/// Swaps the CharacterController for a CapsuleCollider with radius 0.4, height 2 and a small
	/// forward offset. The weights stay and the skates are removed.
	/// </summary>
	public void ConfigurarFitness(bool chico) {
		Destroy (pr);
		Destroy (pb);
		Destroy (prope);
		Destroy (pcr);
		Destroy (pfac);
		Destroy (pkit);
		Destroy (plum);
		Destroy (hachaChica);
		Destroy (hachaChico);
		Destroy (selloChico);
		Destroy (selloChica);
		Destroy (cucharonChico);
		Destroy (cucharonChica);
		
		Destroy (characterController);
		
		CapsuleCollider cc = player.AddComponent<CapsuleCollider>();
		cc.radius = 0.4f;
		cc.height = 2;
		cc.center = new Vector3(0,1,0.07f);
		
		if (chico) {
			foreach (GameObject g in patinesChico) {
				Destroy (g);
			}

		}
		else {
			foreach (GameObject g in patinesChica) {
				Destroy (g);
			}
		}
	}
	
	/// <summary>
	/// Removes the controller without adding any collider, removes both prop arrays, and turns the
	/// rig to face 180 degrees around Y.
	/// </summary>
	public void ConfigurarBalance(bool chico) {
		Destroy (pr);
		Destroy (pf);
		Destroy (prope);
		Destroy (pcr);
		Destroy (pfac);
		Destroy (pkit);
		Destroy (plum);
		Destroy (hachaChica);
		Destroy (hachaChico);
		Destroy (selloChico);
		Destroy (selloChica);
		Destroy (cucharonChico);
		Destroy (cucharonChica);
		
		Destroy (characterController);
		
		if (chico) {
			foreach (GameObject g in patinesChico) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChico) {
				Destroy (g);
			}
		}
		else {
			foreach (GameObject g in patinesChica) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChica) {
				Destroy (g);
			}
		}
		
		playerRig.transform.eulerAngles = new Vector3(0, 180, 0);
	}
	
	/// <summary>
	/// Keeps the CharacterController but moves its center to a different offset from the runner's,
	/// and turns the rig 180 degrees.
	/// </summary>
	public void ConfigurarRope(bool chico) {
		Destroy (pr);
		Destroy (pb);
		Destroy (pf);
		Destroy (pcr);
		Destroy (pfac);
		Destroy (pkit);
		Destroy (plum);
		Destroy (hachaChica);
		Destroy (hachaChico);
		Destroy (cucharonChico);
		Destroy (cucharonChica);
		Destroy (selloChico);
		Destroy (selloChica);
		
		player.GetComponent<CharacterController>().center = new Vector3(0.05f, 0.9f, -0.25f);
		playerRig.transform.eulerAngles = new Vector3(0, 180, 0);
		
		if (chico) {
			foreach (GameObject g in patinesChico) {
				Destroy (g);
			}
			
			foreach (GameObject g in pesasChico) {
				Destroy (g);
			}
		}
		else {
			foreach (GameObject g in patinesChica) {
				Destroy (g);
			}
			
			foreach (GameObject g in pesasChica) {
				Destroy (g);
			}
		}
	}
	
	/// <summary>
	/// Adds a smaller capsule (radius 0.25, height 1.5) than Fitness and leaves it disabled, so it
	/// only takes part in physics once something enables it.
	/// </summary>
	public void ConfigurarClassRoom(bool chico) {
		Destroy (pr);
		Destroy (pb);
		Destroy (pf);
		Destroy (prope);
		Destroy (pfac);
		Destroy (pkit);
		Destroy (plum);
		Destroy (hachaChica);
		Destroy (hachaChico);
		Destroy (selloChico);
		Destroy (selloChica);
		Destroy (cucharonChico);
		Destroy (cucharonChica);
		
		Destroy (characterController);
		
		CapsuleCollider cc = player.AddComponent<CapsuleCollider>();
		cc.radius = 0.25f;
		cc.height = 1.5f;
		cc.center = new Vector3(0,1, 0.07f);
		cc.enabled = false;
		
		if (chico) {
			foreach (GameObject g in patinesChico) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChico) {
				Destroy (g);
			}
		}
		else {
			foreach (GameObject g in patinesChica) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChica) {
				Destroy (g);
			}
		}
	}
	
	/// <summary>
	/// Keeps the stamp props and shows only the selected sex's stamp. The other sex's stamp stays
	/// in its current active state.
	/// </summary>
	public void ConfigurarFactory(bool chico) {
		Destroy (pr);
		Destroy (pb);
		Destroy (pf);
		Destroy (prope);
		Destroy (pcr);
		Destroy (pkit);
		Destroy (plum);
		Destroy (hachaChica);
		Destroy (hachaChico);
		Destroy (cucharonChico);
		Destroy (cucharonChica);

		Destroy (characterController);
		playerRig.transform.eulerAngles = new Vector3(0, 180, 0);
		
		if (chico) {
			selloChico.SetActive(true);
			foreach (GameObject g in patinesChico) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChico) {
				Destroy (g);
			}
		}
		else {
			selloChica.SetActive(true);
			foreach (GameObject g in patinesChica) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChica) {
				Destroy (g);
			}
		}
	}
	
	/// <summary>
	/// Same pattern as Factory, but with the ladle.
	/// </summary>
	public void ConfigurarKitchen(bool chico) {
		Destroy (pr);
		Destroy (pb);
		Destroy (pf);
		Destroy (prope);
		Destroy (pfac);
		Destroy (pcr);
		Destroy (plum);
		Destroy (hachaChica);
		Destroy (hachaChico);
		Destroy (selloChico);
		Destroy (selloChica);
		
		Destroy (characterController);
		
		if (chico) {
			cucharonChico.SetActive(true);
			foreach (GameObject g in patinesChico) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChico) {
				Destroy (g);
			}
		}
		else {
			cucharonChica.SetActive(true);
			foreach (GameObject g in patinesChica) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChica) {
				Destroy (g);
			}
		}
	}
	
	/// <summary>
	/// Same pattern as Factory, but with the axe.
	/// </summary>
	public void ConfigurarLumberJack(bool chico) {
		Destroy (pr);
		Destroy (pb);
		Destroy (pf);
		Destroy (prope);
		Destroy (pfac);
		Destroy (pcr);
		Destroy (pkit);
		Destroy (selloChico);
		Destroy (selloChica);
		Destroy (cucharonChico);
		Destroy (cucharonChica);
		
		Destroy (characterController);
		
		if (chico) {
			hachaChico.SetActive(true);
			foreach (GameObject g in patinesChico) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChico) {
				Destroy (g);
			}
		}
		else {
			hachaChica.SetActive(true);
			foreach (GameObject g in patinesChica) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChica) {
				Destroy (g);
			}
		}
	}
	
	/// <summary>
	/// The shop view shrinks the rig to 0.65, tilts it 10 degrees, and adds a Spin component that
	/// turns it 0.1 rotations per second around Y. The sex comes only from PlayerConfig. The axe
	/// and ladle props are neither destroyed nor activated here.
	/// </summary>
	public void ConfigurarTienda(AnimationClip[] animacionesChico, AnimationClip[] animacionesChica) {
		playerRig.transform.localScale = new Vector3(0.65f, 0.65f, 0.65f);
		playerRig.transform.eulerAngles = new Vector3(10, 180, 0);
		
		Spin spin = playerRig.AddComponent<Spin>();
		spin.rotationsPerSecond.y = 0.1f;
		
		Destroy (pb);
		Destroy (pr);
		Destroy (pf);
		Destroy (prope);
		Destroy (pcr);
		Destroy (pfac);
		Destroy (pkit);
		Destroy (plum);
		Destroy (selloChico);
		Destroy (selloChica);
		Destroy (characterController);

		if (PlayerConfig.GetChico()) {
			// StartCoroutine runs IniciarAnimacion up to its first yield right away. The rest of
			// it runs after InicializarPersonaje has loaded the parts later in the same
			// VestirPersonaje call.
			StartCoroutine(IniciarAnimacion());
			foreach (GameObject g in patinesChico) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChico) {
				Destroy (g);
			}
		}
		else {
			StartCoroutine(IniciarAnimacion());
			foreach (GameObject g in patinesChica) {
				Destroy (g);
			}
			foreach (GameObject g in pesasChica) {
				Destroy (g);
			}
		}
	}
	
	/// <summary>
	/// The wait lets the outline step run after the parts and mergeSkin.Ini() have been set up in
	/// the same frame. It then sets the shop outline width on every SkinnedMeshRenderer found under
	/// playerRig at that moment.
	/// </summary>
	public IEnumerator IniciarAnimacion() {
		yield return new WaitForEndOfFrame();
		
		SkinnedMeshRenderer[] skineds = playerRig.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer smr in skineds) {
			smr.renderer.material.SetFloat("_Outline", 0.01f);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// When cabeza is null, the outline is applied to a child of mergeSkin by fixed index: Cabeza
	/// uses 1, Piernas 2, Pies 3 and Torso 4. Otherwise it is set on the loaded part's material. A
	/// parte value that matches no Parte case changes nothing.
	/// </summary>
	public void SetColorOutLine(int parte, Color32 color) {
		if (cabeza == null) {
			switch (parte) {
			case (int)Parte.Cabeza:
				// GetChild throws if mergeSkin has fewer children than the index requested.
				mergeSkin.transform.GetChild(1).gameObject.renderer.material.SetColor("_OutlineColor", color);
				break;
			case (int)Parte.Torso:
				mergeSkin.transform.GetChild(4).gameObject.renderer.material.SetColor("_OutlineColor", color);
				break;
			case (int)Parte.Piernas:
				mergeSkin.transform.GetChild(2).gameObject.renderer.material.SetColor("_OutlineColor", color);
				break;
			case (int)Parte.Pies:
				mergeSkin.transform.GetChild(3).gameObject.renderer.material.SetColor("_OutlineColor", color);
				break;
			}
		}
		else {
			switch (parte) {
			case (int)Parte.Cabeza:
				cabeza.renderer.material.SetColor("_OutlineColor", color);
				break;
			case (int)Parte.Torso:
				torso.renderer.material.SetColor("_OutlineColor", color);
				break;
			case (int)Parte.Piernas:
				piernas.renderer.material.SetColor("_OutlineColor", color);
				break;
			case (int)Parte.Pies:
				pies.renderer.material.SetColor("_OutlineColor", color);
				break;
			}
		}
	}
}
