/*
 * A trigger that calls LimiteCruzado on its EscenarioRunner when a PlayerMine object enters before
 * the run has finished, then ignores entries for half a second.
 */
using UnityEngine;
using System.Collections;

public class EscenarioTriggerRunner : MonoBehaviour {

	public EscenarioRunner escenarioRunner;
    private bool activo = true;

	void OnTriggerEnter(Collider other)
	{
        if (activo && other.tag == "PlayerMine" && !RunnerManager.instance.finalizada)
        {
            escenarioRunner.LimiteCruzado();
            // Cleared after the call so repeated contacts inside the 0.5 s window cannot request
            // extra blocks.
            activo = false;
            StartCoroutine(Activarse());
        }
	}

    private IEnumerator Activarse()
    {
        yield return new WaitForSeconds(0.5f);
        activo = true;
    }
        
}
