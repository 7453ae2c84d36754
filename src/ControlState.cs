/*
 * Lists the touch-control states, from awaiting a first touch to awaiting no fingers.
 */
using UnityEngine;

public enum ControlState
{
    WaitingForFirstTouch,
    WaitingForSecondTouch,
    MovingCharacter,
    WaitingForMovement,
    ZoomingCamera,
    RotatingCamera,
    WaitingForNoFingers
}
