/*
 * Guides the first fitness round. After the shared welcome timeline, it puts FitnessManager in
 * test mode and forces the player ready. Update then watches FitnessGeneracion's sequence. For
 * each new step it lights the button and arrow matching the required move, and after 0.3 s shows a
 * hint naming the button's colour. DesactivarConsejo is called from outside on each answer: it
 * locks the buttons, and at step 3 it runs the "alone" pause. That pause stops GamePlayGui and
 * FitnessManager, then gives the paused time back to the GUI timer.
 */
using UnityEngine;
using System.Collections;

public class TutorialFitness : MonoBehaviour {

    public TweenScale botonDer;
    public TweenScale botonIzq;

    public UISprite bocadillo;
    public UISprite presentador;

    public UILabel mensajeBienvenida1;
    public UILabel mensajeBienvenida2;
    public UILabel mensajeBienvenida3;

    public UILabel tutoHecho;

    public UILabel consejo;

    public GameObject fleDer;
    public GameObject fleIzq;

    /// <summary>
    /// Time.time when AhoraTuSolo paused the game; used to work out how long the pause lasted.
    /// </summary>
    private float tiempoInicioPausa;
    /// <summary>
    /// Last sequence index Update handled; starting at -1 makes index 0 count as new on the first
    /// running frame.
    /// </summary>
    private int indice = -1;

    void Start ()
    {
        StartCoroutine(Iniciar());
    }

    private IEnumerator Iniciar()
    {
        if (GameConfig.GetTutorialHecho(TF.FITNESS))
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
        FitnessManager.instance.testMode = true;
        GanarGui.testMode = true;
        StartCoroutine(FitnessManager.instance.ForzarReady(NetworkManager.numJugadorRoom));

        yield return new WaitForSeconds(4f);
    }
	
	void Update ()
    {
        // Once step 3 has been handled, Update does nothing more; DesactivarConsejo finishes the
        // tutorial from there.
        if (!FitnessManager.instance.iniciado || indice == 3)
        { 
            return;
        }

        // While the player has a chosen movement, the button pulses are stopped and the buttons
        // are snapped back to their from scale. The arrow fades are also turned back on. This
        // repeats on every frame that the choice stays set.
        if (FitnessManager.instance.playerPrincipal.movimientoElegido != -1)
        {
            botonDer.Reset();
            botonIzq.Reset();
            // Reset rewinds the tween, but the scale is set by hand so the button does not stay at
            // its last pulsed size.
            botonDer.gameObject.transform.localScale = botonDer.from;
            botonIzq.gameObject.transform.localScale = botonIzq.from;
            
            botonDer.enabled = false;
            botonIzq.enabled = false;
            fleDer.GetComponent<TweenAlpha>().enabled = true;
            fleIzq.GetComponent<TweenAlpha>().enabled = true;
        }

        // Only a change of sequence index reconfigures the buttons, so each step is set up exactly
        // once.
        if (indice == FitnessGeneracion.instance.indiceSecuencia)
            return;

        // The IZQ moves (arm or trunk) enable only the left button's collider, tween and arrow,
        // and the DER moves only the right ones. The arrow fade is rewound and stopped so the
        // arrow shows steadily.
        switch (FitnessGeneracion.instance.secuenciaMovimientos[FitnessGeneracion.instance.indiceSecuencia])
        {
            case (int)FitnessGeneracion.movimientos.BRAZOIZQ:
                botonDer.collider.enabled = false;
                botonIzq.collider.enabled = true;
                botonDer.enabled = false;
                botonIzq.enabled = true;
                fleDer.SetActive(false);
                fleIzq.SetActive(true);
                fleIzq.GetComponent<TweenAlpha>().Reset();
                fleDer.GetComponent<TweenAlpha>().Reset();
                fleIzq.GetComponent<TweenAlpha>().enabled = false;
                fleDer.GetComponent<TweenAlpha>().enabled = false;
                break;
            case (int)FitnessGeneracion.movimientos.BRAZODER:
                botonDer.collider.enabled = true;
                botonIzq.collider.enabled = false;
                botonDer.enabled = true;
                botonIzq.enabled = false;
                fleDer.SetActive(true);
                fleIzq.SetActive(false);
                fleIzq.GetComponent<TweenAlpha>().Reset();
                fleDer.GetComponent<TweenAlpha>().Reset();
                fleIzq.GetComponent<TweenAlpha>().enabled = false;
                fleDer.GetComponent<TweenAlpha>().enabled = false;
                break;
            case (int)FitnessGeneracion.movimientos.TRONCOIZQ:
                botonDer.collider.enabled = false;
                botonIzq.collider.enabled = true;
                botonDer.enabled = false;
                botonIzq.enabled = true;
                fleDer.SetActive(false);
                fleIzq.SetActive(true);
                fleIzq.GetComponent<TweenAlpha>().Reset();
                fleDer.GetComponent<TweenAlpha>().Reset();
                fleIzq.GetComponent<TweenAlpha>().enabled = false;
                fleDer.GetComponent<TweenAlpha>().enabled = false;
                break;
            case (int)FitnessGeneracion.movimientos.TRONCODER:
                botonDer.collider.enabled = true;
                botonIzq.collider.enabled = false;
                botonDer.enabled = true;
                botonIzq.enabled = false;
                fleDer.SetActive(true);
                fleIzq.SetActive(false);
                fleIzq.GetComponent<TweenAlpha>().Reset();
                fleDer.GetComponent<TweenAlpha>().Reset();
                fleIzq.GetComponent<TweenAlpha>().enabled = false;
                fleDer.GetComponent<TweenAlpha>().enabled = false;
                break;
            // Any other move value leaves the buttons as they were, but the index is still
            // recorded and a hint is still shown.
            default:
                break;
        }
        indice = FitnessGeneracion.instance.indiceSecuencia;
        // Step 3 stores the tutorial as done, so the next round skips Iniciar's setup.
        if (indice == 3)
        {
            GameConfig.SetTutorialHecho(TF.FITNESS, "1");
        }
        else
        {
            StartCoroutine(MostrarConsejoRetardo());
        }
    }

    /// <summary>
    /// Hiding the hint, waiting 0.3 s and showing it again makes it visibly refresh even when the
    /// text is unchanged.
    /// </summary>
    private IEnumerator MostrarConsejoRetardo()
    {
        consejo.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        consejo.gameObject.SetActive(true);
        // The colour follows whichever button tween Update left enabled: right means RED, left
        // means BLUE. Japanese puts the colour first with no space; other languages give
        // "TOUCH_BUTTON RED".
        if (Language.CurrentLanguage() == LanguageCode.JA)
        {
            consejo.text = Language.Get((botonDer.enabled) ? "RED" : "BLUE") + Language.Get("TOUCH_BUTTON");
        }
        else
        {
            consejo.text = Language.Get("TOUCH_BUTTON") + " " + Language.Get((botonDer.enabled) ? "RED" : "BLUE");
        }
    }

    public void DesactivarConsejo()
    {
        // At step 3 both buttons are locked and their tweens rewound to the from scale. The arrows
        // fade again, and the closing pause starts.
        if (indice == 3)
        {
            botonDer.collider.enabled = false;
            botonIzq.collider.enabled = false;
            botonDer.enabled = true;
            botonIzq.enabled = true;
            botonDer.Reset();
            botonIzq.Reset();
            botonDer.enabled = false;
            botonIzq.enabled = false;
            botonIzq.transform.localScale = botonIzq.from;
            botonDer.transform.localScale = botonDer.from;
            fleDer.GetComponent<TweenAlpha>().enabled = true;
            fleIzq.GetComponent<TweenAlpha>().enabled = true;
            StartCoroutine(AhoraTuSolo());
        }
        else
        {
            // For earlier steps both buttons stay locked until Update enables one for the next
            // move.
            botonDer.collider.enabled = false;
            botonIzq.collider.enabled = false;
            consejo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Total pause is about 1.2 s plus 3 s. CorregirTiempoIniPorPausa receives that roughly 4.2 s,
    /// so the GUI timer does not count it. After one more second the buttons unlock and the
    /// component disables itself.
    /// </summary>
    private IEnumerator AhoraTuSolo()
    {
        GamePlayGui.instance.pausar = true;
        FitnessManager.instance.pausar = true;
        tiempoInicioPausa = Time.time;
        yield return new WaitForSeconds(1.2f);
        GamePlayGui.instance.pausar = true;
        tutoHecho.gameObject.SetActive(true);
        tutoHecho.text = Language.Get("TUTO_ALONE");
        AudioManager.instance.PlayOneShot(FitnessManager.instance.efectosLocuciones[0]);
        yield return new WaitForSeconds(3f);
        tutoHecho.gameObject.SetActive(false);
        GamePlayGui.instance.CorregirTiempoIniPorPausa(Time.time - tiempoInicioPausa);
        GamePlayGui.instance.pausar = false;
        FitnessManager.instance.pausar = false;
        yield return new WaitForSeconds(1f);
        botonDer.collider.enabled = true;
        botonIzq.collider.enabled = true;
        enabled = false;
    }
}
