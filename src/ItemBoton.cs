using UnityEngine;

/// <summary>
/// A shop item button. Its child 0 holds the ItemRenderer, whose fondoEstelado is the highlight
/// (estela) shown on the selected item; ultimaEstelaActiva is that highlight, two levels below
/// the selected button.
/// </summary>
public class ItemBoton : MonoBehaviour {
	public static GameObject ultimaEstelaActiva;

	// Object with a TweenRotation that the selected model is moved under.
	public GameObject padreRotacional;

	private ItemTienda itemAsociado;

	private ItemRenderer GetItemRenderer () {
		return transform.GetChild(0).GetComponent<ItemRenderer>();
	}

	void Start () {
		// The model is set after SetItemTiendaAosciado, so the selected one is outlined here.
		if (ultimaEstelaActiva == GetItemRenderer().fondoEstelado.gameObject)
			GetItemRenderer().OutlineSelected(padreRotacional);
	}

	public ItemTienda GetItemAsociado () {
		return itemAsociado;
	}

	public void SetItemTiendaAosciado (ItemTienda item, bool seleccionado) {
		itemAsociado = item;
		GetItemRenderer().fondoEstelado.gameObject.SetActive(seleccionado);
		if (seleccionado)
			ultimaEstelaActiva = GetItemRenderer().fondoEstelado.gameObject;
	}

	void OnClick () {
		ItemRenderer itemRenderer = GetItemRenderer();
		if (ultimaEstelaActiva != null && ultimaEstelaActiva != itemRenderer.fondoEstelado.gameObject) {
			ultimaEstelaActiva.SetActive(false);
			ultimaEstelaActiva.transform.parent.GetComponent<ItemRenderer>().OutlineDeselected();
		}
		ultimaEstelaActiva = itemRenderer.fondoEstelado.gameObject;
		ultimaEstelaActiva.SetActive(true);
		itemRenderer.OutlineSelected(padreRotacional);
		itemRenderer.ActivarAnimacion();

		MenuTienda.instance.CustomizePersonaje(itemAsociado, gameObject);
	}
}
