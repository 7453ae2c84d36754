/*
 * Lays out five achievement buttons in two columns inside a container. The first call instantiates
 * and positions them, and later calls only reset each existing button. Regenerar destroys every
 * stored button and builds them afresh.
 */
using UnityEngine;

public class MenuLogros : MonoBehaviour {

	public GameObject prefabLogros;
	public UIGrid contenedor;
	
	public GameObject[] logrosMostrados = new GameObject[MAX_LOGROS];
	private Vector2 posicionX = new Vector2(-665, -200);
	private int posicionY = 200;
	private int separacionY = 175;

	private const int MAX_LOGROS = 5;

	public void GenerarBotonesLogros() {
		// A set slot 0 is taken to mean every slot exists; after Regenerar it is null, which
		// forces a rebuild.
		if(logrosMostrados[0] != null) {
			for(int i = 0;  i < logrosMostrados.Length; i++) {
				logrosMostrados[i].GetComponent<BotonLogro>().Reiniciar(i+1);
			}
		}  else {	
			
			int posicionYActual = posicionY;
			
			for(int i = 0; i < MAX_LOGROS; i++) {
				logrosMostrados[i] = (GameObject) Instantiate(prefabLogros);
				
				logrosMostrados[i].transform.parent = contenedor.transform;
				logrosMostrados[i].transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
				// Even indices go in the left column (x -665) and odd ones in the right (x -200),
				// and y drops 175 after each odd one. This gives rows at y 200, 25 and -150, with
				// the fifth button alone on the last row.
				if(i % 2 == 0) {
					logrosMostrados[i].transform.localPosition = new Vector3(posicionX.x, posicionYActual);
				}  else {
					logrosMostrados[i].transform.localPosition = new Vector3(posicionX.y, posicionYActual);
					posicionYActual = posicionYActual - separacionY;
				}
				
				logrosMostrados[i].GetComponent<BotonLogro>().Iniciar(LogrosConfig.GetInstance().GetLogroMostrar(i + 1));
				
				logrosMostrados[i].GetComponent<BotonLogro>().Reiniciar(i+1);
			}
		}
	}

    public void Regenerar()
    {
        for (int i = 0; i < logrosMostrados.Length; i++)
        {
            Destroy(logrosMostrados[i]);
            logrosMostrados[i] = null;
        }
        GenerarBotonesLogros();
    }
}
