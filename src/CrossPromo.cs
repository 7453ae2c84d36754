/*
 * Shows a cross-promotion banner and, on some launches, a popup whose download button opens a link
 * fetched from a server. Awake counts launches in PlayerPrefs once per process, and Start launches
 * the Url coroutine. Url runs its requests one after another: banner image, link text, popup
 * threshold, then the popup images. The link, session count and shown flag are static, so every
 * instance shares them for the life of the process. OnPulsadoDownload and OnPulsadoCancel both
 * hide the popup; only the download handler reports and opens the link.
 */
using UnityEngine;
using System.Collections;

public class CrossPromo : MonoBehaviour 
{
    /// <summary>
    /// Receives the link as an analytics event when the download button is pressed; it is
    /// dereferenced there, so it must be assigned in the scene.
    /// </summary>
    public FlurryManagerCombo flurry;

    /// <summary>
    /// Launch count read before this launch's increment; it is 0 on the first launch, since
    /// PlayerPrefs.GetInt returns 0 for a missing key.
    /// </summary>
    static int numSesion;
    /// <summary>
    /// Static guard so Awake touches PlayerPrefs only once per process, even when a scene holding
    /// this component loads again.
    /// </summary>
    static bool started;
    /// <summary>
    /// Set once the popup starts, so any later run of Url in this process skips it.
    /// </summary>
    static bool mostradoPopup;

    /// <summary>
    /// Text returned by the link request; it stays null when that request fails, and a null link
    /// blocks the popup.
    /// </summary>
    static string urlCrossPromo;

    public UITexture crossPromoIMG;
    static Vector3 scaleBackup;
    /// <summary>
    /// Target size for the banner pulse: 1.1 times the scale saved in scaleBackup.
    /// </summary>
    static Vector3 scaleObjetivo;

    public UITexture fondoPopupIMG;
    public UITexture botonPopupIMG;
    public UITexture botonCancelPopupIMG;
    public GameObject blackFondo;

    static string tagJuego = "kingofparty";

    /// <summary>
    /// Start replaces this with ANDROID before Url reads it, so the query always sends ANDROID.
    /// </summary>
    static string market = "IOS";

    void Awake() {
        if (CrossPromo.started)
            return;
        // Example: a stored value of 3 gives numSesion 3 and saves 4, so the next process reads 4.
        CrossPromo.numSesion = PlayerPrefs.GetInt("numSesion");
        CrossPromo.started = true;
        PlayerPrefs.SetInt("numSesion", CrossPromo.numSesion + 1);
    }

    void Start() 
    {
        market = "ANDROID";
        StartCoroutine(Url());
    }

	IEnumerator Url() 
	{		
        yield return new WaitForSeconds(0.5f);

        WWW wwwIMG = new WWW("http://crosspromo.example/crosspromo.png");
        yield return wwwIMG;
        // A 4x4 placeholder; LoadImageIntoTexture resizes it to the downloaded image, and if the
        // image download failed the banner still shows this placeholder when the link request
        // succeeds.
        Texture2D myTextura = new Texture2D(4, 4, TextureFormat.DXT1, false);
        if (string.IsNullOrEmpty(wwwIMG.error))
        {
            wwwIMG.LoadImageIntoTexture(myTextura);
        }

        WWW wwwData = new WWW("https://crosspromo.example/cross.php?market=" + market);
        yield return wwwData;
        // The banner appears only when the link request succeeds, whether or not its image loaded.
        if (string.IsNullOrEmpty(wwwData.error))
        {
            urlCrossPromo = wwwData.text;
            crossPromoIMG.gameObject.SetActive(true);
            crossPromoIMG.material.mainTexture = myTextura;
            scaleBackup = crossPromoIMG.gameObject.transform.localScale;
            scaleObjetivo = scaleBackup*1.1f;
            // PingPong with time 0.5 grows the banner to 1.1x over half a second, shrinks it back,
            // and repeats.
            iTween.ScaleTo(crossPromoIMG.gameObject, iTween.Hash("scale", scaleObjetivo, "time", 0.5f, "easetype", "linear", "looptype", "PingPong"));
            // Forces alpha to 1 and then tweens to that same color, so the banner stays fully
            // opaque.
            crossPromoIMG.color = new Color(crossPromoIMG.color.r, crossPromoIMG.color.g, crossPromoIMG.color.b, 1);
            iTween.ColorTo(crossPromoIMG.gameObject,new Color(crossPromoIMG.color.r, crossPromoIMG.color.g,crossPromoIMG.color.b, 1), 0.5f);
        }

        WWW popupData = new WWW("http://crosspromo.example/crosspopup.php?game=" + tagJuego);
        yield return popupData;
        // No popup on a failed request, without a link to download from, if one was already shown
        // this run, or before the session count reaches the number the server returned;
        // non-numeric text makes int.Parse throw.
        if (!string.IsNullOrEmpty(popupData.error) || string.IsNullOrEmpty(urlCrossPromo) || mostradoPopup || numSesion < int.Parse(popupData.text))
            yield break;

        // Set before the image downloads, so the popup counts as shown even if those downloads
        // fail.
        mostradoPopup = true;

        WWW fondoPopupWW = new WWW("http://crosspromo.example/crosspromo_popupfondo.png");
        yield return fondoPopupWW;
        // Each popup image falls back to its 4x4 placeholder when its download fails; the popup
        // still opens.
        Texture2D fondoPopup = new Texture2D(4, 4, TextureFormat.DXT1, false);
        if (string.IsNullOrEmpty(fondoPopupWW.error))
        {
            fondoPopupWW.LoadImageIntoTexture(fondoPopup);
        }

        WWW botonXPopupWW = new WWW("http://crosspromo.example/crosspromo_popupcancel.png");
        yield return botonXPopupWW;
        Texture2D botonXPopup = new Texture2D(4, 4, TextureFormat.DXT1, false);
        if (string.IsNullOrEmpty(botonXPopupWW.error))
        {
            botonXPopupWW.LoadImageIntoTexture(botonXPopup);
        }

        WWW botonDownloadPopupWW = new WWW("http://crosspromo.example/crosspromo_popupdownload.png");
        yield return botonDownloadPopupWW;
        Texture2D botonDownloadPopup = new Texture2D(4, 4, TextureFormat.DXT1, false);
        if (string.IsNullOrEmpty(botonDownloadPopupWW.error))
        {
            botonDownloadPopupWW.LoadImageIntoTexture(botonDownloadPopup);
        }

        // All four popup objects appear together, only after the three image requests have
        // finished.
        fondoPopupIMG.gameObject.SetActive(true);
        botonPopupIMG.gameObject.SetActive(true);
        botonCancelPopupIMG.gameObject.SetActive(true);
        blackFondo.SetActive(true);
        fondoPopupIMG.material.mainTexture = fondoPopup;
        botonPopupIMG.material.mainTexture = botonDownloadPopup;
        botonCancelPopupIMG.material.mainTexture = botonXPopup;

        // Enlarges the button to 1.1 times its scale.
        Vector3 scaleUp = botonPopupIMG.gameObject.transform.localScale * 1.1f;
        // Loops back and forth in half-second legs for as long as the button exists.
        iTween.ScaleTo(botonPopupIMG.gameObject, iTween.Hash("scale", scaleUp, "time", 0.5f, "easetype", "linear", "looptype", "PingPong"));
        // Each popup image gets the same alpha-1 step as the banner.
        fondoPopupIMG.color = new Color(fondoPopupIMG.color.r, fondoPopupIMG.color.g, fondoPopupIMG.color.b, 1);
        iTween.ColorTo(fondoPopupIMG.gameObject, new Color(fondoPopupIMG.color.r, fondoPopupIMG.color.g, fondoPopupIMG.color.b, 1), 0.5f);
        botonCancelPopupIMG.color = new Color(botonCancelPopupIMG.color.r, botonCancelPopupIMG.color.g, botonCancelPopupIMG.color.b, 1);
        iTween.ColorTo(botonCancelPopupIMG.gameObject, new Color(botonCancelPopupIMG.color.r, botonCancelPopupIMG.color.g, botonCancelPopupIMG.color.b, 1), 0.5f);
        botonPopupIMG.color = new Color(botonPopupIMG.color.r, botonPopupIMG.color.g, botonPopupIMG.color.b, 1);
        iTween.ColorTo(botonPopupIMG.gameObject, new Color(botonPopupIMG.color.r, botonPopupIMG.color.g, botonPopupIMG.color.b, 1), 0.5f);
    }

    public void OnPulsadoDownload()
    {
        fondoPopupIMG.gameObject.SetActive(false);
        botonPopupIMG.gameObject.SetActive(false);
        botonCancelPopupIMG.gameObject.SetActive(false);
        blackFondo.gameObject.SetActive(false);
        // Opens whatever text the link request returned; the popup shows only once there is one.
        flurry.LanzarEventoCrossPromo(urlCrossPromo);
        Application.OpenURL(urlCrossPromo);
    }

    /// <summary>
    /// Hides the popup without reporting or opening the link; mostradoPopup stays true, so the
    /// popup does not return in this process.
    /// </summary>
    public void OnPulsadoCancel()
    {
        fondoPopupIMG.gameObject.SetActive(false);
        botonPopupIMG.gameObject.SetActive(false);
        botonCancelPopupIMG.gameObject.SetActive(false);
        blackFondo.gameObject.SetActive(false);
    }
}
