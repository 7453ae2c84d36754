/*
 * Drives one moving obstacle in the factory game. Iniciar sets its tipo, speed and ownership, then
 * starts coroutines that slide it left each frame, play its entrance clip once visible, open a
 * surprise box for tipo 2 or 3, and remove it once its x reaches 6 if nothing handled it. Only the
 * owner's copy reacts to taps. Tipo 0, and tipo 2 once opened, count as bombs; tapping anything
 * else except an opened tipo 3 kills the local player. DestroyDelay hides the object, resets
 * effects and animations and passes its name to FactoryGeneracion.
 */
using System.Collections;
using UnityEngine;

public class ObstaculoFactory : MonoBehaviour
{
    public Collider[] colliders;
    public GameObject efecto;
    public GameObject efecto2;
    private Animation animationHijo;
    private bool bombaMoneda;
    private bool bombaSorpresa;
    /// <summary>
    /// Set once a tap or EjecutarAnimacion has handled the object, so AutoDestruir does not remove
    /// it a second time.
    /// </summary>
    private bool objetoPulsado;
    /// <summary>
    /// True on the locally owned copy. Only that copy enables colliders, accepts taps and stops
    /// when the player dies, and the flag picks which FactoryGeneracion call removes the object.
    /// </summary>
    private bool owner;
    private ParticleSystem[] pe;
    public Renderer renderer;
    /// <summary>
    /// Becomes true when the box-opening coroutine finishes. From then on, tipo 2 counts as a bomb
    /// and a tap on tipo 3 pays a bonus coin.
    /// </summary>
    private bool sorpresaAbierta;
    public int tipo;
    /// <summary>
    /// Leftward speed in units per second. It also picks the entrance and box-opening delays and
    /// the speed of the fall clip.
    /// </summary>
    public float velocidad;

    /// <summary>
    /// Waits until the renderer is on screen, then delays by speed: 0.25 s below 1.8, 0.18 s below
    /// 2.4, 0.12 s below 3, and none from 3 up. For example, velocidad 2.0 waits 0.18 s before the
    /// default clip plays.
    /// </summary>
    private IEnumerator AnimacionSalir()
    {
        while (!renderer.isVisible)
        {
            yield return new WaitForSeconds(0.05f);
        }
        if (velocidad < 1.8f)
        {
            yield return new WaitForSeconds(0.25f);
        }
        else if (velocidad < 2.4f)
        {
            yield return new WaitForSeconds(0.18f);
        }
        else if (velocidad < 3f)
        {
            yield return new WaitForSeconds(0.12f);
        }
        animation.Play();
    }

    private IEnumerator AutoDestruir()
    {
        yield return new WaitForSeconds(1.4f);
        // Checks once per frame; yielding 0.2f resumes on the next frame like any non-wait value.
        while (transform.position.x < 6f)
        {
            yield return 0.2f;
        }
        // Skipped when a tap has already started DestroyDelay.
        if (!objetoPulsado)
        {
            StartCoroutine(DestroyDelay(0.01f, gameObject.name));
        }
    }

    /// <summary>
    /// Same test as IsBomba: true for tipo 0, or for tipo 2 once its box has opened.
    /// </summary>
    public bool AsesinaObjeto()
    {
        if ((tipo == 0) || ((tipo == 2) && sorpresaAbierta))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the renderer at once. After time seconds it stops the child animation, clears and
    /// hides both effects, and returns the animations to their idle clips before passing the
    /// object's name on.
    /// </summary>
    private IEnumerator DestroyDelay(float time, string nameObjeto)
    {
        renderer.enabled = false;
        yield return new WaitForSeconds(time);
        if (animationHijo != null)
        {
            animationHijo.Stop();
        }
        PararEfecto(1);
        efecto.SetActive(false);
        if (efecto2 != null)
        {
            PararEfecto(2);
            efecto2.SetActive(false);
        }
        if (animationHijo != null)
        {
            animationHijo.Play((tipo == 2) ? "anim_factory_cajabomba_idle" : "anim_factory_cajamoneda_idle");
        }
        animation.Play("anim_factory_objetos_idle");
        // Owner and remote copies use different FactoryGeneracion calls; only the remote call also
        // gets the GameObject.
        if (owner)
        {
            FactoryGeneracion.instance.DestroyObjeto(nameObjeto);
        }
        else
        {
            FactoryGeneracion.instance.DerstroyObjetoNoComunicar(nameObjeto, gameObject);
        }
    }

    /// <summary>
    /// Box opening for tipo 2 and 3. After 0.1 s and on-screen visibility, it waits 1.4, 1, 0.75 or
    /// 0.5 s as velocidad passes 1.8, 2.4 and 3, so faster obstacles open sooner.
    /// </summary>
    private IEnumerator EjecutarAnimacionAbrirCaja()
    {
        yield return new WaitForSeconds(0.1f);
        while (!renderer.isVisible)
        {
            yield return new WaitForSeconds(0.05f);
        }
        if (velocidad < 1.8f)
        {
            yield return new WaitForSeconds(1.4f);
        }
        else if (velocidad < 2.4f)
        {
            yield return new WaitForSeconds(1f);
        }
        else if (velocidad < 3f)
        {
            yield return new WaitForSeconds(0.75f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
        AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[7]);
        animationHijo.Play();
        // Set last, so a tap during the waits still treats the box as closed.
        sorpresaAbierta = true;
    }

    /// <summary>
    /// On a bomb, only the owner acts: it shows efecto2 for an opened tipo 2 and efecto otherwise,
    /// then removes the object after 0.5 s. Any other object plays the fall clip at speed 1 +
    /// velocidad/20, which gives 1.1 at velocidad 2.
    /// </summary>
    public void EjecutarAnimacion()
    {
        if ((tipo == 0) || ((tipo == 2) && sorpresaAbierta))
        {
            if (!owner)
            {
                return;
            }
            objetoPulsado = true;
            if ((tipo == 2) && sorpresaAbierta)
            {
                efecto2.SetActive(true);
            }
            else
            {
                efecto.SetActive(true);
            }
            AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[2]);
            StartCoroutine(DestroyDelay(0.5f, gameObject.name));
        }
        else
        {
            animation.Play("anim_factory_objetos_caer");
            animation["anim_factory_objetos_caer"].speed = 1f + (velocidad / 20f);
            AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[0]);
        }
    }

    public void Iniciar(bool own, float vel, int tip)
    {
        // Resets every per-run flag and turns the renderer back on, so an object hidden by
        // DestroyDelay can start again.
        tipo = tip;
        velocidad = vel;
        owner = own;
        objetoPulsado = false;
        sorpresaAbierta = false;
        renderer.enabled = true;
        // Only the owner's copy turns colliders on; OnPress ignores remote copies in any case.
        if (owner)
        {
            foreach (Collider colliderHijo in colliders)
            {
                colliderHijo.enabled = true;
            }
            collider.enabled = true;
        }
        StartCoroutine(Movimiento());
        StartCoroutine(AutoDestruir());
        StartCoroutine(AnimacionSalir());
        if ((tipo == 2) || (tipo == 3))
        {
            bombaSorpresa = true;
            // Expects the box's Animation on the first child of the first child.
            animationHijo = transform.GetChild(0).GetChild(0).gameObject.GetComponent<Animation>();
            animationHijo.Play((tipo == 2) ? "anim_factory_cajabomba_idle" : "anim_factory_cajamoneda_idle");
            StartCoroutine(EjecutarAnimacionAbrirCaja());
        }
        animation.Play("anim_factory_objetos_idle");
    }

    public bool IsBomba()
    {
        return ((tipo == 0) || ((tipo == 2) && sorpresaAbierta));
    }

    /// <summary>
    /// Moves left by velocidad times smoothDeltaTime each frame, which is 2 units per second at
    /// velocidad 2, and freezes while the game is paused. After each frame, the owner's copy stops
    /// and drops its collider once the player is dead; remote copies keep moving.
    /// </summary>
    private IEnumerator Movimiento()
    {
        while (true)
        {
            while (FactoryManager.instance.pausar)
            {
                yield return 0;
            }
            transform.Translate((Vector3.right * -velocidad) * Time.smoothDeltaTime);
            yield return 0;
            if (owner && FactoryManager.instance.muerto)
            {
                collider.enabled = false;
                break;
            }
        }
    }

    private void OnPress()
    {
        // Ignored on remote copies and after death. Until the factory tutorial is done, a tap counts
        // only while paused and only on tipo 0.
        if ((!owner || FactoryManager.instance.muerto) ||
            (((!GameConfig.GetTutorialHecho((int)Game.Factory) && !FactoryManager.instance.pausar) ||
              (!GameConfig.GetTutorialHecho((int)Game.Factory) && (tipo != 0)))))
        {
            return;
        }
        // objetoPulsado turns later taps into no-ops and keeps AutoDestruir from removing the
        // object too.
        if (!objetoPulsado)
        {
            collider.enabled = false;
            objetoPulsado = true;
            if ((tipo == 0) || ((tipo == 2) && sorpresaAbierta)) {
                if ((tipo == 2) && sorpresaAbierta) {
                    efecto2.SetActive(true);
                } else {
                    efecto.SetActive(true);
                }
                AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[2]);
                StartCoroutine(DestroyDelay(0.5f, gameObject.name));
            }
            else
            {   
                // An opened tipo 3 pays a bonus coin instead of killing the player.
                if ((tipo == 3) && sorpresaAbierta) {
                    AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[5]);
                    FactoryManager.instance.bonusExtraMoneda++;

                    efecto2.SetActive(true);
                    StartCoroutine(DestroyDelay(0.5f, gameObject.name));
                    Debug.Log("WEOLA " + tipo);
                    return;
                } else {
                    efecto.SetActive(true);
                }
                // Reached for any tipo other than 0, 2 and 3, and for a closed tipo 2 or 3. The
                // local player at jugadores[numJugadorRoom - 1] dies; player 2, for example, is
                // index 1.
                AudioManager.instance.PlayOneShot(FactoryManager.instance.efectos[1]);
                FactoryManager.instance.jugadores[NetworkManager.numJugadorRoom - 1].GetComponent<PlayerFactory>().MorirPorError();
            }
        }
    }

    /// <summary>
    /// num 1 clears and stops the particle systems under efecto; any other value does the same for
    /// efecto2.
    /// </summary>
    private void PararEfecto(int num)
    {
        if (num == 1)
        {
            pe = efecto.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < pe.Length; i++)
            {
                pe[i].Clear();
                pe[i].Stop();
            }
        }
        else
        {
            pe = efecto2.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < pe.Length; i++)
            {
                pe[i].Clear();
                pe[i].Stop();
            }
        }
    }
}
