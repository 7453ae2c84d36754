/*
 * Removes a networked object when clicked. By default it uses PhotonNetwork.Destroy. When
 * DestroyByRpc is set, a buffered RPC destroys every client's copy and frees its manually
 * allocated view ID.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class OnClickDestroy : Photon.MonoBehaviour
{
    public bool DestroyByRpc;

    private void OnClick()
    {
        if (!DestroyByRpc)
        {
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            photonView.RPC("DestroyRpc", PhotonTargets.AllBuffered);
        }
    }

    [RPC]
    public void DestroyRpc()
    {
        Destroy(gameObject);
        PhotonNetwork.UnAllocateViewID(photonView.viewID);
    }
}
