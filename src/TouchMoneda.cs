/*
 * Controls a tappable coin that Mostrar shows and that hides itself after half the given time. A
 * tap adds a bonus coin to the manager picked by tipo, plays sounds and, above the lowest quality
 * level, a particle burst, then hides the coin and cancels the pending timed hide.
 */
using System.Collections;
using UnityEngine;

public class TouchMoneda : MonoBehaviour
{
    public AudioClip efectoExtraSonido;
    public AudioClip efectoSonido;
    public GameObject efecto;
    public Animation saco;
    private float tiempoMaximoProxMoneda;
    public int tipo;

    private IEnumerator DesactivarEfecto()
    {
        yield return new WaitForSeconds(0.75f);
        // Stops emitting 0.75 s after the tap, then hides the effect.
        foreach (ParticleEmitter emitter in efecto.GetComponentsInChildren<ParticleEmitter>())
        {
            emitter.emit = false;
        }
        efecto.SetActive(false);
    }

    private IEnumerator Ocultar(float espera)
    {
        // The string form works because Mostrar starts OcultarTime by name.
        StopCoroutine("OcultarTime");
        if (tipo != 7)
        {
            // tipo 7 skips the Oculta and Muestra clips.
            animation.Play("Oculta");
        }
        yield return new WaitForSeconds(espera);
        gameObject.renderer.enabled = false;
        collider.enabled = false;
    }

    private IEnumerator OcultarTime()
    {
        // Hides at half the interval, in two halves: for 4 s it waits 1 s, then Ocultar waits 1 s
        // more.
        float tiempo = tiempoMaximoProxMoneda / 2f;
        yield return new WaitForSeconds(tiempo / 2f);
        StartCoroutine(Ocultar(tiempo / 2f));
    }

    private void OnClick()
    {
        // tipo 1 also plays the saco animation. Values other than 1, 2, 7 and 8 add no bonus.
        switch (tipo)
        {
            case 1:
                FitnessManager.instance.bonusExtraMoneda++;
                saco.CrossFade("anim_saco");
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
        // At quality 0, Start has already destroyed efecto, so it must not be touched.
        if (QualityConfig.levelQuality != 0)
        {
            efecto.transform.position = transform.position;
            efecto.SetActive(true);
            foreach (ParticleEmitter emitter in efecto.GetComponentsInChildren<ParticleEmitter>())
            {
                emitter.emit = true;
            }
        }
        AudioManager.instance.PlayOneShot(efectoSonido);
        if (efectoExtraSonido != null)
        {
            AudioManager.instance.PlayOneShot(efectoExtraSonido);
        }
        StartCoroutine(Ocultar(0.2f));
        if (QualityConfig.levelQuality != 0)
        {
            StartCoroutine(DesactivarEfecto());
        }
        // Turned off at once, so a second tap during the 0.2 s hide counts for nothing.
        collider.enabled = false;
    }

    public void Mostrar(float timeProxMoneda)
    {
        tiempoMaximoProxMoneda = timeProxMoneda;
        gameObject.renderer.enabled = true;
        collider.enabled = true;
        if (tipo != 7)
        {
            animation.Play("Muestra");
        }
        // Restarting drops a timer left from an earlier Mostrar, so the hide counts from this
        // call.
        StopCoroutine("OcultarTime");
        StartCoroutine("OcultarTime");
        collider.enabled = true;
    }

    private void Start()
    {
        if (QualityConfig.levelQuality == 0)
        {
            Destroy(efecto);
        }
    }
}
