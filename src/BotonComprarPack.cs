using UnityEngine;

public class BotonComprarPack : MonoBehaviour {
    public MenuTiendaNoItem menuTiendaNoItem = null;
    public int numPack = 0;
    public ItemNoTienda item = null;

    /// <summary>
    /// Packs below 7 and pack 12 are diamond packs, bought in the app store; every other pack is a
    /// coin pack, paid with diamonds, and uses the item reference instead of the number.
    /// </summary>
    void OnClick () {
        if(numPack < 7 || numPack == 12)
        {
            menuTiendaNoItem.ComprarPackDiamantes(numPack);
        }
        else
        {
            menuTiendaNoItem.ComprarPackMonedas(item);
        }
	}
}
