/*
 * Scrolls matCinta's texture left each frame at ten times FactoryGeneracion's object speed,
 * skipping while paused and wrapping the x offset from zero back to 1.
 */
using UnityEngine;

public class CintaFactory : MonoBehaviour
{
    private Vector2 velocidad;
    public Material matCinta;

    void Update()
    {
        if (FactoryManager.instance.pausar)
            return;

        velocidad = new Vector2(FactoryGeneracion.instance.velocidadObjetos*10 , 0);
        matCinta.mainTextureOffset -= velocidad * Time.smoothDeltaTime;

        if (matCinta.mainTextureOffset.x<=0)
            matCinta.mainTextureOffset = new Vector2(1,0);
    }
}
