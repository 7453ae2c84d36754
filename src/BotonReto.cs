/*
 * Sets up one challenge button on the challenge map and opens its message panel. After
 * Inicializacion finishes, it picks its sprite, its EXP text and which parts show by comparing
 * numReto with GameConfig.retoAbierto. It reads the reward and description from GameConfig arrays
 * at index numReto - 1. The static mensajeUltimo holds the panel open across all buttons, so
 * opening one closes the one before.
 */
using System.Collections;
using UnityEngine;

public class BotonReto : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance and reset to null in each Start.
    /// </summary>
    public static GameObject mensajeUltimo = null;
    public GameObject botonGo = null;
    public UILabel recompensaLabel = null;
    public UISprite spriteMonedaImg = null;
    public UILabel experienciaLabel = null;
    public UILabel retoLabel = null;
    public GameObject flechaIndicador = null;
    public UISprite spriteImg = null;
    public int numReto = 0;
    public GameObject mensaje = null;
    private bool pulsado = false;
    private bool pulsadoLanzar = false;
    // Use this for initialization
    public void Start()
    {
        StartCoroutine(EsperarCargaDatos());
        mensajeUltimo = null;
    }

    private IEnumerator EsperarCargaDatos()
    {
        botonGo.SetActive(false);
        // Esperamos a que se cargue el sprite atlas
        while (!Inicializacion.inicializado)
        {
            yield return new WaitForSeconds(0.1f);
        }
        // Integer EXP formula. numReto 1 gives 100/10 + 0 = 10, 5 gives 16 + 40 = 56, and 10 gives
        // 100 + 90 = 190. Above 10, miniCalc is clamped to 1, so 15 gives 100 + 140 = 240.
        int miniCalc = (10 - numReto + 1);
        if (miniCalc < 1)
            miniCalc = 1;
        experienciaLabel.text = string.Empty + (100 / (miniCalc) + 10 * (numReto - 1)) + " EXP";
        // Equal to retoAbierto shows Go and the arrow. Higher numbers show no Go. Lower numbers
        // use the green sprite, hide reward and EXP and show Go. Every 20th challenge uses the
        // boss sprite.
        if (GameConfig.retoAbierto == numReto)
        {
            if (numReto % 20 == 0)
            {
                spriteImg.spriteName = "reto_jefe";
            }
            else
            {
                spriteImg.spriteName = "reto_azul";
            }
            botonGo.SetActive(true);
            flechaIndicador.SetActive(true);
        }
        else if (GameConfig.retoAbierto < numReto)
        {
            if (numReto % 20 == 0)
            {
                spriteImg.spriteName = "reto_jefe";
            }
            else
            {
                spriteImg.spriteName = "reto_azul";
            }
        }
        else
        {
            if (numReto % 20 == 0)
            {
                spriteImg.spriteName = "reto_jefe";
            }
            else
            {
                spriteImg.spriteName = "reto_verde";
            }
            spriteMonedaImg.gameObject.SetActive(false);
            recompensaLabel.gameObject.SetActive(false);
            experienciaLabel.gameObject.SetActive(false);
            botonGo.SetActive(true);
        }
        // numReto must run from 1 to the arrays' length.
        recompensaLabel.text = GameConfig.RETO_ESCENARIO_RECOMPENSA[numReto - 1] + string.Empty;
        retoLabel.text = string.Format(Language.Get(GameConfig.RETO_ESCENARIO_LABEL[numReto - 1]),
            GameConfig.RETO_ESCENARIO_INFO[numReto - 1]);
    }
    void OnClick()
    {
        // A second click on the panel already open is ignored until OcultarMensaje clears pulsado.
        if (pulsado && mensajeUltimo == mensaje)
            return;
        pulsado = true;
        if (mensajeUltimo != null)
        {
            mensajeUltimo.SetActive(false);
        }
        mensajeUltimo = mensaje;
        mensaje.SetActive(true);
        mensaje.GetComponent<TweenScale>().enabled = true;
        mensaje.GetComponent<TweenScale>().Reset();
        mensaje.GetComponent<TweenAlpha>().enabled = true;
        mensaje.GetComponent<TweenAlpha>().Reset();
    }

    private void LanzarReto()
    {
        // pulsadoLanzar blocks a second launch; nothing here resets it.
        if (pulsadoLanzar)
            return;
        if (GameConfig.numVidas == 0)
        {
            MenuPrincipal.instance.MostrarComprarVidas();
            return;
        }
        else
        {
            pulsadoLanzar = true;
            MenuPrincipal.instance.JugarRetoGame(numReto);
        }
    }

    private void OcultarMensaje()
    {
        pulsado = false;
        mensaje.SetActive(false);
    }
}
