/*
 * Runs the balance game's tutorial once. If GameConfig already marks it done, the hint is hidden
 * and the component switches off. Otherwise Iniciar shows timed welcome messages, puts
 * BalanceManager and GanarGui in test mode, forces the local player ready and, 4 s later, enables
 * the rotation hint. Update then reacts to each new index of BalanceGeneracion's move sequence by
 * tweening the hint and showing a direction tip. At index 5 it fades out and hands over to
 * AhoraTuSolo, which pauses the game for a final message and saves the tutorial as done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class TutorialBalance : MonoBehaviour
{
    public UISprite bocadillo;
    public UISprite presentador;
    public UILabel mensajeBienvenida1;
    public UILabel mensajeBienvenida2;
    public UILabel mensajeBienvenida3;
    public UILabel tutoHecho;
    public UILabel consejo;
    public TweenRotation rot;
    public TweenAlpha alpha1;
    public TweenAlpha alpha2;
    public TweenAlpha alpha3;
    /// <summary>
    /// Last sequence index handled. Starting at -1 lets index 0 trigger the first tip.
    /// </summary>
    private int indice = -1;
    private bool hecho;
    private float tiempoInicioPausa;
    /// <summary>
    /// Stays false until Iniciar's last wait ends, so Update ignores the sequence before the hint
    /// is shown.
    /// </summary>
    private bool permisoRotaciones;

    private void Start()
    {
        StartCoroutine(Iniciar());
    }

    IEnumerator Iniciar()
    {
        if (GameConfig.GetTutorialHecho((int)Game.Balance))
        {
            rot.gameObject.SetActive(false);
            this.enabled = false;
            yield break;
        }

        BalanceManager.instance.gTuto.SetActive(true);

        rot.gameObject.SetActive(false);
        presentador.gameObject.SetActive(true);
        bocadillo.gameObject.SetActive(true);
        mensajeBienvenida1.gameObject.SetActive(true);
        mensajeBienvenida2.gameObject.SetActive(true);

        // The welcome sequence takes 7.5 s: two messages for 4 s, a 0.5 s gap, then the third
        // message for 3 s.
        yield return new WaitForSeconds(4.0f);

        mensajeBienvenida1.gameObject.SetActive(false);
        mensajeBienvenida2.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        mensajeBienvenida3.gameObject.SetActive(true);

        yield return new WaitForSeconds(3.0f);

        bocadillo.gameObject.SetActive(false);
        presentador.gameObject.SetActive(false);
        mensajeBienvenida3.gameObject.SetActive(false);

        // Test mode is set on both before ForzarReady starts, with the room's player number.
        BalanceManager.instance.testMode = true;
        GanarGui.testMode = true;

        StartCoroutine(BalanceManager.instance.ForzarReady(NetworkManager.numJugadorRoom));

        yield return new WaitForSeconds(4.0f);

        permisoRotaciones = true;
        rot.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (!BalanceManager.instance.iniciado||!permisoRotaciones)
            return;

        // On death or round end the hint is destroyed once. rot is set to null so the later checks
        // in Desactivar and DesactivarConAlpha skip it.
        if (BalanceManager.instance.muerto || BalanceManager.instance.finalizada)
        {
            if (rot != null)
            {
                if (rot.gameObject != null)
                {
                    Destroy(rot.gameObject);
                    rot = null;
                }
            }
            return;
        }

        // Acts only when the sequence index changes, so each step gives a single tween and
        // message.
        if (indice == BalanceGeneracion.instance.indiceSecuencia)
            return;

        indice = BalanceGeneracion.instance.indiceSecuencia;
        // A positive move tweens the hint to +20° with "LEFT"; zero or negative tweens to -20°
        // with "RIGHT". The tween starts from the current angles, so it continues from where the
        // last one stopped.
        if (BalanceGeneracion.instance.secuenciaMovimientos[BalanceGeneracion.instance.indiceSecuencia] > 0)
        {
            rot.from = rot.transform.eulerAngles;
            rot.to = new Vector3(0, 0, 20);
            rot.Reset();
            rot.enabled = true;
            StartCoroutine(MostrarMensaje(Language.Get("LEFT")));
        }
        else
        {
            rot.from = rot.transform.eulerAngles;
            rot.to = new Vector3(0, 0, -20);
            rot.Reset();
            StartCoroutine(MostrarMensaje(Language.Get("RIGHT")));
            rot.enabled = true;
        }

        // The sixth step ends the guided part. Disabling the component stops Update, the alpha
        // tweens fade the labels, and the hint hides 0.5 s later.
        if (indice == 5)
        {
            this.enabled = false;
            alpha1.enabled = true;
            alpha2.enabled = true;
            alpha3.enabled = true;
            StartCoroutine(Desactivar());
            StartCoroutine(AhoraTuSolo());
        }
    }

    private IEnumerator MostrarMensaje(string str)
    {
        // Hides the tip for 0.6 s before showing the new text. Japanese puts the direction before
        // the phrase; other languages put it after, separated by a space.
        consejo.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.6f);
        consejo.gameObject.SetActive(true);
        if (Language.CurrentLanguage() == LanguageCode.JA)
            consejo.text = str + Language.Get("MOVE_TO_BALANCE");
        else
            consejo.text = Language.Get("MOVE_TO_BALANCE") + " " + str;
    }

    IEnumerator AhoraTuSolo()
    {
        // Pauses both the GUI and the game, so the player is frozen while the "alone" message
        // plays.
        GamePlayGui.instance.pausar = true;
        BalanceManager.instance.pausar = true;
        yield return new WaitForSeconds(1.2f);

        GamePlayGui.instance.pausar = true;
        tiempoInicioPausa = Time.time;

        tutoHecho.gameObject.SetActive(true);
        tutoHecho.text = Language.Get("TUTO_ALONE");
        AudioManager.instance.PlayOneShot(BalanceManager.instance.efectosLocuciones[0]);

        consejo.gameObject.SetActive(false);
        yield return new WaitForSeconds(3.0f);

        // After the 3 s message both pauses are lifted.
        GamePlayGui.instance.pausar = false;
        BalanceManager.instance.pausar = false;

        tutoHecho.gameObject.SetActive(false);

        // Stores "1" so Iniciar skips the tutorial on later runs.
        GameConfig.SetTutorialHecho((int)Game.Balance, "1");

        BalanceManager.instance.alphaLabelViento.enabled = true;
        this.enabled = false;
    }


    IEnumerator Desactivar()
    {
        yield return new WaitForSeconds(0.5f);
        if(rot==null)
            yield break;
        rot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits 3 s and enables every TweenAlpha under the hint, then hides it 0.5 s later. It exits
    /// whenever the hint has been destroyed.
    /// </summary>
    IEnumerator DesactivarConAlpha()
    {
        yield return new WaitForSeconds(3.0f);
        if(rot==null)
            yield break;
        foreach (TweenAlpha t in rot.gameObject.GetComponentsInChildren<TweenAlpha>())
        {
            if(t!=null)
                t.enabled = true;
        }

        yield return new WaitForSeconds(0.5f);
        if (rot != null)
            rot.gameObject.SetActive(false);
    }
}
