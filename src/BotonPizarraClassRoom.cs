/*
 * Shows and hides one numbered chalkboard button by fading its circle and number sprites through
 * TweenAlpha components. Mostrar plays tween 0 and Ocultar plays tween 1. A press is checked
 * against ClassRoomManager: values above 1 count as correct only if the button for the previous
 * value was already pressed, negative values are always wrong, and 0 and 1 are always right. Each
 * press plays a sound, flashes a half-second effect at the button's position slot, hides the
 * button and reports its value to the manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotonPizarraClassRoom : MonoBehaviour
{
    //variables parecidas a las del skater para mostrar y ocultar los botones
    public UISprite circulo;
    public UISprite numero;
    public TweenAlpha[] alphasCirculo;
    public TweenAlpha[] alphasNumero;
    public int valor;
    public int posicion;
    public bool mostrado;
    public bool pulsado;

    public void Awake()
    {
        // Every TweenAlpha on each sprite is collected here, so each sprite needs at least two of
        // them, one at index 0 and one at index 1.
        alphasCirculo = circulo.gameObject.GetComponents<TweenAlpha>();
        alphasNumero = numero.gameObject.GetComponents<TweenAlpha>();
    }

    //función que muestra y oculta los botones. Al comienzo los oculta, y luego los muestra en una posicion con un valor asociado a
    //la posición. El botón 0 tendrá el valor 0,el 1 el 1,...
    public void Mostrar(int valorAsociado, int pos)
    {
        gameObject.SetActive(true);

        valor = valorAsociado;
        posicion = pos;

        circulo.enabled = true;
        numero.enabled = true;

        // For example, value 3 gives sprite "tiza_num_3".
        if (valorAsociado == 0) //Si el número es el que hay que robar, se muestra la imagen del dinero
            numero.spriteName = "tiza_moneda";
        else
            numero.spriteName = "tiza_num_" + valorAsociado; //si no el número concreto.

        numero.MakePixelPerfect();

        // Resetting before enabling restarts each fade from its beginning when a button is shown
        // again.
        alphasCirculo[0].Reset();
        alphasNumero[0].Reset();

        alphasCirculo[0].enabled = true;
        alphasNumero[0].enabled = true;

        mostrado = true;
    }

    public void Ocultar()
    {
        // Without this guard, a second call would replay the fade-out on a button that is already
        // hidden.
        if (!mostrado) return;

        alphasCirculo[1].Reset();
        alphasNumero[1].Reset();

        alphasCirculo[1].enabled = true;
        alphasNumero[1].enabled = true;

        mostrado = false;
    }

    //función que indica la botón pulsado, habilitando un efecto dependiendo si el botón pulsado es correcto o incorrecto.
    private void OnPress()
    {
        if (!mostrado) return;
        pulsado = true;
        if (valor > 1)
        {
            // For example, pressing 3 counts as correct only when 2 was already recorded through
            // AddBotonPulsadoPizarra.
            if (!ClassRoomManager.instance.GetBotonPulsado(valor - 1))
            {
                // Until the classroom tutorial is done, a press out of order returns here. The
                // button stays shown and nothing is recorded, although pulsado is already true.
                if (!GameConfig.GetTutorialHecho(TF.CLASSROOM)) return;
                ClassRoomManager.instance.ErrorPulsado();
                StartCoroutine(ActivarEfectoWrong());
                AudioManager.instance.PlayOneShot(ClassRoomManager.instance.efectos[1]);
            }
            else
            {
                AudioManager.instance.PlayOneShot(ClassRoomManager.instance.efectos[0]);
                StartCoroutine(ActivarEfectoOk());
            }
        }
        else if (valor < 0)
        {
            ClassRoomManager.instance.ErrorPulsado();
            AudioManager.instance.PlayOneShot(ClassRoomManager.instance.efectos[1]);
            StartCoroutine(ActivarEfectoWrong());
        }
        else
        {
            AudioManager.instance.PlayOneShot(ClassRoomManager.instance.efectos[0]);
            StartCoroutine(ActivarEfectoOk());
        }

        Ocultar();
        ClassRoomManager.instance.AddBotonPulsadoPizarra(valor);
    }

    //funcion que activa el efecto de botón bueno presionado en su posición correspondiente.
    IEnumerator ActivarEfectoOk()
    {
        // posicion indexes the manager's effect arrays, so it must be smaller than their length.
        ClassRoomManager.instance.efectoBotonesOk[posicion].SetActive(true);
        yield return new WaitForSeconds(0.5f);
        ClassRoomManager.instance.efectoBotonesOk[posicion].SetActive(false);
    }

    //lo mismo para el incorrecto
    IEnumerator ActivarEfectoWrong()
    {
        ClassRoomManager.instance.efectoBotonesWrong[posicion].SetActive(true);
        yield return new WaitForSeconds(0.5f);
        ClassRoomManager.instance.efectoBotonesWrong[posicion].SetActive(false);
    }
}
