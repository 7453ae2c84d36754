/*
 * Shared test setup. On the first Update with AutoConnect set, it connects once, then joins a
 * random room, creating one when none can be joined.
 */
using UnityEngine;

public class TestBase : Photon.MonoBehaviour
{
    public bool AutoConnect;
    public int GuiSpace;
    private bool ConnectInUpdate = true;

    public virtual void Start()
    {
        // With lobby auto-join off, connecting reports OnConnectedToMaster, and that callback
        // starts the room join.
        PhotonNetwork.autoJoinLobby = false;
    }

    private void Update()
    {
        if (this.ConnectInUpdate && this.AutoConnect)
        {
            this.ConnectInUpdate = false;
            PhotonNetwork.ConnectUsingSettings("1");
        }
    }

    public virtual void OnConnectedToMaster()
    {
        PhotonNetwork.JoinRandomRoom();
    }

    public virtual void OnPhotonRandomJoinFailed()
    {
        // No room name is given, and the room holds up to 4 players.
        PhotonNetwork.CreateRoom(null, true, true, 4);
    }
}
