using System.Collections;
using UnityEngine;

/// <summary>
/// A moving object the player taps. A bomb (tipo 0, or tipo 2 once opened) is removed; an opened
/// tipo 3 gives a coin bonus; any other tap kills the local player.
/// </summary>
public class ObstaculoFactory : MonoBehaviour
{
    public Collider[] colliders;
    public GameObject efecto;
    public GameObject efecto2;
    private Animation animationHijo;
    private bool bombaMoneda;
    private bool bombaSorpresa;
    private bool objetoPulsado;
    private bool owner;
    private ParticleSystem[] pe;
    public Renderer renderer;
    private bool sorpresaAbierta;
    public int tipo;
    public float velocidad;

    public ObstaculoFactory()
    {
    }

    private IEnumerator AnimacionSalir()
    {
        while (!this.renderer.isVisible)
        {
            yield return new WaitForSeconds(0.05f);
        }
        // Faster objects start the animation sooner once visible; at 3 or more there is no extra
        // wait.
        if (this.velocidad < 1.8f)
        {
            yield return new WaitForSeconds(0.25f);
        }
        else if (this.velocidad < 2.4f)
        {
            yield return new WaitForSeconds(0.18f);
        }
        else if (this.velocidad < 3f)
        {
            yield return new WaitForSeconds(0.12f);
        }
        base.animation.Play();
    }

    private IEnumerator AutoDestruir()
    {
        yield return new WaitForSeconds(1.4f);
        // Polls every frame until the object reaches x = 6.
        while (base.transform.position.x < 6f)
        {
            yield return 0.2f;
        }
        // A tapped object is already being removed by its own DestroyDelay.
        if (!this.objetoPulsado)
        {
            base.StartCoroutine(this.DestroyDelay(0.01f, base.gameObject.name));
        }
    }

    public bool AsesinaObjeto()
    {
        if ((this.tipo == 0) || ((this.tipo == 2) && this.sorpresaAbierta))
        {
            return true;
        }
        return false;
    }

    private IEnumerator DestroyDelay(float time, string nameObjeto)
    {
        // Hidden at once; the reset below waits so the tap effect can play for time seconds.
        this.renderer.enabled = false;
        yield return new WaitForSeconds(time);
        // Puts child animation, effects and idle pose back to their start state.
        if (this.animationHijo != null)
        {
            this.animationHijo.Stop();
        }
        this.PararEfecto(1);
        this.efecto.SetActive(false);
        if (this.efecto2 != null)
        {
            this.PararEfecto(2);
            this.efecto2.SetActive(false);
        }
        if (this.animationHijo != null)
        {
            this.animationHijo.Play((this.tipo == 2) ? "anim_factory_cajabomba_idle" : "anim_factory_cajamoneda_idle");
        }
        base.animation.Play("anim_factory_objetos_idle");
        // Owner and remote copies are released through different FactoryGeneracion calls.
        if (this.owner)
        {
            FactoryGeneracion.instance.DestroyObjeto(nameObjeto);
        }
        else
        {
            FactoryGeneracion.instance.DerstroyObjetoNoComunicar(nameObjeto, base.gameObject);
        }
    }

    private IEnumerator EjecutarAnimacionAbrirCaja()
    {
        // The box opens once visible, sooner for faster objects: 1.4 s below speed 1.8, then 1 s,
        // 0.75 s, and 0.5 s at 3 or more.
        yield return new WaitForSeconds(0.1f);
        while (!this.renderer.isVisible)
        {
            yield return new WaitForSeconds(0.05f);
        }
        if (this.velocidad < 1.8f)
        {
            yield return new WaitForSeconds(1.4f);
        }
        else if (this.velocidad < 2.4f)
        {
            yield return new WaitForSeconds(1f);
        }
        else if (this.velocidad < 3f)
        {
            yield return new WaitForSeconds(0.75f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
        AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[7]);
        this.animationHijo.Play();
        // From here tipo 2 counts as a bomb and a tipo 3 tap gives a bonus.
        this.sorpresaAbierta = true;
    }

    /// <summary>
    /// Bombs are removed with effect and sound, on the owner's copy only; other objects play the
    /// fall animation, faster at higher speed.
    /// </summary>
    public void EjecutarAnimacion()
    {
        if ((this.tipo == 0) || ((this.tipo == 2) && this.sorpresaAbierta))
        {
            if (!this.owner)
            {
                return;
            }
            this.objetoPulsado = true;
            if ((this.tipo == 2) && this.sorpresaAbierta)
            {
                this.efecto2.SetActive(true);
            }
            else
            {
                this.efecto.SetActive(true);
            }
            AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[2]);
            base.StartCoroutine(this.DestroyDelay(0.5f, base.gameObject.name));
        }
        else
        {
            base.animation.Play("anim_factory_objetos_caer");
            // velocidad 4 gives playback speed 1.2.
            base.animation["anim_factory_objetos_caer"].speed = 1f + (this.velocidad / 20f);
            AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[0]);
        }
    }

    /// <summary>
    /// Resets all per-run state before the coroutines start. Colliders are switched on only for the
    /// owner, and remote copies keep whatever state they had.
    /// </summary>
    public void Iniciar(bool own, float vel, int tip)
    {
        this.tipo = tip;
        this.velocidad = vel;
        this.owner = own;
        this.objetoPulsado = false;
        this.sorpresaAbierta = false;
        this.renderer.enabled = true;
        if (this.owner)
        {
            foreach (Collider collider in this.colliders)
            {
                collider.enabled = true;
            }
            base.collider.enabled = true;
        }
        base.StartCoroutine(this.Movimiento());
        base.StartCoroutine(this.AutoDestruir());
        base.StartCoroutine(this.AnimacionSalir());
        if ((this.tipo == 2) || (this.tipo == 3))
        {
            this.bombaSorpresa = true;
            // The box Animation must sit on the first child of the first child.
            this.animationHijo = base.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Animation>();
            this.animationHijo.Play((this.tipo == 2) ? "anim_factory_cajabomba_idle" : "anim_factory_cajamoneda_idle");
            base.StartCoroutine(this.EjecutarAnimacionAbrirCaja());
        }
        base.animation.Play("anim_factory_objetos_idle");
    }

    public bool IsBomba()
    {
        return ((this.tipo == 0) || ((this.tipo == 2) && this.sorpresaAbierta));
    }

    private IEnumerator Movimiento()
    {
        while (true)
        {
            // Stops moving while paused without ending the loop.
            while (FactoryManager.instance.pausar)
            {
                yield return 0;
            }
            // Moves left by velocidad units per second.
            base.transform.Translate((Vector3) ((Vector3.right * -this.velocidad) * Time.smoothDeltaTime));
            yield return 0;
            // On the owner, death stops movement and turns off the collider so no more taps land.
            if (this.owner && FactoryManager.instance.muerto)
            {
                base.collider.enabled = false;
                break;
            }
        }
    }

    private void OnPress()
    {
        // Ignored on remote copies and after death. Until tutorial 6 is done, a tap counts only
        // while paused and only on tipo 0.
        if ((!this.owner || FactoryManager.instance.muerto) ||
            (((!GameConfig.GetTutorialHecho(6) && !FactoryManager.instance.pausar) ||
              (!GameConfig.GetTutorialHecho(6) && (this.tipo != 0)))))
        {
            return;
        }
        // objetoPulsado makes any later press on the same object do nothing.
        if (!this.objetoPulsado)
        {
            this.collider.enabled = false;
            this.objetoPulsado = true;
            if ((this.tipo == 0) || ((this.tipo == 2) && this.sorpresaAbierta)) {
                if ((this.tipo == 2) && this.sorpresaAbierta) {
                    this.efecto2.SetActive(true);
                } else {
                    this.efecto.SetActive(true);
                }
                AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[2]);
                base.StartCoroutine(this.DestroyDelay(0.5f, base.gameObject.name));
            }
            else
            {   
                // An opened tipo 3 gives a bonus instead of a death and returns early.
                if ((this.tipo == 3) && this.sorpresaAbierta) {
                    AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[5]);
                    FactoryManager.instance.bonusExtraMoneda++;

                    this.efecto2.SetActive(true);
                    base.StartCoroutine(this.DestroyDelay(0.5f, base.gameObject.name));
                    Debug.Log("WEOLA " + this.tipo);
                    return;
                } else {
                    this.efecto.SetActive(true);
                }
                AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[1]);
                // numJugadorRoom is 1-based: player 1 uses jugadores[0].
                FactoryManager.instance.jugadores[NetworkManager.numJugadorRoom -
                                                  1].GetComponent<PlayerFactory>().MorirPorError();
            }
        }
    }

    /// <summary>
    /// num 1 stops efecto and any other value stops efecto2; Clear also removes particles already
    /// on screen.
    /// </summary>
    private void PararEfecto(int num)
    {
        if (num == 1)
        {
            this.pe = this.efecto.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < this.pe.Length; i++)
            {
                this.pe[i].Clear();
                this.pe[i].Stop();
            }
        }
        else
        {
            this.pe = this.efecto2.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < this.pe.Length; i++)
            {
                this.pe[i].Clear();
                this.pe[i].Stop();
            }
        }
    }
}
