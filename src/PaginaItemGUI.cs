/*
 * Lays out one shop page. The page is placed at x = numPagina * 800 under a reference object. Then
 * an item button is instantiated for each ItemTienda in the list, on a grid of three columns. Each
 * button receives its item, a flag for whether it matches ultimoItem by id, and a model loaded
 * from Resources with its texture. The model's renderer is handed to the ItemRenderer on the
 * button's first child.
 */
using System.Collections;
using UnityEngine;

public class PaginaItemGUI: MonoBehaviour
{
    public GameObject itemPrefab;
    GameObject[] itemsGenerados;

    /// <summary>
    /// Row y values: the first row is for items 0 to 2, the second for every item after them.
    /// </summary>
    int[] altura = { 156, -55 };
    /// <summary>
    /// Column x values, cycled from left to right.
    /// </summary>
    int[] ancho = { -240, -45, 150 };

	public void Ini(GameObject pagina,int numPagina,ArrayList items,GameObject referencia, ItemTienda ultimoItem, bool ocultar)
    {
        pagina.name = "Pagina" + numPagina;
        pagina.transform.parent = referencia.transform;
        // Pages sit 800 units apart; for example, page 2 is at x 1600.
        pagina.transform.localPosition = new Vector3(numPagina * 800, 0, 0);
        pagina.transform.localScale = new Vector3(1, 1, 1);

        itemsGenerados = new GameObject[items.Count];
        int altIndx = 0;
        int anchoIndx = 0;
        int numeroItem = 0;
        string mallaPath,texturaPath,miniMalla,miniText;
        // modoChico picks the boy or girl folders and prefixes for every model on this page.
        if (TiendaConfig.modoChico)
        {
            mallaPath = "Mallas_tienda/Chico/";
            texturaPath = "Texturas/Chico/";
            miniMalla = "t_chico_";
            miniText = "chico_";
        }
        else
        {
            mallaPath = "Mallas_tienda/Chica/";
            texturaPath = "Texturas/Chica/";
            miniMalla = "t_chica_";
            miniText = "chica_";
        }
        foreach (ItemTienda itemT in items)
        {
            itemsGenerados[numeroItem] = (GameObject)Instantiate(itemPrefab);
            itemsGenerados[numeroItem].name = "Item" + numeroItem;
            itemsGenerados[numeroItem].transform.parent = pagina.transform;
            itemsGenerados[numeroItem].transform.localScale = new Vector3(1, 1, 1);
            itemsGenerados[numeroItem].transform.localPosition = new Vector3(ancho[anchoIndx], altura[altIndx], 0);
            if (ultimoItem != null && itemT.GetId() == ultimoItem.GetId())
            {
                itemsGenerados[numeroItem].GetComponent<ItemBoton>().SetItemTiendaAosciado(itemT,true);
            }
            else
            {
                itemsGenerados[numeroItem].GetComponent<ItemBoton>().SetItemTiendaAosciado(itemT,false);
            }

            // The model path is the folder, the category as stored, "/", the prefix, the lowercase
            // category, "_" and malla. With modoChico, category "Cabeza" and malla "gorro" this
            // gives Mallas_tienda/Chico/Cabeza/t_chico_cabeza_gorro. A missing resource loads as
            // null, and instantiating null throws.
            GameObject myModel = (GameObject)GameObject.Instantiate(Resources.Load(mallaPath + itemT.GetStringCategoria(true) + "/" + miniMalla +
                itemT.GetStringCategoria(false) + "_" + itemT.GetMalla()));
            // The texture path follows the same pattern under the texture folder, with "_" and
            // textura appended.
            myModel.renderer.material.mainTexture = (Texture)Resources.Load(texturaPath + itemT.GetStringCategoria(true) + "/" + miniText +
                itemT.GetStringCategoria(false) + "_" + itemT.GetMalla() + "_" + itemT.GetTextura());
            myModel.transform.parent = itemsGenerados[numeroItem].transform.GetChild(0);
            myModel.transform.localPosition = new Vector3(0, 0, 104);
            myModel.transform.localEulerAngles = new Vector3(270, 0, 0);
            // When ocultar is true, the model stays hidden until something enables its renderer.
            myModel.renderer.enabled = !ocultar;
            itemsGenerados[numeroItem].transform.GetChild(0).GetComponent<ItemRenderer>().objeto = myModel.renderer;

            // After the third item (index 2), every later item goes on the second row.
            if (numeroItem == 2)
                altIndx = 1;

            // anchoIndx runs 0, 1, 2, 0, 1, 2: setting it to -1 and then incrementing wraps it to
            // 0. For example, item 0 sits at (-240, 156) and item 3 at (-240, -55).
            if (anchoIndx == 2)
                anchoIndx = -1;
            anchoIndx++;

            numeroItem++;
        }
    }
}
