/*
 * Runs the first kitchen round. Iniciar pauses KitchenManager, plays the welcome timeline, then
 * sets test mode and forces the player ready. It also schedules a "touch the plate" hint for 7.5 s
 * later. Update starts the closing "alone" message once, on the first frame the manager is no
 * longer paused.
 */
using UnityEngine;
using System.Collections;


public class TutorialKitchen : MonoBehaviour {
    
   
    public UISprite bocadillo; 
    public UISprite presentador;  

    public UILabel mensajeBienvenida1;
    public UILabel mensajeBienvenida2;
    public UILabel mensajeBienvenida3;

    public UILabel tutoHecho;

    public UILabel consejo;

   
    
    private float tiempoInicioPausa;
    private bool mostrado;
    private int indice = -1;

    void Start ()
    {
        StartCoroutine(Iniciar());
    }

    private IEnumerator Iniciar() 
    {
        
        
        if(GameConfig.GetTutorialHecho(TF.KITCHEN))
        {
            enabled = false;
            yield break;
        }
        // Start runs Iniciar up to its first yield, so pausar is already true before the first
        // Update and the closing message cannot fire during the intro.
        KitchenManager.instance.pausar = true;
        presentador.gameObject.SetActive(true);
        bocadillo.gameObject.SetActive(true);
        mensajeBienvenida1.gameObject.SetActive(true);
        mensajeBienvenida2.gameObject.SetActive(true);
        yield return new WaitForSeconds(4f);
        mensajeBienvenida1.gameObject.SetActive(false);
        mensajeBienvenida2.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        mensajeBienvenida3.gameObject.SetActive(true);
        yield return new WaitForSeconds(3f);
        bocadillo.gameObject.SetActive(false);
        presentador.gameObject.SetActive(false);
        mensajeBienvenida3.gameObject.SetActive(false);
        KitchenManager.instance.testMode = true;
        GanarGui.testMode = true;

        StartCoroutine(KitchenManager.instance.ForzarReady(NetworkManager.numJugadorRoom));
        // 7.5 s matches the length of the welcome timeline: 4 s, plus 0.5 s, plus 3 s.
        StartCoroutine(MostrarConsejoRetardo(7.5f));
       
    }
	
	void Update () 
    {
        // mostrado makes this a one-shot; if the tutorial was already done, the component is
        // disabled and this never runs.
        if(!mostrado && !KitchenManager.instance.pausar)
        {
            StartCoroutine(AhoraTuSolo());
            mostrado = true;
        }
    }
    

    public IEnumerator MostrarConsejoRetardo(float ti)
    {
        consejo.gameObject.SetActive(false);
        yield return new WaitForSeconds(ti);
        consejo.gameObject.SetActive(true);
        consejo.text = Language.Get("TOUCH_PLATO");
    }
    
    private IEnumerator AhoraTuSolo()
    {
        // The done flag is written before the message plays, so leaving mid-message still counts
        // the tutorial as seen.
        GameConfig.SetTutorialHecho(TF.KITCHEN, "1");
        consejo.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.2f);
        tutoHecho.gameObject.SetActive(true);
        tutoHecho.text = Language.Get("TUTO_ALONE");
        AudioManager.instance.PlayOneShot(KitchenManager.instance.efectosLocuciones[0]);
        yield return new WaitForSeconds(3f);
        tutoHecho.gameObject.SetActive(false);
        enabled = false;
    }
}
