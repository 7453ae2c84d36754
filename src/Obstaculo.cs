/*
 * Stores a player number and an obstacle number; Iniciar also re-enables every listed collider,
 * while IniciarExterno only stores the numbers.
 */
using UnityEngine;

public class Obstaculo : MonoBehaviour 
{
    public Collider[] colliders;
    public int jugador;
    public int obstaculo;	

    public void Iniciar(int jug, int obsta)
    {
        foreach (Collider cl in colliders)
        {
            cl.enabled = true;
        }

        jugador = jug;
        obstaculo = obsta;
    }

    public void IniciarExterno(int jug, int obsta)
    {
        jugador = jug;
        obstaculo = obsta;
    }
}
