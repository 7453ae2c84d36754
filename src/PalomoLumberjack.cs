/*
 * Moves its object right at 2 units per second. Whenever it enters any trigger, it jumps back to
 * the position pos had at Start.
 */
using UnityEngine;

public class PalomoLumberjack : MonoBehaviour
{
    public GameObject pos;
    private Vector3 posicion;

    private void OnTriggerEnter(Collider c)
    {
        transform.position = posicion;
    }

    private void Start()
    {
        posicion = pos.transform.position;
        transform.position = posicion;
    }

    private void Update()
    {
        transform.Translate(Vector3.right * Time.deltaTime * 2f);
    }
}
