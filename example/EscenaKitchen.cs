// Scene 7, Kitchen: the host's part of the scene. The HUD and results screen, the generator with its
// coin, the manager with the plates to tap, the order's sprites and the fruits that fall into each
// player's pot, and the tutorial. No game logic: the game's scripts do the rest.
using System.Linq;
using UnityEngine;

public static class EscenaKitchen
{
	public static void Construir ()
	{
		GamePlayGui gui = Escena.Gui ();
		KitchenGeneracion gen = Escena.Hijo ("KitchenGeneracion").AddComponent<KitchenGeneracion> ();
		gen.moneda = Escena.Moneda (7).gameObject;
		Host.FillReferences (gen);
		gen.efecto.SetActive (false);
		KitchenManager km = Escena.Manager<KitchenManager, PlayerKitchen> (gui, m => {
			// The plates (shown by the manager), each with the sprite of its fruit and its effects.
			m.platos = Enumerable.Range (0, 4).Select (i => Escena.Widget<BotonPlatoKitchen> ("Plato" + i, m.transform, false)).ToArray ();
			foreach (BotonPlatoKitchen b in m.platos) {
				b.gameObject.AddComponent<BoxCollider> ();
				Escena.Widget<UISprite> ("fruta", b.transform);
				Host.FillReferences (b);
				b.efectoBotonesOk.SetActive (false);
				b.efectoBotonesWrong.SetActive (false);
			}
			m.comanda = Enumerable.Range (0, 9).Select (i => Escena.Widget<UISprite> ("Comanda" + i, m.transform, false)).ToArray ();
			// The twelve fruits over each player's pot.
			m.frutasPlayer1 = Frutas (m, 1);
			m.frutasPlayer2 = Frutas (m, 2);
			m.frutasPlayer3 = Frutas (m, 3);
			m.frutasPlayer4 = Frutas (m, 4);
		});
		foreach (AnimationClip c in km.animacionesChico.Concat (km.animacionesChica)) c.name = "clip";
		foreach (GameObject g in km.efectoDejarCaerComida.Concat (km.efectoMorir)) g.SetActive (false);
		Escena.Tutorial (Escena.Hijo ("TutorialKitchen").AddComponent<TutorialKitchen> ());
	}

	static GameObject[] Frutas (KitchenManager m, int jugador)
	{
		Transform padre = Escena.Hijo ("Frutas" + jugador, m.transform).transform;
		return Enumerable.Range (0, 12).Select (i => Escena.Hijo ("Fruta" + i, padre, false)).ToArray ();
	}
}
