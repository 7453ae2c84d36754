/*
 * Photon component whose SendGesture RPC takes a gesture and does nothing.
 */
using Photon;
using UnityEngine;

public class RunnerPlayerNet : Photon.MonoBehaviour
{
    private PlayerRunner playerRunner;


    [RPC]
    private void SendGesture(int numJugador, int gesto)
    {
    }
}
