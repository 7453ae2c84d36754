/*
 * Runs one player's avatar in the classroom minigame: its ground shadow, its animation clips, its
 * reaction to the eraser and the shared crown. Awake only starts PostAwake, which waits one frame
 * before reading owner, numJugador and the gender tag, so values set by ConfigGeneral in the same
 * frame as instantiation are in place when the shadow and first clip are chosen. Clip names are
 * built as "anim_classroom_" plus the gender tag plus a suffix. Per-player colors, meshes and
 * crown prefabs are all picked through ClassRoomManager.instance.conversorPosiciones[numJugador -
 * 1]. The manager holds a single coronaAsignada object, which AsignarCorona overwrites and
 * QuitarCorona destroys.
 */
using UnityEngine;
using System.Collections;

public class PlayerClassRoom : MonoBehaviour {
	
	public GameObject efectoParticulas;
	public Color32[] 	colores;
	/// <summary>
	/// Index 0 keeps refObject's starting local position, which Ganar gives back to the crown;
	/// index 1 is the fixed offset that SetColor moves refObject to.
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
	/// Set by the first Morir call; after that, Morir and Ganar return at once.
	/// </summary>
	private bool	muerteInterna		= false;
	public Animation animationTarget;
	/// <summary>
	/// Latch so Update cross-fades into an idle clip only once after the manager starts.
	/// </summary>
	private bool idleAnimation = false;
	private bool coronaAsignada = false;

	public int movimientoElegido = -1;
	/// <summary>
	/// Stays "chico" until ConfigGeneral replaces it with the PlayerConfig string.
	/// </summary>
	private string tagAnimacionesGenero = "chico";

    void Awake()
    {
        StartCoroutine(PostAwake());
    }

    IEnumerator PostAwake()
    {
        // Skips one frame so fields set after Awake in the same frame are used below.
        yield return null;
        posicionesRefObject = new Vector3[2];
        posicionesRefObject[0] = refObject.transform.localPosition;
        posicionesRefObject[1] = new Vector3(0, 2.7f, 0.3f);

        sombra = Instantiate(prefabSombra) as GameObject;
        Destroy(sombra.transform.GetChild(0).gameObject);
        Destroy(refObject);
        // The shadow is not parented, so it is placed once at the player's x and z, 0.01 above the
        // floor.
        sombra.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);

        if (!owner)
        {

            sombra.renderer.material.mainTexture = imageSombra;
            sombra.transform.localScale = sombra.transform.localScale * 1.8f;
            // Non-owners get the larger 1.8 scale and the fixed color at index 4.
            sombra.renderer.material.SetColor("_Color", colores[4]);
        }
        else
        {
            sombra.renderer.material.mainTexture = imageCircPj;
            // The owner's color goes through the manager's table; for numJugador 3 it reads
            // conversorPosiciones[2] and uses that value as the index into colores.
            sombra.renderer.material.SetColor("_Color", colores[ClassRoomManager.instance.conversorPosiciones[numJugador - 1]]);
        }

        Debug.Log(" PostAwake " + tagAnimacionesGenero);
        // Random.Range with int bounds excludes the upper one, so this plays idlepre1 to idlepre4.
        animationTarget.CrossFade("anim_classroom_" + tagAnimacionesGenero + "_idlepre" + Random.Range(1, 5));
    }
    
    IEnumerator SetColor()
	{
		yield return 0;
		Debug.Log("NUM JUGADOR " + numJugador);
		
			refObject.GetComponent<MeshFilter>().mesh = marcadores[ClassRoomManager.instance.conversorPosiciones[numJugador-1]];
			refObject.transform.localPosition = posicionesRefObject[1];
		
	}
	
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        // Nothing happens before the manager starts or after it finishes.
        if(!ClassRoomManager.instance.iniciado || ClassRoomManager.instance.finalizada)
            return;

        if (ClassRoomManager.instance.iniciado && !idleAnimation)
        {
            idleAnimation = true;
            animationTarget.CrossFade("anim_classroom_" + tagAnimacionesGenero + "_idle" + Random.Range(1, 5));
        }
    }

    /// <summary>
    /// Coroutine, so it only runs through StartCoroutine; the raise-hand clip plays and a random
    /// idle follows one second later.
    /// </summary>
    public IEnumerator Acierto() {
		if(!ClassRoomManager.instance.iniciado || ClassRoomManager.instance.finalizada)
						yield break;

		if(owner) AudioManager.instance.PlayOneShot (ClassRoomManager.instance.efectos[2]);

		
		animationTarget.CrossFade("anim_classroom_"+tagAnimacionesGenero+"_levantar");

		yield return new WaitForSeconds(1);
		animationTarget.CrossFade("anim_classroom_"+tagAnimacionesGenero+"_idle" + Random.Range(1, 5));
	}
	
	public void Morir()
	{

		if(muerteInterna)
			 return;

		AudioManager.instance.PlayOneShot (ClassRoomManager.instance.efectos[3]);

		// The crown is deactivated, not destroyed, so the manager's reference stays valid.
		if (coronaAsignada)
			ClassRoomManager.instance.coronaAsignada.SetActive(false);

		muerteInterna = true;
		
		Debug.Log("MUERE " + numJugador);

        // The manager throws the eraser at this player number.
        ClassRoomManager.instance.DispararBorrador(numJugador);
	}
	
	public void Ganar()
	{
		if(muerteInterna)
			return;

		if(animationTarget == null)
			return;

		// Bounds 1 and 3 choose ganar1 or ganar2.
		animationTarget.CrossFade("anim_classroom_"+tagAnimacionesGenero+"_ganar" + Random.Range(1, 3));
		transform.position = new Vector3(transform.position.x, 0, transform.position.z);

		if (coronaAsignada)
			ClassRoomManager.instance.coronaAsignada.transform.localPosition = posicionesRefObject[0];
	}

	public void ConfigGeneral(bool own, int numJug, bool chico)
	{
		owner = own;
		numJugador = numJug;
		tagAnimacionesGenero = PlayerConfig.GetStringChico(chico);

	}

	void OnCollisionEnter(Collision hit) {

		Debug.Log("ENTRA " + hit.gameObject.tag);

		// Only the player whose number matches the manager's eraser target reacts to an obstacle
		// hit.
		if(hit.gameObject.tag == "Obstaculos" && numJugador == ClassRoomManager.instance.numeroJugadorObjetivoBorrador)
		{
			AudioManager.instance.PlayOneShot(ClassRoomManager.instance.efectos[9]);
			animationTarget.CrossFade("anim_classroom_"+tagAnimacionesGenero+"_perder");
			efectoParticulas.SetActive(true);
			collider.enabled = false;
			// With the collider and this component disabled, later hits and Update calls stop for
			// this player.
			this.enabled = false;
		}
	}
	
	public void AsignarCorona()
	{
		if(refObject != null)
			refObject.SetActive(false);

		// The crown prefab is chosen by the same position table as the colors, and the crown is
		// parented to the player at height 1.765.
		ClassRoomManager.instance.coronaAsignada = Instantiate(ClassRoomManager.instance.prefabsCorona[ClassRoomManager.instance.conversorPosiciones[numJugador - 1]]) as GameObject;
		ClassRoomManager.instance.coronaAsignada.transform.parent = gameObject.transform;
		ClassRoomManager.instance.coronaAsignada.transform.localPosition = new Vector3(0,1.765f,0);

		coronaAsignada = true;
	}

	public void QuitarCorona()
	{
		if(refObject != null)
			refObject.SetActive(true);

		// Destroys whatever crown the manager currently holds, whether or not this player was
		// given it.
		Destroy(ClassRoomManager.instance.coronaAsignada);

		coronaAsignada = false;
	}

}
