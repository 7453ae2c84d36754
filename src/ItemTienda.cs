/*
 * Builds one shop item from a dictionary of typed fields, where text values sit under "S" and
 * numbers under "N", both as strings that are parsed. Unknown keys are skipped, and missing ones
 * keep their defaults. The category text does not come from the data: callers set it with
 * SetStringCategoria and read it back for resource paths. Sorting puts higher prioridad first.
 * Equals matches on id, which the Contains and Remove calls on the shop lists rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

//Se guarda dato para cada skin y attach que se use en la tienda
public class ItemTienda : IComparable
{
    private String id_item;
    private int id_categoria;
    /// <summary>
    /// Never set by the constructor; it stays null until SetStringCategoria is called.
    /// </summary>
    private String str_categoria;
    private String nombre;
    private int prioridad;
    private String malla;
    private String textura;
    private bool premium;
    private bool precioPremium;
    private int precio;
    private int nivel;
    private DateTime date;

    /// <summary>
    /// Purchase state, set only from outside; TiendaConfig marks purchased entries as true.
    /// </summary>
    private bool comprado;

    public ItemTienda(IDictionary datos)
	{
	    foreach (DictionaryEntry pair in datos)
	    {
	        if (pair.Key.Equals("id_item"))
	        {
	            IDictionary itemData = (IDictionary)pair.Value;
	            id_item = (String)itemData["S"];
	        }
	
	        if (pair.Key.Equals("id_categoria"))
	        {
	            IDictionary itemData = (IDictionary)pair.Value;
	            id_categoria = int.Parse((String)itemData["S"]);
	        }
	
	        if (pair.Key.Equals("nombre"))
	        {
	            IDictionary itemData = (IDictionary)pair.Value;
	            nombre = (String)itemData["S"];
	        }
	
	        if (pair.Key.Equals("malla"))
	        {
	            IDictionary itemData = (IDictionary)pair.Value;
	            malla = (String)itemData["S"];
	        }
	
	        if (pair.Key.Equals("textura"))
	        {
	            IDictionary itemData = (IDictionary)pair.Value;
	            textura = (String)itemData["S"];
	        }
	
	        if (pair.Key.Equals("premium"))
	        {
	            IDictionary premiumData = (IDictionary)pair.Value;
	            // Only the exact text "1" counts as premium.
	            premium = (((String)premiumData["S"]) == "1");
	        }

            if (pair.Key.Equals("prioridad"))
            {
                IDictionary prioridadData = (IDictionary)pair.Value;
                // prioridad, precio and nivel are read from "N", unlike the "S" fields; for
                // example, {"N": "7"} gives 7.
                prioridad = int.Parse((String)prioridadData["N"]);
            }

            if (pair.Key.Equals("precio"))
            {
                IDictionary precioData = (IDictionary)pair.Value;
                precio = int.Parse((String)precioData["N"]);
            }

            if (pair.Key.Equals("tipo_precio"))
            {
                IDictionary precioData = (IDictionary)pair.Value;
                precioPremium = (((String)precioData["S"]) == "1");
            }

            if (pair.Key.Equals("nivel"))
            {
                IDictionary nivelData = (IDictionary)pair.Value;
                nivel = int.Parse((String)nivelData["N"]);
            }

            if (pair.Key.Equals("fecha"))
            {
                IDictionary fechaData = (IDictionary)pair.Value;
                // Only the yyyy-MM-dd HH:mm:ss layout parses; other text throws FormatException.
                date = DateTime.ParseExact((String)fechaData["S"], "yyyy-MM-dd HH:mm:ss", null);
            }
        }
	}
	
	public String GetId()
	{
	    return id_item;
	}
	
	public int GetCategoria()
	{
	    return id_categoria;
	}
	
	public String GetNombre()
	{
	    return nombre;
	}

    public int GetPrioridad()
    {
        return prioridad;
    }

	public String GetMalla()
	{
	    return malla;
	}
	
	public String GetTextura()
	{
	    return textura;
	}
	
	public bool GetPremium()
	{
	    return premium;
	}

    public bool GetPrecioPremium()
    {
        return precioPremium;
    }

    public int GetPrecio()
    {
        return precio;
    }

    public int GetNivel()
    {
        return nivel;
    }

    public DateTime GetDate()
    {
        return date;
    }

    public bool GetComprado()
    {
        return comprado;
    }

    public void SetComprado(bool b)
    {
        comprado = b;
    }

    public void SetDate(DateTime d)
    {
        date = d;
    }

    /// <summary>
    /// When mayus is true it returns the text as stored, and when false a lowercase copy, such as
    /// "Cabeza" and "cabeza". Before SetStringCategoria is called, the false branch throws
    /// NullReferenceException.
    /// </summary>
    public String GetStringCategoria(bool mayus)
    {
        if (mayus)
            return str_categoria;
        else
            return str_categoria.ToLower();
    }

    public void SetStringCategoria(String st)
    {
        str_categoria = st;
    }

    public int CompareTo(Object obj)
    {
        if (obj == null)
            return 1;

        ItemTienda other = obj as ItemTienda;

        // Compares other to this, which reverses the order: prioridad 5 sorts before 2. Equal
        // priorities compare as 0, and ArrayList.Sort is not stable, so the order of equal items
        // may change.
        return other.prioridad.CompareTo(prioridad);
    }

    public override bool Equals(Object obj)
    {
        if (obj == null || this.GetType() != obj.GetType())
            return false;

        ItemTienda i = (ItemTienda)obj;
        // Equality by id only; every other field may differ.
        return (id_item == i.GetId());
    }
}
