/*
 * Shows one achievement row and pays its reward when clicked. Iniciar fills the labels, fonts,
 * title scale, currency icon, progress bar and background colour from a LogroObject. Reiniciar can
 * first recalculate that achievement's percentage for one category, then redraws through Iniciar.
 * A click on a completed, unlocked achievement reports it, marks it obtained and adds the reward
 * to gold or premium gold. If it is not the last achievement of its type, SendCambio then hides
 * the row, redraws it with the next achievement from LogrosConfig and shows it again, with the
 * collider off until that finishes.
 */
using System.Collections;
using UnityEngine;

public class BotonLogro : MonoBehaviour {
    private LogroObject logroAsociado = null;

    public UISprite fondoBoton = null;
    public UILabel titulo = null;
    public UILabel subtitulo = null;
    public UILabel recompensa = null;
    public UILabel porcentajeHecho = null;
    public UISprite barraPorcentaje = null;
    public GameObject cobrar = null;
    /// <summary>
    /// Fetched in Start; Mostrar and Ocultar use it, so Start must have run before a claim reaches
    /// SendCambio.
    /// </summary>
    private UIButtonTween tweenButton = null;

    public AudioClip efectoComprar = null;

    public UISprite iconoOro = null;
    public UISprite iconoDiamantes = null;

    private bool completado = false;
    private bool bloqueado = false;

    public void Start()
    {
        tweenButton = this.GetComponent<UIButtonTween>();
    }

    /// <summary>
    /// Needs an earlier Iniciar call, because logroAsociado starts null. Tipo 1, and any value
    /// outside 1 to 5, only redraws; 2 to 5 each run one recalculation first.
    /// </summary>
    public void Reiniciar(int tipo)
    {
        switch (tipo)
        {
            case 1: break;
            case 2: logroAsociado.RecalcularPorcentajeNivel(); break;
            case 3: logroAsociado.RecalcularPorcentajeTienda(); break;
            case 4: logroAsociado.RecalcularPorcentajePartidaNormal(); break;
            case 5: logroAsociado.RecalcularPorcentajePartidaRanking(); break;
        }
        Iniciar(logroAsociado);
    }
    
    public void Iniciar(LogroObject log)
    {
        logroAsociado = log;
        // For Japanese or Chinese, the title and subtitle take the shared Asian font and move to z
        // -1.
        if ((Language.CurrentLanguage() == LanguageCode.JA) || 
            (Language.CurrentLanguage() == LanguageCode.ZH))
        {
            titulo.font = Inicializacion.fuenteAsiatica.GetComponent<UIFont>();
            subtitulo.font = Inicializacion.fuenteAsiatica.GetComponent<UIFont>();
            titulo.transform.localPosition = new Vector3(titulo.transform.localPosition.x,
                titulo.transform.localPosition.y,
                -1);
            subtitulo.transform.localPosition = new Vector3(subtitulo.transform.localPosition.x,
                subtitulo.transform.localPosition.y,
                -1);
        }
        titulo.text = log.GetTitulo();
        subtitulo.text = log.GetSubtitulo();
        recompensa.text = log.GetRecompensa() + string.Empty;
        // Printed width in font units times the label's x scale. Above 350 the title shrinks to
        // 40, above 450 to 35, above 550 to 31; for example, a width of 500 gives 35. Widths of
        // 350 or less keep the current scale, and z is never changed.
        Vector2 vectorTam = titulo.font.CalculatePrintedSize(titulo.text, false,
            UIFont.SymbolStyle.None) * titulo.transform.localScale.x;
        if (vectorTam.x > 350)
        {
            if (vectorTam.x > 450)
            {
                if (vectorTam.x > 550)
                {
                    titulo.transform.localScale = new Vector3(31, 31, titulo.transform.localScale.z);
                }
                else
                {
                    titulo.transform.localScale = new Vector3(35, 35, titulo.transform.localScale.z);
                }
            }
            else
            {
                titulo.transform.localScale = new Vector3(40, 40, titulo.transform.localScale.z);
            }
        }
        if (log.GetMonedaOro())
        {
            iconoOro.gameObject.SetActive(true);
            iconoDiamantes.gameObject.SetActive(false);
            iconoOro.transform.localPosition = new Vector3(146.5f, -31, 0);
        }
        else
        {
            iconoOro.gameObject.SetActive(false);
            iconoDiamantes.gameObject.SetActive(true);
            iconoDiamantes.transform.localPosition = new Vector3(152.5f, -31, 0);
        }

        porcentajeHecho.text = log.GetPorcentaje() + "%";
        // The bar's full length is 138 scale units, so 50 percent gives 69 and 100 percent gives
        // 138.
        barraPorcentaje.transform.localScale = new Vector3(
            (log.GetPorcentaje() * 138f / 100f), barraPorcentaje.transform.localScale.y,
            barraPorcentaje.transform.localScale.z);
        // The bar is hidden while its new scale is set, and BarraPunieta turns it back on one
        // frame later.
        barraPorcentaje.enabled = false;
        StartCoroutine(BarraPunieta());
        // There are three looks. Completed and unlocked is green, with the collect marker shown
        // and the reward merged into the percentage label. Completed and locked is light blue, and
        // its collider is turned off. Not completed is white, with the separate reward label
        // shown.
        if (log.GetCompletado())
        {
            fondoBoton.color = new Color32(182, 255, 49, 255);
            if (!log.GetBloqueado())
            {
                cobrar.SetActive(true);
                porcentajeHecho.text = string.Empty + Language.Get("RECOMPENSA_LOGRO") + " " + recompensa.text;
                recompensa.gameObject.SetActive(false);

                if ((Language.CurrentLanguage() == LanguageCode.JA) ||
                    (Language.CurrentLanguage() == LanguageCode.ZH))
                {
                    porcentajeHecho.font = Inicializacion.fuenteAsiatica.GetComponent<UIFont>();
                    porcentajeHecho.transform.localPosition = new Vector3(porcentajeHecho.transform.localPosition.x,
                        porcentajeHecho.transform.localPosition.y,
                        -1);
                }
                // The icon goes just right of the centred text: label x plus half the printed
                // width plus the icon's x scale. For example, label x 0, width 100 and icon scale
                // 20 give x 70.
                Vector2 vectorTamPortalj = porcentajeHecho.font.CalculatePrintedSize(porcentajeHecho.text, false,
                    UIFont.SymbolStyle.None) * porcentajeHecho.transform.localScale.x;
                if (log.GetMonedaOro())
                {
                    iconoOro.gameObject.transform.localPosition = new Vector3(porcentajeHecho.transform.localPosition.x + vectorTamPortalj.x / 2 + iconoOro.transform.localScale.x,
                        porcentajeHecho.transform.localPosition.y, porcentajeHecho.transform.localPosition.z);
                }
                else
                {
                    iconoDiamantes.gameObject.transform.localPosition = new Vector3(porcentajeHecho.transform.localPosition.x + vectorTamPortalj.x / 2 + iconoDiamantes.transform.localScale.x,
                        porcentajeHecho.transform.localPosition.y, porcentajeHecho.transform.localPosition.z);
                }        		
            }
            else
            {
                recompensa.gameObject.SetActive(true);
                cobrar.SetActive(false);
                // With the collider off, this row takes no clicks until SendCambio turns it back
                // on.
                collider.enabled = false;
                fondoBoton.color = new Color32(137, 255, 255, 255);

            }
        }
        else
        {
            recompensa.gameObject.SetActive(true);
            cobrar.SetActive(false);
            fondoBoton.color = new Color(1, 1, 1, 1);
        }
    }
    private IEnumerator BarraPunieta()
    {
        yield return 0;
        barraPorcentaje.enabled = true;
    }
    public void OnClick()
    {
        OnClickBotonLogro();
    }
    public void OnClickBotonLogro()
    {
        // Only a completed, unlocked achievement pays out. Type 1 also takes the required amount
        // off rachaEntrarJuegoLogro, clamped at 0. Type 5 pays premium gold and every other type
        // pays gold. ReportLogro runs as a coroutine and nothing waits for it.
        if (!logroAsociado.GetBloqueado() && logroAsociado.GetCompletado())
        {
            // The last achievement of its type keeps its green row, and the row is not replaced.
            if (logroAsociado.GetUltimo())
            {
                fondoBoton.color = new Color32(182, 255, 49, 255);
                if (!logroAsociado.GetBloqueado())
                {
                    if (logroAsociado.GetTipo() == 1)
                    {
                        GameConfig.rachaEntrarJuegoLogro -= (int)logroAsociado.AcumuladorTipoNecesario();
                        if (GameConfig.rachaEntrarJuegoLogro < 0)
                            GameConfig.rachaEntrarJuegoLogro = 0;
                    }

                    StartCoroutine(WebServices.ReportLogro(logroAsociado.GetTipo(), GameConfig.GetIdUsuario(), logroAsociado.GetNivel()));
                    LogrosConfig.GetInstance().SetLogroConseguido(logroAsociado.GetTipo());
                    if (logroAsociado.GetTipo() != 5)
                        GameConfig.SetGold(GameConfig.GetGold() + logroAsociado.GetRecompensa());
                    else
                        GameConfig.SetGoldPremium(GameConfig.GetGoldPremium() + logroAsociado.GetRecompensa());
                    MenuPrincipal.instance.RefrescarStatusBar();
                }
            }
            else
            {
                if (logroAsociado.GetTipo() == 1)
                {
                    GameConfig.rachaEntrarJuegoLogro -= (int)logroAsociado.AcumuladorTipoNecesario();
                    if (GameConfig.rachaEntrarJuegoLogro < 0)
                        GameConfig.rachaEntrarJuegoLogro = 0;
                }
                StartCoroutine(WebServices.ReportLogro(logroAsociado.GetTipo(), GameConfig.GetIdUsuario(), logroAsociado.GetNivel()));
                LogrosConfig.GetInstance().SetLogroConseguido(logroAsociado.GetTipo());
                // StartCoroutine runs SendCambio up to its first wait inside Ocultar, so the sound
                // plays and the collider goes off before the reward is added.
                StartCoroutine(SendCambio());
                if (logroAsociado.GetTipo() != 5)
                    GameConfig.SetGold(GameConfig.GetGold() + logroAsociado.GetRecompensa());
                else
                    GameConfig.SetGoldPremium(GameConfig.GetGoldPremium()+ logroAsociado.GetRecompensa());
                MenuPrincipal.instance.RefrescarStatusBar();
            }
        }
    }

    /// <summary>
    /// The collider stays off through the 0.5 s hide and the 0.5 s show, so the row cannot be
    /// claimed twice while it changes to the next achievement of the same type.
    /// </summary>
    private IEnumerator SendCambio()
    {
        AudioManager.instance.PlayOneShot(efectoComprar);
        this.collider.enabled = false;
        yield return StartCoroutine(Ocultar());
        Iniciar(LogrosConfig.GetInstance().GetLogroMostrar(logroAsociado.GetTipo()));
        yield return StartCoroutine(Mostrar());
        this.collider.enabled = true;
    }

    /// <summary>
    /// Plays tween group 1 forward for 0.5 s, then turns the UIButtonTween off again; Ocultar does
    /// the same with group 0.
    /// </summary>
    private IEnumerator Mostrar()
    {
        tweenButton.enabled = true;
        tweenButton.tweenGroup = 1;
        tweenButton.Play(true);
        yield return new WaitForSeconds(0.5f);
        tweenButton.enabled = false;
    }

    private IEnumerator Ocultar()
    {
        tweenButton.enabled = true;
        tweenButton.tweenGroup = 0;
        tweenButton.Play(true);
        yield return new WaitForSeconds(0.5f);
        tweenButton.enabled = false;
    }
}
