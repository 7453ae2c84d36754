using UnityEngine;

/// <summary>
/// Gives every client the same prefab object under one view ID that is allocated here, without
/// using PhotonNetwork.Instantiate.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class ManualPhotonViewAllocator : MonoBehaviour
{
    public GameObject Prefab;

    public ManualPhotonViewAllocator()
    {
    }

    public void AllocateManualPhotonView()
    {
        PhotonView component = gameObject.GetPhotonView();
        if (component == null)
        {
            Debug.LogError("Can't do manual instantiation without PhotonView component.");
            return;
        }
        int viewID = PhotonNetwork.AllocateViewID();
        // AllBuffered also replays this call to players who join later, so they spawn the same
        // object with the same ID.
        component.RPC("InstantiateRpc", PhotonTargets.AllBuffered, new object[] { viewID });
    }

    [RPC]
    public void InstantiateRpc(int viewID)
    {
        // Spawns 5 units above the last input hit point.
        GameObject obj2 = Object.Instantiate(this.Prefab, (Vector3) (InputToEvent.inputHitPos + new Vector3(0f, 5f, 0f)), Quaternion.identity) as GameObject;
        PhotonView photonView = obj2.GetPhotonView();
        photonView.viewID = viewID;
        OnClickDestroy component = obj2.GetComponent<OnClickDestroy>();
        component.DestroyByRpc = true;
    }
}
