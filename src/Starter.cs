/*
 * Boots the app in order: caps the frame rate, initialises XMLManager and GameConfig before
 * SocialApi reads them in ConnectGameCenter, prepares MenuStart, then finishes the menu in
 * DatosCargados once loading allows.
 */
using System.Collections;
using UnityEngine;

public class Starter : MonoBehaviour
{
    public UILabel label;

    private SocialApi socialApi;
    private MenuStart menuStart;

    private bool iniciarMenu = false;

    void Start()
    {
        Application.targetFrameRate = 60;
        XMLManager.Ini();
        GameConfig.Ini();
        socialApi = GetComponent<SocialApi>();
        socialApi.ConnectGameCenter();
        menuStart = GetComponent<MenuStart>();
        menuStart.Ini();
        StartCoroutine(DatosCargados());
    }

    IEnumerator DatosCargados()
    {
       // Waits only on a first-run save, looping each frame until the player is authenticated and
       // WebServices is no longer loading; otherwise it continues at once.
       while ((!SocialApi.GetAutenticado() || WebServices.GetCargando()) && XMLManager.GetXMLCreadoPrimeraVez())
        {
            yield return null;
        }
        
        // Stops the loading dots so they do not overwrite the welcome text, as Inicializacion does.
        menuStart.pararTextoLoading = true;
        menuStart.Ini2();
        if (!XMLManager.GetXMLCreadoPrimeraVez() && !GameConfig.IsInvitado())
        {
            StartCoroutine(WebServices.ImageFacebookFriends(GameConfig.GetValue((int)Tag.GameConfigType.GAME_IDUSUARIO)));
        }
    }
}
