/*
 * Initialises Chartboost once at Start with the Android and iOS app id and signature strings held
 * in this component.
 */
using UnityEngine;

public class ChartboostComboManager : MonoBehaviour
{
	private string androidId = "YOUR_ANDROID_APP_ID";
	private string androidSignature = "YOUR_ANDROID_APP_SIGNATURE";
	
	private string iosId = "YOUR_IOS_APP_ID";
	private string iosSignature = "YOUR_IOS_APP_SIGNATURE";

	void Start ()
	{
		Chartboost.init (androidId, androidSignature, iosId, iosSignature, true);
	}
}
