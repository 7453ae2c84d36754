/*
 * Runs the first rope round. After the welcome timeline, each obstacle that touches this trigger
 * pauses RopeManager and the GUI, animates the finger and asks the player to touch and hold. A
 * coroutine waits for the press, resumes play and plays the next voice cue. On the fifth obstacle
 * it then shows the "alone" message, pauses again briefly, and stores the tutorial as done.
 */
using UnityEngine;
using System.Collections;

public class TutorialRope : MonoBehaviour {

    public GameObject dedo;
    public UISprite bocadillo;
    public UISprite presentador;

    public UILabel mensajeBienvenida1;
    public UILabel mensajeBienvenida2;
    public UILabel mensajeBienvenida3;

    public UILabel tutoHecho;

    public UILabel consejo;

    private TweenAlpha tweenAlphaDedo;
    private TweenRotation tweenRotationDedo;
    private int indice;
    /// <summary>
    /// Guard that lets only one press-waiting coroutine run at a time.
    /// </summary>
    private bool comprobandoMovimiento;
    /// <summary>
    /// Pause start time, used to give paused seconds back to the GUI timer. It is reset to 0 after
    /// each correction.
    /// </summary>
    private float tiempoInicioPausa;
    private float timeUltimoDedo;
    /// <summary>
    /// Voice cues start at index 2; indices 0 and 1 are left for other cues, and index 0 is the
    /// "alone" message.
    /// </summary>
    private int indiceSonido = 2;

    void Start ()
    {
        tweenAlphaDedo = dedo.GetComponent<TweenAlpha>();
        tweenRotationDedo = dedo.GetComponent<TweenRotation>();
        StartCoroutine(Iniciar());
    }

    private IEnumerator Iniciar()
    {
        if (GameConfig.GetTutorialHecho(TF.ROPE))
        {
            // Unity still sends trigger messages to disabled scripts, so the whole GameObject is
            // deactivated to stop OnTriggerEnter from pausing play.
            enabled = false;
            gameObject.SetActive(false);
            yield break;
        }
        presentador.gameObject.SetActive(true);
        mensajeBienvenida1.gameObject.SetActive(true);
        mensajeBienvenida2.gameObject.SetActive(true);
        bocadillo.gameObject.SetActive(true);
        yield return new WaitForSeconds(4f);
        mensajeBienvenida1.gameObject.SetActive(false);
        mensajeBienvenida2.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        mensajeBienvenida3.gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        mensajeBienvenida3.gameObject.SetActive(false);
        bocadillo.gameObject.SetActive(false);
        presentador.gameObject.SetActive(false);

        RopeManager.instance.testMode = true;
        GanarGui.testMode = true;

        StartCoroutine(RopeManager.instance.ForzarReady(NetworkManager.numJugadorRoom));

        yield return new WaitForSeconds(4f);
    }

    private IEnumerator ComprobarMovimientoRealizadoDespausar(bool agacharse)
    {
        // indice is read here before OnTriggerEnter increments it. For example, the fifth obstacle
        // sees 4, passes the check, and later reads 5 below.
        if (comprobandoMovimiento || indice > 4) { yield break; }
        comprobandoMovimiento = true;

        // Everything after this yield runs on a later frame. By then OnTriggerEnter has set
        // tiempoInicioPausa and raised indice.
        yield return 0;

        while (true)
        {
            if (InputManager.GetPulsado())
            {
                RopeManager.instance.pausar = false;
                RopeManager.instance.forzarMovimientoTutorial = true;
                GamePlayGui.instance.pausar = false;
                // Example: paused at 10.0 s and pressed at 13.5 s, so 3.5 s is given back to the
                // GUI timer.
                GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
                tiempoInicioPausa = 0f;
                tweenAlphaDedo.Reset();
                tweenAlphaDedo.enabled = true;
                break;
            }
            yield return 0;
        }

        // Channel 1 was muted at the obstacle and is restored here. The cue index then moves from
        // 2 up to Length-1 and wraps back to 2; with five cues it plays 2, 3, 4, 2, 3.
        AudioManager.instance.SetVolume(1, 1f);
        AudioManager.instance.PlayOneShot(RopeManager.instance.efectosLocuciones[indiceSonido]);

        indiceSonido++;
        if (RopeManager.instance.efectosLocuciones.Length == indiceSonido)
            indiceSonido = 2;

        consejo.gameObject.SetActive(false);

        if (indice == 5)
        {
            yield return new WaitForSeconds(0.7f);
            tutoHecho.gameObject.SetActive(true);
            tutoHecho.text = Language.Get("TUTO_ALONE");
            // A second 1.2 s pause while the message shows; its length is also given back to the
            // GUI timer.
            RopeManager.instance.pausar = true;
            tiempoInicioPausa = Time.time;
            AudioManager.instance.PlayOneShot(RopeManager.instance.efectosLocuciones[0]);
            yield return new WaitForSeconds(1.2f);
            tutoHecho.gameObject.SetActive(false);
            GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
            RopeManager.instance.pausar = false;
            GamePlayGui.instance.pausar = false;
            GameConfig.SetTutorialHecho(TF.ROPE, "1");
        }
        comprobandoMovimiento = false;
    }

    void OnTriggerEnter(Collider c)
    {
        if (indice >= 5) { return; }
        if (c.tag == "Obstaculos")
        {
            // If a coroutine is already waiting, the new one exits at once. The pause, hint and
            // count still apply.
            RopeManager.instance.pausar = true;
            StartCoroutine(ComprobarMovimientoRealizadoDespausar(true));
            tiempoInicioPausa = Time.time;
            GamePlayGui.instance.pausar = true;
            IniciarMovimientoDedo();
            consejo.gameObject.SetActive(true);
            consejo.text = Language.Get("TOUCH_HOLD");
            AudioManager.instance.SetVolume(1, 0f);
            tweenAlphaDedo.Reset();
            // The count stops at 5: obstacles after that are ignored by the first check in this
            // method.
            indice++;
            if(indice == 5 && GameConfig.GetTutorialHecho(TF.ROPE))
            {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rewinds and restarts the finger rotation, then shows the finger. timeUltimoDedo records when
    /// this happened.
    /// </summary>
    private void IniciarMovimientoDedo()
    {
        timeUltimoDedo = Time.time;
        tweenRotationDedo.Reset();
        tweenRotationDedo.enabled = true;
        dedo.SetActive(true);
    }
}
