/*
 * A plate button in the kitchen game. Ini gives it a fruit. A tap compares that fruit with the
 * next one KitchenManager expects and then either moves the order on with a short success flash,
 * or, once the tutorial is done, shows an error flash and reports a death. Taps do nothing after
 * the match ends or after the local player dies.
 */
using UnityEngine;
using System.Collections;

public class BotonPlatoKitchen : MonoBehaviour
{
    
	public GameObject efectoBotonesOk;
	public GameObject efectoBotonesWrong;
    
	public int fruta;

    public bool mostrado;
    public bool pulsado;

	public void Awake() {
	}

	public void Ini(int fru) {
		fruta = fru;
		efectoBotonesOk.SetActive(false);
	}

    void OnClick()
    {
        if (KitchenManager.instance.finalizada || KitchenManager.instance.muerto) return;
        pulsado = true;
        if (KitchenManager.instance.botonesSecuencia[KitchenManager.instance.indiceSecuenciaSecuencia] == fruta)
        {
            // AddFrutaPulsada can deal this same plate again through Ini, and Ini hides the
            // success effect, so the effect must start after that call or it would be switched off
            // at once.
            KitchenManager.instance.AddFrutaPulsada(fruta);
            StartCoroutine(ActivarEfectoOk());
        }
        else
        {
			// While the tutorial is not done, a wrong plate is ignored and does not kill.
			if(GameConfig.GetTutorialHecho(TF.KITCHEN)) {
				StartCoroutine(ActivarEfectoWrong());
				KitchenManager.instance.AddFailFruta();
			}
        }
    }

	IEnumerator ActivarEfectoOk() {
		efectoBotonesOk.SetActive(true);
		yield return new WaitForSeconds(0.4f);
		efectoBotonesOk.SetActive(false);
	}

	IEnumerator ActivarEfectoWrong() {
		efectoBotonesWrong.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		efectoBotonesWrong.SetActive(false);
	}
}
