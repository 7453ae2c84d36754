// Stand-in for Photon PUN 1.x's PhotonView (a view id and RPCs), Photon.MonoBehaviour, the
// GetPhotonView extension, InputToEvent (plain holder: no raycasts run here) and PingCloudRegions.
using System.Linq;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	public int viewID, instantiationId, prefix = -1;

	// A scene view without an id gets the lowest free scene id, as the editor gives one.
	void Awake ()
	{
		if (viewID != 0) return;
		PhotonView[] vistas = Resources.FindObjectsOfTypeAll (typeof(PhotonView)).Cast<PhotonView> ().ToArray ();
		for (viewID = 1; vistas.Any (v => v != this && v.viewID == viewID); viewID++) { }
	}

	public bool isSceneView { get { return viewID < 1000; } }
	public bool isMine { get { return isSceneView ? PhotonNetwork.isMasterClient : viewID / 1000 == PhotonNetwork.player.ID; } }

	public void RPC (string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.RPC (this, methodName, target, null, parameters); }
	public void RPC (string methodName, PhotonPlayer targetPlayer, params object[] parameters) { PhotonNetwork.RPC (this, methodName, null, targetPlayer, parameters); }
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView> (); } }
	}
}

public static class PhotonExtensions
{
	public static PhotonView GetPhotonView (this GameObject go) { return go.GetComponent<PhotonView> (); }
}

/// <summary>The object under the last touch and where it was hit; the host sets them.</summary>
public class InputToEvent : MonoBehaviour
{
	public static GameObject goPointedAt;
	public static Vector3 inputHitPos;
}

public static class PingCloudRegions
{
	/// <summary>The cloud's region hosts are this process, so every host resolves to loopback.</summary>
	public static string ResolveHost (string hostName) { return "127.0.0.1"; }
}
