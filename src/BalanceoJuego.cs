/*
 * Game-balance tables: level from experience, progress toward the next level, match rewards by
 * position, ranked-game cost and streak rewards. Every method is static and works only from its
 * arguments.
 */
using UnityEngine;

public class BalanceoJuego
{
	/// <summary>
	/// Below 1080 exp the level comes from fixed bands and ignores nivel. From 1080 on it only
	/// tests whether exp reaches the threshold of level nivel+1, so it rises at most one level per
	/// call. Example: nivel 6 gives k 7, and 14*6 + 7*3.5*(7/3) = 141.17, floored to 141, times 10
	/// = 1410.
	/// </summary>
	public static int CalculoNivel (int nivel, int exp)
	{
		int k = nivel + 1;
		int expMaxNivel = 0;
		if(exp < 40) { return 1;}
		else if(exp < 90) { return 2;}
		else if(exp < 220) { return 3;}
		else if(exp < 420) { return 4;}
		else if(exp < 1080) { return 5;}
		else {
			expMaxNivel = Mathf.FloorToInt((k+k) * 6 + k*(k/2f)*(k/3f)) * 10;
			if(exp >= expMaxNivel) {
				return nivel+1;
			}
		}
		
		return nivel;
	}



	/// <summary>
	/// Fraction of the way from the current level's threshold to the next one: nivel 6 spans 1080
	/// to 1410, so 1245 exp gives 165/330 = 0.5.
	/// </summary>
	public static float PorcentajeExpSiguienteNivel (int nivel, int exp)
	{
		int k = nivel + 1;
		float max = 0f;
		float min = 0f;
		
		if (k == 1) {
			
		} else if (k == 2) {
			max = 40;
		} else if (k == 3) {
			max = 90;
		} else if (k == 4) {
			max = 220;
		} else if (k == 5) {
			max = 420;
		} else {
			max = Mathf.FloorToInt((k + k) * 6 + k * (k / 2f) * (k / 3f)) * 10;
		}
		
		if (nivel == 1) {
			
		} else if (nivel == 2) {
			min = 40;
		} else if (nivel == 3) {
			min = 90;
		} else if (nivel == 4) {
			min = 220;
		} else if (nivel == 5) {
			min = 420;
		} else {
			min = Mathf.FloorToInt ((nivel + nivel) * 6 + nivel * (nivel / 2f) * (nivel / 3f)) * 10;
		}
		return (exp - min) / (max - min);
	}
	
	
	
	/// <summary>
	/// Casual covers a null rank or the string "false"; positions outside 0 to 4 earn 0.
	/// </summary>
	public static int RecompensaMonetaria (string rank, int position)
	{
		if (rank == null || rank == "false") { //Casaul
			switch (position) { //posicion
			case 0:
				return 20;
				
			case 1:
				return 20;
				
			case 2:
				return 15;
				
			case 3:
				return 10;
				
			case 4:
				return 5;
			}
		} else { //Ranking
			switch (position) { //posicion
			case 0:
				return 250;
				
			case 1:
				return 250;
				
			case 2:
				return 100;
				
			case 3:
				return 0;
				
			case 4:
				return 0;
			}
		}		
		return 0;
	}
	
	
	
	public static int RecompensaExperiencia (string rank, int position)
	{
		if (rank == null || rank == "false") { //Casaul
			
			switch (position) { //posicion
			case 0:
				return 25;
				
			case 1:
				return 25;
				
			case 2:
				return 15;
				
			case 3:
				return 10;
				
			case 4:
				return 5;
			}
			
		} else { //Ranking
			switch (position) { //posicion
			case 0:
				return 100;
				
			case 1:
				return 100;
				
			case 2:
				return 50;
				
			case 3:
				return 25;
				
			case 4:
				return 15;
			}
		}		
		return 0;
	}
	
	
	
	/// <summary>
	/// Logs the formula's thresholds for levels 6 to 99 next to the natural log of 2k.
	/// </summary>
	public static void PintarNiveles ()
	{
		for (int k = 6; k < 100; k++) {
			
			int expMaxNivel = Mathf.FloorToInt ((k + k) * 6 + k * (k / 2f) * (k / 3f)) * 10;
			Debug.Log ("\n " + k + " " + expMaxNivel + " " + Mathf.Log(k + k) + " " + Mathf.FloorToInt(Mathf.Log(k + k)));
		}
	}
	
	
	
	public static int GetExpParaNivel5 ()
	{
		return 420;
	}
	
	
	
	/// <summary>
	/// Negative counts fall into the 200 band.
	/// </summary>
	public static int GetCosteRankedGame (int numPartidas)
	{
		if (numPartidas == 0) {
			return 0;
		} else if (numPartidas == 1) {
			return 50;
		} else if (numPartidas == 2) {
			return 100;
		} else if (numPartidas == 3) {
			return 150;
		} else if (numPartidas <= 8) {
			return 200;
		} else if (numPartidas >= 9) {
			return 500;
		}
		
		// No va a llegar
		return 0;
	}
	
	
	
	/// <summary>
	/// Streaks above 5, and negative ones, pay the default 200.
	/// </summary>
	public static int GetRecompensaRacha (int num)
	{
		
		switch (num) {
		case 0:
			return 20;
		case 1:
			return 20;
		case 2:
			return 40;
		case 3:
			return 80;
		case 4:
			return 120;
		case 5:
			return 200;
		default:
			return 200;
		}
		
	}
}
