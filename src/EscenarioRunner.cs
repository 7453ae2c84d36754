/*
 * Forwards a crossed-limit signal to RunnerManager, which generates the next scenery block.
 */
using UnityEngine;

public class EscenarioRunner : MonoBehaviour {

	public GameObject nextPositionA;

	public void LimiteCruzado()
	{
		RunnerManager.instance.GenerarBloqueEscenario();
	}
}
