using UnityEngine;
using System.Collections;

public class MenuRachaDiaria : MonoBehaviour
{
    public GameObject panel;	// Elemento padre del componente
	public UILabel textoRacha;	// Texto de la racha conseguida
	public UISprite[] celdas;   // Vector de imagenes de la racha
	public GameObject monedaGold;// Icono de la moneda
	
	/// <summary>
	/// Calculos del texto del canvas cuando se activa
	/// </summary>
	public void MostrarRecompensaDiaria()
    {
		StartCoroutine(Iniciar());
    }
	
	/// <summary>
	/// Activa el panel de de la racha y guarda todos los valores 
	/// </summary>
	/// <returns>The script.</returns>
	private IEnumerator Iniciar()
	{
        yield return new WaitForSeconds(0.5f);
		panel.SetActive(true);

        // Only the first five cells are filled, so a streak above 5 marks every cell and never
        // indexes past celdas[4]; celdas needs at least five entries.
        for (int i = 0; i < GameConfig.rachaEntrarJuego; i++)
		{
			celdas[i].spriteName ="boton_recompensa_verde";
			if (i == 4)
				break;
		}

        // Cleared here so the popup is not shown again for the same streak.
        GameConfig.mostrarRachaJuego = false;

        StartCoroutine(AutoCerrar());

        // Waits one frame after activating the panel before the label text is built and measured.
        yield return 0;

        this.textoRacha.text += " +" + GameConfig.rachaEntrarJuego + " = " + BalanceoJuego.GetRecompensaRacha(GameConfig.rachaEntrarJuego);

        // The printed size is scaled by the label's local scale, so the coin is placed 2 units
        // right of the text's half width from the label's centre.
        Vector2 sizeTexto = textoRacha.font.CalculatePrintedSize(textoRacha.text, false, UIFont.SymbolStyle.None) * textoRacha.transform.localScale.x;
        monedaGold.transform.localPosition = new Vector3(textoRacha.transform.localPosition.x + 2 + sizeTexto.x/2, monedaGold.transform.localPosition.y, monedaGold.transform.localPosition.z);
    }
	
	/// <summary>
	/// Auto cerrar de la recompensa de juego
	/// </summary>
	/// <returns>The close.</returns>
	private IEnumerator AutoCerrar()
	{
		yield return new WaitForSeconds(6);	
	}
	
	/// <summary>
	/// Metodo para cerrar la recompensa del panel
	/// </summary>
	public void ClickAndCloseDiaria()
    {
		panel.SetActive(false);
       
    }

}
