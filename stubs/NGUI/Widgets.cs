// Stand-in for NGUI 2.x widgets (UIWidget, UILabel, UISprite, UISlicedSprite, UITexture), UIFont and
// NGUITools: plain holders of text, colour, alpha, sprite and texture; nothing is drawn.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public float alpha { get { return color.a; } set { color.a = value; } }
	/// <summary>No atlas here, so the size stays as it is.</summary>
	public virtual void MakePixelPerfect () { }
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }
	public string text = "";
	public UIFont font;
	public Effect effectStyle;
	public Vector2 effectDistance = Vector2.one;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget
{
	Material mat;
	public Material material { get { if (mat == null) mat = new Material (); return mat; } set { mat = value; } }
	public Texture mainTexture { get { return material.mainTexture; } set { material.mainTexture = value; } }
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	/// <summary>Size of the text in units of the font's size (the label's scale): a line is 1 high and
	/// every character half as wide; with encoding, colour codes take no room.</summary>
	public Vector2 CalculatePrintedSize (string text, bool encoding, SymbolStyle symbols)
	{
		if (encoding) text = NGUITools.StripSymbols (text);
		string[] lineas = (text ?? "").Split ('\n');
		return new Vector2 (lineas.Max (l => l.Length) * 0.5f, lineas.Length);
	}
}

public static class NGUITools
{
	public static float soundVolume = 1f;

	/// <summary>The text without its colour codes ([rrggbb] and [-]).</summary>
	public static string StripSymbols (string text)
	{
		return text == null ? null : Regex.Replace (text, @"\[([0-9a-fA-F]{6}|-)\]", "");
	}
}
