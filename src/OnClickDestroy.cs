using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class OnClickDestroy : Photon.MonoBehaviour
{
    public bool DestroyByRpc;

    public OnClickDestroy()
    {
    }

    private void OnClick()
    {
        // Objects spawned by ManualPhotonViewAllocator set DestroyByRpc and are removed through a
        // buffered RPC instead.
        if (!this.DestroyByRpc)
        {
            PhotonNetwork.Destroy(base.gameObject);
        }
        else
        {
            base.photonView.RPC("DestroyRpc", PhotonTargets.AllBuffered, new object[0]);
        }
    }

    [RPC]
    public void DestroyRpc()
    {
        Object.Destroy(base.gameObject);
        PhotonNetwork.UnAllocateViewID(base.photonView.viewID);
    }
}
