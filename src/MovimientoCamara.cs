/*
 * A Unity component whose Start and Update are both empty, so it does nothing.
 */
using UnityEngine;

public class MovimientoCamara : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
