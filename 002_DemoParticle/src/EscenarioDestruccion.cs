using UnityEngine;

/// <summary>
/// Hides obstacles that reach this trigger and queues them for reuse.
/// </summary>
public class EscenarioDestruccion : MonoBehaviour {

   

    public EscenarioDestruccion()
    {

    }

    
    void OnTriggerEnter(Collider other)
    {
        Debug.Log("ENTRA " + other.name);
        if (other.tag == "Obstaculos")
        {
            other.gameObject.SetActive(false);
            // The key is the player taken from this object's Obstaculo. This needs an Obstaculo on
            // the same object, or the call throws.
            RunnerManager.instance.colaObjetos[GetComponent<Obstaculo>().jugador].Add(GetComponent<Obstaculo>().obstaculo, other.gameObject);
        }
    }
}
