/*
 * Runs the first-time classroom tutorial. Unless GameConfig reports it done, Iniciar shows the
 * presenter and welcome messages on a fixed timeline, then sets test mode on ClassRoomManager and
 * GanarGui and forces the local player ready. Update then follows ClassRoomGeneracion's
 * indiceSecuencia: at step 3 it shows the "alone" message once, and at step 4 it stores the
 * tutorial as done and disables itself.
 */
using UnityEngine;
using System.Collections;

public class TutorialClassRoom : MonoBehaviour {

    public UISprite bocadillo;
    public UISprite presentador;

    public UILabel mensajeBienvenida1;
    public UILabel mensajeBienvenida2;
    public UILabel mensajeBienvenida3;

    public UILabel tutoHecho;

    public UILabel consejo;
    
    private float tiempoInicioPausa;

    private bool mostrado;

    private int indice = -1;

    void Start ()
    {
        StartCoroutine(Iniciar());
    }

    private IEnumerator Iniciar()
    {
        // If the tutorial is already done, the component is disabled so Update never runs its
        // sequence checks.
        if (GameConfig.GetTutorialHecho(TF.CLASSROOM))
        {
            enabled = false;
            yield break;
        }
        presentador.gameObject.SetActive(true);
        bocadillo.gameObject.SetActive(true);
        mensajeBienvenida1.gameObject.SetActive(true);
        mensajeBienvenida2.gameObject.SetActive(true);
        // Timeline: messages 1 and 2 for 4 s, a 0.5 s gap, then message 3 for 3 s, so play is set
        // up about 7.5 s after Start.
        yield return new WaitForSeconds(4f);
        mensajeBienvenida1.gameObject.SetActive(false);
        mensajeBienvenida2.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        mensajeBienvenida3.gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        bocadillo.gameObject.SetActive(false);
        presentador.gameObject.SetActive(false);
        mensajeBienvenida3.gameObject.SetActive(false);
        ClassRoomManager.instance.testMode = true;
        GanarGui.testMode = true;
        StartCoroutine(ClassRoomManager.instance.ForzarReady(NetworkManager.numJugadorRoom));
    }
	
	void Update ()
    {
        // Nothing happens before the round starts. At index 4 the flag is written only if it is
        // still unset, and the component then disables itself.
        if (!ClassRoomManager.instance.iniciado || ClassRoomGeneracion.instance.indiceSecuencia == 4)
        {
            if (ClassRoomGeneracion.instance.indiceSecuencia == 4 && !GameConfig.GetTutorialHecho(TF.CLASSROOM))
            {
                GameConfig.SetTutorialHecho(TF.CLASSROOM, "1");
                enabled = false;
            }
            return;
        }

        // mostrado keeps the coroutine from restarting every frame while the index stays at 3.
        if (ClassRoomGeneracion.instance.indiceSecuencia == 3 && !mostrado)
        {
            StartCoroutine(AhoraTuSolo());
            mostrado = true;
        }
    }

    private IEnumerator AhoraTuSolo()
    {
        yield return new WaitForSeconds(1.2f);
        tutoHecho.gameObject.SetActive(true);
        tutoHecho.text = Language.Get("TUTO_ALONE");
        AudioManager.instance.PlayOneShot(ClassRoomManager.instance.efectosLocuciones[0]);
        yield return new WaitForSeconds(3f);
        tutoHecho.gameObject.SetActive(false);
    }
}
