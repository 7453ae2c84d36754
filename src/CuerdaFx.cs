/*
 * Turns the fx particle emission on when this trigger touches an Escenario-tagged collider during
 * a started, unfinished rope round, and plays sound efectos[0] each time.
 */
using UnityEngine;

public class CuerdaFx : MonoBehaviour {

    public GameObject fx;
    
    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.tag == "Escenario")
        {
			if (RopeManager.instance.iniciado && !RopeManager.instance.finalizada)
			{
                fx.particleSystem.enableEmission = true;
                AudioManager.instance.PlayOneShot(RopeManager.instance.efectos[0]);
			}
        }
    }
    
    void OnTriggerExit(Collider c)
    {
        if (c.gameObject.tag == "Escenario")
        {
			// Exit checks only iniciado, not finalizada, so emission still stops after the round
			// has ended.
			if (RopeManager.instance.iniciado)
			{
                fx.particleSystem.enableEmission = false;
			}
        }
    }
}
