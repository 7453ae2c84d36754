/*
 * Draws a label beside the cursor with the PhotonView IDs and ownership of the object InputToEvent
 * reports as pointed at. The y value is flipped because Input counts from the bottom of the screen
 * and GUI from the top.
 */
using UnityEngine;

[RequireComponent(typeof(InputToEvent))]
public class PointedAtGameObjectInfo : MonoBehaviour
{
    private void OnGUI()
    {
        if (InputToEvent.goPointedAt != null)
        {
            PhotonView photonView = InputToEvent.goPointedAt.GetPhotonView();
            if (photonView != null)
            {
                GUI.Label(new Rect(Input.mousePosition.x + 5f, (Screen.height - Input.mousePosition.y) - 15f, 300f, 30f), string.Format("ViewID {0} InstID {1} Lvl {2} {3}", photonView.viewID, photonView.instantiationId, photonView.prefix, photonView.isSceneView ? "scene" : (photonView.isMine ? "mine" : "remote")));
            }
        }
    }
}
