/*
 * Runs the first-play tutorial for the Factory game, unless it is already saved as done. It shows
 * the presenter's welcome messages, puts FactoryManager and GanarGui in test mode, forces the
 * local player ready, then starts MovimientoCollider. Each of the first three bombs entering this
 * trigger pauses FactoryManager and GamePlayGui, shows a touch hint and the finger animation, and
 * mutes volume channel 1. ComprobarMovimientoRealizadoDespausar waits for that bomb to go
 * inactive, then resumes and hands the GUI the paused time. After the third bomb it shows a
 * closing message for 3 s and saves the tutorial as done.
 */
using System.Collections;
using UnityEngine;

public class TutorialFactory : MonoBehaviour
{
    /// <summary>
    /// Voice-clip index. It steps from 2 upward and wraps back to 2 at the array's end, so clip 0
    /// is played only for the closing message.
    /// </summary>
    private int indiceSonido = 2;
    public GameObject dedo = null;
    public UISprite bocadillo = null;
    public UISprite presentador = null;
    public UILabel mensajeBienvenida1 = null;
    public UILabel mensajeBienvenida2 = null;
    public UILabel mensajeBienvenida3 = null;
    public UILabel tutoHecho = null;
    public UILabel consejo = null;

    private TweenAlpha tweenAlphaDedo = null;
    private TweenRotation tweenRotationDedo = null;
    private int indice = 0;
    private GameObject ultimoObjetoTutorial = null;
    private bool comprobandoMovimiento = false;
    private float tiempoInicioPausa = 0;
    private float timeUltimoEjeFlecha = 0;

    // Use this for initialization
    void Start()
    {
        tweenAlphaDedo = dedo.GetComponent<TweenAlpha>();
        tweenRotationDedo = dedo.GetComponent<TweenRotation>();
        StartCoroutine(Iniciar());
    }

    private IEnumerator Iniciar()
    {
        // Once done, the component turns itself off and skips the whole sequence.
        if (GameConfig.GetTutorialHecho((int)Game.Factory))
        {
            enabled = false;
            yield break;
        }
        presentador.gameObject.SetActive(true);
        mensajeBienvenida1.gameObject.SetActive(true);
        mensajeBienvenida2.gameObject.SetActive(true);
        bocadillo.gameObject.SetActive(true);
        yield return new WaitForSeconds(4.5f);
        mensajeBienvenida1.gameObject.SetActive(false);
        mensajeBienvenida2.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        mensajeBienvenida3.gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        mensajeBienvenida3.gameObject.SetActive(false);
        bocadillo.gameObject.SetActive(false);
        presentador.gameObject.SetActive(false);
        // Test mode on the manager and the results screen is set before forcing the local player
        // ready, so the match starts without waiting for other players.
        FactoryManager.instance.testMode = true;
        GanarGui.testMode = true;
        StartCoroutine(FactoryManager.instance.ForzarReady(NetworkManager.numJugadorRoom));
        yield return new WaitForSeconds(4f);
        StartCoroutine(MovimientoCollider());
    }


    /// <summary>
    /// OnTriggerEnter starts this before its indice++, so the guard sees 0, 1 or 2. After the first
    /// yield indice is 1, 2 or 3. While one check runs, a new bomb starts no second check.
    /// </summary>
    private IEnumerator ComprobarMovimientoRealizadoDespausar()
    {
        if (comprobandoMovimiento || indice > 2)
            yield break;
        comprobandoMovimiento = true;
        Debug.Log("xENTRA " + indice);
        yield return 0;
        // The game stays paused until the bomb is deactivated or destroyed.
        while (ultimoObjetoTutorial != null && ultimoObjetoTutorial.activeSelf)
        {
            yield return 0;
        }
        FactoryManager.instance.pausar = false;
        GamePlayGui.instance.pausar = false;
        // Passes the paused seconds to GamePlayGui. For example, a pause from 10.0 to 13.5 passes
        // 3.5.
        GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
        tiempoInicioPausa = 0f;
        this.consejo.gameObject.SetActive(false);
        // Restores channel 1, which OnTriggerEnter set to 0.
        AudioManager.instance.SetVolume(1, 1f);
        AudioManager.instance.PlayOneShot(FactoryManager.instance.efectosLocuciones[indiceSonido]);
        indiceSonido++;
        if (FactoryManager.instance.efectosLocuciones.Length == indiceSonido)
            indiceSonido = 2;
        OcultarMovimientoDedo();
        // True only for the third bomb's check, as traced above.
        if (indice == 3)
        {
            yield return new WaitForSeconds(1.2f);
            tutoHecho.gameObject.SetActive(true);
            tutoHecho.text = Language.Get("TUTO_ALONE");
            FactoryManager.instance.pausar = true;
            GamePlayGui.instance.pausar = true;
            tiempoInicioPausa = Time.time;
            AudioManager.instance.PlayOneShot(FactoryManager.instance.efectosLocuciones[0]);
            yield return new WaitForSeconds(3f);
            tutoHecho.gameObject.SetActive(false);
            FactoryManager.instance.pausar = false;
            GamePlayGui.instance.pausar = false;
            GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
            // Saved as done only after the closing message, so Iniciar skips the tutorial from
            // then on.
            GameConfig.SetTutorialHecho((int)Game.Factory, "1");
        }
        comprobandoMovimiento = false;
    }



    void OnTriggerEnter(Collider c)
    {
        // Only the first three bombs count; other obstacles are ignored.
        if (indice >= 3)
            return;
        if (c.tag == "Obstaculos")
          if (c.gameObject.GetComponent<ObstaculoFactory>().IsBomba())
            {
                ultimoObjetoTutorial = c.gameObject;
                FactoryManager.instance.pausar = true;
                StartCoroutine(ComprobarMovimientoRealizadoDespausar());
                IniciarMovimientoDedo();
                tiempoInicioPausa = Time.time;
                GamePlayGui.instance.pausar = true;
                consejo.gameObject.SetActive(true);
                consejo.text = Language.Get("TOUCH") + " " + Language.Get("TO_EXPLODE_BOMBS");
                AudioManager.instance.SetVolume(1, 0f);
                indice++;
            }
    }




    private void IniciarMovimientoDedo()
    {
        timeUltimoEjeFlecha = Time.time;
        tweenAlphaDedo.Reset();
        tweenRotationDedo.Reset();
        tweenRotationDedo.enabled = true;
        dedo.SetActive(true);
    }
    /// <summary>
    /// Restarts the finger's alpha tween from its start; dedo itself stays active.
    /// </summary>
    private void OcultarMovimientoDedo()
    {
        tweenAlphaDedo.Reset();
        tweenAlphaDedo.enabled = true;
    }
    /// <summary>
    /// Moves the collider centre up and back again each frame (0.01, 0.02, 0.01) until the match
    /// ends, then leaves it at 0.
    /// </summary>
    private IEnumerator MovimientoCollider()
    {
        // Needs a BoxCollider on this same object.
        BoxCollider cc = gameObject.GetComponent<BoxCollider>();
        while (!FactoryManager.instance.finalizada)
        {
            cc.center = new Vector3(0, 0.01f, 0);
            yield return 0;
            cc.center = new Vector3(0, 0.02f, 0);
            yield return 0;
            cc.center = new Vector3(0, 0.01f, 0);
            yield return 0;
            cc.center = new Vector3(0, 0f, 0);
        }
    }
}
