using UnityEngine;
using System.Collections;

/// <summary>
/// One achievement at one tier. tipo, from 1 to 5, picks the tables, and nivel is a 1-based tier
/// index into them.
/// </summary>
public class LogroObject {
    private const int MAX_TIPO_1 = 5;
    private const int MAX_TIPO_2 = 11;
    private const int MAX_TIPO_3 = 7;
    private const int MAX_TIPO_4 = 11;
    private const int MAX_TIPO_5 = 9;

    private int tipo; //1-racha, 2-nivel, 3-tienda, 4-normal, 5-ranking
    private int nivel = 1;
    private int recompensa; //valor en diamantes o en monedas
    private string titulo = string.Empty;
    private string subtitulo = string.Empty;
    private bool ultimo = false;
    private bool monedaOro = true;
    private bool completado = false;
    private bool bloqueado = false;

    private float porcentajeConseguido = 0;

    //FORMULAS PARA HALLAR EL ACUMULADOR
    private float[] ACUMULADOR_TIPO_1_NECESARIO = new float[5] { 5, 10, 20, 50, 100 };

    /// <summary>
    /// Tipos 1 and 2 hold absolute targets. Tipos 3 to 5 hold per-tier increments that add up
    /// across tiers.
    /// </summary>
    private float[] ACUMULADOR_TIPO_2_NECESARIO = new float[11] { 3, 6, 12, 20, 30, 40, 50, 60, 75, 85, 99 }; //VA CON LEVEL DE GameConfig (GameConfig.GetLevel())
    private float[] ACUMULADOR_TIPO_3_NECESARIO = new float[7] { 3, 6, 12, 20, 30, 60, 100 }; //VA CON COMPRAS TOTALES DE GameConfig
    private float[] ACUMULADOR_TIPO_4_NECESARIO = new float[11] { 3, 5, 10, 20, 30, 50, 100, 200, 350, 500, 1000 }; //VA CON GANAR X PARTIDAS EN NORMAL (GameConfig.partidasNormalesGanadas)
    private float[] ACUMULADOR_TIPO_5_NECESARIO = new float[9] { 5, 10, 25, 50, 100, 250, 500, 1000, 2500 }; //VA CON GANAR X PARTIDAS EN RANKING (GameConfig.partidasRankingGanadas)



    //FÓRMULAS DE RECOMPENSA
    private int[] RECOMPENSAS_TIPO_1 = new int[5] { 400, 1000, 2500, 5000, 10000 };
    private int[] RECOMPENSAS_TIPO_2 = new int[11] { 200, 800, 1200, 2000, 3500, 5000, 7500, 10000, 15000, 20000, 25000 };
    private int[] RECOMPENSAS_TIPO_3 = new int[7] { 100, 200, 400, 800, 1200, 3000, 6000 };
    private int[] RECOMPENSAS_TIPO_4 = new int[11] { 60, 100, 200, 400, 600, 1000, 2000, 4000, 7000, 10000, 20000 };
    private int[] RECOMPENSAS_TIPO_5 = new int[9] { 2, 4, 10, 15, 20, 30, 45, 75, 100 }; //En DIAMANTES, el resto estan en monedas
    /// <summary>
    /// Indexed by tipo - 1.
    /// </summary>
    private bool[] TIPOS_MONEDA_ORO = new bool[] { true, true, true, true, false }; //El ultimo es false porque se cobra en diamantes

    //necesario para construirlo con los datos del WebService
    public LogroObject(System.Collections.IDictionary datos) {
        // Each field arrives as a map whose "S" entry holds the number as a string, and int.Parse
        // throws on anything else. Other keys are ignored.
        foreach (System.Collections.DictionaryEntry entry in datos) {
            if (entry.Key.Equals("id_logro")) {
                System.Collections.IDictionary content = (System.Collections.IDictionary)entry.Value; //extraigo el campo que quiero con una linea            
                tipo = int.Parse((string)content["S"]);
            } else if (entry.Key.Equals("nivel")) {
                System.Collections.IDictionary content = (System.Collections.IDictionary)entry.Value; //extraigo el campo que quiero con una linea            
                nivel = int.Parse((string)content["S"]);
            }
        }
        Configurar();
    }

    public LogroObject(int tip, int niv) {
        tipo = tip;
        nivel = niv;
        Configurar();
    }

    private void Configurar() {
        // This runs before the switch, so a tipo outside 1 to 5 throws here instead of reaching
        // the default branch. A nivel below 1 throws on the table lookups.
        monedaOro = TIPOS_MONEDA_ORO[tipo - 1];
        switch (tipo) {
            case 1: //RACHA
                // A tier past the end of the table is shown as the last one and flagged bloqueado.
                if(nivel > MAX_TIPO_1) {
                    nivel = MAX_TIPO_1;
                    bloqueado = true; //bloquea el logro, mostrandolo de manera diferente
                }
                titulo = Language.Get("LOGRO_RACHA_" + nivel);
                subtitulo = string.Format(Language.Get("OBJETIVO_LOGRO_RACHA"), ACUMULADOR_TIPO_1_NECESARIO[nivel-1]);
                recompensa = RECOMPENSAS_TIPO_1[nivel-1];
                porcentajeConseguido = CalculoPorcentajeRacha();
            break;

            case 2: //NIVEL
                if(nivel > MAX_TIPO_2) {
                    nivel = MAX_TIPO_2;
                    bloqueado = true; //bloquea el logro, mostrandolo de manera diferente
                }
                titulo = Language.Get("LOGRO_NIVEL_" + nivel);
                subtitulo = string.Format(Language.Get("OBJETIVO_LOGRO_NIVEL"), ACUMULADOR_TIPO_2_NECESARIO[nivel-1]);
                recompensa = RECOMPENSAS_TIPO_2[nivel-1];
                porcentajeConseguido = CalculoPorcentajeNivel();
            break;

            case 3: //TIENDA
                if(nivel > MAX_TIPO_3) {
                    nivel = MAX_TIPO_3;
                    bloqueado = true; //bloquea el logro, mostrandolo de manera diferente
                }
                titulo = Language.Get("LOGRO_TIENDA_" + nivel);
                // For tipos 3 to 5 the subtitle shows this tier's increment, not the running
                // total.
                subtitulo = string.Format(Language.Get("OBJETIVO_LOGRO_TIENDA"), ACUMULADOR_TIPO_3_NECESARIO[nivel-1]);
                recompensa = RECOMPENSAS_TIPO_3[nivel-1];
                porcentajeConseguido = CalculoPorcentajeTienda();
                break;

            case 4: //NORMAL
                if(nivel > MAX_TIPO_4) {
                    nivel = MAX_TIPO_4;
                    bloqueado = true; //bloquea el logro, mostrandolo de manera diferente
                }
                titulo = Language.Get("LOGRO_NORMAL_" + nivel);
                subtitulo = string.Format(Language.Get("OBJETIVO_LOGRO_NORMAL"), ACUMULADOR_TIPO_4_NECESARIO[nivel-1]);
                recompensa = RECOMPENSAS_TIPO_4[nivel-1];
                porcentajeConseguido = CalculoPorcentajePartidasNormales();
                break;

            case 5: //RANKING
                if(nivel > MAX_TIPO_5) {
                    nivel = MAX_TIPO_5;
                    bloqueado = true; //bloquea el logro, mostrandolo de manera diferente
                }
                titulo = Language.Get("LOGRO_RANKING_" + nivel);
                subtitulo = string.Format(Language.Get("OBJETIVO_LOGRO_RANKING"), ACUMULADOR_TIPO_5_NECESARIO[nivel-1]);
                recompensa = RECOMPENSAS_TIPO_5[nivel-1];
                porcentajeConseguido = CalculoPorcentajePartidasRanking();
                break;

            default:
                //no debería llegar nunca
                nivel = 0;
                titulo = "ERROR";
                subtitulo = "ERROR";
                recompensa = 0;
                porcentajeConseguido = 0;
            break;
        }

        //calculo lo que tengo hecho en los diferentes casos (segun gameConfig y demás variables del juego) y filtro
        if(porcentajeConseguido >= 1) {
            porcentajeConseguido = 1;
            completado = true;
        } else if(porcentajeConseguido < 0) {
            porcentajeConseguido = 0;
        }

        // For example, 0.7 becomes 70.
        porcentajeConseguido = Mathf.Round(porcentajeConseguido * 100.0f);
    }

    //GETTERS
    public int GetTipo() { return tipo; }
    public int GetNivel() { return nivel; }
    public string GetTitulo() { return titulo; }
    public string GetSubtitulo() { return subtitulo; }
    public int GetRecompensa() { return recompensa; }
    public bool GetMonedaOro() { return monedaOro; } //True = Moneda, False = Diamante
    public float GetPorcentaje() { return porcentajeConseguido; }
    public bool GetCompletado() { return completado; }
    public bool GetUltimo() { return ultimo; }
    public bool GetBloqueado() { return bloqueado; }

    private float CalculoPorcentajeRacha() {
        // Streak 7 at nivel 2 gives 7 / 10 = 0.7.
        return (GameConfig.rachaEntrarJuegoLogro / ACUMULADOR_TIPO_1_NECESARIO[nivel-1]);
    }

    private float CalculoPorcentajeNivel() {
        float miMinLvl = 0;
        if(nivel >= 2) {
            miMinLvl = ACUMULADOR_TIPO_2_NECESARIO[nivel-2];
        }
        // Progress within the tier's band. Level 9 at nivel 3 gives (9 - 6) / (12 - 6) = 0.5.
        return ((GameConfig.GetLevel() - miMinLvl) / (ACUMULADOR_TIPO_2_NECESARIO[nivel-1] - miMinLvl));
    }

    private float CalculoPorcentajeTienda() {
        float valorMinLogro = 0;
        if(nivel >= 2) {
            // The thresholds of earlier tiers add up to the base. With 15 purchases at nivel 3 the
            // base is 3 + 6 = 9, and (15 - 9) / 12 = 0.5.
            for(int i=0; i < nivel-1; i++) {
                valorMinLogro += ACUMULADOR_TIPO_3_NECESARIO[i];
            }
        }

        return ((GameConfig.articulosComprados - valorMinLogro) / ACUMULADOR_TIPO_3_NECESARIO[nivel-1]);
    }

    private float CalculoPorcentajePartidasNormales() {
        float valorMinLogro = 0;
        if(nivel >= 2) {
            // The base is built the same way, so nivel 3 starts after 3 + 5 = 8 normal wins and
            // needs 10 more.
            for(int i = 0; i < nivel-1; i++) {
                valorMinLogro += ACUMULADOR_TIPO_4_NECESARIO[i];
            }
        }

        return ((GameConfig.partidasNormalesGanadas - valorMinLogro) / ACUMULADOR_TIPO_4_NECESARIO[nivel-1]);
    }

    private float CalculoPorcentajePartidasRanking() {
        float valorMinLogro = 0;
        if(nivel >= 2) {
            // nivel 3 starts after 5 + 10 = 15 ranking wins and needs 25 more.
            for(int i = 0; i < nivel-1; i++) {
                valorMinLogro += ACUMULADOR_TIPO_5_NECESARIO[i];
            }
        }

        return ((GameConfig.partidasRankingGanadas - valorMinLogro) / ACUMULADOR_TIPO_5_NECESARIO[nivel-1]);
    }

    //recalcula porcentaje de forma local (sin pasar por un WS) según la nueva racha registrada en GameConfig
    public void RecalcularPorcentajeRacha() {
        // completado is only ever set to true, never cleared, so it stays set even if the count
        // later drops.
        porcentajeConseguido = CalculoPorcentajeRacha();
        if(porcentajeConseguido >= 1) {
            porcentajeConseguido = 1;
            completado = true;
        } else if(porcentajeConseguido < 0) {
            porcentajeConseguido = 0;
        }

        porcentajeConseguido = Mathf.Round(porcentajeConseguido * 100.0f);
    }

    //recalcula porcentaje de forma local (sin pasar por un WS) según las nuevas compras registradas en GameConfig
    public void RecalcularPorcentajeTienda() {
        porcentajeConseguido = CalculoPorcentajeTienda();
        if(porcentajeConseguido >= 1) {
            porcentajeConseguido = 1;
            completado = true;
        } else if(porcentajeConseguido < 0) {
            porcentajeConseguido = 0;
        }

        porcentajeConseguido = Mathf.Round(porcentajeConseguido * 100.0f);
    }

    //recalcula porcentaje de forma local (sin pasar por un WS) según el nuevo nivel registrado en GameConfig
    public void RecalcularPorcentajeNivel() {
        porcentajeConseguido = CalculoPorcentajeNivel();
        if(porcentajeConseguido >= 1) {
            porcentajeConseguido = 1;
            completado = true;
        } else if(porcentajeConseguido < 0) {
            porcentajeConseguido = 0;
        }

        porcentajeConseguido = Mathf.Round(porcentajeConseguido * 100.0f);
    }

    //recalcula porcentaje de forma local (sin pasar por un WS) según las partidas normales ganadas registradas en GameConfig
    public void RecalcularPorcentajePartidaNormal() {
        porcentajeConseguido = CalculoPorcentajePartidasNormales();
        if(porcentajeConseguido >= 1) {
            porcentajeConseguido = 1;
            completado = true;
        } else if(porcentajeConseguido < 0) {
            porcentajeConseguido = 0;
        }

        porcentajeConseguido = Mathf.Round(porcentajeConseguido * 100.0f);
    }

    //recalcula porcentaje de forma local (sin pasar por un WS) según las partidas de ranking ganadas registradas en GameConfig
    public void RecalcularPorcentajePartidaRanking() {
        porcentajeConseguido = CalculoPorcentajePartidasRanking();
        if(porcentajeConseguido >= 1) {
            porcentajeConseguido = 1;
            completado = true;
        } else if(porcentajeConseguido < 0) {
            porcentajeConseguido = 0;
        }

        porcentajeConseguido = Mathf.Round(porcentajeConseguido * 100.0f);
    }

    public float AcumuladorTipoNecesario() {
        return ACUMULADOR_TIPO_1_NECESARIO[nivel-1];
    }
}
