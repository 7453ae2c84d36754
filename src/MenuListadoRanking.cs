/*
 * Shows the top-100 world and national rankings as rows built from a prefab inside a grid. Post
 * waits for initialization and for the ranking menu to be visible, fills the position labels,
 * awaits WebServices.GetTopRanks, refills them, then builds the world list. Each list is built
 * once from its static string array. Later tab switches only toggle the created rows on or off, so
 * changes to the arrays after the first build are not shown.
 */
using UnityEngine;
using System.Collections;
using System;

public class MenuListadoRanking : MonoBehaviour {

	public UIGrid grid;
	public GameObject prefabItemListado;
	/// <summary>
	/// Each holds 100 entries split on underscores into a leading number, a name and a final field;
	/// null or empty slots are skipped when rows are built.
	/// </summary>
	public static string[] topInternacional = new string[100];
	public static string[] topNacional = new string[100];
	/// <summary>
	/// Row objects share the source arrays' indices, so skipped entries leave null slots that the
	/// show, hide and destroy loops pass over.
	/// </summary>
	private GameObject[] listadoCreadoTopInternacional = new GameObject[100];
	private GameObject[] listadoCreadoTopNacional = new GameObject[100];
	
	/// <summary>
	/// The first row sits at local (-495, 320) and each built row after it 55 units lower, so the
	/// third row is at y 210.
	/// </summary>
	private Vector2 posicionInicial = new Vector2 (-495, 320);
	private int bajarY = 55;
	
	private bool actualizadoListadoInternacional = false;
	private bool actualizadoListadoNacional = false;
	
	private float tiempoUltimaActua;
	private bool viendoTopInternacional = true;
	private float tiempoRefresco = 10f;

	private string[] momentaneo;
	private string[] elegido;

	public GameObject ruedaLoading;
	
	public UILabel posicionRankingGlobal;
	public UILabel posicionRankingNacional;
	
	public UISprite imagenMundo;
	public UISprite imagenNacion;

	public void Start() {
		StartCoroutine (Post ());
	}

	private IEnumerator Post() {

		while(!Inicializacion.inicializado) {
			yield return new WaitForSeconds(0.2f);
		}

		// The ranks are fetched only once the ranking menu is active.
		while(MenuPrincipal.instance == null || MenuPrincipal.instance.menuRanking.activeSelf == false) {
			yield return new WaitForSeconds(0.3f);
		}

		if(GameConfig.posicionRankingMundial != -1) {
			posicionRankingNacional.text = "#" + GameConfig.GetPais() + " " + (GameConfig.posicionRankingNacional + 1) + string.Empty;
			posicionRankingGlobal.text = "#" + Language.Get("GLOBAL") + " " + (GameConfig.posicionRankingMundial + 1) + string.Empty;
		}  else {
			posicionRankingNacional.text = "#" + GameConfig.GetPais() + " " + Language.Get("UNRANKED") + string.Empty;
			posicionRankingGlobal.text = "#" + Language.Get("GLOBAL") + " " + Language.Get("UNRANKED") + string.Empty;
		}

		yield return StartCoroutine (WebServices.GetTopRanks (GameConfig.GetIdUsuario()));

		// The labels are written before the fetch, so something shows while it runs, and again
		// after it.
		if(GameConfig.posicionRankingMundial != -1) {
			posicionRankingNacional.text = "#" + GameConfig.GetPais() + " " + (GameConfig.posicionRankingNacional + 1) + string.Empty;
			posicionRankingGlobal.text = "#" + Language.Get("GLOBAL") + " " + (GameConfig.posicionRankingMundial + 1) + string.Empty;
		}  else {
			posicionRankingNacional.text = "#" + GameConfig.GetPais() + " " + Language.Get("UNRANKED") + string.Empty;
			posicionRankingGlobal.text = "#" + Language.Get("GLOBAL") + " " + Language.Get("UNRANKED") + string.Empty;
		}

		MostrarRankingInternacional ();
		tiempoUltimaActua = Time.time;

		// The loading wheel is hidden only after the world list has been built.
		ruedaLoading.SetActive (false);
	}

	private void MostrarRankingInternacional() {
		imagenMundo.color = new Color32 (173, 255, 0, 255);
		
		viendoTopInternacional = true;
		
		int posActual = (int) posicionInicial.y;

		elegido = topInternacional;
		
		// Si ya se mostró en alguna ocasión
		if(actualizadoListadoInternacional == true) {
			for(int i = 0; i < listadoCreadoTopInternacional.Length; i++) {
				if(listadoCreadoTopInternacional[i] == null) continue;
				listadoCreadoTopInternacional[i].SetActive(true);
			}
		} else {
			int contadorNulos = 0;
			for(int i = 0; i < elegido.Length; i++) {

				// Each skipped entry is counted so the shown ranks close the gap. With slot 3
				// empty, the entry "5_ana_40" in slot 4 is shown as rank 4.
				if(elegido[i] == null || elegido[i] == string.Empty) {
					contadorNulos++;
					continue;
				}

				listadoCreadoTopInternacional[i] = (GameObject) Instantiate(prefabItemListado, Vector3.zero, prefabItemListado.transform.rotation);
				listadoCreadoTopInternacional[i].transform.parent = grid.gameObject.transform;
				listadoCreadoTopInternacional[i].transform.localScale = Vector3.one;
				listadoCreadoTopInternacional[i].transform.localPosition = new Vector3(posicionInicial.x, posActual, 0);

				momentaneo = elegido[i].Split('_');
				// Names that contain underscores are rejoined: "12_john_doe_340" splits into 4
				// parts, so part 1 becomes "john_doe" and "340" is passed as the final field.
				if(momentaneo.Length > 3) {
					for(int g = 2; g < momentaneo.Length - 1; g++) {
						momentaneo[1] = momentaneo[1] + "_" + momentaneo[g];
					}
				}

				if(momentaneo[1] == null || momentaneo[1].Trim() == string.Empty) {
					momentaneo[1] = "NONAME";
				}

				listadoCreadoTopInternacional[i].GetComponent<RankUsuarioListado>().Iniciar(string.Empty + (int.Parse(momentaneo[0]) - contadorNulos), momentaneo[1], momentaneo[momentaneo.Length - 1]);

				// posActual drops only for built rows, so skipped entries leave no vertical gap.
				posActual = posActual - bajarY;
			}
			actualizadoListadoInternacional = true;
		}
	}

	/// <summary>
	/// Follows the same steps as the world list, using topNacional, its own row array and its own
	/// built flag.
	/// </summary>
	private void MostrarRankingNacional() {
		imagenNacion.color = new Color32 (173, 255, 0, 255);
		
		viendoTopInternacional = false;
		
		int posActual = (int) posicionInicial.y;
		
		elegido = topNacional;
		
		// Si ya se mostró en alguna ocasión
		if(actualizadoListadoNacional == true) {
			for(int i = 0; i < listadoCreadoTopNacional.Length; i++) {
				if(listadoCreadoTopNacional[i] == null) continue;
				listadoCreadoTopNacional[i].SetActive(true);
			}
		} else {

			int contadorNulos = 0;
			for(int i = 0; i < elegido.Length; i++) {

				if(elegido[i] == null || elegido[i] == string.Empty) {
					contadorNulos++;
					continue;
				}

				listadoCreadoTopNacional[i] = (GameObject) Instantiate(prefabItemListado, Vector3.zero, prefabItemListado.transform.rotation);
				listadoCreadoTopNacional[i].transform.parent = grid.gameObject.transform;
				listadoCreadoTopNacional[i].transform.localScale = Vector3.one;
				listadoCreadoTopNacional[i].transform.localPosition = new Vector3(posicionInicial.x, posActual, 0);
				
				momentaneo = elegido[i].Split('_');
				if(momentaneo.Length > 3) {
					for(int g = 2; g < momentaneo.Length - 1; g++) {
						momentaneo[1] = momentaneo[1] + "_" + momentaneo[g];
					}
				}

				if(momentaneo[1] == null || momentaneo[1].Trim() == string.Empty) {
					momentaneo[1] = "NONAME";
				}
				
				listadoCreadoTopNacional[i].GetComponent<RankUsuarioListado>().Iniciar(string.Empty + (int.Parse(momentaneo[0]) - contadorNulos), momentaneo[1], momentaneo[momentaneo.Length - 1]);
				
				posActual = posActual - bajarY;
			}
			actualizadoListadoNacional = true;
		}
	}

	private void OcultarNacional() {

		imagenNacion.color = new Color32 (255, 255, 255, 255);
		
		for(int i = 0; i < listadoCreadoTopNacional.Length; i++) {
			if(listadoCreadoTopNacional[i] == null) continue;
			listadoCreadoTopNacional[i].SetActive(false);
		}
	}

	private void OcultarInternacional() {

		imagenMundo.color = new Color32 (255, 255, 255, 255);

		for(int i = 0; i < listadoCreadoTopInternacional.Length; i++) {
			if(listadoCreadoTopInternacional[i] == null) continue;
			listadoCreadoTopInternacional[i].SetActive(false);
		}
	}

	private void EliminarTodo() {
		for(int i = 0; i < listadoCreadoTopInternacional.Length; i++) {
			if(listadoCreadoTopInternacional[i] == null) continue;
			Destroy(listadoCreadoTopInternacional[i]);
		}
		for(int i = 0; i < listadoCreadoTopNacional.Length; i++) {
			if(listadoCreadoTopNacional[i] == null) continue;
			Destroy(listadoCreadoTopNacional[i]);
		}
	}
	
	/// <summary>
	/// Switching tabs hides the other list and resets its icon to white, then shows or builds this
	/// list and tints its icon green.
	/// </summary>
	public void ClickedTopInternacional() {
		OcultarNacional ();
		MostrarRankingInternacional ();
	}
	
	public void ClickedTopNacional() {
		OcultarInternacional ();
		MostrarRankingNacional ();
	}

    private void RellenarInternacionalTest() {
        for (int a = 0; a < 100; a++)
        {
            topInternacional[a] = (a + 1) + "_ELBEVO_100";
        }
    }
}
