/*
 * Holds one non-shop item built from a dictionary whose values are themselves dictionaries
 * carrying text under the key "S". The constructor reads known keys and ignores others. Missing
 * keys leave the defaults: null strings, 0, false, and DateTime.MinValue. Sorting compares ids,
 * and Equals matches on id alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ItemNoTienda : IComparable
{
    private String id_item;
    private int id_categoria;
    private String nombre;
    private bool precioPremium;
    private int precio;
    private int toConversion;
    private DateTime date;

    /// <summary>
    /// Not read from the data; only SetComprado changes it.
    /// </summary>
    private bool comprado;

    public ItemNoTienda(IDictionary datos)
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
                // The category arrives as text and is parsed; non-numeric text throws
                // FormatException.
                id_categoria = int.Parse((String)itemData["S"]);
            }

            if (pair.Key.Equals("nombre"))
            {
                IDictionary itemData = (IDictionary)pair.Value;
                nombre = (String)itemData["S"];
            }

            if (pair.Key.Equals("valor"))
            {
                IDictionary itemData = (IDictionary)pair.Value;
                // valor holds a price and an optional second number joined by '_': "120_5" gives
                // precio 120 and toConversion 5, and "120" leaves toConversion 0, as does any text
                // with three or more parts.
                String[] values = ((String)itemData["S"]).Split(new char[] { '_' });
                precio = int.Parse(values[0]);
                if (values.Length == 2)
                {
                    toConversion = int.Parse(values[1]);
                }
            }

            if (pair.Key.Equals("tipo_precio"))
            {
                IDictionary precioData = (IDictionary)pair.Value;
                // Only the exact text "1" marks the price as premium; anything else gives false.
                precioPremium = (((String)precioData["S"]) == "1");
            }

            if (pair.Key.Equals("fecha"))
            {
                IDictionary fechaData = (IDictionary)pair.Value;
                // Only the yyyy-MM-dd HH:mm:ss layout parses; a null provider means the current
                // culture, and any other layout throws FormatException.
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

    public bool GetPrecioPremium()
    {
        return precioPremium;
    }

    public int GetPrecio()
    {
        return precio;
    }

    public int GetToConversion()
    {
        return toConversion;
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
    /// Culture-sensitive string comparison on ids; a null id_item here throws.
    /// </summary>
    public int CompareTo(Object obj)
    {
        if (obj == null)
            return 1;

        ItemNoTienda other = obj as ItemNoTienda;

        return id_item.CompareTo(other.id_item);
    }
    
    public override bool Equals(Object obj)
    {
        if (obj == null || this.GetType() != obj.GetType())
            return false;

        ItemNoTienda i = (ItemNoTienda)obj;
        // Compares ids with string ==, so two items whose ids are both null count as equal.
        return (id_item == i.GetId());
    }
}
