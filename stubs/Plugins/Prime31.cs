// Stand-in for the Prime31 plug-ins (in-app purchase, Etcetera, Facebook, Twitter share): plain
// stand-ins that record what they are asked. The store lists the products it is asked for and
// answers every purchase unpaid; only a test's own call (IAP.testNextPurchaseSucceeds) may make the
// next purchase succeed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IAPProduct
{
	public string productId, title, description, price, currencySymbol;
}

public static class IAP
{
	/// <summary>Set only by a test's own call: the next purchase succeeds.</summary>
	public static bool testNextPurchaseSucceeds;
	public static readonly List<string> purchasesAsked = new List<string> ();

	public static void init (string claveLicencia) { Debug.Log ("[IAP stand-in] init"); }

	public static void requestProductData (string[] iosIds, string[] androidSkus, Action<List<IAPProduct>> callback)
	{
		callback (androidSkus.Select (s => new IAPProduct { productId = s, title = "Product " + s, description = "", price = "0.99", currencySymbol = "$" }).ToList ());
	}

	public static void purchaseConsumableProduct (string productId, Action<bool> callback)
	{
		purchasesAsked.Add (productId);
		bool pagado = testNextPurchaseSucceeds;
		testNextPurchaseSucceeds = false;
		Debug.Log ("[IAP stand-in] purchase " + productId + (pagado ? " paid (test)" : " not paid"));
		callback (pagado);
	}
}

public static class EtceteraAndroid
{
	public static readonly List<string> webViewsShown = new List<string> ();
	public static int reviewsAsked;
	public static void showWebView (string url) { Debug.Log ("[Etcetera stand-in] web view " + url); webViewsShown.Add (url); }
	public static void askForReview (int lanzamientos, int horas, int horasRecordar, string titulo, string mensaje) { reviewsAsked++; }
	public static void showAlert (string titulo, string mensaje, string boton) { Debug.Log ("[Etcetera stand-in] alert " + titulo + ": " + mensaje); }
}

public static class FacebookCombo
{
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> dialogsShown = new List<KeyValuePair<string, Dictionary<string, string>>> ();
	public static void showDialog (string tipo, Dictionary<string, string> parametros)
	{
		dialogsShown.Add (new KeyValuePair<string, Dictionary<string, string>> (tipo, parametros));
		// The player posts: the dialog completes.
		FacebookManager.CompleteDialog ("fbconnect://success");
	}

	/// <summary>Host: the graph's answers (JSON) by path, for the account the login signs in with; its
	/// friends are the game server stand-in's seeded players.</summary>
	public static readonly Dictionary<string, string> graph = new Dictionary<string, string> {
		{ "me", "{\"id\":\"100001\",\"name\":\"Facebook Player\"}" },
		{ "me/friends", "{\"data\":[{\"id\":\"100002\",\"name\":\"Lola\"},{\"id\":\"100003\",\"name\":\"Max\"},{\"id\":\"100004\",\"name\":\"Yuki\"},{\"id\":\"100005\",\"name\":\"Pablo\"}]}" } };
	static bool sesion;
	public static void login () { Debug.Log ("[Facebook stand-in] login"); sesion = true; }
	public static bool isSessionValid () { return sesion; }
	public static void graphRequest (string ruta, Action<string, object> completionHandler) { completionHandler (null, MiniJSON.Json.Deserialize (graph [ruta])); }
}

public static class FacebookManager
{
	public static event Action<string> dialogCompletedWithUrlEvent;
	/// <summary>A dialog completes.</summary>
	internal static void CompleteDialog (string url) { if (dialogCompletedWithUrlEvent != null) dialogCompletedWithUrlEvent (url); }
}

public static class TwitterManager
{
	public static event Action<bool> tweetSheetCompletedEvent;
	/// <summary>Host: the tweet sheet completes.</summary>
	public static void CompleteTweetSheet (bool ok) { if (tweetSheetCompletedEvent != null) tweetSheetCompletedEvent (ok); }
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject (object o) { Debug.Log (MiniJSON.Json.Serialize (o)); }
	}
}
