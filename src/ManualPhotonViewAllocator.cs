/*
 * Spawns a networked prefab with a manually allocated PhotonView ID. The local client allocates
 * the ID, and a buffered RPC makes every client, including ones that join later, instantiate the
 * prefab with that same ID.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class ManualPhotonViewAllocator : MonoBehaviour
{
    public GameObject Prefab;

    public void AllocateManualPhotonView()
    {
        PhotonView photonView = gameObject.GetPhotonView();
        if (photonView == null)
        {
            Debug.LogError("Can't do manual instantiation without PhotonView component.");
            return;
        }
        int viewID = PhotonNetwork.AllocateViewID();
        photonView.RPC("InstantiateRpc", PhotonTargets.AllBuffered, viewID);
    }

    [RPC]
    public void InstantiateRpc(int viewID)
    {
        // Each receiving client uses its own InputToEvent.inputHitPos, raised 5 units. Setting
        // DestroyByRpc sends later destruction through OnClickDestroy's RPC.
        GameObject instance = Instantiate(Prefab, InputToEvent.inputHitPos + new Vector3(0f, 5f, 0f), Quaternion.identity) as GameObject;
        PhotonView photonView = instance.GetPhotonView();
        photonView.viewID = viewID;
        OnClickDestroy onClickDestroy = instance.GetComponent<OnClickDestroy>();
        onClickDestroy.DestroyByRpc = true;
    }
}
