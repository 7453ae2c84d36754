/*
 * Keeps the shop's item lists in static fields for the whole process. Server data arrives as lists
 * of dictionaries. SetDatosItemsTienda splits shop items into four category lists plus a premium
 * list, each sorted by descending prioridad. SetDatosItemsCompradosTienda fills the purchased
 * list, newest date first, and the NoTienda setters fill their lists and the pack flags.
 * RefrescarListasSegunComprasRealizadas removes purchased items from the shop lists by id, so both
 * sets must be loaded first; setters append rather than replace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class TiendaConfig
{
    /// <summary>
    /// Set to the ItemNoTienda with category 1 and id "1" when one arrives; otherwise it stays
    /// null.
    /// </summary>
    public static ItemNoTienda itemPackReferencia;

    public static bool mostrarOfertaPackMinijuegos = false;
    public static bool packMinijuegos1Comprado = false;
    public static int precioDiamantesPackMiniJuegos1 = 50;

    static ArrayList listaItemsNoTienda = new ArrayList();
    static ArrayList listaItemsNoTiendaComprados = new ArrayList();

    static ArrayList listaPremium = new ArrayList();
    static ArrayList listaCompradas = new ArrayList();

    static ArrayList listaCabeza = new ArrayList();
    static ArrayList listaTorso = new ArrayList();
    static ArrayList listaPiernas = new ArrayList();
    static ArrayList listaPies = new ArrayList();

    /// <summary>
    /// Filled outside this class; RefrescarLasOtrasListasDeLosItemsCompradosDeOtraSesion puts its
    /// items back into the shop lists.
    /// </summary>
    public static ArrayList listaCompradosEstaSesion = new ArrayList();

    //Indica si debemos mostrar en el editor los personajes chicos o chicas 
    public static bool modoChico = true;
	
	public static void SetDatosItemsCompradosTienda(IList di)
	{
		if (di == null)
        {
            return;
        }
		// Each entry must be an IDictionary in the format ItemTienda reads; any other type makes
		// the cast throw.
		for (int i = 0;i<di.Count;i++)
		{
			 ItemTienda item = new ItemTienda((IDictionary)di[i]);
             item.SetComprado(true);
             // An item with a category outside the four Parte values keeps a null category string
             // but is still added to listaCompradas.
             switch (item.GetCategoria())
             {
                 case (int)Parte.Cabeza:
                     item.SetStringCategoria("Cabeza");
                     break;
                 case (int)Parte.Torso:
                     item.SetStringCategoria("Torso");
                     break;
                 case (int)Parte.Piernas:
                     item.SetStringCategoria("Piernas");
                     break;
                 case (int)Parte.Pies:
                     // This category is stored in lowercase, so GetStringCategoria(true) gives
                     // "pies" for its resource folder.
                     item.SetStringCategoria("pies");
                     break;
                 default:
                     break;
             }
			 listaCompradas.Add(item);
		}

        // Reorders the whole list, including entries from earlier calls, so the newest date comes
        // first.
        listaCompradas.Sort(new DateItemComp());
	}
	
	public static void SetDatosItemsTienda(IList di)
	{
        if (di == null)
        {
            return;
        }
		for (int i = 0;i<di.Count;i++)
		{
			 ItemTienda item = new ItemTienda((IDictionary)di[i]);
             // A premium item goes into listaPremium and also into its category list.
             if (item.GetPremium())
             {
                 listaPremium.Add(item);
             }

			 switch (item.GetCategoria())
             {
                 case (int)Parte.Cabeza:
                     item.SetStringCategoria("Cabeza");
                     listaCabeza.Add(item);
                     break;
                 case (int)Parte.Torso:
                     item.SetStringCategoria("Torso");
                     listaTorso.Add(item);
                     break;
                 case (int)Parte.Piernas:
                     item.SetStringCategoria("Piernas");
                     listaPiernas.Add(item);
                     break;
                 case (int)Parte.Pies:
                     item.SetStringCategoria("pies");
                     listaPies.Add(item);
                     break;
                 // An item with an unknown category still enters listaPremium if it is premium,
                 // but it goes into no category list.
                 default:
                     break;
             }
        }

        // The default Sort uses ItemTienda.CompareTo, so higher prioridad comes first.
        listaPremium.Sort();
		listaCabeza.Sort();
        listaTorso.Sort();
        listaPiernas.Sort();
        listaPies.Sort();
	}
	
	public static ArrayList GetItemsCabeza()
	{
		return listaCabeza;
	}
	
	public static ArrayList GetItemsTorso()
	{
		return listaTorso;
	}
	
	public static ArrayList GetItemsPiernas()
	{
		return listaPiernas;
	}
	
	public static ArrayList GetItemsPies()
	{
		return listaPies;
	}

    public static ArrayList GetItemsPremium()
    {
        return listaPremium;
    }

    public static ArrayList GetItemsCompradas()
    {
        return listaCompradas;
    }

    public static ArrayList GetItemsNoTienda()
    {
        return listaItemsNoTienda;
    }

    public static void SetDatosItemsNoTienda(IList di)
    {
        if (di == null)
        {
            return;
        }
        for (int i = 0; i < di.Count; i++)
        {
            ItemNoTienda item = new ItemNoTienda((IDictionary)di[i]);
            // A later match replaces an earlier reference.
            if (item.GetCategoria() == 1 && item.GetId() == "1")
            {
                itemPackReferencia = item;
            }
            listaItemsNoTienda.Add(item);
        }

        // Sorted by id through ItemNoTienda.CompareTo.
        listaItemsNoTienda.Sort();
    }

    public static void SetDatosItemsNoTiendaComprados(IList di)
    {
        if (di == null)
        {
            return;
        }
        for (int i = 0; i < di.Count; i++)
        {
            ItemNoTienda item = new ItemNoTienda((IDictionary)di[i]);
            if (item.GetCategoria() == 1 && item.GetId() == "1")
            {
                // Owning the item with category 1 and id "1" marks the pack as purchased; nothing
                // in this class sets the flag back to false.
                packMinijuegos1Comprado = true;
            }
            listaItemsNoTiendaComprados.Add(item);
        }
    }

    public static ArrayList GetDatosItemsNoTiendaComprados()
    {
        return listaItemsNoTiendaComprados;
    }

	public static void RefrescarListasSegunComprasRealizadas()
	{
		// Removal relies on ItemTienda.Equals, so a purchased copy built from separate data still
		// removes the shop entry with the same id. Remove drops only the first match, so an id
		// listed twice in one list leaves one copy.
		for(int i = 0;i<listaCompradas.Count;i++)
		{
			if(listaPremium.Contains(listaCompradas[i]))
			{
				listaPremium.Remove(listaCompradas[i]);
			}
			
			if(listaCabeza.Contains(listaCompradas[i]))
			{
				listaCabeza.Remove(listaCompradas[i]);
			}
			
			if(listaTorso.Contains(listaCompradas[i]))
			{
				listaTorso.Remove(listaCompradas[i]);
			}
			
			if(listaPiernas.Contains(listaCompradas[i]))
			{
				listaPiernas.Remove(listaCompradas[i]);
			}
			
			if(listaPies.Contains(listaCompradas[i]))
			{
				listaPies.Remove(listaCompradas[i]);
			}
		}
	}

    public static void RefrescarLasOtrasListasDeLosItemsCompradosDeOtraSesion()
    {
        // Marks each item as not purchased and appends it to listaPremium if it is premium, and to
        // its one category list. Appended items are not re-sorted, so they sit at the end of each
        // list.
        for (int i = 0; i < listaCompradosEstaSesion.Count; i++)
        {
            ((ItemTienda)listaCompradosEstaSesion[i]).SetComprado(false);
            if(((ItemTienda)listaCompradosEstaSesion[i]).GetPremium())
            {
                listaPremium.Add(listaCompradosEstaSesion[i]);
            }
            if (((ItemTienda)listaCompradosEstaSesion[i]).GetCategoria() == (int)Parte.Cabeza)
            {
                listaCabeza.Add(listaCompradosEstaSesion[i]);
            }
            else if (((ItemTienda)listaCompradosEstaSesion[i]).GetCategoria() == (int)Parte.Torso)
            {
                listaTorso.Add(listaCompradosEstaSesion[i]);
            }
            else if (((ItemTienda)listaCompradosEstaSesion[i]).GetCategoria() == (int)Parte.Piernas)
            {
                listaPiernas.Add(listaCompradosEstaSesion[i]);
            }
            else if (((ItemTienda)listaCompradosEstaSesion[i]).GetCategoria() == (int)Parte.Pies)
            {
                listaPies.Add(listaCompradosEstaSesion[i]);
            }
        }
    }

    public static void OrdenarListaComprados()
    {
        listaCompradas.Sort(new DateItemComp());
    }

    /// <summary>
    /// Compares y to x, so an item with a later date sorts before one with an earlier date. Entries
    /// must be ItemTienda, or the casts throw.
    /// </summary>
    class DateItemComp : IComparer
    {
        int IComparer.Compare(object x, object y)
        {
            ItemTienda itemX = (ItemTienda)x;
            ItemTienda itemY = (ItemTienda)y;
            return itemY.GetDate().CompareTo(itemX.GetDate());
        }
    }
	
	/// <summary>
	/// Leaves listaCompradas, both NoTienda lists and listaCompradosEstaSesion untouched; calling
	/// SetDatosItemsTienda after this rebuilds the five shop lists without duplicates.
	/// </summary>
	public static void ClearDatosTienda()
	{
		listaPremium.Clear();
		listaCabeza.Clear();
		listaTorso.Clear();
		listaPiernas.Clear();
		listaPies.Clear();	
	}
}
