/*
 * Runs one player's avatar in the factory minigame through FactoryManager.instance, with the same
 * deferred setup, shadow and crown handling as the other minigame players, and "anim_factory_"
 * clip names. After building the shadow, PostAwake adds a trigger box and a Rigidbody and starts
 * MovimientoCollider, which moves the box center up and down every frame until the player dies.
 * Touching an "Obstaculos" trigger plays the seal clip. For the owner, the obstacle's
 * AsesinaObjeto decides whether IniciarMorir runs the obstacle animation and reports the death to
 * the manager after 0.4 seconds. Morir only marks the player dead and plays the lose clip for
 * non-owners. MorirPorError reports to the manager without that check.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Player character for the factory minigame; it adds its own trigger collider and rigidbody at
/// runtime.
/// </summary>
public class PlayerFactory : MonoBehaviour {
	
	public GameObject efectoParticulas;
	public Color32[] 	colores;
	/// <summary>
	/// Index 0 holds refObject's starting local position, which Ganar restores on the crown; index
	/// 1 is the offset SetColor uses.
	/// </summary>
	private Vector3[]	posicionesRefObject;
	public Mesh[] 		marcadores;
	public GameObject refObject;
	public GameObject sombra;
	public GameObject prefabSombra;
	public Texture imageSombra;
	public Texture imageCircPj;
	
	public bool 	owner				= false;
	public int 		numJugador			= 1;
	private int 	indiceGesto				= 0;
	/// <summary>
	/// Ends the MovimientoCollider loop and makes OnTriggerEnter, Morir and Ganar return early.
	/// </summary>
	private bool	muerteInterna		= false;
	public Animation animationTarget;
	private bool idleAnimation = false;
	private bool coronaAsignada = false;

	public int movimientoElegido = -1;
	private string tagAnimacionesGenero = "chico";

	void Awake()
	{
		StartCoroutine(PostAwake());
	}

	IEnumerator PostAwake()
	{
		yield return null;
		posicionesRefObject = new Vector3[2];
		posicionesRefObject[0] = refObject.transform.localPosition;
		posicionesRefObject[1] = new Vector3(0, 2.7f, 0.3f);
		
		sombra = Instantiate(prefabSombra) as GameObject;
		Destroy(sombra.transform.GetChild(0).gameObject);
		Destroy(refObject);
		// Placed once at the player's x and z just above the floor; the shadow is not a child, so
		// it does not follow later moves.
		sombra.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);
		
		if(!owner)
		{

		    sombra.renderer.material.mainTexture = imageSombra;
			sombra.transform.localScale = sombra.transform.localScale * 1.8f;
			sombra.renderer.material.SetColor("_Color", colores[4]);
		}
		else
		{
			sombra.renderer.material.mainTexture = imageCircPj;
			// Owner color index comes from conversorPosiciones[numJugador - 1]; for player 1 that
			// is entry 0 of the table.
			sombra.renderer.material.SetColor("_Color", colores[FactoryManager.instance.conversorPosiciones[numJugador - 1]]);
		}

		BoxCollider cc = gameObject.AddComponent<BoxCollider>();
		cc.center = new Vector3 (0.25f, 1f, -1f);
		cc.size = new Vector3 (0.35f, 1f, 1f);
		cc.isTrigger = true;
		
		// Trigger callbacks need a Rigidbody on one of the two objects, so this one lets
		// OnTriggerEnter fire; gravity is turned off below so the body does not fall.
		gameObject.AddComponent<Rigidbody> ();
		
		gameObject.rigidbody.isKinematic = false;
		gameObject.rigidbody.useGravity = false;		
		gameObject.rigidbody.detectCollisions = true;
		gameObject.rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;

		// Started only after the BoxCollider exists, because MovimientoCollider fetches it with
		// GetComponent.
		StartCoroutine (MovimientoCollider ());
		
		Debug.Log(" PostAwake " + tagAnimacionesGenero);
		// Integer bounds 1 and 4 pick idlepre1 to idlepre3.
		animationTarget.CrossFade("anim_factory_"+tagAnimacionesGenero+"_idlepre"+Random.Range(1, 4) );
		
	}
	
	IEnumerator SetColor()
	{
		yield return 0;
		Debug.Log("NUM JUGADOR " + numJugador);

		refObject.GetComponent<MeshFilter>().mesh = marcadores[FactoryManager.instance.conversorPosiciones[numJugador-1]];
		refObject.transform.localPosition = posicionesRefObject[1];
	}
	
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if(!FactoryManager.instance.iniciado || FactoryManager.instance.finalizada)
			return;

		// Unlike the other players, this only sets the flag and plays no idle clip.
		if(FactoryManager.instance.iniciado && !idleAnimation)
		{
			idleAnimation = true;
		}
	}

	public void Morir()
	{
		
		if(muerteInterna)
			return;
			
		muerteInterna = true;

		// The owner's lose clip comes from IniciarMorir or MorirPorError instead.
		if(!owner)
		{
			animationTarget.CrossFade("anim_factory_"+tagAnimacionesGenero+"_perder");
		}

		if (coronaAsignada)
			FactoryManager.instance.coronaAsignada.SetActive(false);
		
		Debug.Log("MUERE " + numJugador);
	}
	
	public void Ganar()
	{
		if(muerteInterna)
			return;

		if(animationTarget == null)
			return;
		
		animationTarget.CrossFade("anim_factory_"+tagAnimacionesGenero+"_ganar");
		transform.position = new Vector3(transform.position.x, 0, transform.position.z);

		if (coronaAsignada)
			FactoryManager.instance.coronaAsignada.transform.localPosition = posicionesRefObject[0];
	}


	public void ConfigGeneral(bool own, int numJug, bool chico)
	{
		owner = own;
		numJugador = numJug;
		tagAnimacionesGenero = PlayerConfig.GetStringChico(chico);

	}


	void OnTriggerEnter(Collider hit)
	{
		if(muerteInterna)
			return;

		if(hit.gameObject.tag.Equals("Obstaculos"))
		{
			// Stop before Play restarts the seal clip from its first frame on each hit instead of
			// blending.
			animationTarget.Stop();
			animationTarget.Play("anim_factory_" + tagAnimacionesGenero + "_sellar");

			// Short-circuit: AsesinaObjeto is asked only for the owner; other players and
			// non-lethal hits just play the obstacle animation.
			if(owner && hit.gameObject.GetComponent<ObstaculoFactory>().AsesinaObjeto())
			{

				StartCoroutine(IniciarMorir(hit.gameObject.GetComponent<ObstaculoFactory>()));
			}
			else
			{

				hit.gameObject.GetComponent<ObstaculoFactory>().EjecutarAnimacion();
			}
		}
	}

	IEnumerator IniciarMorir(ObstaculoFactory ob)
	{
		ob.EjecutarAnimacion();
		// The obstacle animation gets 0.4 seconds before the sound, lose clip and manager notice.
		yield return new WaitForSeconds(0.4f);
		AudioManager.instance.PlayOneShot (FactoryManager.instance.efectos [4]);
		animationTarget.CrossFade("anim_factory_"+tagAnimacionesGenero+"_perder");
		FactoryManager.instance.NotificarMorir();
	}

	/// <summary>
	/// Has no muerteInterna guard, so each call notifies the manager again.
	/// </summary>
	public void MorirPorError()
	{
		animationTarget.CrossFade("anim_factory_"+tagAnimacionesGenero+"_perder");
		FactoryManager.instance.NotificarMorir();
	}

	IEnumerator MovimientoCollider()
	{
		BoxCollider cc = gameObject.GetComponent<BoxCollider>();

		// Checked once per four-frame cycle, so the loop stops within a few frames of death.
		while(!muerteInterna)
		{
			// Sets the x offset to 0; PostAwake started it at 0.25.
			cc.center = new Vector3 (0f, 1f, -1f);
			// Yielding 0 waits one frame; the center y goes 1, 0.95, 0.9, 0.95 and then repeats.
			yield return 0;
			cc.center = new Vector3 (0f, 0.95f, -1f);
			yield return 0;
			cc.center = new Vector3 (0f, 0.9f, -1f);
			yield return 0;
			cc.center = new Vector3 (0f, 0.95f, -1f);
		}
		
	}
	
	public void AsignarCorona()
	{
		if(refObject != null)
			refObject.SetActive(false);
		
		FactoryManager.instance.coronaAsignada = Instantiate(FactoryManager.instance.prefabsCorona[FactoryManager.instance.conversorPosiciones[numJugador - 1]]) as GameObject;
		FactoryManager.instance.coronaAsignada.transform.parent = gameObject.transform;
		// The crown sits 2.3 above the player, higher than in the classroom.
		FactoryManager.instance.coronaAsignada.transform.localPosition = new Vector3(0,2.3f,0);
		
		coronaAsignada = true;
	}
	
	public void QuitarCorona()
	{
		if(refObject != null)
			refObject.SetActive(true);
		
		// Destroys the manager's current crown without checking this player's flag.
		Destroy(FactoryManager.instance.coronaAsignada);
		
		coronaAsignada = false;
	}

	
}
