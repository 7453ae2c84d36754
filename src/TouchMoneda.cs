using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tappable coin. tipo picks which manager's bonus counter grows: 1, 2, 7 or 8, and any other
/// value counts nothing.
/// </summary>
public class TouchMoneda : MonoBehaviour
{
    public AudioClip efectoExtraSonido;
    public AudioClip efectoSonido;
    public GameObject efecto;
    public Animation saco;
    private float tiempoMaximoProxMoneda;
    public int tipo;

    public TouchMoneda()
    {
    }

    private IEnumerator DesactivarEfecto()
    {
        yield return new WaitForSeconds(0.75f);
        foreach (ParticleEmitter emitter in this.efecto.GetComponentsInChildren<ParticleEmitter>())
        {
            emitter.emit = false;
        }
        this.efecto.SetActive(false);
    }

    private IEnumerator Ocultar(float espera)
    {
        // A tap hide cancels the pending timed hide started by name in Mostrar.
        base.StopCoroutine("OcultarTime");
        if (this.tipo != 7)
        {
            base.animation.Play("Oculta");
        }
        yield return new WaitForSeconds(espera);
        base.gameObject.renderer.enabled = false;
        base.collider.enabled = false;
    }

    private IEnumerator OcultarTime()
    {
        // Hiding starts at a quarter of the time to the next coin and lasts another quarter: 4 s
        // gives a 1 s wait, then a 1 s hide.
        float tiempo = this.tiempoMaximoProxMoneda / 2f;
        yield return new WaitForSeconds(tiempo / 2f);
        base.StartCoroutine(this.Ocultar(tiempo / 2f));
    }

    private void OnClick()
    {
        switch (this.tipo)
        {
            case 1:
                FitnessManager.instance.bonusExtraMoneda++;
                this.saco.CrossFade("anim_saco");
                break;

            case 2:
                BalanceManager.instance.bonusExtraMoneda++;
                break;

            case 7:
                KitchenManager.instance.bonusExtraMoneda++;
                break;

            case 8:
                LumberJackManager.instance.bonusExtraMoneda++;
                break;
        }
        // At quality 0 there is no effect object, because Start destroyed it.
        if (QualityConfig.levelQuality != 0)
        {
            this.efecto.transform.position = base.transform.position;
            this.efecto.SetActive(true);
            foreach (ParticleEmitter emitter in this.efecto.GetComponentsInChildren<ParticleEmitter>())
            {
                emitter.emit = true;
            }
        }
        AudioManager.instance.PlayOneShot(this.efectoSonido);
        if (this.efectoExtraSonido != null)
        {
            AudioManager.instance.PlayOneShot(this.efectoExtraSonido);
        }
        base.StartCoroutine(this.Ocultar(0.2f));
        if (QualityConfig.levelQuality != 0)
        {
            base.StartCoroutine(this.DesactivarEfecto());
        }
        // Collider goes off at once so a second tap before hiding is ignored.
        base.collider.enabled = false;
    }

    public void Mostrar(float timeProxMoneda)
    {
        this.tiempoMaximoProxMoneda = timeProxMoneda;
        base.gameObject.renderer.enabled = true;
        base.collider.enabled = true;
        if (this.tipo != 7)
        {
            base.animation.Play("Muestra");
        }
        // Started by name because StopCoroutine with a string stops only coroutines started with
        // that string.
        base.StopCoroutine("OcultarTime");
        base.StartCoroutine("OcultarTime");
        base.collider.enabled = true;
    }

    private void Start()
    {
        if (QualityConfig.levelQuality == 0)
        {
            UnityEngine.Object.Destroy(this.efecto);
        }
    }
}
