/*
 * Drives one player's balancing character. One frame after Awake it records refObject's starting
 * position, and a frame later it colors the corrector pole, picks the marker mesh for the player's
 * slot and raises the marker. Each Update folds the transform's z angle into a tilt size and side,
 * sorts it into three bands and cross-fades the matching clip. Non-owners also ease their parent
 * toward the rotation given by SetRota, while the owner plays throttled sounds when the band
 * changes. Morir and Ganar end the round, and AsignarCorona and QuitarCorona handle a crown object
 * shared through BalanceManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerBalance : MonoBehaviour
{
    public GameObject efectoParticulas;
    public Color32[] colores;
    /// <summary>
    /// Index 0 holds refObject's local position as first read; index 1 is the fixed raised
    /// position. Ganar uses both.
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
    /// <summary>
    /// Target rotation stored by SetRota; only non-owner instances apply it, in Update.
    /// </summary>
    private Quaternion eulerZ;
    private string tagAnimacionesGenero;
    private bool coronaAsignada;
    private float calc;
    /// <summary>
    /// The band this frame: 1 stable, 2 medium, 3 extreme. ultimoEstadoAux keeps the previous
    /// frame's band so sounds fire only on a change.
    /// </summary>
    private int ultimoEstado;
    private int ultimoEstadoAux;
    /// <summary>
    /// Set in Start, so no band-change sound plays during the first 0.55 s.
    /// </summary>
    private float ultimoSonidoLanzado;
    /// <summary>
    /// True when the last folded angle came from above 180; it picks the right-hand clips,
    /// including the fall in Morir.
    /// </summary>
    private bool equilibradoDer;

    private void Awake()
    {
        StartCoroutine(PostAwake());
    }

    IEnumerator PostAwake()
    {
        yield return null;

        posicionesRefObject=new Vector3[2];
        posicionesRefObject[0] = refObject.transform.localPosition;
        posicionesRefObject[1] = new Vector3(0.0f, 2.7f, 0.3f);

        StartCoroutine(SetColor());

        // The clip name uses tagAnimacionesGenero, which is set by ConfigGeneral.
        animationTarget.Play("anim_balance_"+tagAnimacionesGenero+"_estable_01");
    }

    IEnumerator SetColor()
    {
        yield return null;

        // numJugador is 1-based, so player 1 reads conversorPosiciones[0]. That slot then indexes
        // the pole, the color and the marker mesh alike.
        BalanceManager.instance.palosCorrectores[BalanceManager.instance.conversorPosiciones[numJugador - 1]].GetComponent<Renderer>().material.SetColor("_Color", colores[BalanceManager.instance.conversorPosiciones[numJugador - 1]]);
        refObject.GetComponent<MeshFilter>().mesh = marcadores[BalanceManager.instance.conversorPosiciones[numJugador - 1]];
        refObject.transform.localPosition = posicionesRefObject[1] ;
    }

    private void Start()
    {
        ultimoSonidoLanzado = Time.time;
    }

    private void Update()
    {
        if (!BalanceManager.instance.iniciado || BalanceManager.instance.finalizada||muerteInterna)
            return;

        // Folds 0–360 into a tilt size: 350 becomes 10 with equilibradoDer true, while 20 stays 20
        // on the left side.
        calc = this.transform.eulerAngles.z;
        equilibradoDer = false;
        if (calc > 180)
        {
            calc = 360 - this.transform.eulerAngles.z;
            equilibradoDer = true;
        }

        // Below anguloEstadoEquilibrado gives band 1, below anguloEstadoMedioEquilibrado band 2,
        // and anything else band 3.
        if (calc < BalanceManager.instance.anguloEstadoEquilibrado)
        {
            animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_estable_01");
            ultimoEstado = 1;
        }
        else
        {
            if (equilibradoDer)
            {
                if (calc < BalanceManager.instance.anguloEstadoMedioEquilibrado)
                    animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_estable_02_derecha");
                else if(!muerteInterna)
                    animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_estable_03_derecha");

                ultimoEstado = calc < BalanceManager.instance.anguloEstadoMedioEquilibrado ? 2 : 3;
            }
            else
            {
                if (calc < BalanceManager.instance.anguloEstadoMedioEquilibrado)
                    animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_estable_02_izquierda");
                else if (!muerteInterna)
                    animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_estable_03_izquierda");

                ultimoEstado = calc < BalanceManager.instance.anguloEstadoMedioEquilibrado ? 2 : 3;
            }
        }

        // Each frame moves a deltaTime*5 share of the remaining angle, about 0.083 at 60 fps, so
        // the remote player's parent follows smoothly.
        if (!owner)
            transform.parent.rotation = Quaternion.Slerp(transform.parent.rotation, eulerZ, Time.deltaTime * 5);
        else
        {
            // Needs a band change since the last frame and at least 0.55 s since the last sound. A
            // change during the cooldown is dropped, because ultimoEstadoAux still updates below.
            if (ultimoEstado != ultimoEstadoAux && (Time.time - ultimoSonidoLanzado) > 0.55f)
            {
                if (ultimoEstado == 1 || ultimoEstado == 2)
                {
                    AudioManager.instance.PlayOneShot(BalanceManager.instance.efectos[2]);
                    AudioManager.instance.PlayOneShot(BalanceManager.instance.efectos[0], 0.05f);
                    ultimoSonidoLanzado = Time.time;
                }
                else if (ultimoEstado == 3)
                {
                    AudioManager.instance.PlayOneShot(BalanceManager.instance.efectos[2]);
                    AudioManager.instance.PlayOneShot(BalanceManager.instance.efectos[1], 0.05f);
                    ultimoSonidoLanzado = Time.time;
                }
            }
        }

        ultimoEstadoAux = ultimoEstado;
    }

    /// <summary>
    /// Repeat calls do nothing once dead. If the challenge is already won, it shows the win state
    /// through Ganar instead of falling.
    /// </summary>
    public void Morir()
    {
        if (muerteInterna)
            return;

        if (BalanceManager.instance.retoGanado)
        {
            Ganar();
            return;
        }

        // Setting this first makes Update return early, so it stops overriding the fall animation.
        muerteInterna = true;

        Debug.Log("MUERE");

        refObject.SetActive(false);

        if (coronaAsignada)
            BalanceManager.instance.coronaAsignada.SetActive(false);

        if (equilibradoDer)
            animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_caer_derecha");
        else
            animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_caer_izquierda");
        AudioManager.instance.PlayOneShot(BalanceManager.instance.efectos[4], 0.1f);

        // Levels the parent so the fall clip plays upright.
        transform.parent.localEulerAngles = Vector3.zero;

        StartCoroutine(IdleAnimacionMuerte());
    }

    IEnumerator IdleAnimacionMuerte()
    {
        // After switching the fall clips' wrap mode, it waits until the component reports nothing
        // playing, then cross-fades to the idle fall clip on the same side.
        animationTarget.GetClip("anim_balance_"+tagAnimacionesGenero+"_caer_derecha").wrapMode = WrapMode.Default;
        animationTarget.GetClip("anim_balance_"+tagAnimacionesGenero+"_caer_izquierda").wrapMode = WrapMode.Default;
        animationTarget.playAutomatically = false;
        while (animationTarget.isPlaying)
            yield return null;

        if (!animationTarget.isPlaying)
        {
            if (equilibradoDer)
                animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_caer_derecha_idle");
            else
                animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_caer_izquierda_idle");
        }

        yield return null;
    }

    /// <summary>
    /// Does nothing for a dead player or a missing Animation. Otherwise it plays the win sound at
    /// volume scale 2.1, levels the parent and moves the marker to its raised position. Ganar
    /// relies on PostAwake having filled posicionesRefObject.
    /// </summary>
    public void Ganar()
    {
        if (muerteInterna)
            return;

        if(animationTarget==null)
            return;

        AudioManager.instance.PlayOneShot(BalanceManager.instance.efectos[6], 2.1f);
        animationTarget.CrossFade("anim_balance_"+tagAnimacionesGenero+"_ganar");
        transform.parent.localEulerAngles = Vector3.zero;
        refObject.transform.localPosition = posicionesRefObject[1];

        if (coronaAsignada)
            BalanceManager.instance.coronaAsignada.transform.localPosition = posicionesRefObject[0];
    }

    public void SetRota(Quaternion rotaZ)
    {
        eulerZ = rotaZ;
    }

    /// <summary>
    /// PostAwake, Update and the fall and win routines build clip names from the tag set here.
    /// </summary>
    public void ConfigGeneral(bool own, int numJug,bool chico)
    {
        owner = own;
        numJugador = numJug;
        tagAnimacionesGenero = PlayerConfig.GetStringChico(chico);
    }

    /// <summary>
    /// Hides the marker and instantiates the crown prefab for this player's slot. The crown is
    /// parented to this object 2.35 units up and stored on BalanceManager.
    /// </summary>
    public void AsignarCorona()
    {
        if (refObject != null)
        {
            refObject.SetActive(false);
        }

        BalanceManager.instance.coronaAsignada = Instantiate(BalanceManager.instance.prefabsCorona[BalanceManager.instance.conversorPosiciones[numJugador - 1]]) as GameObject;

        BalanceManager.instance.coronaAsignada.transform.parent = this.gameObject.transform;
        BalanceManager.instance.coronaAsignada.transform.localPosition = new Vector3(0.0f, 2.35f, 0.0f);
        coronaAsignada = true;
    }

    public void QuitarCorona()
    {
        if (refObject != null)
            refObject.SetActive(true);

        // The crown reference lives on BalanceManager, so this destroys whichever crown it
        // currently holds.
        Destroy(BalanceManager.instance.coronaAsignada);
        coronaAsignada = false;
    }
}
