/*
 * Holds the player's avatar look as static state: a gender flag plus mesh and texture indices for
 * head, torso, legs and feet. The Get methods turn these indices into zero-padded three-digit
 * strings, and read a private set of fixed values instead while forzado is true. Three nine-slot
 * snapshot arrays let shop code save the current look, stage changes, restore a snapshot or
 * compare against one. SaveConfigInicio records a baseline, and the per-part update flags are
 * measured against it to decide whether the player's parts must be rebuilt.
 */
using UnityEngine;

public class PlayerConfig  {


    //Esto seria el codigo a usar para saber cuales son los indices a seleccionar a la hora de cargar


	#region referencias_genero
	// ¿Chico?
	public static bool chico = true;
	#endregion
	
	#region referencias_mallas
	public static int numMallaCabeza = 1;
	public static int numMallaTorso = 1;
	public static int numMallaPiernas = 1;
	public static int numMallaPies = 1;
	#endregion
	
	#region referencias_texturas
	public static int numTexturaCabeza = 1;
	public static int numTexturaTorso = 1;
	public static int numTexturaPiernas = 1;
	public static int numTexturaPies = 1;
	#endregion


    /// <summary>
    /// When true, every Get method and GetChico read the Forzado fields below instead of the public
    /// ones; the public fields keep their values meanwhile.
    /// </summary>
    private static bool forzado = false;
    private static bool chicoForzado = false;
    private static int numMallaCabezaForzado = 3;
    private static int numMallaTorsoForzado = 1;
    private static int numMallaPiernasForzado = 1;
    private static int numMallaPiesForzado = 1;

    private static int numTexturaCabezaForzado = 1;
    private static int numTexturaTorsoForzado = 1;
    private static int numTexturaPiernasForzado = 1;
    private static int numTexturaPiesForzado = 1;

    /// <summary>
    /// All three snapshots share one layout: slot 0 is gender (1 means chico, 0 chica), slots 1 to
    /// 4 the meshes of head, torso, legs and feet, and slots 5 to 8 the textures in the same part
    /// order, so a part's texture sits four slots after its mesh.
    /// </summary>
    private static int[] configOriTienda = new int[9];
    private static int[] configPreTienda = new int[9];
    private static int[] configPrevia = new int[9];
    /// <summary>
    /// Slots 0 to 3 are head, torso, legs and feet (shop category minus one), and slot 4 is gender.
    /// </summary>
    private static bool[] partesNecesitanUpdate = new bool[5];


    /// <summary>
    /// Each getter picks the forced or the normal index by forzado, then pads it, so a stored 3
    /// comes back as "003".
    /// </summary>
    public static string GetMallaCabeza() {
        if (forzado) {
            return NumeroTresDigitos(numMallaCabezaForzado);
        } else {
            return NumeroTresDigitos(numMallaCabeza);
        }
    }

    public static string GetMallaTorso() {
        if (forzado) {
            return NumeroTresDigitos(numMallaTorsoForzado);
        } else {
            return NumeroTresDigitos(numMallaTorso);
        }
    }

    public static string GetMallaPiernas() {
        if (forzado) {
            return NumeroTresDigitos(numMallaPiernasForzado);
        } else {
            return NumeroTresDigitos(numMallaPiernas);
        }
    }

    public static string GetMallaPies() {
        if (forzado) {
            return NumeroTresDigitos(numMallaPiesForzado);
        } else {
            return NumeroTresDigitos(numMallaPies);
        }
    }

    public static string GetTexturaCabeza() {
        if (forzado) {
            return NumeroTresDigitos(numTexturaCabezaForzado);
        } else {
            return NumeroTresDigitos(numTexturaCabeza);
        }
    }

    public static string GetTexturaTorso() {
        if (forzado) {
            return NumeroTresDigitos(numTexturaTorsoForzado);
        } else {
            return NumeroTresDigitos(numTexturaTorso);
        }
    }

    public static string GetTexturaPiernas() {
        if (forzado) {
            return NumeroTresDigitos(numTexturaPiernasForzado);
        } else {
            return NumeroTresDigitos(numTexturaPiernas);
        }
    }

    public static string GetTexturaPies() {
        if (forzado) {
            return NumeroTresDigitos(numTexturaPiesForzado);
        } else {
            return NumeroTresDigitos(numTexturaPies);
        }
    }


    public static bool GetChico() {
        if (forzado) {
            return chicoForzado;
        } else {
            return chico;
        }
    }



    /// <summary>
    /// Adds one zero below 100 and a second below 10: 7 gives "007", 42 gives "042", and 123 or
    /// 1500 come back with no padding.
    /// </summary>
    public static string NumeroTresDigitos(int num) {
        string mi_numero = string.Empty;

        if (num < 100) {
            mi_numero = mi_numero + "0";
            if (num < 10) {
                mi_numero = mi_numero + "0";
            }
        }
        mi_numero = mi_numero + num;

        return mi_numero;
    }

    /// <summary>
    /// Reads the public chico field directly, so unlike GetChico it ignores forzado.
    /// </summary>
    public static string GetStringChico() {

        if (chico) {
            return "chico";
        } else {
            return "chica";
        }


    }

    public static string GetStringChico(bool chic) {
        return chic ? "chico" : "chica";
    }




    //···· FUNCIONES TIENDA PreConfiguracion---->


    public static void SaveConfigPreTienda() {
        // Copies the current look into the staging snapshot that SetElementConfigPreTienda edits
        // and LoadConfigPreTiendaGuardada applies.
        configPreTienda[0] = chico ? 1 : 0;
        configPreTienda[1] = numMallaCabeza;
        configPreTienda[2] = numMallaTorso;
        configPreTienda[3] = numMallaPiernas;
        configPreTienda[4] = numMallaPies;
        configPreTienda[5] = numTexturaCabeza;
        configPreTienda[6] = numTexturaTorso;
        configPreTienda[7] = numTexturaPiernas;
        configPreTienda[8] = numTexturaPies;


    }

    /// <summary>
    /// Category 0 sets gender from malla alone, where only "1" counts as chico and textura is not
    /// read; categories 1 to 4 store the mesh at that slot and the texture four slots later, so
    /// category 2 with "3" and "7" sets slots 2 and 6. Other ids change nothing, and int.Parse
    /// throws on text that is not a number.
    /// </summary>
    public static void SetElementConfigPreTienda(int idCategoria, string malla, string textura) {
        switch (idCategoria) {
            case 0:
                configPreTienda[0] = malla == "1" ? 1 : 0;
                break;
            case 1:
                configPreTienda[1] = int.Parse(malla);
                configPreTienda[5] = int.Parse(textura);
                break;
            case 2:
                configPreTienda[2] = int.Parse(malla);
                configPreTienda[6] = int.Parse(textura);
                break;
            case 3:
                configPreTienda[3] = int.Parse(malla);
                configPreTienda[7] = int.Parse(textura);
                break;
            case 4:
                configPreTienda[4] = int.Parse(malla);
                configPreTienda[8] = int.Parse(textura);
                break;


        }


    }

    public static void LoadConfigPreTiendaGuardada() {
        // Writes all nine staged values back to the live fields, gender included.
        chico = configPreTienda[0] == 1 ? true : false;
        numMallaCabeza = configPreTienda[1];
        numMallaTorso = configPreTienda[2];
        numMallaPiernas = configPreTienda[3];
        numMallaPies = configPreTienda[4];
        numTexturaCabeza = configPreTienda[5];
        numTexturaTorso = configPreTienda[6];
        numTexturaPiernas = configPreTienda[7];
        numTexturaPies = configPreTienda[8];

    }



    //Leer y cargar informacion de la tienda donde ha aprendido al comprar----->

    public static void SaveConfigActual() {
        // This snapshot is the one LoadConfigGuardada restores and DiferenteConfiguracion compares
        // against.
        configPrevia[0] = chico ? 1 : 0;
        configPrevia[1] = numMallaCabeza;
        configPrevia[2] = numMallaTorso;
        configPrevia[3] = numMallaPiernas;
        configPrevia[4] = numMallaPies;
        configPrevia[5] = numTexturaCabeza;
        configPrevia[6] = numTexturaTorso;
        configPrevia[7] = numTexturaPiernas;
        configPrevia[8] = numTexturaPies;
    }

    public static void SaveConfigInicio() {


        // Clears every update flag before taking the baseline, so that right after this call
        // nothing reports a pending change.
        partesNecesitanUpdate[0] = false;
        partesNecesitanUpdate[1] = false;
        partesNecesitanUpdate[2] = false;
        partesNecesitanUpdate[3] = false;
        partesNecesitanUpdate[4] = false;

        configOriTienda[0] = chico ? 1 : 0;
        configOriTienda[1] = numMallaCabeza;
        configOriTienda[2] = numMallaTorso;
        configOriTienda[3] = numMallaPiernas;
        configOriTienda[4] = numMallaPies;
        configOriTienda[5] = numTexturaCabeza;
        configOriTienda[6] = numTexturaTorso;
        configOriTienda[7] = numTexturaPiernas;
        configOriTienda[8] = numTexturaPies;

    }

    public static void LoadConfigGuardada(){


        // Restores the live fields from the snapshot taken by SaveConfigActual.
        chico = configPrevia[0] == 1 ? true : false;
        numMallaCabeza = configPrevia[1];
        numMallaTorso = configPrevia[2];
        numMallaPiernas = configPrevia[3];
        numMallaPies = configPrevia[4];
        numTexturaCabeza = configPrevia[5];
        numTexturaTorso = configPrevia[6];
        numTexturaPiernas = configPrevia[7];
        numTexturaPies = configPrevia[8];


    }

    public static bool DiferenteConfiguracion() {

        // True as soon as any of the nine live values differs from configPrevia; gender is
        // compared by turning slot 0 back into a bool.
        if ((configPrevia[0] == 1) != chico ||
            configPrevia[1] != numMallaCabeza ||
            configPrevia[2] != numMallaTorso ||
            configPrevia[3] != numMallaPiernas ||
            configPrevia[4] != numMallaPies ||
            configPrevia[5] != numTexturaCabeza ||
            configPrevia[6] != numTexturaTorso ||
            configPrevia[7] != numTexturaPiernas ||
            configPrevia[8] != numTexturaPies


            ) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Builds mesh_texture pairs in head, torso, legs, feet order, then gender as 1 or 0; with the
    /// default values it gives "1_1_1_1_1_1_1_1_1". It reads the public fields and ignores forzado.
    /// </summary>
    public static string GetFormatRPCConfig() {
        return
            numMallaCabeza + "_" + numTexturaCabeza + "_" +
            numMallaTorso + "_" + numTexturaTorso + "_" +
            numMallaPiernas + "_" + numTexturaPiernas + "_" +
            numMallaPies + "_" + numTexturaPies + "_" + (chico ? 1 : 0);
    }

    #region funciones_orden_partes
    public static string StringTresDigitos(string num) {
        // Pads by string length rather than value: "5" gives "005" and "42" gives "042", while an
        // empty string or one longer than three characters comes back unchanged.
        switch (num.Length) {
            case 1:
                return "00" + num;

            case 2:
                return "0" + num;

            case 3:
                return num;

            default:
                return num;
        }
    }
    #endregion

    #region funciones_necesitaUpdate



    public static void ActualizarNecesitaUpdate(ItemTienda it) {
        // Expects a shop category from 1 to 4 and compares the item's mesh with configOriTienda at
        // that slot and its texture four slots later; for category 3 with mesh "2" and texture "1"
        // against a baseline legs of 2 and 1, flag 2 becomes false. Reselecting the original item
        // therefore clears the flag again.
        partesNecesitanUpdate[it.GetCategoria() - 1] = !(
            int.Parse(it.GetMalla()) == configOriTienda[it.GetCategoria()] &&
            int.Parse(it.GetTextura()) == configOriTienda[it.GetCategoria() + 4]);
    }

    public static void ActualizarNecesitaUpdateGenero(bool chico) {
        // The parameter hides the static chico field; the expression groups as (configOriTienda[0]
        // == 1) == chico, so the flag is set only when the chosen gender differs from the
        // baseline.
        partesNecesitanUpdate[4] = !(configOriTienda[0] == 1 == chico);
    }

    public static bool CheckNecesitoActualizarPartesPlayer() {
        
        // True if any of the five parts, gender included, differs from the baseline recorded by
        // SaveConfigInicio.
        if (
            partesNecesitanUpdate[0]
            ||
            partesNecesitanUpdate[1]
            ||
            partesNecesitanUpdate[2] 
            ||
            partesNecesitanUpdate[3]
            ||
            partesNecesitanUpdate[4]

            ) {
            return true;
        }else{
            return false;
        }
    }


    #endregion


}
