/*
 * Runs the first lumberjack round: the shared welcome timeline, then test mode, a forced ready and
 * a TO_CUT hint after 3.5 s. The public methods let other code count the moves made, hide or
 * re-show the hint, ask whether the tutorial is over, and play the closing "alone" message that
 * also stores the done flag.
 */
using UnityEngine;
using System.Collections;


public class TutorialLumberJack : MonoBehaviour {
    
    public UISprite bocadillo;
    public UISprite presentador;

    public UILabel mensajeBienvenida1;
    public UILabel mensajeBienvenida2;
    public UILabel mensajeBienvenida3;

    public UILabel tutoHecho;

    public UILabel consejo;
    
    /// <summary>
    /// Number of moves reported through MovimientoRealizadoTuto; it starts at 0.
    /// </summary>
    private int indice;
    private float tiempoInicioPausa;
    private bool mostrado;

    void Start ()
    {
        StartCoroutine(Iniciar());
    }

    private IEnumerator Iniciar()
    {
        if(GameConfig.GetTutorialHecho(TF.LUMBERJACK))
        {
            enabled = false;
            yield break;
        }
        presentador.gameObject.SetActive(true);
        bocadillo.gameObject.SetActive(true);
        mensajeBienvenida1.gameObject.SetActive(true);
        mensajeBienvenida2.gameObject.SetActive(true);
        yield return new WaitForSeconds(4f);
        mensajeBienvenida1.gameObject.SetActive(false);
        mensajeBienvenida2.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        mensajeBienvenida3.gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        bocadillo.gameObject.SetActive(false);
        presentador.gameObject.SetActive(false);
        mensajeBienvenida3.gameObject.SetActive(false);
        LumberJackManager.instance.testMode = true;
        GanarGui.testMode = true;

        StartCoroutine(LumberJackManager.instance.ForzarReady(NetworkManager.numJugadorRoom));
        // The hint waits 3.5 s after the forced ready.
        StartCoroutine(MostrarConsejoRetardo(3.5f));
    }

    /// <summary>
    /// Each reported move raises the count and brings back the TO_CUT hint, even after
    /// OcultarMovimiento hid it.
    /// </summary>
    public void MovimientoRealizadoTuto()
    {
        indice++;
        consejo.gameObject.SetActive(true);
        consejo.text = Language.Get("TO_CUT");
    }

    /// <summary>
    /// True from the third reported move on: after three calls, indice is 3 and 3 &gt;= 3.
    /// </summary>
    public bool TerminamosTutoLumber()
    {
        return (indice >= 3);
    }

    public void OcultarMovimiento()
    {
        consejo.gameObject.SetActive(false);
    }

    public IEnumerator MostrarConsejoRetardo(float ti)
    {
        consejo.gameObject.SetActive(false);
        yield return new WaitForSeconds(ti);
        consejo.gameObject.SetActive(true);
        consejo.text = Language.Get("TO_CUT");
    }

    /// <summary>
    /// It clears the hint and writes the done flag before waiting. The "alone" message appears
    /// after 1.2 s and shows for 3 s. Unlike the other tutorials, it does not disable the
    /// component.
    /// </summary>
    public IEnumerator AhoraTuSolo()
    {
        consejo.gameObject.SetActive(false);
        GameConfig.SetTutorialHecho(TF.LUMBERJACK, "1");
        yield return new WaitForSeconds(1.2f);
        tutoHecho.gameObject.SetActive(true);
        tutoHecho.text = Language.Get("TUTO_ALONE");
        AudioManager.instance.PlayOneShot(LumberJackManager.instance.efectosLocuciones[0]);
        yield return new WaitForSeconds(3f);
        tutoHecho.gameObject.SetActive(false);
    }
}
