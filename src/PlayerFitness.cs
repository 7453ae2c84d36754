/*
 * Handles one player in a fitness minigame: a frame after Awake it creates a ground shadow and a
 * marker mesh, then plays arm-raise animations when BrazoDerecho or BrazoIzquierdo is started as a
 * coroutine. For the owning player, each arm move is checked with FitnessManager.AcertoMovimiento,
 * and a miss calls NotificarMorir. Morir, Ganar, AsignarCorona and QuitarCorona share the
 * FitnessManager singleton's crown object, its position mapping conversorPosiciones and its sound
 * effects. The delayed setup reads owner and numJugador, so ConfigGeneral is expected to run
 * before that frame ends.
 */
using UnityEngine;
using System.Collections;
public class PlayerFitness : MonoBehaviour {


    public GameObject efectoParticulas;
    public Color32[] colores;


    /// <summary>
    /// Index 0 keeps refObject's starting local position, which Ganar reuses for the crown; index 1
    /// is the raised spot the marker moves to.
    /// </summary>
    Vector3[] posicionesRefObject;
    public Mesh[] marcadores;
    public GameObject refObject;
    public GameObject sombra;
    public GameObject prefabSombra;
    public Texture imageSombra;
    public Texture imageCircPj;
    public bool owner;
    public int numJugador;
    int indiceGesto;
    bool muerteInterna;
    /// <summary>
    /// Stays -1 until the first move; BrazoDerecho sets 1 and BrazoIzquierdo sets 0 before
    /// AcertoMovimiento is asked.
    /// </summary>
    public int movimientoElegido=-1;
	public Animation animationTarget;
	private CharacterController characterController;
	/// <summary>
	/// Every animation name is built as anim_fitness_ plus this tag plus an action suffix, so
	/// ConfigGeneral's value picks the clip set.
	/// </summary>
	private string tagAnimacionesGenero="chico";
    bool coronaAsignada;
    private void Awake()
    {
        StartCoroutine(PostAwake());
    }
    IEnumerator PostAwake()
    {
        // The one-frame wait lets ConfigGeneral and FitnessManager.instance be set before owner,
        // numJugador and the tag are read below.
        yield return null;

        posicionesRefObject = new Vector3[2];
        posicionesRefObject[0] = refObject.transform.localPosition;
        posicionesRefObject[1] = new Vector3(0, 2.7f, 0.3f);

        sombra = Instantiate(prefabSombra) as GameObject;
        Destroy(sombra.transform.GetChild(0).gameObject);

        // SetColor waits one more frame, so it runs after posicionesRefObject has been filled
        // here.
        StartCoroutine(SetColor());
        sombra.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);
        // Non-owners get the plain shadow texture scaled by 1.8 and colores[4]; the owner gets the
        // circle texture tinted by its mapped slot, so numJugador 2 uses
        // colores[conversorPosiciones[1]].
        if (!owner)
        {
            sombra.renderer.material.mainTexture = imageSombra;
            sombra.transform.localScale = sombra.transform.localScale * 1.8f;
            sombra.renderer.material.SetColor("_Color", colores[4]);
        }
        else
        {
            sombra.renderer.material.mainTexture = imageCircPj;
            sombra.renderer.material.SetColor("_Color", colores[FitnessManager.instance.conversorPosiciones[numJugador-1]]);
        }


        Debug.Log(" PostAwake "+tagAnimacionesGenero);
        animationTarget.Play("anim_fitness_" + tagAnimacionesGenero+"_idle");
    }
    IEnumerator SetColor()
    {
        yield return 0;
        // The mesh uses the same mapped slot as the shadow colour.
        refObject.GetComponent<MeshFilter>().mesh = marcadores[FitnessManager.instance.conversorPosiciones[numJugador - 1]];
        refObject.transform.localPosition = posicionesRefObject[1];
    }
	void Start () {
		characterController = GetComponent<CharacterController>();

		
	}
	
	// Update is called once per frame
	void Update () {
        if (!FitnessManager.instance.iniciado || FitnessManager.instance.finalizada)
        {
            return;
        }

        // During a round, idle is crossfaded back in once any clip has finished, so arm raises
        // fall back to idle.
        if (!animationTarget.isPlaying)
        {
            animationTarget.CrossFade("anim_fitness_" + tagAnimacionesGenero + "_idle");
        }

	}
    /// <summary>
    /// The yield makes this an iterator, so it must be run with StartCoroutine; calling it directly
    /// runs none of the body.
    /// </summary>
    public IEnumerator BrazoDerecho()
    {
        if (!FitnessManager.instance.iniciado || FitnessManager.instance.finalizada)
        {
            yield break;
        }
        movimientoElegido = 1;

        // Only the owner is judged. A wrong move notifies the manager, but the sound and the
        // animation still play.
        if (owner && !FitnessManager.instance.AcertoMovimiento())
        {
            FitnessManager.instance.NotificarMorir();
        }
        if (owner) AudioManager.instance.PlayOneShot(FitnessManager.instance.efectos[2]);
        animationTarget.Play("anim_fitness_" + tagAnimacionesGenero + "_levantar_r");
    }
    public IEnumerator BrazoIzquierdo()
    {
        if (!FitnessManager.instance.iniciado || FitnessManager.instance.finalizada)
        {
            yield break;
        }
        movimientoElegido = 0;
        if (owner && !FitnessManager.instance.AcertoMovimiento())
        {

            FitnessManager.instance.NotificarMorir();
        }
        animationTarget.CrossFade("anim_fitness_" + tagAnimacionesGenero + "_levantar_l");

        if (owner) AudioManager.instance.PlayOneShot(FitnessManager.instance.efectos[2]);
    }
    public void Morir()
    {
        // Once a death has happened, later calls to Morir and Ganar return at once.
        if (muerteInterna)
        {
            return;
        }

        // If the challenge has been won, a call to Morir becomes a win instead.
        if (FitnessManager.instance.retoGanado)
        {
            Ganar();
            return;
        }
        AudioManager.instance.PlayOneShot(FitnessManager.instance.efectos[3]);
        muerteInterna = true;
        Debug.Log("MUERE");
        refObject.SetActive(false);
        if (coronaAsignada)
        {

            FitnessManager.instance.coronaAsignada.SetActive(false);
        }

        FitnessManager.instance.DispararPalanca();
        // Turns on the first child of the scoreboard slot for this player's mapped position.
        FitnessManager.instance.jugadoresPosiciones[FitnessManager.instance.conversorPosiciones[numJugador - 1]].transform.GetChild(0).gameObject.SetActive(true);
    }

    public void Ganar()
    {
        if (muerteInterna)
        {
            return;
        }
        if (animationTarget == null)
        {
            return;
        }
        animationTarget.CrossFade("anim_fitness_" + tagAnimacionesGenero + "_ganar");
        transform.position = new Vector3(transform.position.x,0, transform.position.z);
        refObject.transform.localPosition = posicionesRefObject[1];
        if (coronaAsignada)
        {

            FitnessManager.instance.coronaAsignada.transform.localPosition = posicionesRefObject[0];
        }


    }

    public void ConfigGeneral(bool own, int numJug,bool chico)
    {
        owner = own;
        numJugador = numJug;
		tagAnimacionesGenero = PlayerConfig.GetStringChico(chico);
    }
    void OnCollisionEnter(Collision hit)
    {
        Debug.Log("ENTRA "+hit.gameObject.tag);

        // An obstacle hit disables and untags the obstacle so it can't trigger again, and disables
        // this component so Update stops restoring idle. muerteInterna is left unset.
        if (hit.gameObject.tag == "Obstaculos")
        {
            AudioManager.instance.PlayOneShot(FitnessManager.instance.efectos[9]);
            hit.gameObject.collider.enabled = false;
            animationTarget.CrossFade("anim_fitness_" + tagAnimacionesGenero + "_perder");
            efectoParticulas.SetActive(true);
            this.enabled = false;
            hit.gameObject.tag = "Untagged";

        }
    }
    public void AsignarCorona()
    {
        if (refObject != null)
        {


            refObject.SetActive(false);
            
        }
        // Only one crown exists, and it is held by the manager. Its prefab is chosen by the mapped
        // slot, and the marker is hidden while the crown is shown.
        FitnessManager.instance.coronaAsignada=Instantiate(FitnessManager.instance.prefabsCorona[FitnessManager.instance.conversorPosiciones[numJugador - 1]]) as GameObject;

        FitnessManager.instance.coronaAsignada.transform.parent = gameObject.transform;
        FitnessManager.instance.coronaAsignada.transform.localPosition = new Vector3(-0.1f, 2.6f, 0f);
        coronaAsignada = true;
    }
    public void QuitarCorona()
    {
        if (refObject != null)
        {


            refObject.SetActive(true);

        }
		// Destroys the manager's crown on whichever player carries it.
		Destroy(FitnessManager.instance.coronaAsignada);
        coronaAsignada = false;
    }
}
