/*
 * Runs the first-play tutorial for the Runner game with the same pattern as the Factory one, but
 * with five obstacles and swipe gestures. The third character of each obstacle's name decides
 * whether it needs a swipe down or a swipe up. ComprobarMovimientoRealizadoDespausar waits each
 * frame for the matching gesture, restarting the arrow animation every 1.4 s. It then unpauses and
 * sets RunnerManager's forced-movement flags so the tutorial move is carried out. After the fifth
 * obstacle it shows a closing message for 3 s and saves the tutorial as done.
 */
using System.Collections;
using UnityEngine;

public class TutorialRunner : MonoBehaviour
{
    /// <summary>
    /// Voice-clip index, stepping from 2 upward and wrapping back to 2, so clip 0 is kept for the
    /// closing message.
    /// </summary>
    private int indiceSonido = 2;
    public GameObject flechaAbajo = null;
    public GameObject flechaArriba = null;
    public UISprite bocadillo = null;
    public UISprite presentador = null;
    public UILabel mensajeBienvenida1 = null;
    public UILabel mensajeBienvenida2 = null;
    public UILabel tutoHecho = null;
    public UILabel consejo = null;

    private TweenAlpha tweenAlphaFlechaAbajo = null;
    private TweenPosition tweenPositionFlechaAbajo = null;
    private TweenScale[] tweenScaleFlechaAbajo = null;
    private TweenAlpha tweenAlphaFlechaArriba = null;
    private TweenPosition tweenPositionFlechaArriba = null;
    private TweenScale[] tweenScaleFlechaArriba = null;
    private int indice = 0;
    private GameObject ultimoObjetoTutorial = null;
    private bool comprobandoMovimiento = false;
    private float tiempoInicioPausa = 0;
    private float timeUltimoEjeFlecha = 0;

    // Use this for initialization
    void Start()
    {
        tweenAlphaFlechaAbajo = flechaAbajo.GetComponent<TweenAlpha>();
        tweenPositionFlechaAbajo = flechaAbajo.GetComponent<TweenPosition>();
        // Each arrow needs at least two TweenScale components, used as [0] and [1].
        tweenScaleFlechaAbajo = flechaAbajo.GetComponents<TweenScale>();
        tweenScaleFlechaArriba = flechaArriba.GetComponents<TweenScale>();
        tweenAlphaFlechaArriba = flechaArriba.GetComponent<TweenAlpha>();
        tweenPositionFlechaArriba = flechaArriba.GetComponent<TweenPosition>();
        StartCoroutine(Iniciar());
    }

    private IEnumerator Iniciar()
    {
        // Once done, the component turns itself off and skips the sequence.
        if (GameConfig.GetTutorialHecho((int)Game.Runner))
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
        bocadillo.gameObject.SetActive(false);
        presentador.gameObject.SetActive(false);

        RunnerManager.instance.testMode = true;
        GanarGui.testMode = true;
        StartCoroutine(RunnerManager.instance.ForzarReady(NetworkManager.numJugadorRoom));
        yield return new WaitForSeconds(4f);
        AudioManager.instance.PlayUp(1, RunnerManager.instance.efectos[4], 0.2f);
    }

    /// <summary>
    /// Started before OnTriggerEnter's indice++, so the guard sees 0 to 4. After the first yield
    /// indice is 1 to 5, so the fifth obstacle's check reaches the closing branch.
    /// </summary>
    private IEnumerator ComprobarMovimientoRealizadoDespausar(bool agacharse)
    {
        if (comprobandoMovimiento || indice > 4)
            yield break;
        comprobandoMovimiento = true;
        Debug.Log("xENTRA " + indice);
        yield return 0;
        // Only the gesture that matches agacharse resumes the game; the other one is ignored.
        while (true)
        {
            if (agacharse == false && InputManager.GetGestoArriba())
            {
                RunnerManager.instance.pausar = false;
                // Tells RunnerManager to perform the tutorial move; forzarMovimientoTutorialSalto
                // is true for a jump and false for a crouch.
                RunnerManager.instance.forzarMovimientoTutorial = true;
                GamePlayGui.instance.pausar = false;
                GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
                tiempoInicioPausa = 0f;
                RunnerManager.instance.forzarMovimientoTutorialSalto = true;
                break;
            }
            else if (agacharse == true && InputManager.GetGestoAbajo())
            {
                RunnerManager.instance.pausar = false;
                RunnerManager.instance.forzarMovimientoTutorial = true;
                GamePlayGui.instance.pausar = false;
                GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
                tiempoInicioPausa = 0f;
                RunnerManager.instance.forzarMovimientoTutorialSalto = false;
                break;
            }
            // While the player waits, the arrow restarts once 1.4 s have passed since its last
            // start.
            if (agacharse && Time.time - timeUltimoEjeFlecha > 1.4f)
                IniciarMovimientoFlechaAbajo();
            else if (!agacharse && Time.time - timeUltimoEjeFlecha > 1.4f)
                IniciarMovimientoFlechaArriba();
            yield return 0;
        }
        // Restores channel 1, which OnTriggerEnter set to 0.
        AudioManager.instance.SetVolume(1, 1f);
        AudioManager.instance.PlayOneShot(RunnerManager.instance.efectosLocuciones[indiceSonido]);
        indiceSonido++;
        if (RunnerManager.instance.efectosLocuciones.Length == indiceSonido)
            indiceSonido = 2;
        this.consejo.gameObject.SetActive(false);
        Debug.Log("ENTRA " + indice);
        if (indice == 5)
        {
            yield return new WaitForSeconds(1.2f);
            tutoHecho.gameObject.SetActive(true);
            tutoHecho.text = Language.Get("TUTO_ALONE");
            RunnerManager.instance.pausar = true;
            tiempoInicioPausa = Time.time;
            GamePlayGui.instance.pausar = true;
            AudioManager.instance.PlayOneShot(RunnerManager.instance.efectosLocuciones[0]);
            yield return new WaitForSeconds(3f);
            tutoHecho.gameObject.SetActive(false);
            RunnerManager.instance.pausar = false;
            GamePlayGui.instance.pausar = false;
            GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
            GameConfig.SetTutorialHecho((int)Game.Runner, "1");
        }
        comprobandoMovimiento = false;
    }



    void OnTriggerEnter(Collider c)
    {
        if (indice >= 5)
            return;
        // The same obstacle entering twice in a row counts only once.
        if (c.tag == "Obstaculos" && c.gameObject != ultimoObjetoTutorial)
        {
            ultimoObjetoTutorial = c.gameObject;
            Debug.Log("****** ENTRA OBSTACULO " + c.name);
            // The name needs a digit as its third character. For example, a name whose third
            // character is 3 asks for a swipe down, and one whose third character is 1 asks for a
            // swipe up.
            if (int.Parse(c.name[2] + string.Empty) > 2)
            {
                RunnerManager.instance.pausar = true;
                StartCoroutine(ComprobarMovimientoRealizadoDespausar(true));
                tiempoInicioPausa = Time.time;
                GamePlayGui.instance.pausar = true;
                IniciarMovimientoFlechaAbajo();
                consejo.gameObject.SetActive(true);
                consejo.text = Language.Get("SWIPE") + " " + Language.Get("DOWN");
                
            }
            else
            {
                RunnerManager.instance.pausar = true;
                StartCoroutine(ComprobarMovimientoRealizadoDespausar(false));
                IniciarMovimientoFlechaArriba();
                tiempoInicioPausa = Time.time;
                GamePlayGui.instance.pausar = true;
                consejo.gameObject.SetActive(true);
                consejo.text = Language.Get("SWIPE") + " " + Language.Get("UP");
            }
            AudioManager.instance.SetVolume(1, 0f);
            indice++;
            // The object is deactivated only if the tutorial was already saved as done when the
            // fifth obstacle arrives.
            if (indice == 5 && GameConfig.GetTutorialHecho((int)Game.Runner))
                gameObject.SetActive(false);
        }

    }


    /// <summary>
    /// Records the start time for the 1.4 s repeat, then restarts the alpha, position and both
    /// scale tweens from the beginning.
    /// </summary>
    private void IniciarMovimientoFlechaArriba()
    {
        timeUltimoEjeFlecha = Time.time;
        tweenAlphaFlechaArriba.Reset();
        tweenPositionFlechaArriba.Reset();
        tweenScaleFlechaArriba[0].Reset();
        tweenScaleFlechaArriba[1].Reset();
        tweenAlphaFlechaArriba.enabled = true;
        tweenPositionFlechaArriba.enabled = true;
        tweenScaleFlechaArriba[0].enabled = true;
        tweenScaleFlechaArriba[1].enabled = true;
        flechaArriba.SetActive(true);
    }
    private void IniciarMovimientoFlechaAbajo()
    {
        timeUltimoEjeFlecha = Time.time;
        tweenAlphaFlechaAbajo.Reset();
        tweenPositionFlechaAbajo.Reset();
        tweenScaleFlechaAbajo[0].Reset();
        tweenScaleFlechaAbajo[1].Reset();
        tweenAlphaFlechaAbajo.enabled = true;
        tweenPositionFlechaAbajo.enabled = true;
        tweenScaleFlechaAbajo[0].enabled = true;
        tweenScaleFlechaAbajo[1].enabled = true;
        flechaAbajo.SetActive(true);
    }
}
