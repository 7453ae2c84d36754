using UnityEngine;

public class PalomoLumberjack : MonoBehaviour
{
    public GameObject pos;
    private Vector3 posicion;

    public PalomoLumberjack()
    {
    }

    private void OnTriggerEnter(Collider c)
    {
        // Any trigger contact sends the object back to the start point stored in Start.
        base.transform.position = this.posicion;
    }

    private void Start()
    {
        this.posicion = this.pos.transform.position;
        base.transform.position = this.posicion;
    }

    private void Update()
    {
        base.transform.Translate(Vector3.right * Time.deltaTime * 2f);
    }
}
