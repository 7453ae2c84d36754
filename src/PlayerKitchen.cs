/*
 * Runs one player's avatar in the kitchen minigame through KitchenManager.instance, with the same
 * deferred setup, shadow, death, win and crown handling as the other minigame players, and
 * "anim_kitchen_" clip names. PostAwake also turns on the boy or girl hand object that matches the
 * gender tag and keeps it as refManoKitchen. AddFrutaCaldero looks up a fruit by player number and
 * fruit index and shows it in that hand for 0.3 seconds through MovimientoFruta, while the grab
 * clip plays. It then turns on the drop effect, which AnimaciionCaerFruta turns off again half a
 * second later. At the end it clears idleAnimation so Update cross-fades back to idle. Per-player
 * effects, colors and crowns are all indexed through conversorPosiciones[numJugador - 1].
 */
using UnityEngine;
using System.Collections;

public class PlayerKitchen : MonoBehaviour {
	
	public GameObject efectoParticulas;
	public Color32[] 	colores;
	private Vector3[]	posicionesRefObject;
	public Mesh[] 		marcadores;
	public GameObject refObject;
	public GameObject sombra;
	public GameObject prefabSombra;
	/// <summary>
	/// Assigned in PostAwake to whichever of the two hand objects below matches the gender tag;
	/// MovimientoFruta parents fruit to it.
	/// </summary>
	public GameObject refManoKitchen;
	public GameObject refManoKitchenChico;
	public GameObject refManoKitchenChica;
	public Texture imageSombra;
	public Texture imageCircPj;

	public bool 	owner				= false;
	public int 		numJugador			= 1;
	private int 	indiceGesto				= 0;
	/// <summary>
	/// Set once by Morir; after that, Morir and Ganar do nothing.
	/// </summary>
	private bool	muerteInterna		= false;
	public Animation animationTarget;
	/// <summary>
	/// Cleared by AddFrutaCaldero so the next Update plays the idle clip again.
	/// </summary>
	private bool idleAnimation = false;
	private bool coronaAsignada = false;
	/// <summary>
	/// Written by AddFrutaCaldero and read by MovimientoFruta; a newer call replaces it.
	/// </summary>
	private GameObject ultimaFruta;

	public int movimientoElegido = -1;
	private string tagAnimacionesGenero = "chico";

	void Awake()
	{
		StartCoroutine(PostAwake());
	}

	IEnumerator PostAwake()
	{
		yield return null;
		posicionesRefObject = new Vector3[2];
		posicionesRefObject[0] = refObject.transform.localPosition;
		posicionesRefObject[1] = new Vector3(0, 2.7f, 0.3f);
		
		sombra = Instantiate(prefabSombra) as GameObject;
		Destroy(sombra.transform.GetChild(0).gameObject);
		Destroy(refObject);
		// Placed once at the player's x and z just above the floor; the shadow is not parented, so
		// it stays there.
		sombra.transform.position = new Vector3(transform.position.x, 0.01f, transform.position.z);
		
		if(!owner)
		{
			sombra.renderer.material.mainTexture = imageSombra;
			sombra.transform.localScale = sombra.transform.localScale * 1.8f;
			sombra.renderer.material.SetColor("_Color", colores[4]);
		}
		else
		{
			sombra.renderer.material.mainTexture = imageCircPj;
			// For numJugador 2 this reads conversorPosiciones[1] and uses that value as the
			// colores index.
			sombra.renderer.material.SetColor("_Color", colores[KitchenManager.instance.conversorPosiciones[numJugador - 1]]);
		}

		Debug.Log(" PostAwake " + tagAnimacionesGenero);
		// Any tag other than "chico" selects the girl's hand.
		if(tagAnimacionesGenero == "chico")
		{
			refManoKitchenChico.SetActive(true);
			refManoKitchen = refManoKitchenChico;
		}
		else
		{
			refManoKitchenChica.SetActive(true);
			refManoKitchen = refManoKitchenChica;
		}
		
		animationTarget.CrossFade("anim_kitchen_"+tagAnimacionesGenero+"_idle");
	}
	
	IEnumerator SetColor()
	{
		yield return 0;
		Debug.Log("NUM JUGADOR " + numJugador);

		refObject.GetComponent<MeshFilter>().mesh = marcadores[KitchenManager.instance.conversorPosiciones[numJugador-1]];
		refObject.transform.localPosition = posicionesRefObject[1];
	}
	
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		if(!KitchenManager.instance.iniciado || KitchenManager.instance.finalizada)
			return;

		if(KitchenManager.instance.iniciado && !idleAnimation)
		{
			idleAnimation = true;
			animationTarget.CrossFade("anim_kitchen_"+tagAnimacionesGenero+"_idle");
		}
	}

	/// <summary>
	/// Coroutine: it only runs through StartCoroutine, and it does nothing before the manager
	/// starts or after it ends.
	/// </summary>
	public IEnumerator AddFrutaCaldero(int fruta) {
				if(!KitchenManager.instance.iniciado || KitchenManager.instance.finalizada)
						yield break;

		if(owner)
			AudioManager.instance.PlayOneShot (KitchenManager.instance.efectos [2]);


		// The drop effect is switched off first so it can be switched back on after the grab.
		KitchenManager.instance.efectoDejarCaerComida [KitchenManager.instance.conversorPosiciones[numJugador - 1]].SetActive (false);

		// Picks the fruit array by the raw player number, not by the position table; a number
		// outside 1 to 4 leaves ultimaFruta at its previous value.
		switch(numJugador){
		case 1:
			ultimaFruta = KitchenManager.instance.frutasPlayer1[fruta];
			break;
		case 2:
			ultimaFruta = KitchenManager.instance.frutasPlayer2[fruta];
			break;
		case 3:
			ultimaFruta = KitchenManager.instance.frutasPlayer3[fruta];
			break;
		case 4:
			ultimaFruta = KitchenManager.instance.frutasPlayer4[fruta];
			break;
		}
			
		// Null until a fruit has been found, so the first call with no match shows nothing in the
		// hand.
		if(ultimaFruta != null)
				StartCoroutine (MovimientoFruta ());

		animationTarget.CrossFade("anim_kitchen_"+tagAnimacionesGenero+"_coger");
		// Speed is set on the grab clip's state after the cross-fade, making it play at 1.2 times
		// normal speed.
		animationTarget["anim_kitchen_" + tagAnimacionesGenero + "_coger"].speed = 1.2f;
		yield return new WaitForSeconds (0.5f);

		KitchenManager.instance.efectoDejarCaerComida [KitchenManager.instance.conversorPosiciones[numJugador - 1]].SetActive (true);
		// The effect turned on above stays visible for 0.5 seconds before this coroutine hides it.
		StartCoroutine (AnimaciionCaerFruta ());

		idleAnimation = false;
	}

	IEnumerator AnimaciionCaerFruta()
	{
		yield return new WaitForSeconds (0.5f);
		KitchenManager.instance.efectoDejarCaerComida [KitchenManager.instance.conversorPosiciones[numJugador - 1]].SetActive (false);
	}

	public IEnumerator MovimientoFruta()
	{
		// Kept in a local so that, after the wait, the fruit this run showed is hidden even if a
		// later call has replaced ultimaFruta.
		GameObject fruta = ultimaFruta;
		ultimaFruta.SetActive (true);
		ultimaFruta.transform.parent = refManoKitchen.transform;
		// A zero local position puts the fruit exactly on the hand, which it follows while
		// parented.
		ultimaFruta.transform.localPosition = Vector3.zero;

		// Plays for every player, unlike the owner-only sound in AddFrutaCaldero.
		AudioManager.instance.PlayOneShot (KitchenManager.instance.efectos [2]);
		yield return new WaitForSeconds (0.3f);
		
		fruta.SetActive (false);
	}



	public void Morir()
	{
		
		if(muerteInterna)
			return;

		AudioManager.instance.PlayOneShot (KitchenManager.instance.efectos[3]);

		if (coronaAsignada)
			KitchenManager.instance.coronaAsignada.SetActive(false);
		
		muerteInterna = true;

		// The death effect is chosen through the same position table as the colors.
		KitchenManager.instance.efectoMorir [KitchenManager.instance.conversorPosiciones[numJugador - 1]].SetActive (true);

		Debug.Log("MUERE " + numJugador);
		animationTarget.CrossFade("anim_kitchen_"+tagAnimacionesGenero+"_perder");
	}
	
	public void Ganar()
	{

		if(muerteInterna)
			return;

		if(animationTarget == null)
			return;
		
		animationTarget.CrossFade("anim_kitchen_"+tagAnimacionesGenero+"_ganar");
		transform.position = new Vector3(transform.position.x, 0, transform.position.z);

		if (coronaAsignada)
			KitchenManager.instance.coronaAsignada.transform.localPosition = posicionesRefObject[0];
	}
	
	public void ConfigGeneral(bool own, int numJug, bool chico)
	{
		owner = own;
		numJugador = numJug;
		tagAnimacionesGenero = PlayerConfig.GetStringChico(chico);
	}
	
	void OnCollisionEnter(Collision hit) {
		
		Debug.Log("ENTRA " + hit.gameObject.tag);
		
		// Only the player the manager has marked as the eraser target reacts to an obstacle.
		if(hit.gameObject.tag == "Obstaculos" && numJugador == KitchenManager.instance.numeroJugadorObjetivoBorrador)
		{
			AudioManager.instance.PlayOneShot(KitchenManager.instance.efectos[9]);
			animationTarget.CrossFade("anim_kitchen_"+tagAnimacionesGenero+"_perder");
			efectoParticulas.SetActive(true);
			collider.enabled = false;
			// With the collider and this component disabled, later collisions and Update calls
			// stop for this player.
			this.enabled = false;
		}
	}
	
	public void AsignarCorona()
	{
		if(refObject != null)
			refObject.SetActive(false);

		KitchenManager.instance.coronaAsignada = Instantiate(KitchenManager.instance.prefabsCorona[KitchenManager.instance.conversorPosiciones[numJugador - 1]]) as GameObject;
		KitchenManager.instance.coronaAsignada.transform.parent = gameObject.transform;
		// The crown sits 2.35 above the player.
		KitchenManager.instance.coronaAsignada.transform.localPosition = new Vector3(0,2.35f,0);
		
		coronaAsignada = true;
	}
	
	public void QuitarCorona()
	{
		if(refObject != null)
			refObject.SetActive(true);

		// Destroys the manager's current crown whether or not this player was given it.
		Destroy(KitchenManager.instance.coronaAsignada);
		
		coronaAsignada = false;
	}
	
	
}
