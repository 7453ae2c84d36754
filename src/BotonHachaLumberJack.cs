/*
 * Forwards an axe-button press to LumberJackManager, but ignores it while its finalizada or muerto
 * flag is set.
 */
using UnityEngine;

public class BotonHachaLumberJack : MonoBehaviour
{
    public void Awake()
    {
    }   
    
    private void OnPress()
    {
        if (LumberJackManager.instance.finalizada || LumberJackManager.instance.muerto) return;
        LumberJackManager.instance.PulsoBotonHacha();
    }
}
