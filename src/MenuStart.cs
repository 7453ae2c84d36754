/*
 * Drives the start screen. Ini shows the logo scene and animates a "Loading" label. Ini2 swaps in
 * a welcome message and opens the main menu after a delay, while DirectMenuPrincipal and the play
 * button open it at once. The dot animation runs until pararTextoLoading is set.
 */
using UnityEngine;
using System.Collections;

public class MenuStart : MonoBehaviour
{
    public Renderer photo;
    public UILabel textLoading;
    public TweenPosition posicionTween;
    public TweenAlpha alphaTextLoadingTween;

    public GameObject barraPrincipal;
    public GameObject menuPrincipal;
    public MenuPrincipal menuPrincipalScript;

    public string textoLoading;
    public bool pararTextoLoading;

    public GameObject logoSocial;
    public GameObject logoBeta;
    public AudioClip sonidoBeta;
    public GameObject cielo;
    public GameObject baseLogo;
    public GameObject estela;

    public bool ventanaVisible = true;

    public int[] posicionX = new int[2];
	

	#region METHODS
    public void Ini()
    {
        posicionX[0] = 0;
        posicionX[1] = -1140;

        logoSocial.SetActive(true);
        cielo.SetActive(true);
        baseLogo.SetActive(true);
        estela.SetActive(true);
        textLoading.gameObject.SetActive(true);

        textoLoading = Language.Get("Loading");
        textLoading.text = textoLoading;
        StartCoroutine(TextoLoading());
    }

    public void Ini2()
    {
        // The welcome text replaces the label, and the main menu opens 2.5 seconds later.
        SetTextLoading(Language.Get("Welcome") + " " + GameConfig.GetPriorityNick() + "!!!");
        StartCoroutine(LoadMenuPrincipal(2.5f));
    }
	
	public void SonidoBeta(){
	}
	
	public void DirectMenuPrincipal(){
		StartCoroutine(LoadMenuPrincipal(0));
	}
	
	public void BotonPlayPulsado(GameObject pre)
    {
        // When ventanaVisible is false the press is ignored; unlike LoadMenuPrincipal, this path
        // does not activate barraPrincipal.
        if (ventanaVisible)
        {
		    alphaTextLoadingTween.enabled = true;
		    menuPrincipal.SetActive(true);
		    menuPrincipalScript.Ini();
        }
    }

    private IEnumerator LoadMenuPrincipal(float time)
    {
		yield return new WaitForSeconds(time);
	    alphaTextLoadingTween.enabled = true;
	    menuPrincipal.SetActive(true);
	    menuPrincipalScript.Ini();
        barraPrincipal.SetActive(true);
    }

    private IEnumerator TextoLoading()
    {
        // Cycles through one, two and three dots every 0.3 seconds. The flag is checked after
        // every wait, so the animation stops within 0.3 seconds of pararTextoLoading being set and
        // leaves the last text on screen.
        while (!pararTextoLoading)
        {
            yield return new WaitForSeconds(0.3f);
            if (pararTextoLoading)
                break;
            textLoading.text = textoLoading + ".";
            yield return new WaitForSeconds(0.3f);
            if (pararTextoLoading)
                break;
            textLoading.text = textoLoading + "..";
            yield return new WaitForSeconds(0.3f);
            if (pararTextoLoading)
                break;
            textLoading.text = textoLoading + "...";
        }
    }

    public void SetTextLoading(string str)
    {
        textLoading.text = str;
    }
	#endregion
}
