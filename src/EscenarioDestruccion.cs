/*
 * Hides any Obstaculos-tagged object entering this trigger and stores it in RunnerManager's
 * colaObjetos entry for that obstacle's jugador, keyed by its obstaculo value.
 */
using UnityEngine;

public class EscenarioDestruccion : MonoBehaviour {

   

    
    void OnTriggerEnter(Collider other)
    {
        Debug.Log("ENTRA " + other.name);
        if (other.tag == "Obstaculos")
        {
            other.gameObject.SetActive(false);
            RunnerManager.instance.colaObjetos[other.GetComponent<Obstaculo>().jugador].Add(other.GetComponent<Obstaculo>().obstaculo, other.gameObject);
        }
    }
}
