/*
 * Wraps the IAP plugin's product listing and consumable purchases in static state shared by all
 * instances. Ini starts the plugin and launches ListaObjetos, which requests product data for the
 * SKU lists and retries when the list comes back empty. Each product id is parsed as a number and
 * stored at that number minus one in productosIAPP. ComprarItem runs one purchase at a time, and
 * callers poll GetComprando, GetResultadoCompra and GetIdUltimoComprado to learn the outcome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IAPManager : MonoBehaviour
{
	private bool ejecutandoseListarObjetos;
	
	/// <summary>
	/// Seven entries, the same count as the SKU lists.
	/// </summary>
	public static int[] GANANCIA_PACK_DIAMONDS = new int[]{20,50,120,300,1000,2500,5};
	
	private static IAPProduct[] productosIAPP;
	private static string[] preciosProductosIAPP;
	private static string idUltimoProductoComprado = string.Empty;
	
	
	
	public static IAPManager instance;
	private static bool cargados = false;
	private static bool comprando = false;
	private static bool compradoOK = false;
	
	/// <summary>
	/// androidSkus and iosProductIds must stay the same length, because the product array is sized
	/// from androidSkus.
	/// </summary>
	private string[] androidSkus = new string[] {
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"12"
	};
	
	private string[] iosProductIds = new string[] {
		"1",
		"2",
		"3",
		"4",
		"5",
		"6",
		"12"
	};
	
	
	private int intentosCarga = 0;
	
	void Awake ()
	{
		instance = this;
		// The static array is created only once and sized to the seven SKUs, so a new instance
		// keeps the products already loaded.
		if (productosIAPP == null)
			productosIAPP = new IAPProduct[androidSkus.Length];
		
		
	}
	
	public void Ini ()
	{
		IAP.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
				
		StartCoroutine(ListaObjetos());
	}
	
	private int numParseado = 0;
	private bool precioOk;
	
	private IEnumerator ListaObjetos ()
	{
		// Prevents requests from overlapping and skips the request once products are loaded.
		if (ejecutandoseListarObjetos || cargados)
			yield break;
		ejecutandoseListarObjetos = true;
		yield return new WaitForSeconds (0.2f);
		// intentosCarga counts the failed lists. The requests run at counts 0 to 5, and the next
		// attempt stops, so there are at most six requests, each 0.2 s after the last.
		if (intentosCarga > 5) {	
			ejecutandoseListarObjetos = false;
			yield break;
		}
		
		IAP.requestProductData (iosProductIds, androidSkus, (List<IAPProduct> productList) => {
			if(productList == null || productList.Count == 0){
				Debug.Log("*************************************************************************** REINICIAR PETICION DE LISTADO DE OBJETOS");
				ejecutandoseListarObjetos = false;
				intentosCarga++;
				StartCoroutine(ListaObjetos());
				return;
	        } else {
	            Debug.Log("Product list received");
				foreach (IAPProduct item in productList) {
					precioOk = int.TryParse(item.productId, out numParseado);
					if(precioOk){
						// Ids above the array length are moved to slot 6. For example, "12" parses
						// to 12, 11 > 7, so it is stored at index 6. GetProductoIAPP maps index 11
						// to 6 to match this.
						if(numParseado-1 > productosIAPP.Length)
							numParseado = 7;
						Debug.Log(string.Concat((numParseado-1), " ", item.title ," Precio :", item.price));
						productosIAPP[numParseado-1] = item;
					}
				}
	            cargados = true;
				
	            Debug.Log("Product list received & loaded");
				ejecutandoseListarObjetos = false;
				
	        }
		});
	}
	
	
	public static IAPProduct[] GetProductosIAPP() {
		return productosIAPP;
	}
	
	public static IAPProduct GetProductoIAPP(int index) {
		if(index == 11)
			index = 6;
		return productosIAPP[index];
	}
	
	public static bool GetCargados ()
	{
		
		
		return cargados;
	}
	
	public static bool GetResultadoCompra() {
		return compradoOK;
	}
	
	public static bool GetComprando() {
		return comprando;
	}
	
	public static string GetIdUltimoComprado() {
		return idUltimoProductoComprado;
	}
	
	/// <summary>
	/// Returns at once while a purchase is pending. The number is sent as the product id, and the
	/// callback records the result and clears comprando.
	/// </summary>
	public static void ComprarItem(int num)
	{
		if (comprando)
			return;
		Debug.Log("*** COMPRA ITEM " + num);
		compradoOK = false;
		comprando = true;
	
		IAP.purchaseConsumableProduct (string.Concat(num,string.Empty), (bool resComprado) => {
		
			idUltimoProductoComprado = string.Concat(num,string.Empty);
			compradoOK = resComprado;
			comprando = false;
			Debug.Log("*** TERMINO COMPRA " + num + " - RESULTADO " + resComprado);
		});
	}
	
	
	
}
