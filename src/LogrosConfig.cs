/*
 * Tracks achievements of five kinds, numbered 1 to 5, keeping for each kind an earned object and a
 * cached display object for the next level. SetLogros fills the earned slots, GetLogroMostrar
 * builds the display objects, and SetLogroConseguido promotes one to earned.
 * RecalcularLogrosConseguibles updates every display object's progress and counts those complete,
 * and GetLogrosConseguibles reports that count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogrosConfig {

	/// <summary>
	/// Earned achievement per kind, null until loaded or earned; its level sets the level the
	/// matching display object starts at.
	/// </summary>
	private LogroObject logroRacha;
	private LogroObject logroNivel;
	private LogroObject logroArticulos;
	private LogroObject logroPartidasNormalesGanadas;
	private LogroObject logroPartidasRankingGanadas;

	/// <summary>
	/// Display objects for the next level of each kind, reused once built until SetLogroConseguido
	/// clears them.
	/// </summary>
	private LogroObject logroRachaGUI;
	private LogroObject logroNivelGUI;
	private LogroObject logroArticulosGUI;
	private LogroObject logroPartidasNormalesGanadasGUI;
	private LogroObject logroPartidasRankingGanadasGUI;

	/// <summary>
	/// Complete display objects found by the last RecalcularLogrosConseguibles; 0 until that runs.
	/// </summary>
	private int contadorLogrosPendientes;

	private static LogrosConfig instance;

	public LogrosConfig() {
		
	}
	
	/// <summary>
	/// Creates the shared instance on first call; the constructor is public, so separate instances
	/// can also exist.
	/// </summary>
	public static LogrosConfig GetInstance() {
		
		if(instance == null) 
		{
			instance = new LogrosConfig();	
		}
		return instance;
	}

	public void SetLogros(IList logros)
	{
		if(logros == null)
		{
			return;
		}
		for(int i = 0; i < logros.Count; i++)
		{
			// Each element must be an IDictionary or the cast throws. A later entry of the same
			// kind replaces an earlier one, kinds outside 1 to 5 are dropped, and cached display
			// objects are not rebuilt.
			LogroObject logro = new LogroObject((IDictionary)logros[i]);

			switch(logro.GetTipo())
			{
			case 1: logroRacha = logro; break;
			case 2: logroNivel = logro; break;
			case 3: logroArticulos = logro; break;
			case 4: logroPartidasNormalesGanadas = logro; break;
			case 5: logroPartidasRankingGanadas = logro; break;
			default: break;
			}
		}
	}

	public LogroObject GetLogroMostrar(int tipo)
	{
		switch(tipo)
		{
		case 1:
			// Next level is the earned level plus one: an earned streak at level 2 gives a display
			// object at level 3, and with nothing earned it starts at 1. Other kinds return null.
			return logroRacha == null ? ConstruirLogroMostrar(1, 1) : ConstruirLogroMostrar(1, logroRacha.GetNivel() + 1);
			
		case 2:
			return logroNivel == null ? ConstruirLogroMostrar(2, 1) : ConstruirLogroMostrar(2, logroNivel.GetNivel() + 1);
			
		case 3:
			return logroArticulos == null ? ConstruirLogroMostrar(3, 1) : ConstruirLogroMostrar(3, logroArticulos.GetNivel() + 1);
			
		case 4:
			return logroPartidasNormalesGanadas == null ? ConstruirLogroMostrar(4, 1) : ConstruirLogroMostrar(4, logroPartidasNormalesGanadas.GetNivel() + 1);
			
		case 5:
			return logroPartidasRankingGanadas == null ? ConstruirLogroMostrar(5, 1) : ConstruirLogroMostrar(5, logroPartidasRankingGanadas.GetNivel() + 1);
		}
		
		return null;
	}

	/// <summary>
	/// A cached display object is returned as is, ignoring nivel; only an empty cache gets a new
	/// object at nivel.
	/// </summary>
	private LogroObject ConstruirLogroMostrar(int tipo, int nivel)
	{
		switch(tipo)
		{
		case 1:
			return logroRachaGUI == null? logroRachaGUI = new LogroObject(tipo, nivel) : logroRachaGUI;
			
		case 2:
			return logroNivelGUI == null ? logroNivelGUI = new LogroObject(tipo, nivel) : logroNivelGUI;

		case 3:
			return logroArticulosGUI == null ? logroArticulosGUI = new LogroObject(tipo, nivel) : logroArticulosGUI;

		case 4:
			return logroPartidasNormalesGanadasGUI == null? logroPartidasNormalesGanadasGUI = new LogroObject(tipo, nivel) : logroPartidasNormalesGanadasGUI;

		case 5:
			return logroPartidasRankingGanadasGUI == null? logroPartidasRankingGanadasGUI = new LogroObject(tipo, nivel) : logroPartidasRankingGanadasGUI;

		}
		
		return null;
	}

	/// <summary>
	/// Clearing the cache makes the next GetLogroMostrar build the following level. A second call
	/// before a rebuild copies null into the earned slot.
	/// </summary>
	public void SetLogroConseguido(int tipo)
	{
		switch(tipo)
		{
			case 1: logroRacha = logroRachaGUI; logroRachaGUI = null; break;
			case 2: logroNivel = logroNivelGUI; logroNivelGUI = null; break;
			case 3: logroArticulos = logroArticulosGUI; logroArticulosGUI = null; break;
			case 4: logroPartidasNormalesGanadas = logroPartidasNormalesGanadasGUI; logroPartidasNormalesGanadasGUI = null; break;
			case 5: logroPartidasRankingGanadas = logroPartidasRankingGanadasGUI; logroPartidasRankingGanadasGUI = null; break;			
		}
	}
	
	public void LogrosConseguibles() {

	}

	public int GetLogrosConseguibles()
	{
		return this.contadorLogrosPendientes;
	}

	/// <summary>
	/// Each display object is created first if missing, because its kind's progress method and
	/// GetCompletado are called on it directly.
	/// </summary>
	public void RecalcularLogrosConseguibles()
	{
		this.contadorLogrosPendientes = 0;
		
		if(logroRachaGUI == null)
		{
			logroRachaGUI = GetLogroMostrar(1);
		}
		logroRachaGUI.RecalcularPorcentajeRacha();
		if(logroRachaGUI.GetCompletado())
		{
			this.contadorLogrosPendientes++;
			UnityEngine.Debug.Log("** RACHA CONTADA");
		}
		
		if(logroNivelGUI == null)
		{
			logroNivelGUI = GetLogroMostrar(2);
		}
		logroNivelGUI.RecalcularPorcentajeNivel();
		if(logroNivelGUI.GetCompletado())
		{
			this.contadorLogrosPendientes++;
			UnityEngine.Debug.Log("** NIVEL CONTADA");
		}
		
		if(logroArticulosGUI == null)
		{
			logroArticulosGUI = GetLogroMostrar(3);
		}
		logroArticulosGUI.RecalcularPorcentajeTienda();
		if(logroArticulosGUI.GetCompletado())
		{
			this.contadorLogrosPendientes++;
			UnityEngine.Debug.Log("** Arti CONTADA");
		}

		if(logroPartidasNormalesGanadasGUI == null)
		{
			logroPartidasNormalesGanadasGUI = GetLogroMostrar(4);
		}
		logroPartidasNormalesGanadasGUI.RecalcularPorcentajePartidaNormal();
		if(logroPartidasNormalesGanadasGUI.GetCompletado())
		{
			this.contadorLogrosPendientes++;
			UnityEngine.Debug.Log("** Partidas Nom Gan CONTADA");
		}
		
		if(logroPartidasRankingGanadasGUI == null)
		{
			logroPartidasRankingGanadasGUI = GetLogroMostrar(5);
		}
		logroPartidasRankingGanadasGUI.RecalcularPorcentajePartidaRanking();
		if(logroPartidasRankingGanadasGUI.GetCompletado())
		{
			this.contadorLogrosPendientes++;
			UnityEngine.Debug.Log("** Partidas Rank Gan CONTADA");
		}
	}
	
}
