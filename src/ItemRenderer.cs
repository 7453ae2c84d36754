/*
 * Controls the renderer of one shop item model. It shows or hides the model, plays a short
 * grow-and-shrink pulse, and swaps the outline color on selection and deselection. On the first
 * selection the model is reparented under the supplied object and stays there. Deselection then
 * resets that object's TweenRotation range.
 */
using UnityEngine;
using System.Collections;

public class ItemRenderer : MonoBehaviour 
{
    public UISprite fondoEstelado;
    public Renderer objeto;
    /// <summary>
    /// Guards ActivarAnimacion so a second call during the 0.3-second pulse is ignored.
    /// </summary>
    bool animandose = false;

    public Color32 seleccionado;
    public Color32 normal;
    public Color32 equipado;

    GameObject padreRotacional;

	public void Mostrar()
    {
        objeto.enabled = true;
    }

    public void Ocultar()
    {
        objeto.enabled = false;
    }

    public void ActivarAnimacion()
    {
        if (animandose)
            return;

        animandose = true;
        StartCoroutine(AnimacionGrandePeque());
    }

    IEnumerator AnimacionGrandePeque()
    {
        // Reuses TweenScale components already on the model; when it has none, a two-slot array is
        // made and each step adds its own component.
        TweenScale[] tween = objeto.gameObject.GetComponents<TweenScale>();
        if (tween == null)
        {
            tween = new TweenScale[2];
        }
        else if (tween.Length == 0)
        {
            tween = new TweenScale[2];
        }

        if (tween[0] == null)
        {
            tween[0] = objeto.gameObject.AddComponent<TweenScale>();
        }

        Vector3 from = objeto.gameObject.transform.localScale;
        // The pulse grows to 1.4x over 0.15 s, then shrinks back to the starting scale over
        // another 0.15 s.
        Vector3 to = objeto.gameObject.transform.localScale * 1.4f;

        tween[0].Reset();
        tween[0].from = from;
        tween[0].to = to;
        tween[0].duration = 0.15f;
        tween[0].Play(true);
        yield return new WaitForSeconds(0.15f);

        if (tween[1] == null)
        {
            tween[1] = objeto.gameObject.AddComponent<TweenScale>();
        }

        tween[1].Reset();
        tween[1].from = to;
        tween[1].to = from;
        tween[1].duration = 0.15f;
        tween[1].Play(true);
        yield return new WaitForSeconds(0.15f);
        animandose = false;
    }

    public void OutlineSelected(GameObject padre)
    {
        objeto.material.SetColor("_OutlineColor", seleccionado);
        // Reparenting happens only on the first selection; later calls only change the outline
        // color.
        if (padreRotacional == null)
        {
            padreRotacional = padre;
            objeto.gameObject.transform.parent = padreRotacional.transform;
            objeto.gameObject.transform.eulerAngles = new Vector3(objeto.gameObject.transform.eulerAngles.x, 0, objeto.gameObject.transform.eulerAngles.z);
            // Negates the model's local position after reparenting, which mirrors it around the
            // new parent's origin.
            objeto.gameObject.transform.localPosition = Vector3.zero - objeto.gameObject.transform.localPosition;
        }
    }

    public void OutlineDeselected()
    {
        objeto.material.SetColor("_OutlineColor", normal);
        // Sets the parent's rotation tween to swing between +1.5 and -1.5 on the z axis.
        padreRotacional.GetComponent<TweenRotation>().from = new Vector3(0, 0, 1.5f);
        padreRotacional.GetComponent<TweenRotation>().to = new Vector3(0, 0, -1.5f);
    }
}
