/*
 * Packs textures into one atlas through static state: Ini sizes the array and resets the fill
 * index, AddTexture2D appends in order, and GenerateAtlas packs them with no padding up to 1024
 * pixels, keeps the rects for GetCoordenadas and clears the array, so Ini must run again before
 * more adds.
 */
using UnityEngine;


public class AtlasImageRuntime : MonoBehaviour {

	private static Texture2D[] atlasTextures = null;
	
	private static Rect[] rects;
	
	private static int indiceAtlasAdd;

	public static void Ini(int size) {
		atlasTextures = new Texture2D[size];
		indiceAtlasAdd = 0;
	}

	public static void AddTexture2D(Texture2D text) {
		Debug.Log(" Size :"+text.width+" "+text.height);
		// Textures fill slots in call order, from the first slot after each Ini.
		atlasTextures[indiceAtlasAdd] = text;
		indiceAtlasAdd ++;
	}
	
	public static Texture2D GenerateAtlas() {		
		if (atlasTextures != null)
		{
			Texture2D atlas = new Texture2D(1024,1024);
			rects = atlas.PackTextures(atlasTextures, 0, 1024);
			
			atlasTextures = null;
			
			return atlas;
		}
		
		return null;
	}

	public static Rect[] GetCoordenadas() {
		return rects;
	}

}
