/*
 * Builds the data for a 100-step classroom round and offers coin bonuses while it plays.
 * GenerarSecuencia fills two parallel string arrays per step: the numbers to press and the board
 * slot for each one. GenerarSecuenciaTimeOut fills a float array with the seconds each step lasts.
 * All three arrays are created in Awake, so both generators must run after it. Update runs a
 * repeating timer while ClassRoomManager reports a live, started round and Photon is connected.
 * Each time the timer fires, MostrarMoneda rewrites step indiceSecuencia + 1 in place;
 * DestruirMoneda hides the coin and plays a short particle burst.
 */
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

/// <summary>
/// Builds the classroom round's 100 steps: which numbers to press in order, where each sits on the
/// board, how long each step lasts, and when a coin bonus is offered.
/// </summary>
public class ClassRoomGeneracion : MonoBehaviour
{
    /// <summary>
    /// Sizes all three arrays and bounds every generation loop; MostrarMoneda also checks against
    /// it so it never reads one step past the end.
    /// </summary>
    public const int SECUENCIAMAX = 100;

    /// <summary>
    /// Indexed by step; each entry is a "_"-separated list whose entry count matches the slot
    /// string for the same index.
    /// </summary>
    public string[] secuenciaMovimientos;
    public string[] secuenciaMovimientosPosicionesPizarra;
    /// <summary>
    /// Seconds allowed for each step, filled by GenerarSecuenciaTimeOut.
    /// </summary>
    public float[] secuenciaMovimientosTimeOut;
    /// <summary>
    /// Only MostrarMoneda reads this here, and it edits the step after this index rather than this
    /// one.
    /// </summary>
    public int indiceSecuencia;

    /// <summary>
    /// Set in Awake, so if several of these components wake, the last one to do so is kept.
    /// </summary>
    public static ClassRoomGeneracion instance;
    /// <summary>
    /// Measured from timeIni like the Update clock and starting at 0, so the first coin can appear
    /// 10.5 s after Start.
    /// </summary>
    private float timeUltimoRespawn;
    public GameObject moneda;
    public GameObject efecto;

    private float timeIni;
    /// <summary>
    /// The first coin comes after 10.5 s; later gaps are random between 15.5 and 21.5 s.
    /// </summary>
    private float timeRespawn = 10.5f;


    private void Awake()
    {
        secuenciaMovimientos = new string[SECUENCIAMAX];
        secuenciaMovimientosTimeOut = new float[SECUENCIAMAX];
        secuenciaMovimientosPosicionesPizarra = new string[SECUENCIAMAX];
        instance = this;
    }

    void Start()
    {
        timeIni = Time.time;
    }

    private void Update()
    {

        // The early return does not stop the clock, because elapsed time is always Time.time -
        // timeIni. A long stretch spent here still counts toward the gap, so the first eligible
        // frame afterwards can offer a coin straight away.
        if (ClassRoomManager.instance == null || !ClassRoomManager.instance.iniciado || ClassRoomManager.instance.muerto || !PhotonNetwork.connected)
            return;

        // Times are measured from Start, so timeUltimoRespawn is relative to timeIni.
        if ((Time.time - timeIni) - timeUltimoRespawn > timeRespawn)
        {
            // Example: timeIni 2 and Time.time 13 give an elapsed time of 11. Since 11 - 0 > 10.5,
            // the timer fires and stores 11; the next coin needs elapsed time above 11 plus the
            // new gap.
            timeUltimoRespawn = (Time.time - timeIni);
            // The float overload of Random.Range includes both ends, so gaps run from 15.5 to 21.5
            // s.
            timeRespawn = Random.Range(15.5f, 21.5f);
            MostrarMoneda();
        }
    }

    /// <summary>
    /// Each step is a "_"-joined string of the numbers 1..n in order, with a matching string of
    /// distinct board slots 1..8. For example "1_2_3" with slots "5_2_7". Later steps get more
    /// numbers and more chance of a trailing negative decoy.
    /// </summary>
    public string[] GenerarSecuencia()
    {
        string secuenciaString = string.Empty;
        string posicionesString = string.Empty;

        int cantidadNumeros = 0;
        // Kept outside the loops, so the value appended after the while is whichever slot that
        // loop last accepted.
        int numAleatorioPos = 0;

        // Holds the slots used in the current step so no slot repeats; cleared at each step.
        System.Collections.ArrayList posicionesPizarraSeleccionadasActualmente = new System.Collections.ArrayList();

        // Bands by step index: 0..3, 4..8, 9..17, 18..24, 25..44, 45..64 and 65..99. They draw
        // 2..4, 3..5, 4..5, 4..6, 4..7, 5..7 and 6..8 numbers. Every band except the first then
        // tries to add a decoy with its own chance.
        for (int i = 0; i < SECUENCIAMAX; i++)
        {
            if (i < 4)//Facil
            {
                // Random.Range with ints excludes the top, so steps 0..3 get 2 to 4 numbers.
                cantidadNumeros = Random.Range(2, 5);
                secuenciaString = string.Empty;
                posicionesString = string.Empty;

                posicionesPizarraSeleccionadasActualmente.Clear();

                // Only the slots are random; the numbers are always 1 to n in order.
                for (int j = 0; j < cantidadNumeros; j++)
                {
                    // Draws slots 1..8 until an unused one turns up; the Count < 8 guard keeps
                    // this from spinning once all eight are taken, which at most 8 numbers never
                    // reaches.
                    while (posicionesPizarraSeleccionadasActualmente.Count < 8)
                    {
                        // The int overload excludes the top, so this yields slots 1 to 8.
                        numAleatorioPos = Random.Range(1, 9);

                        if (posicionesPizarraSeleccionadasActualmente.Contains(numAleatorioPos))
                            continue;
                       
                        posicionesPizarraSeleccionadasActualmente.Add(numAleatorioPos);
                        break;
                    }

                    // The first entry is written without a separator, so the string never starts
                    // or ends with "_".
                    if (j != 0)
                    {
                        secuenciaString = secuenciaString + "_" + (j + 1);
                        posicionesString = posicionesString + "_" + (numAleatorioPos);
                    }
                    else
                    {
                        secuenciaString = (j + 1) + "";
                        posicionesString = (numAleatorioPos) + "";
                    }
                }
                secuenciaMovimientosPosicionesPizarra[i] = posicionesString;
                secuenciaMovimientos[i] = secuenciaString;
            }
            else if (i < 9)
            {
                // 3 to 5 numbers, with a 35% decoy chance below.
                cantidadNumeros = Random.Range(3, 6);
                secuenciaString = string.Empty;
                posicionesPizarraSeleccionadasActualmente.Clear();
                posicionesString = string.Empty;

                for (int j = 0; j < cantidadNumeros; j++)
                {
                    while (posicionesPizarraSeleccionadasActualmente.Count < 8)
                    {
                        numAleatorioPos = Random.Range(1, 9);

                        if (posicionesPizarraSeleccionadasActualmente.Contains(numAleatorioPos))
                            continue;

                        posicionesPizarraSeleccionadasActualmente.Add(numAleatorioPos);
                        break;
                    }

                    if (j != 0)
                    {
                        secuenciaString = secuenciaString + "_" + (j + 1);
                        posicionesString = posicionesString + "_" + (numAleatorioPos);
                    }
                    else
                    {
                        secuenciaString = (j + 1) + "";
                        posicionesString = (numAleatorioPos) + "";
                    }
                }

                secuenciaMovimientosPosicionesPizarra[i] = posicionesString;
                secuenciaMovimientos[i] = secuenciaString;

                // From step 4 on, a step may get an extra negative entry on a free slot, with a
                // chance that rises from 35% to 75% across the bands.
                SeleccionarNumNegativo(i, cantidadNumeros, 35, posicionesPizarraSeleccionadasActualmente);
            }
            else if (i<18)
            {
                // 4 or 5 numbers; the decoy chance is 45%.
                cantidadNumeros = Random.Range(4, 6);
                secuenciaString = string.Empty;
                posicionesString = string.Empty;
                posicionesPizarraSeleccionadasActualmente.Clear();
                for (int j = 0; j < cantidadNumeros; j++)
                {
                    while (posicionesPizarraSeleccionadasActualmente.Count < 8)
                    {
                        numAleatorioPos = Random.Range(1, 9);

                        if (posicionesPizarraSeleccionadasActualmente.Contains(numAleatorioPos))
                            continue;

                        posicionesPizarraSeleccionadasActualmente.Add(numAleatorioPos);
                        break;
                    }

                    if (j != 0)
                    {
                        secuenciaString = secuenciaString + "_" + (j + 1);
                        posicionesString = posicionesString + "_" + (numAleatorioPos);
                    }
                    else
                    {
                        secuenciaString = (j + 1) + "";
                        posicionesString = (numAleatorioPos) + "";
                    }
                }

                secuenciaMovimientos[i] = secuenciaString;
                secuenciaMovimientosPosicionesPizarra[i] = posicionesString;
                SeleccionarNumNegativo(i, cantidadNumeros, 45, posicionesPizarraSeleccionadasActualmente);
            }
            else if (i < 25)
            {
                // 4 to 6 numbers; the decoy chance is 55%.
                cantidadNumeros = Random.Range(4, 7);
                secuenciaString = string.Empty;
                posicionesString = string.Empty;
                posicionesPizarraSeleccionadasActualmente.Clear();

                for (int j = 0; j < cantidadNumeros; j++)
                {
                    while (posicionesPizarraSeleccionadasActualmente.Count < 8)
                    {
                        numAleatorioPos = Random.Range(1, 9);

                        if (posicionesPizarraSeleccionadasActualmente.Contains(numAleatorioPos))
                            continue;

                        posicionesPizarraSeleccionadasActualmente.Add(numAleatorioPos);
                        break;
                    }

                    if (j != 0)
                    {
                        secuenciaString = secuenciaString + "_" + (j + 1);
                        posicionesString = posicionesString + "_" + (numAleatorioPos);
                    }
                    else
                    {
                        secuenciaString = (j + 1) + "";
                        posicionesString = (numAleatorioPos) + "";
                    }
                }

                secuenciaMovimientos[i] = secuenciaString;
                secuenciaMovimientosPosicionesPizarra[i] = posicionesString;
                SeleccionarNumNegativo(i, cantidadNumeros, 55, posicionesPizarraSeleccionadasActualmente);
            }
            else if (i < 45)
            {
                // 4 to 7 numbers; the decoy chance is 60%.
                cantidadNumeros = Random.Range(4, 8);
                secuenciaString = string.Empty;
                posicionesString = string.Empty;
                posicionesPizarraSeleccionadasActualmente.Clear();
                for (int j = 0; j < cantidadNumeros; j++)
                {
                    while (posicionesPizarraSeleccionadasActualmente.Count < 8)
                    {
                        numAleatorioPos = Random.Range(1, 9);

                        if (posicionesPizarraSeleccionadasActualmente.Contains(numAleatorioPos))
                            continue;

                        posicionesPizarraSeleccionadasActualmente.Add(numAleatorioPos);
                        break;
                    }

                    if (j != 0)
                    {
                        secuenciaString = secuenciaString + "_" + (j + 1);
                        posicionesString = posicionesString + "_" + (numAleatorioPos);
                    }
                    else
                    {
                        secuenciaString = (j + 1) + "";
                        posicionesString = (numAleatorioPos) + "";
                    }
                }

                secuenciaMovimientos[i] = secuenciaString;
                secuenciaMovimientosPosicionesPizarra[i] = posicionesString;
                SeleccionarNumNegativo(i, cantidadNumeros, 60, posicionesPizarraSeleccionadasActualmente);
            }
            else if (i < 65)
            {
                // 5 to 7 numbers; the decoy chance is 70%.
                cantidadNumeros = Random.Range(5, 8);
                secuenciaString = string.Empty;
                posicionesString = string.Empty;
                posicionesPizarraSeleccionadasActualmente.Clear();
                for (int j = 0; j < cantidadNumeros; j++)
                {
                    while (posicionesPizarraSeleccionadasActualmente.Count < 8)
                    {
                        numAleatorioPos = Random.Range(1, 9);

                        if (posicionesPizarraSeleccionadasActualmente.Contains(numAleatorioPos))
                            continue;

                        posicionesPizarraSeleccionadasActualmente.Add(numAleatorioPos);
                        break;
                    }

                    if (j != 0)
                    {
                        secuenciaString = secuenciaString + "_" + (j + 1);
                        posicionesString = posicionesString + "_" + (numAleatorioPos);
                    }
                    else
                    {
                        secuenciaString = (j + 1) + "";
                        posicionesString = (numAleatorioPos) + "";
                    }
                }

                secuenciaMovimientos[i] = secuenciaString;
                secuenciaMovimientosPosicionesPizarra[i] = posicionesString;
                SeleccionarNumNegativo(i, cantidadNumeros, 70, posicionesPizarraSeleccionadasActualmente);
            }
            else
            {
                // 6 to 8 numbers. When 8 are drawn, every slot is taken, so the decoy call adds
                // nothing for that step.
                cantidadNumeros = Random.Range(6, 9);
                secuenciaString = string.Empty;
                posicionesString = string.Empty;
                posicionesPizarraSeleccionadasActualmente.Clear();
                for (int j = 0; j < cantidadNumeros; j++)
                {
                    while (posicionesPizarraSeleccionadasActualmente.Count < 8)
                    {
                        numAleatorioPos = Random.Range(1, 9);

                        if (posicionesPizarraSeleccionadasActualmente.Contains(numAleatorioPos))
                            continue;

                        posicionesPizarraSeleccionadasActualmente.Add(numAleatorioPos);
                        break;
                    }

                    if (j != 0)
                    {
                        secuenciaString = secuenciaString + "_" + (j + 1);
                        posicionesString = posicionesString + "_" + (numAleatorioPos);
                    }
                    else
                    {
                        secuenciaString = (j + 1) + "";
                        posicionesString = (numAleatorioPos) + "";
                    }
                }

                secuenciaMovimientos[i] = secuenciaString;
                secuenciaMovimientosPosicionesPizarra[i] = posicionesString;
                // Called after both strings for step i are stored, because SeleccionarNumNegativo
                // appends to them with +=.
                SeleccionarNumNegativo(i, cantidadNumeros, 75, posicionesPizarraSeleccionadasActualmente);
            }
        }

        // Returns the field itself rather than a copy, since arrays are reference types. Callers
        // holding it see later edits made by MostrarMoneda.
        return secuenciaMovimientos;
    }

    /// <summary>
    /// With porcentaje as a percent out of 100, adds "-k" (k from 1 to maxNumeroCadena - 1) plus
    /// one more unused slot; nothing is added if all 8 slots are taken.
    /// </summary>
    private void SeleccionarNumNegativo(int indice, int maxNumeroCadena, int porcentaje, System.Collections.ArrayList posicionesPizarraSeleccionadasActualmente)
    {
        int numActividad = 0;
        int numAleatorioPos = 0;

        // The slot check comes first, so a full board skips the random draw entirely.
        // Random.Range(0, 100) yields 0..99, so a porcentaje of 35 passes on 35 of the 100 values.
        if (posicionesPizarraSeleccionadasActualmente.Count < 8 && Random.Range(0, 100) < porcentaje)
        {
            // The top is excluded, so with 3 numbers the decoy is -1 or -2. Every calling band
            // draws at least 3 numbers, so this range is never empty.
            numActividad = -Random.Range(1, maxNumeroCadena);

            // The guard above leaves at least one free slot, so this loop always ends by accepting
            // a new slot.
            while (posicionesPizarraSeleccionadasActualmente.Count < 8)
            {
                numAleatorioPos = Random.Range(1, 9);

                if (posicionesPizarraSeleccionadasActualmente.Contains(numAleatorioPos))
                    continue;

                posicionesPizarraSeleccionadasActualmente.Add(numAleatorioPos);
                break;
            }

            // Appends to the strings already stored for this step, so it must run after the caller
            // writes them. Example: "1_2_3" with slots "5_2_7" can become "1_2_3_-2" with slots
            // "5_2_7_4".
            secuenciaMovimientosPosicionesPizarra[indice] += "_" + numAleatorioPos;
            secuenciaMovimientos[indice] += "_" + numActividad;
        }
    }

    /// <summary>
    /// Time per step shrinks by band: steps 0..3 get 3.75..4.5 s (2.5..3.0 times 1.5) and the last
    /// 30 get 0.9..1.4 s.
    /// </summary>
    public float[] GenerarSecuenciaTimeOut()
    {
        // These duration bands break at 4, 10, 20, 30, 50 and 70, not at the same indices as
        // GenerarSecuencia's bands.
        for (int i = 0; i < SECUENCIAMAX; i++)
        {
            // Only the first two bands are scaled by 1.5; the second gives 3.3 to 4.2 s.
            if (i < 4)
                secuenciaMovimientosTimeOut[i] = Random.Range(2.5f, 3.0f) * 1.5f;
            else if (i < 10)
                secuenciaMovimientosTimeOut[i] = Random.Range(2.2f, 2.8f) * 1.5f;
            else if (i < 20)
                secuenciaMovimientosTimeOut[i] = Random.Range(2f, 2.6f);
            else if (i < 30)
                secuenciaMovimientosTimeOut[i] = Random.Range(1.9f, 2.4f);
            else if (i < 50)
                secuenciaMovimientosTimeOut[i] = Random.Range(1.7f, 2.2f);
            else if (i < 70)
                secuenciaMovimientosTimeOut[i] = Random.Range(1.2f, 1.7f);
            else if (i < SECUENCIAMAX)
                secuenciaMovimientosTimeOut[i] = Random.Range(0.9f, 1.4f);
        }
        // Returns the field array itself, as GenerarSecuencia does.
        return secuenciaMovimientosTimeOut;
    }

    
    /// <summary>
    /// Marks the next step for a coin by replacing its last character with "0". Skipped before
    /// tutorial 5 is done, on the last step, or when the next step ends in a negative, seen as "-"
    /// in the second-to-last place. With a one-digit last entry, "1_2_3" becomes "1_2_0".
    /// </summary>
    public void MostrarMoneda()
    {
        // The checks rely on short-circuit order: the bound test runs before indexing at
        // indiceSecuencia + 1. Each step string has at least 3 characters ("1_2"), so Length - 2
        // is always a valid index. A trailing "-2" puts '-' there and blocks the coin.
        if (!GameConfig.GetTutorialHecho(TF.CLASSROOM)||indiceSecuencia + 1 >= SECUENCIAMAX||secuenciaMovimientos[indiceSecuencia + 1][secuenciaMovimientos[indiceSecuencia + 1].Length-2] =='-')
            return;

        // Only the final character changes and the slot string is left alone, so the 0 keeps the
        // slot of the entry it replaced. Calling this twice on the same step leaves the string
        // unchanged, since its last character is already "0".
        secuenciaMovimientos[indiceSecuencia + 1] = secuenciaMovimientos[indiceSecuencia + 1].Remove(secuenciaMovimientos[indiceSecuencia + 1].Length -1);
        secuenciaMovimientos[indiceSecuencia + 1] += "0";
        Debug.Log("ENTRA");
    }

    /// <summary>
    /// The burst runs as a coroutine on this component, so Unity stops it if this object is
    /// deactivated or destroyed before the 0.75 s pass.
    /// </summary>
    public void DestruirMoneda()
    {
        moneda.SetActive(false);
        StartCoroutine(ActivarDesactivarEfecto());
    }

    /// <summary>
    /// Turns the emitters on for 0.75 s for the coin burst, then off again with the effect hidden.
    /// </summary>
    IEnumerator ActivarDesactivarEfecto()
    {
        // The effect is switched on before the search, because GetComponentsInChildren without an
        // argument finds only active children.
        efecto.SetActive(true);

        foreach (ParticleEmitter pe in efecto.GetComponentsInChildren<ParticleEmitter>())
            pe.emit = true;

        yield return new WaitForSeconds(0.75f);

        efecto.SetActive(false);

        // Passes true to include inactive children, because efecto was just deactivated; without
        // it, no emitters would be found and they would keep emit set to true.
        foreach (ParticleEmitter pe in efecto.GetComponentsInChildren<ParticleEmitter>(true))
            pe.emit = false;
            
    }
}
