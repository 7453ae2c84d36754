/*
 * Spawns obstacles and bonus coins in front of each runner in a networked race, either at random
 * on a shrinking timer or from a scripted list picked by the current challenge. Awake fills
 * RunnerManager's per-player pools with inactive copies of every prefab, and Start sets the clock
 * origin and lets DefinirRetos build the challenge tables. Update decides when the local player
 * spawns next and sends a SpawnObstacle or SpawnMoneda RPC to every client. On each client,
 * InstanciarObstaculo takes an object from the sender's pool, places it in that player's lane and
 * starts its Obstaculo component. DestroyMoneda, DestruirMoneda and DestroyPajaro find objects by
 * name and put them back in those pools.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Derives from Photon.MonoBehaviour to get photonView, which sends the spawn RPCs. SpawnObstacle
/// and SpawnMoneda are the receivers on every client, so the same component must exist on each
/// client under the same PhotonView.
/// </summary>
public class GeneracionObstaculosRunner : Photon.MonoBehaviour {

    /// <summary>
    /// Indexed by obstacle type, the same number that travels in the SpawnObstacle RPC and keys the
    /// pools. Awake reads entries 0 to 13 without checks, so the array needs at least fourteen
    /// prefabs. Type 14 is the coin and comes from monedaExtra, not from this array.
    /// </summary>
    public GameObject[] obstaculosPrefab;
    /// <summary>
    /// Number of spawns handled so far on this client. RetoObstaculos uses it as its position in
    /// numObstaculos, and its meta branch adds one more.
    /// </summary>
    int indiceSpawneados = 0;

    /// <summary>
    /// The tier arrays hold prefab indices, not positions. RandomSpawnObstacle lets
    /// GenerarAleatorioNoRepeticiones pick a position in one array and returns the value stored
    /// there. Up to two positions are excluded on each pick. With only two entries both can be
    /// excluded, which leaves an empty candidate list, so each tier in use needs at least three
    /// entries.
    /// </summary>
    public int[] indicePrefabFaciles;
    public int[] indicePrefabMedios;
    public int[] indicePrefabDificiles;
    public int[] indicePrefabMuyDificiles;

    /// <summary>
    /// Lane spawn points. Spawns reach them through RunnerManager.conversorPosiciones[numJugador -
    /// 1]. Awake indexes them directly by player slot, only to give the pooled copies a first
    /// position. Awake touches indices 0 to MAXPLAYERS - 1, so the array needs at least MAXPLAYERS
    /// entries.
    /// </summary>
    public GameObject[] respawnPositions;

    /// <summary>
    /// The two most recent positions returned by GenerarAleatorioNoRepeticiones, newest first. -1
    /// matches no position, so the first two picks exclude nothing or only one position. They store
    /// array positions, not prefab numbers, and all tiers share them. After a tier change they
    /// exclude the same positions in the new array.
    /// </summary>
    public int ultimoIndiceSpawneado = -1;
    public int penultimoIndiceSpawneado = -1;

    /// <summary>
    /// Seconds between spawn ticks. Random mode starts at 4 and SwitchTimeSpawn lowers it after
    /// every tick, down to 2.6. Reto mode keeps 4 for the first entry, then replaces it with the
    /// timeObstaculos value of the entry just sent.
    /// </summary>
    float timeRespawn = 4f;

    /// <summary>
    /// The object most recently placed by InstanciarObstaculo, or the meta from RetoObstaculos.
    /// Each spawn overwrites it, whichever player the object belongs to.
    /// </summary>
    public GameObject ultimoSpawneado;

    /// <summary>
    /// Spawn times are kept in seconds since timeIni, not in raw Time.time. timeUltimoRespawn is
    /// the moment of the last obstacle tick, and each pause pushes it forward by the pause's
    /// length. The coin pair below works the same way with a fixed 10-second period.
    /// </summary>
    float timeUltimoRespawn = 0f;
    float timeRespawnMoneda = 10f;
    float timeUltimoRespawnMoneda = 0f;

    /// <summary>
    /// Clock origin for every spawn timer, set in Start. Update compares Time.time - timeIni with
    /// the times of the last ticks.
    /// </summary>
    float timeIni;

    /// <summary>
    /// Time.time at which the current pause began, or 0 while not paused. Update treats 0 as "no
    /// pause in progress".
    /// </summary>
    float tiempoIniPausado = 0f;
    float tiempoAddPausado = 0f;

    /// <summary>
    /// Set in Awake. If a scene has more than one instance, the last Awake to run wins.
    /// </summary>
    public static GeneracionObstaculosRunner instance;

    /// <summary>
    /// Finish object placed by RetoObstaculos when it reaches a -2 entry. It is instantiated each
    /// time and never pooled.
    /// </summary>
    public GameObject prefabMeta;

    /// <summary>
    /// Parallel challenge tables filled by DefinirRetos. numObstaculos[i] is the type to send and
    /// timeObstaculos[i] is the gap before the next entry; -2 marks the meta. Timer challenges set
    /// only timeObstaculos[0], the survival time, and leave numObstaculos null. Both stay null when
    /// DefinirRetos returns early or numReto has no case.
    /// </summary>
    int[] numObstaculos;
    float[] timeObstaculos;

    /// <summary>
    /// Set by the timer challenges. It keeps Update out of the scripted branch, so those challenges
    /// play with random spawns and coins while GanarCronometro counts down.
    /// </summary>
    bool retoCronometro = false;

    /// <summary>
    /// Coin prefab, pooled under key 14 and spawned through SpawnMoneda.
    /// </summary>
    public GameObject monedaExtra;

    // Use this for initialization
    void Awake()
    {
        // The pooling below dereferences RunnerManager.instance and its colaObjetos lists.
        // RunnerManager must therefore have set its instance before this Awake runs.
        instance = this;

        retoCronometro = false;

        // Each player slot gets two copies of every type from 0 to 13 plus two coins: 2 copies ×
        // 15 keys = 30 inactive objects per slot.
        for (int i = 0; i < RunnerManager.MAXPLAYERS; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                // Pooled copies start at the slot's raw spawn point. InstanciarObstaculo moves
                // each one to the lane from conversorPosiciones when it is used, so this position
                // only matters while the object is hidden.
                GameObject go = Instantiate(obstaculosPrefab[0], respawnPositions[i].transform.position, obstaculosPrefab[0].transform.rotation) as GameObject;
                // Names follow slot_type_copy, so slot 2, type 3, second copy gives 2_3_1.
                // GameObject.Find returns the first active object with a matching name, and
                // DestroyMoneda and DestroyPajaro use such names to tie a hit object back to its
                // pool.
                go.name = i + "_" + 0 + "_" + j;
                // Deactivated so the copy is neither drawn nor simulated, and GameObject.Find
                // cannot see it, until InstanciarObstaculo turns it on.
                go.SetActive(false);
                // colaObjetos[i] is keyed by type, and InstanciarObstaculo later asks Get for an
                // object by that same key. The key must therefore equal the prefab index.
                RunnerManager.instance.colaObjetos[i].Add(0, go);

                // Types 1 to 13 repeat the same steps, each using its own prefab index as the pool
                // key.
                go = Instantiate(obstaculosPrefab[1], respawnPositions[i].transform.position, obstaculosPrefab[1].transform.rotation) as GameObject;
                go.name = i + "_" + 1 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(1, go);

                go = Instantiate(obstaculosPrefab[2], respawnPositions[i].transform.position, obstaculosPrefab[2].transform.rotation) as GameObject;
                go.name = i + "_" + 2 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(2, go);

                go = Instantiate(obstaculosPrefab[3], respawnPositions[i].transform.position, obstaculosPrefab[3].transform.rotation) as GameObject;
                go.name = i + "_" + 3 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(3, go);

                go = Instantiate(obstaculosPrefab[4], respawnPositions[i].transform.position, obstaculosPrefab[4].transform.rotation) as GameObject;
                go.name = i + "_" + 4 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(4, go);

                go = Instantiate(obstaculosPrefab[5], respawnPositions[i].transform.position, obstaculosPrefab[5].transform.rotation) as GameObject;
                go.name = i + "_" + 5;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(5, go);

                go = Instantiate(obstaculosPrefab[6], respawnPositions[i].transform.position, obstaculosPrefab[6].transform.rotation) as GameObject;
                go.name = i + "_" + 6 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(6, go);

                go = Instantiate(obstaculosPrefab[7], respawnPositions[i].transform.position, obstaculosPrefab[7].transform.rotation) as GameObject;
                go.name = i + "_" + 7 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(7, go);

                go = Instantiate(obstaculosPrefab[8], respawnPositions[i].transform.position, obstaculosPrefab[8].transform.rotation) as GameObject;
                go.name = i + "_" + 8 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(8, go);

                go = Instantiate(obstaculosPrefab[9], respawnPositions[i].transform.position, obstaculosPrefab[9].transform.rotation) as GameObject;
                go.name = i + "_" + 9 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(9, go);

                go = Instantiate(obstaculosPrefab[10], respawnPositions[i].transform.position, obstaculosPrefab[10].transform.rotation) as GameObject;
                go.name = i + "_" + 10 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(10, go);

                go = Instantiate(obstaculosPrefab[11], respawnPositions[i].transform.position, obstaculosPrefab[11].transform.rotation) as GameObject;
                go.name = i + "_" + 11 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(11, go);

                go = Instantiate(obstaculosPrefab[12], respawnPositions[i].transform.position, obstaculosPrefab[12].transform.rotation) as GameObject;
                go.name = i + "_" + 12 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(12, go);

                go = Instantiate(obstaculosPrefab[13], respawnPositions[i].transform.position, obstaculosPrefab[13].transform.rotation) as GameObject;
                go.name = i + "_" + 13 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(13, go);

                // Coins are pooled the same way under key 14, the type number that SpawnMoneda
                // passes to InstanciarObstaculo.
                go = Instantiate(monedaExtra, respawnPositions[i].transform.position, monedaExtra.transform.rotation) as GameObject;
                go.name = i + "_" + 14 + "_" + j;
                go.SetActive(false);
                RunnerManager.instance.colaObjetos[i].Add(14, go);
            }
        }

    }

    // Use this for initialization
    void Start () {
        // Spawn timers count from here, not from the moment RunnerManager sets iniciado. Update
        // does nothing before iniciado, and timeUltimoRespawn stays 0 until then. If the race
        // starts more than 4 seconds after Start, the first obstacle tick fires on the first
        // active frame.
        timeIni = Time.time;

        // Start runs after the Awake calls of the objects loaded with the scene, so
        // RunnerManager.instance is normally set when DefinirRetos writes extraVelInicial.
        DefinirRetos();
    }

    void Update()
    {
        // Nothing spawns before the race starts, after this player dies, after the race ends, or
        // while offline. During these frames the pause bookkeeping below does not run either.
        if (RunnerManager.instance == null || !RunnerManager.instance.iniciado || RunnerManager.instance.muerto || RunnerManager.instance.finalizada || !PhotonNetwork.connected)
        {
            return;
        }

        // A pause is recorded once, on the first paused frame, by storing its start time. The zero
        // test stops later paused frames from moving that start.
        if (RunnerManager.instance.pausar && tiempoIniPausado == 0)
        {
            tiempoIniPausado = Time.time;
        }
        else if (!RunnerManager.instance.pausar && tiempoIniPausado != 0)
        {
            // On the first unpaused frame, the pause length is added to the last obstacle tick and
            // to RunnerManager.tiempoInicio. Example: a pause from 20 s to 27 s adds 7 s, so a
            // tick last made at 18 s now counts as 25 s. The next spawn therefore does not fire
            // the moment play resumes.
            timeUltimoRespawn += (Time.time - tiempoIniPausado);

            RunnerManager.instance.tiempoInicio += (Time.time - tiempoIniPausado);
            // Back to the "not paused" sentinel, so the next pause is recorded afresh.
            tiempoIniPausado = 0;
        }

        // Skips spawning on every paused frame, including the first one, which only recorded the
        // start time.
        if (RunnerManager.instance.pausar)
        {
            return;
        }

        // Scripted branch: a reto is active, it is not a timer challenge, and the tutorial is
        // done. DefinirRetos builds the tables only when NetworkManager.retoGame and the same
        // tutorial flag are set. GanarGui.retoMode and NetworkManager.retoGame must therefore
        // agree for numObstaculos to exist here.
        if (GanarGui.retoMode > 0 && !retoCronometro && GameConfig.GetTutorialHecho((int)Game.Runner))
        {
            // Each step waits the current timeRespawn. The first entry therefore comes after the
            // initial 4 seconds, and each later entry after the time stored with the previous one.
            // RetoObstaculos dereferences numObstaculos, so numReto must match a case listed in DefinirRetos.
            if ((Time.time - timeIni) - timeUltimoRespawn > timeRespawn && PhotonNetwork.room != null)
            {
                // RetoObstaculos resets timeUltimoRespawn itself. The test is a strict comparison
                // made once per frame, so each real gap is the first frame time past the scripted
                // one. At 60 fps a 0.15 s gap becomes about 0.167 s, and these extra fractions add
                // up along a list.
                RetoObstaculos();
            }
        }
        else
        {
            // Random branch, used outside challenges and also by the timer challenges.
            if ((Time.time - timeIni) - timeUltimoRespawn > timeRespawn)
            {
                if (PhotonNetwork.room != null)
                {
                    // This only starts a coroutine. The obstacle itself is chosen and sent after a
                    // delay of 0 to 1 second.
                    StartCoroutine(RandomDelaySpawn());
                }

                // Stamped at the tick rather than after the delay, and even without a room, so the
                // cadence keeps its period. The random delay only shifts individual spawns within
                // it.
                timeUltimoRespawn = (Time.time - timeIni);

                // Shortens the period after every tick, including ticks that sent nothing because
                // there was no room.
                SwitchTimeSpawn();
            }

            // Coins follow a fixed 10-second period on the same clock, independent of timeRespawn.
            if ((Time.time - timeIni) - timeUltimoRespawnMoneda > timeRespawnMoneda)
            {
                // No coin is sent before the tutorial is done, but the timestamp below still
                // advances.
                if (PhotonNetwork.room != null && GameConfig.GetTutorialHecho((int)Game.Runner))
                {
                    StartCoroutine(RandomDelayCoin());
                }

                timeUltimoRespawnMoneda = (Time.time - timeIni);
            }
        }
    }

    /// <summary>
    /// Runs on every client, the sender included, for each obstacle any player sends. numJugador is
    /// the sender's 1-based room number. It selects the pool and lane, and decides whether the
    /// object counts as the local player's.
    /// </summary>
    [RPC]
    void SpawnObstacle(int numJugador, int numObstaculo)
    {
        InstanciarObstaculo(numJugador, numObstaculo);
    }

    /// <summary>
    /// Same path as SpawnObstacle with the fixed coin type 14.
    /// </summary>
    [RPC]
    void SpawnMoneda(int numJugador)
    {
        InstanciarObstaculo(numJugador, 14);
    }

    /// <summary>
    /// Only the sending client chooses the type, and the type travels in the RPC. Every client
    /// therefore shows the same obstacle even though each has its own Random state.
    /// </summary>
    IEnumerator RandomDelaySpawn()
    {
        yield return new WaitForSeconds(Random.Range(0f, 1f));
        int num = RandomSpawnObstacle();
        // Sends the local player's room number, so each client spawns this obstacle in the
        // sender's lane. PhotonTargets.All also runs SpawnObstacle on this client.
        photonView.RPC("SpawnObstacle", PhotonTargets.All, NetworkManager.numJugadorRoom, num);
    }

    /// <summary>
    /// Coins carry no type choice; only the delay is random, as with obstacles.
    /// </summary>
    IEnumerator RandomDelayCoin()
    {
        yield return new WaitForSeconds(Random.Range(0f, 1f));
        this.photonView.RPC("SpawnMoneda", PhotonTargets.All, NetworkManager.numJugadorRoom);
    }

    /// <summary>
    /// Turns a received spawn into a live object. It reuses the object Get returns from the
    /// sender's pool, or instantiates one when Get returns null. It then moves the object to the
    /// sender's lane and passes the 0-based player index and the type to its Obstaculo component.
    /// </summary>
    void InstanciarObstaculo(int numJugador, int numObstaculo)
    {
        // Pools are indexed from 0 while room numbers start at 1, hence numJugador - 1; room
        // number 3 uses colaObjetos[2].
        ultimoSpawneado = RunnerManager.instance.colaObjetos[numJugador - 1].Get(numObstaculo);

        // When Get hands back null, a fresh object is built for this type. Coins come from
        // monedaExtra because obstaculosPrefab has no entry 14.
        if (ultimoSpawneado == null)
        {
            if (numObstaculo == 14)
            {
                ultimoSpawneado = Instantiate(monedaExtra, respawnPositions[RunnerManager.instance.conversorPosiciones[numJugador - 1]].transform.position, monedaExtra.transform.rotation) as GameObject;
            }
            else
            {
                ultimoSpawneado = Instantiate(obstaculosPrefab[numObstaculo], respawnPositions[RunnerManager.instance.conversorPosiciones[numJugador - 1]].transform.position, obstaculosPrefab[numObstaculo].transform.rotation) as GameObject;
            }

            // Named like the pooled copies, slot_type_index, with the index taken from GetIndice
            // for this type. DestroyMoneda and DestroyPajaro can then find it by name as well.
            ultimoSpawneado.name = (numJugador - 1) + "_" + numObstaculo + "_" + RunnerManager.instance.colaObjetos[numJugador - 1].GetIndice(numObstaculo);
        }
        else
        {
            // A pooled copy only needs reactivating; its position is reset below just like a new
            // object's.
            ultimoSpawneado.SetActive(true);
        }

        // Counted for every spawn handled on this client, whichever player sent it and coins
        // included. Each looped-back SpawnObstacle RPC therefore moves the reto position read by
        // RetoObstaculos.
        indiceSpawneados++;
        
        // conversorPosiciones maps the 0-based player index to a lane, so every client draws a
        // given player's objects at that player's spawn point. The next line then drops the object
        // to y = 0.
        ultimoSpawneado.transform.position = respawnPositions[RunnerManager.instance.conversorPosiciones[numJugador - 1]].transform.position;
        ultimoSpawneado.transform.position = new Vector3(ultimoSpawneado.transform.position.x, 0, ultimoSpawneado.transform.position.z);

        // Type 13 is lifted to y = 3.5 instead of resting at ground height.
        if (numObstaculo == 13)
        {
            ultimoSpawneado.transform.position = new Vector3(ultimoSpawneado.transform.position.x, 3.5f, ultimoSpawneado.transform.position.z);
        }
        // DestruirMoneda hides a coin's renderer before returning it to the pool, so a reused coin
        // needs it switched back on. The coin is also lifted to y = 3.5.
        if (numObstaculo == 14)
        {
            ultimoSpawneado.GetComponent<Renderer>().enabled = true;

            ultimoSpawneado.transform.position = new Vector3(ultimoSpawneado.transform.position.x, 3.5f, ultimoSpawneado.transform.position.z);
        }

        // The local player's objects get Iniciar and remote players' objects get IniciarExterno,
        // both with the 0-based index and the type. The sender's room number is compared with this
        // client's to choose between them.
        if (numJugador == NetworkManager.numJugadorRoom)
        {
            ultimoSpawneado.GetComponent<Obstaculo>().Iniciar(numJugador - 1, numObstaculo);
        }
        else
        {
            ultimoSpawneado.GetComponent<Obstaculo>().IniciarExterno(numJugador - 1, numObstaculo);
        }
    }

    /// <summary>
    /// Shortens the gap by a random 0.1 to 0.3 s and clamps it at 2.6 s. Starting from 4 s, the gap
    /// has 1.4 s to lose. It reaches the floor after about 5 ticks at the fastest (1.4 / 0.3 ≈ 4.7)
    /// and about 14 at the slowest (1.4 / 0.1).
    /// </summary>
    void SwitchTimeSpawn()
    {
        timeRespawn -= Random.Range(0.1f, 0.3f);

        if (timeRespawn < 2.6f)
        {
            timeRespawn = 2.6f;
        }
    }

    /// <summary>
    /// Chooses a type by how many blocks RunnerManager has generated. Fewer than 3 uses the easy
    /// tier, 3 to 5 the medium tier, 6 and 7 the difficult tier, and 8 or more the very difficult
    /// tier. Example: numBloquesGenerados = 6 fails the tests for 3, 5 and 6 and stops at &lt; 7,
    /// so a difficult type is returned.
    /// </summary>
    int RandomSpawnObstacle()
    {
        if (RunnerManager.instance.numBloquesGenerados < 3)
        {
            int v = GenerarAleatorioNoRepeticiones(indicePrefabFaciles);

            return indicePrefabFaciles[v];
        }
        else if (RunnerManager.instance.numBloquesGenerados < 5)
        {
            int v = GenerarAleatorioNoRepeticiones(indicePrefabMedios);

            return indicePrefabMedios[v];
        }
        else if (RunnerManager.instance.numBloquesGenerados < 6)
        {
            int v = GenerarAleatorioNoRepeticiones(indicePrefabMedios);

            return indicePrefabMedios[v];
        }
        else if (RunnerManager.instance.numBloquesGenerados < 7)
        {
            int v = GenerarAleatorioNoRepeticiones(indicePrefabDificiles);

            return indicePrefabDificiles[v];
        }
        else if (RunnerManager.instance.numBloquesGenerados < 8)
        {
            int v = GenerarAleatorioNoRepeticiones(indicePrefabDificiles);

            return indicePrefabDificiles[v];
        }
        else if (RunnerManager.instance.numBloquesGenerados < 10)
        {
            int v = GenerarAleatorioNoRepeticiones(indicePrefabMuyDificiles);

            return indicePrefabMuyDificiles[v];
        }

        // Any count of 10 or more ends here with the very difficult tier, as 8 and 9 do above.
        int w = GenerarAleatorioNoRepeticiones(indicePrefabMuyDificiles);

        return indicePrefabMuyDificiles[w];
    }

    /// <summary>
    /// Candidate list reused across calls and cleared at the start of each, so no new list is
    /// created per pick.
    /// </summary>
    ArrayList posibilidadesGeneracionEscenario = new ArrayList();
    /// <summary>
    /// Returns a random position in numeros other than the two positions returned before, then
    /// shifts that history. Example: with five entries, last = 2 and second-to-last = 4, the
    /// candidates are 0, 1 and 3. If 1 is chosen, the history becomes last = 1 and second-to-last =
    /// 2.
    /// </summary>
    int GenerarAleatorioNoRepeticiones(int[] numeros)
    {
        posibilidadesGeneracionEscenario.Clear();

        for(int i=0; i<numeros.Length; i++)
        {
            if(i != ultimoIndiceSpawneado && i != penultimoIndiceSpawneado)
            {
                posibilidadesGeneracionEscenario.Add(i);
            }
        }

        // Random.Range with int arguments excludes the upper bound, so every candidate from 0 to
        // Count - 1 can be drawn. With no candidates, Count is 0, Random.Range(0, 0) gives 0 and
        // the ArrayList indexer throws.
        int nuevoIndiceGenerado = (int)posibilidadesGeneracionEscenario[Random.Range(0, posibilidadesGeneracionEscenario.Count)];

        // The history shifts only after the pick, so this pick was checked against the previous
        // two.
        penultimoIndiceSpawneado = ultimoIndiceSpawneado;

        ultimoIndiceSpawneado = nuevoIndiceGenerado;

        return nuevoIndiceGenerado;
    }

    /// <summary>
    /// Takes the name of a coin, finds it among active objects, and returns it to the given
    /// player's pool under key 14. A name that matches no active object, for example a coin already
    /// hidden, leads to nothing.
    /// </summary>
    public void DestroyMoneda(int numJugador, string nameObjecto)
    {
        GameObject toDestroy = GameObject.Find(nameObjecto);

        if(toDestroy != null)
        {
            // When levelQuality is not -1, the coin shows its child effect for a second through
            // DestruirMoneda before going back to the pool. At -1 it is hidden and returned at
            // once, with no effect.
            if (QualityConfig.levelQuality != -1)
            {
                if (numJugador == NetworkManager.numJugadorRoom)
                {
                    // Child 1 is switched on for the effect; the coin needs at least two children
                    // or GetChild throws.
                    toDestroy.transform.GetChild(1).gameObject.SetActive(true);

                    StartCoroutine(DestruirMoneda(numJugador, toDestroy));
                }
                else
                {
                    toDestroy.transform.GetChild(1).gameObject.SetActive(true);

                    StartCoroutine(DestruirMoneda(numJugador, toDestroy));
                }
            }
            else
            {
                // The quick path leaves the renderer untouched, so a coin returned here still has
                // its renderer on when reused.
                toDestroy.SetActive(false);
                RunnerManager.instance.colaObjetos[numJugador - 1].Add(14, toDestroy);
            }
        }
    }

    /// <summary>
    /// Hides the coin's own renderer at once while child 1 stays visible for one second. It then
    /// turns the child off, deactivates the coin and returns it to pool numJugador - 1 under key
    /// 14. During that second the coin stays active and can still be found by name.
    /// </summary>
    IEnumerator DestruirMoneda(int numJugador, GameObject go)
    {
        go.transform.GetComponent<Renderer>().enabled = false;

        yield return new WaitForSeconds(1f);

        go.transform.GetChild(1).gameObject.SetActive(false);

        go.SetActive(false);

        RunnerManager.instance.colaObjetos[numJugador - 1].Add(14, go);
    }

    /// <summary>
    /// Finds a type 13 object by name, deactivates it and adds it back to the given player's pool
    /// under key 13. A name that matches no active object is ignored. The caller must pass the room
    /// number the object was spawned for, or the object lands in another player's pool.
    /// </summary>
    public void DestroyPajaro(int numJugador, string nameObjecto)
    {
        GameObject toDestroy = GameObject.Find(nameObjecto);

        if (toDestroy != null)
        {
            toDestroy.SetActive(false);
            RunnerManager.instance.colaObjetos[numJugador - 1].Add(13, toDestroy);
        }
    }

    /// <summary>
    /// Sends the next entry of the scripted list. A type entry goes to all clients through
    /// SpawnObstacle, and the cursor advances when that RPC runs here. A -2 entry instead places
    /// the finish locally and advances the cursor itself.
    /// </summary>
    public void RetoObstaculos()
    {
        // Past the end of the list nothing more is spawned. Each list in DefinirRetos ends with
        // -2, so this is reached once the meta has been placed.
        if (indiceSpawneados >= numObstaculos.Length)
        {
            return;
        }

        if (numObstaculos[indiceSpawneados] == -2)
        {
            // The meta is built for the local player only, in the local lane and without an RPC,
            // so other clients do not receive it.
            ultimoSpawneado = Instantiate(prefabMeta, respawnPositions[RunnerManager.instance.conversorPosiciones[NetworkManager.numJugadorRoom - 1]].transform.position, prefabMeta.transform.rotation) as GameObject;
            // Named from the 1-based room number, for example 2_meta, while pooled names use the
            // 0-based index.
            ultimoSpawneado.name = NetworkManager.numJugadorRoom + "_meta";
            
            // Same placement as InstanciarObstaculo: the lane's spawn point with y dropped to 0.
            ultimoSpawneado.transform.position = respawnPositions[RunnerManager.instance.conversorPosiciones[NetworkManager.numJugadorRoom - 1]].transform.position;
            ultimoSpawneado.transform.position = new Vector3(ultimoSpawneado.transform.position.x, 0, ultimoSpawneado.transform.position.z);

            // No RPC loops back for the meta, so the cursor is advanced here. timeRespawn and
            // timeUltimoRespawn keep their values.
            indiceSpawneados++;

            return;
        }
        else
        {
            // Read before the RPC, because the RPC's local run moves indiceSpawneados on to the
            // next entry. Example in case 1: entry 4 sets 1.5 s, so entry 5 follows 1.5 s after
            // it.
            timeRespawn = timeObstaculos[indiceSpawneados];

            this.photonView.RPC("SpawnObstacle", PhotonTargets.All, NetworkManager.numJugadorRoom, numObstaculos[indiceSpawneados]);
        }

        // Stamped after sending, so the next entry is measured from this frame.
        timeUltimoRespawn = (Time.time - timeIni);
    }

    /// <summary>
    /// Loads the scripted list or the survival timer for NetworkManager.numReto. Some cases also
    /// raise RunnerManager.extraVelInicial, and the timer cases set retoCronometro and start
    /// GanarCronometro. It must run once, before Update reaches the reto branch, and Start does
    /// that.
    /// </summary>
    public void DefinirRetos()
    {
        // Outside a reto, or before the tutorial is done, both tables stay null and nothing else
        // is set.
        if (!NetworkManager.retoGame || !GameConfig.GetTutorialHecho((int)Game.Runner))
        {
            return;
        }

        // Each list case puts a -2 meta entry in its last slot. A list starts 4 s after timeIni,
        // so the meta arrives at 4 s plus the gaps of all entries before it, not counting frame
        // rounding.
        switch (NetworkManager.numReto)
        {
            // Reto 1 traced: entries land at 4, 6, 8, 10, 12 and 13.5 s on the spawn clock, and
            // the meta at 15 s.
            case 1:
                numObstaculos = new int[7];
                timeObstaculos = new float[7];

                numObstaculos[0] = 0; timeObstaculos[0] = 2f;
                numObstaculos[1] = 1; timeObstaculos[1] = 2f;
                numObstaculos[2] = 2; timeObstaculos[2] = 2f;
                numObstaculos[3] = 0; timeObstaculos[3] = 2f;
                numObstaculos[4] = 1; timeObstaculos[4] = 1.5f;
                numObstaculos[5] = 2; timeObstaculos[5] = 1.5f;
                numObstaculos[6] = -2; timeObstaculos[6] = 3.0f; //meta
                break;
            // Mostly type 5. The gaps after entries 9 and 10 shrink to 0.3 s, so entries 9 to 11
            // arrive 0.3 s apart. The gaps before the meta sum to 14.6 s, which places it at 18.6
            // s.
            case 3:
                numObstaculos = new int[13];
                timeObstaculos = new float[13];

                numObstaculos[0] = 5; timeObstaculos[0] = 2f;
                numObstaculos[1] = 5; timeObstaculos[1] = 2f;
                numObstaculos[2] = 5; timeObstaculos[2] = 1f;
                numObstaculos[3] = 5; timeObstaculos[3] = 1f;
                numObstaculos[4] = 0; timeObstaculos[4] = 1f;
                numObstaculos[5] = 5; timeObstaculos[5] = 1f;
                numObstaculos[6] = 5; timeObstaculos[6] = 1f;
                numObstaculos[7] = 5; timeObstaculos[7] = 1f;
                numObstaculos[8] = 5; timeObstaculos[8] = 2f;
                numObstaculos[9] = 5; timeObstaculos[9] = 0.3f;
                numObstaculos[10] = 5; timeObstaculos[10] = 0.3f;
                numObstaculos[11] = 5; timeObstaculos[11] = 2f;
                numObstaculos[12] = -2; timeObstaculos[12] = 3.0f; //meta
                break;
            // Alternates types 0, 1 and 2 with gaps from 0.75 to 3 s. The gaps before the meta sum
            // to 22.3 s, so it lands at 26.3 s.
            case 8:
                numObstaculos = new int[17];
                timeObstaculos = new float[17];

                numObstaculos[0] = 0; timeObstaculos[0] = 2f;
                numObstaculos[1] = 1; timeObstaculos[1] = 2f;
                numObstaculos[2] = 2; timeObstaculos[2] = 2f;
                numObstaculos[3] = 0; timeObstaculos[3] = 1f;
                numObstaculos[4] = 0; timeObstaculos[4] = 1f;
                numObstaculos[5] = 1; timeObstaculos[5] = 1f;
                numObstaculos[6] = 2; timeObstaculos[6] = 2f;
                numObstaculos[7] = 0; timeObstaculos[7] = 1f;
                numObstaculos[8] = 0; timeObstaculos[8] = 1f;
                numObstaculos[9] = 1; timeObstaculos[9] = 0.8f;
                numObstaculos[10] = 2; timeObstaculos[10] = 1f;
                numObstaculos[11] = 0; timeObstaculos[11] = 2f;
                numObstaculos[12] = 0; timeObstaculos[12] = 0.75f;
                numObstaculos[13] = 1; timeObstaculos[13] = 1f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.75f;
                numObstaculos[15] = 0; timeObstaculos[15] = 3f;
                numObstaculos[16] = -2; timeObstaculos[16] = 3f; //meta
                break;

            // Timer challenge: survive 40 s of random spawns. numObstaculos stays null, and only
            // GanarCronometro reads timeObstaculos[0].
            case 4:
                retoCronometro = true;

                timeObstaculos = new float[1];
                timeObstaculos[0] = 40f; //numero de segundos a aguantar
                StartCoroutine(GanarCronometro());
                break;
            // Three blocks of the pattern 0, 1, 2, 0, 1, 2 with a raised starting speed. Each
            // block has shorter gaps than the one before: sums of 9.3, 8.5 and 7.3 s. The meta
            // lands at 29.1 s.
            case 6:
                RunnerManager.instance.extraVelInicial = 2;

                numObstaculos = new int[19];
                timeObstaculos = new float[19];

                numObstaculos[0] = 0; timeObstaculos[0] = 1.2f;
                numObstaculos[1] = 1; timeObstaculos[1] = 1.2f;
                numObstaculos[2] = 2; timeObstaculos[2] = 1.5f;
                numObstaculos[3] = 0; timeObstaculos[3] = 1.2f;
                numObstaculos[4] = 1; timeObstaculos[4] = 1.2f;
                numObstaculos[5] = 2; timeObstaculos[5] = 3f;

                numObstaculos[6] = 0; timeObstaculos[6] = 1f;
                numObstaculos[7] = 1; timeObstaculos[7] = 1f;
                numObstaculos[8] = 2; timeObstaculos[8] = 1.5f;
                numObstaculos[9] = 0; timeObstaculos[9] = 1f;
                numObstaculos[10] = 1; timeObstaculos[10] = 1f;
                numObstaculos[11] = 2; timeObstaculos[11] = 3f;

                numObstaculos[12] = 0; timeObstaculos[12] = 0.9f;
                numObstaculos[13] = 1; timeObstaculos[13] = 0.9f;
                numObstaculos[14] = 2; timeObstaculos[14] = 1.5f;
                numObstaculos[15] = 0; timeObstaculos[15] = 0.9f;
                numObstaculos[16] = 1; timeObstaculos[16] = 0.9f;
                numObstaculos[17] = 2; timeObstaculos[17] = 2.2f;

                numObstaculos[18] = -2; timeObstaculos[18] = 4f;
                break;
            // The gaps before the meta sum to 25.9 s, so the meta lands at 29.9 s. The last block
            // sends five obstacles 0.9 s apart before a 2.2 s gap.
            case 11:
                RunnerManager.instance.extraVelInicial = 2;

                numObstaculos = new int[22];
                timeObstaculos = new float[22];

                numObstaculos[0] = 0; timeObstaculos[0] = 1f;
                numObstaculos[1] = 1; timeObstaculos[1] = 2f;
                numObstaculos[2] = 2; timeObstaculos[2] = 1f;
                numObstaculos[3] = 0; timeObstaculos[3] = 1f;
                numObstaculos[4] = 1; timeObstaculos[4] = 2f;
                numObstaculos[5] = 2; timeObstaculos[5] = 1f;

                numObstaculos[6] = 0; timeObstaculos[6] = 1f;
                numObstaculos[7] = 1; timeObstaculos[7] = 1f;
                numObstaculos[8] = 2; timeObstaculos[8] = 2f;
                numObstaculos[9] = 0; timeObstaculos[9] = 1f;
                numObstaculos[10] = 1; timeObstaculos[10] = 1f;
                numObstaculos[11] = 2; timeObstaculos[11] = 1f;

                numObstaculos[12] = 0; timeObstaculos[12] = 1f;
                numObstaculos[13] = 1; timeObstaculos[13] = 1f;
                numObstaculos[14] = 2; timeObstaculos[14] = 2.2f;

                numObstaculos[15] = 0; timeObstaculos[15] = 0.9f;
                numObstaculos[16] = 1; timeObstaculos[16] = 0.9f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.9f;
                numObstaculos[18] = 1; timeObstaculos[18] = 0.9f;
                numObstaculos[19] = 0; timeObstaculos[19] = 0.9f;
                numObstaculos[20] = 2; timeObstaculos[20] = 2.2f;

                numObstaculos[21] = -2; timeObstaculos[21] = 2.2f;//meta

                break;
            // The gaps before the meta sum to 28.4 s, so it lands at 32.4 s. The tightest spacing
            // is the pair of 0.7 s gaps after entries 21 and 22.
            case 115:
                RunnerManager.instance.extraVelInicial = 2;

                numObstaculos = new int[25];
                timeObstaculos = new float[25];

                numObstaculos[0] = 0; timeObstaculos[0] = 2f;
                numObstaculos[1] = 1; timeObstaculos[1] = 1f;
                numObstaculos[2] = 2; timeObstaculos[2] = 1f;
                numObstaculos[3] = 0; timeObstaculos[3] = 1f;
                numObstaculos[4] = 1; timeObstaculos[4] = 2f;
                numObstaculos[5] = 2; timeObstaculos[5] = 1f;

                numObstaculos[6] = 0; timeObstaculos[6] = 1f;
                numObstaculos[7] = 1; timeObstaculos[7] = 1f;
                numObstaculos[8] = 2; timeObstaculos[8] = 2f;
                numObstaculos[9] = 0; timeObstaculos[9] = 1f;
                numObstaculos[10] = 1; timeObstaculos[10] = 1f;
                numObstaculos[11] = 2; timeObstaculos[11] = 1f;

                numObstaculos[12] = 0; timeObstaculos[12] = 1f;
                numObstaculos[13] = 1; timeObstaculos[13] = 1f;
                numObstaculos[14] = 2; timeObstaculos[14] = 1f;
                numObstaculos[15] = 0; timeObstaculos[15] = 1f;
                numObstaculos[16] = 1; timeObstaculos[16] = 1f;
                numObstaculos[17] = 2; timeObstaculos[17] = 1f;

                numObstaculos[18] = 1; timeObstaculos[18] = 1f;
                numObstaculos[19] = 0; timeObstaculos[19] = 1f;
                numObstaculos[20] = 1; timeObstaculos[20] = 2f;
                numObstaculos[21] = 2; timeObstaculos[21] = 0.7f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.7f;
                numObstaculos[23] = 0; timeObstaculos[23] = 2f;
                numObstaculos[24] = -2; timeObstaculos[24] = 4f;//meta

                break;
            // Mostly type 5 in short runs, with gaps down to 0.22 s. The gaps before the meta sum
            // to 13.57 s, so it lands at 17.57 s.
            case 122:
                RunnerManager.instance.extraVelInicial = 2;

                numObstaculos = new int[20];
                timeObstaculos = new float[20];

                numObstaculos[0] = 5; timeObstaculos[0] = 1f;
                numObstaculos[1] = 5; timeObstaculos[1] = 0.25f;
                numObstaculos[2] = 5; timeObstaculos[2] = 1f;
                numObstaculos[3] = 5; timeObstaculos[3] = 0.7f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.7f;

                numObstaculos[5] = 5; timeObstaculos[5] = 1f;
                numObstaculos[6] = 5; timeObstaculos[6] = 0.25f;
                numObstaculos[7] = 5; timeObstaculos[7] = 0.7f;
                numObstaculos[8] = 2; timeObstaculos[8] = 0.7f;

                numObstaculos[9] = 5; timeObstaculos[9] = 0.25f;
                numObstaculos[10] = 5; timeObstaculos[10] = 1f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.25f;
                numObstaculos[12] = 5; timeObstaculos[12] = 0.7f;

                numObstaculos[13] = 1; timeObstaculos[13] = 0.25f;
                numObstaculos[14] = 1; timeObstaculos[14] = 0.7f;
                numObstaculos[15] = 5; timeObstaculos[15] = 0.22f;
                numObstaculos[16] = 5; timeObstaculos[16] = 1f;

                numObstaculos[17] = 5; timeObstaculos[17] = 0.7f;
                numObstaculos[18] = 2; timeObstaculos[18] = 2.2f;

                numObstaculos[19] = -2; timeObstaculos[19] = 2.2f;//meta

                break;
            // Entries 0 to 17 repeat case 122 exactly. Entry 18 gets a 1 s gap instead of 2.2 s
            // and ten more entries follow, so the meta lands at 24.27 s.
            case 12:
                RunnerManager.instance.extraVelInicial = 2;

                numObstaculos = new int[30];
                timeObstaculos = new float[30];

                numObstaculos[0] = 5; timeObstaculos[0] = 1f;
                numObstaculos[1] = 5; timeObstaculos[1] = 0.25f;
                numObstaculos[2] = 5; timeObstaculos[2] = 1f;
                numObstaculos[3] = 5; timeObstaculos[3] = 0.7f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.7f;

                numObstaculos[5] = 5; timeObstaculos[5] = 1f;
                numObstaculos[6] = 5; timeObstaculos[6] = 0.25f;
                numObstaculos[7] = 5; timeObstaculos[7] = 0.7f;
                numObstaculos[8] = 2; timeObstaculos[8] = 0.7f;

                numObstaculos[9] = 5; timeObstaculos[9] = 0.25f;
                numObstaculos[10] = 5; timeObstaculos[10] = 1f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.25f;
                numObstaculos[12] = 5; timeObstaculos[12] = 0.7f;

                numObstaculos[13] = 1; timeObstaculos[13] = 0.25f;
                numObstaculos[14] = 1; timeObstaculos[14] = 0.7f;
                numObstaculos[15] = 5; timeObstaculos[15] = 0.22f;
                numObstaculos[16] = 5; timeObstaculos[16] = 1f;

                numObstaculos[17] = 5; timeObstaculos[17] = 0.7f;
                numObstaculos[18] = 2; timeObstaculos[18] = 1f;

                numObstaculos[19] = 5; timeObstaculos[19] = 0.6f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.7f;
                numObstaculos[21] = 5; timeObstaculos[21] = 0.8f;
                numObstaculos[22] = 2; timeObstaculos[22] = 0.7f;

                numObstaculos[23] = 1; timeObstaculos[23] = 0.2f;
                numObstaculos[24] = 1; timeObstaculos[24] = 1f;

                numObstaculos[25] = 1; timeObstaculos[25] = 0.2f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.8f;

                numObstaculos[27] = 5; timeObstaculos[27] = 0.7f;
                numObstaculos[28] = 1; timeObstaculos[28] = 2.2f;

                numObstaculos[29] = -2; timeObstaculos[29] = 2.2f;//meta
                break;
            // Keeps the types of case 12's first eighteen entries, with most 0.7 s gaps cut to 0.5
            // s. Types 4 and 3 are mixed in among the later entries.
            case 124:
                RunnerManager.instance.extraVelInicial = 2;

                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 5; timeObstaculos[0] = 1f;
                numObstaculos[1] = 5; timeObstaculos[1] = 0.25f;
                numObstaculos[2] = 5; timeObstaculos[2] = 1f;
                numObstaculos[3] = 5; timeObstaculos[3] = 0.5f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.5f;

                numObstaculos[5] = 5; timeObstaculos[5] = 1f;
                numObstaculos[6] = 5; timeObstaculos[6] = 0.25f;
                numObstaculos[7] = 5; timeObstaculos[7] = 0.5f;
                numObstaculos[8] = 2; timeObstaculos[8] = 0.5f;

                numObstaculos[9] = 5; timeObstaculos[9] = 0.25f;
                numObstaculos[10] = 5; timeObstaculos[10] = 1f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.25f;
                numObstaculos[12] = 5; timeObstaculos[12] = 0.5f;

                numObstaculos[13] = 1; timeObstaculos[13] = 0.25f;
                numObstaculos[14] = 1; timeObstaculos[14] = 0.5f;
                numObstaculos[15] = 5; timeObstaculos[15] = 0.25f;
                numObstaculos[16] = 5; timeObstaculos[16] = 1f;

                numObstaculos[17] = 5; timeObstaculos[17] = 0.6f;
                numObstaculos[18] = 2; timeObstaculos[18] = 1f;

                numObstaculos[19] = 5; timeObstaculos[19] = 0.6f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.5f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.7f;
                numObstaculos[22] = 2; timeObstaculos[22] = 0.7f;

                numObstaculos[23] = 1; timeObstaculos[23] = 0.2f;
                numObstaculos[24] = 1; timeObstaculos[24] = 1f;

                numObstaculos[25] = 1; timeObstaculos[25] = 0.2f;
                numObstaculos[26] = 1; timeObstaculos[26] = 1f;

                numObstaculos[27] = 3; timeObstaculos[27] = 0.7f;
                numObstaculos[28] = 1; timeObstaculos[28] = 0.7f;

                numObstaculos[29] = 5; timeObstaculos[29] = 0.5f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.5f;

                numObstaculos[31] = 5; timeObstaculos[31] = 2.2f;

                numObstaculos[32] = -2; timeObstaculos[32] = 2.2f;//meta
                break;
            // Uses types 0 to 5 with no type repeated back to back. Entries 8 to 13 are followed
            // by 0.73 s gaps. The gaps before the meta sum to 19.58 s, so it lands at 23.58 s.
            case 141:
                numObstaculos = new int[16];
                timeObstaculos = new float[16];

                numObstaculos[0] = 3; timeObstaculos[0] = 2f;
                numObstaculos[1] = 2; timeObstaculos[1] = 1f;
                numObstaculos[2] = 4; timeObstaculos[2] = 1f;
                numObstaculos[3] = 1; timeObstaculos[3] = 3f;
                numObstaculos[4] = 5; timeObstaculos[4] = 1f;
                numObstaculos[5] = 2; timeObstaculos[5] = 1f;
                numObstaculos[6] = 3; timeObstaculos[6] = 1f;
                numObstaculos[7] = 0; timeObstaculos[7] = 3f;
                numObstaculos[8] = 4; timeObstaculos[8] = 0.73f;
                numObstaculos[9] = 1; timeObstaculos[9] = 0.73f;
                numObstaculos[10] = 5; timeObstaculos[10] = 0.73f;
                numObstaculos[11] = 0; timeObstaculos[11] = 0.73f;
                numObstaculos[12] = 4; timeObstaculos[12] = 0.73f;
                numObstaculos[13] = 2; timeObstaculos[13] = 0.73f;
                numObstaculos[14] = 3; timeObstaculos[14] = 2.2f;

                numObstaculos[15] = -2; timeObstaculos[15] = 3f; //meta
                break;
            // Case 141's sequence with a type 0 entry in front. A second block from entry 16 adds
            // six more 0.6 s gaps before the meta.
            case 15:
                numObstaculos = new int[25];
                timeObstaculos = new float[25];

                numObstaculos[0] = 0; timeObstaculos[0] = 2f;
                numObstaculos[1] = 3; timeObstaculos[1] = 2f;
                numObstaculos[2] = 2; timeObstaculos[2] = 1f;
                numObstaculos[3] = 4; timeObstaculos[3] = 1f;
                numObstaculos[4] = 1; timeObstaculos[4] = 3f;
                numObstaculos[5] = 5; timeObstaculos[5] = 1f;
                numObstaculos[6] = 2; timeObstaculos[6] = 1f;
                numObstaculos[7] = 3; timeObstaculos[7] = 1f;
                numObstaculos[8] = 0; timeObstaculos[8] = 3f;
                numObstaculos[9] = 4; timeObstaculos[9] = 0.73f;
                numObstaculos[10] = 1; timeObstaculos[10] = 0.73f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.73f;
                numObstaculos[12] = 0; timeObstaculos[12] = 0.73f;
                numObstaculos[13] = 4; timeObstaculos[13] = 0.73f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.73f;
                numObstaculos[15] = 3; timeObstaculos[15] = 2f;

                numObstaculos[16] = 0; timeObstaculos[16] = 3f;
                numObstaculos[17] = 4; timeObstaculos[17] = 0.6f;
                numObstaculos[18] = 1; timeObstaculos[18] = 0.6f;
                numObstaculos[19] = 5; timeObstaculos[19] = 0.6f;
                numObstaculos[20] = 0; timeObstaculos[20] = 0.6f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.6f;
                numObstaculos[22] = 2; timeObstaculos[22] = 0.6f;
                numObstaculos[23] = 3; timeObstaculos[23] = 2.2f;

                numObstaculos[24] = -2; timeObstaculos[24] = 3f; //meta
                break;
            // Same types in the same order as case 15. Every 0.73 s and 0.6 s gap becomes 0.5 s,
            // and the last gap before the meta is 2 s instead of 2.2 s.
            case 143:
                numObstaculos = new int[25];
                timeObstaculos = new float[25];

                numObstaculos[0] = 0; timeObstaculos[0] = 2f;
                numObstaculos[1] = 3; timeObstaculos[1] = 2f;
                numObstaculos[2] = 2; timeObstaculos[2] = 1f;
                numObstaculos[3] = 4; timeObstaculos[3] = 1f;
                numObstaculos[4] = 1; timeObstaculos[4] = 3f;
                numObstaculos[5] = 5; timeObstaculos[5] = 1f;
                numObstaculos[6] = 2; timeObstaculos[6] = 1f;
                numObstaculos[7] = 3; timeObstaculos[7] = 1f;
                numObstaculos[8] = 0; timeObstaculos[8] = 3f;
                numObstaculos[9] = 4; timeObstaculos[9] = 0.50f;
                numObstaculos[10] = 1; timeObstaculos[10] = 0.50f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.50f;
                numObstaculos[12] = 0; timeObstaculos[12] = 0.50f;
                numObstaculos[13] = 4; timeObstaculos[13] = 0.50f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.50f;
                numObstaculos[15] = 3; timeObstaculos[15] = 2f;

                numObstaculos[16] = 0; timeObstaculos[16] = 3f;
                numObstaculos[17] = 4; timeObstaculos[17] = 0.50f;
                numObstaculos[18] = 1; timeObstaculos[18] = 0.50f;
                numObstaculos[19] = 5; timeObstaculos[19] = 0.50f;
                numObstaculos[20] = 0; timeObstaculos[20] = 0.50f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.50f;
                numObstaculos[22] = 2; timeObstaculos[22] = 0.50f;
                numObstaculos[23] = 3; timeObstaculos[23] = 2f;

                numObstaculos[24] = -2; timeObstaculos[24] = 3f; //meta
                break;
            // Runs of short gaps (0.8, 0.6, 1 and then 0.5 s) separated by 2 s gaps. The gaps
            // before the meta sum to 27.5 s, so it lands at 31.5 s.
            case 1441:
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 0; timeObstaculos[0] = 2f;
                numObstaculos[1] = 3; timeObstaculos[1] = 0.8f;
                numObstaculos[2] = 2; timeObstaculos[2] = 0.8f;
                numObstaculos[3] = 4; timeObstaculos[3] = 0.8f;
                numObstaculos[4] = 1; timeObstaculos[4] = 2f;
                numObstaculos[5] = 5; timeObstaculos[5] = 0.6f;
                numObstaculos[6] = 2; timeObstaculos[6] = 0.6f;
                numObstaculos[7] = 3; timeObstaculos[7] = 0.6f;
                numObstaculos[8] = 0; timeObstaculos[8] = 2f;
                numObstaculos[9] = 4; timeObstaculos[9] = 1f;
                numObstaculos[10] = 1; timeObstaculos[10] = 1f;
                numObstaculos[11] = 5; timeObstaculos[11] = 1f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.5f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.5f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.5f;
                numObstaculos[16] = 0; timeObstaculos[16] = 2f;
                numObstaculos[17] = 5; timeObstaculos[17] = 0.5f;
                numObstaculos[18] = 1; timeObstaculos[18] = 0.5f;
                numObstaculos[19] = 5; timeObstaculos[19] = 0.5f;
                numObstaculos[20] = 0; timeObstaculos[20] = 0.5f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.5f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.5f;
                numObstaculos[23] = 3; timeObstaculos[23] = 0.5f;
                numObstaculos[24] = 0; timeObstaculos[24] = 2f;
                numObstaculos[25] = 4; timeObstaculos[25] = 0.5f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.5f;
                numObstaculos[27] = 5; timeObstaculos[27] = 0.5f;
                numObstaculos[28] = 0; timeObstaculos[28] = 0.3f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.5f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.5f;
                numObstaculos[31] = 3; timeObstaculos[31] = 2f;

                numObstaculos[32] = -2; timeObstaculos[32] = 4f;
                break;
            // Entries 0 to 31 match case 1441. Four more obstacles follow, the first three 0.4 s
            // apart, then a 2 s gap, which moves the meta to 34.7 s.
            case 20:
                numObstaculos = new int[37];
                timeObstaculos = new float[37];

                numObstaculos[0] = 0; timeObstaculos[0] = 2f;
                numObstaculos[1] = 3; timeObstaculos[1] = 0.8f;
                numObstaculos[2] = 2; timeObstaculos[2] = 0.8f;
                numObstaculos[3] = 4; timeObstaculos[3] = 0.8f;
                numObstaculos[4] = 1; timeObstaculos[4] = 2f;
                numObstaculos[5] = 5; timeObstaculos[5] = 0.6f;
                numObstaculos[6] = 2; timeObstaculos[6] = 0.6f;
                numObstaculos[7] = 3; timeObstaculos[7] = 0.6f;
                numObstaculos[8] = 0; timeObstaculos[8] = 2f;
                numObstaculos[9] = 4; timeObstaculos[9] = 1f;
                numObstaculos[10] = 1; timeObstaculos[10] = 1f;
                numObstaculos[11] = 5; timeObstaculos[11] = 1f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.5f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.5f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.5f;
                numObstaculos[16] = 0; timeObstaculos[16] = 2f;
                numObstaculos[17] = 5; timeObstaculos[17] = 0.5f;
                numObstaculos[18] = 1; timeObstaculos[18] = 0.5f;
                numObstaculos[19] = 5; timeObstaculos[19] = 0.5f;
                numObstaculos[20] = 0; timeObstaculos[20] = 0.5f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.5f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.5f;
                numObstaculos[23] = 3; timeObstaculos[23] = 0.5f;
                numObstaculos[24] = 0; timeObstaculos[24] = 2f;
                numObstaculos[25] = 4; timeObstaculos[25] = 0.5f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.5f;
                numObstaculos[27] = 5; timeObstaculos[27] = 0.5f;
                numObstaculos[28] = 0; timeObstaculos[28] = 0.3f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.5f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.5f;
                numObstaculos[31] = 3; timeObstaculos[31] = 2f;
                numObstaculos[32] = 1; timeObstaculos[32] = 0.4f;
                numObstaculos[33] = 4; timeObstaculos[33] = 0.4f;
                numObstaculos[34] = 2; timeObstaculos[34] = 0.4f;
                numObstaculos[35] = 5; timeObstaculos[35] = 2f;

                numObstaculos[36] = -2; timeObstaculos[36] = 4f;
                break;
            // Sets the highest starting-speed bonus in this switch, 5, and is the only list that
            // uses type 6. Most gaps are 0.3 to 0.5 s, broken by 2 s gaps.
            case 1442:
                RunnerManager.instance.extraVelInicial = 5;
                numObstaculos = new int[41];
                timeObstaculos = new float[41];

                numObstaculos[0] = 6; timeObstaculos[0] = 0.5f;
                numObstaculos[1] = 4; timeObstaculos[1] = 0.5f;
                numObstaculos[2] = 1; timeObstaculos[2] = 0.5f;
                numObstaculos[3] = 6; timeObstaculos[3] = 0.5f;
                numObstaculos[4] = 1; timeObstaculos[4] = 2f;
                numObstaculos[5] = 6; timeObstaculos[5] = 0.5f;
                numObstaculos[6] = 1; timeObstaculos[6] = 0.5f;
                numObstaculos[7] = 3; timeObstaculos[7] = 0.3f;
                numObstaculos[8] = 0; timeObstaculos[8] = 2f;
                numObstaculos[9] = 4; timeObstaculos[9] = 0.4f;
                numObstaculos[10] = 1; timeObstaculos[10] = 0.4f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.4f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.4f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.4f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.4f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.4f;
                numObstaculos[16] = 6; timeObstaculos[16] = 2f;
                numObstaculos[17] = 5; timeObstaculos[17] = 0.4f;
                numObstaculos[18] = 1; timeObstaculos[18] = 0.4f;
                numObstaculos[19] = 5; timeObstaculos[19] = 0.4f;
                numObstaculos[20] = 0; timeObstaculos[20] = 0.4f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.4f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.38f;
                numObstaculos[23] = 3; timeObstaculos[23] = 0.42f;
                numObstaculos[24] = 0; timeObstaculos[24] = 2f;
                numObstaculos[25] = 4; timeObstaculos[25] = 0.4f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.42f;
                numObstaculos[27] = 2; timeObstaculos[27] = 0.37f;
                numObstaculos[28] = 6; timeObstaculos[28] = 0.4f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.49f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.5f;
                numObstaculos[31] = 3; timeObstaculos[31] = 2f;
                numObstaculos[32] = 1; timeObstaculos[32] = 0.35f;
                numObstaculos[33] = 4; timeObstaculos[33] = 0.35f;
                numObstaculos[34] = 2; timeObstaculos[34] = 0.35f;
                numObstaculos[35] = 5; timeObstaculos[35] = 0.35f;
                numObstaculos[36] = 0; timeObstaculos[36] = 0.35f;
                numObstaculos[37] = 4; timeObstaculos[37] = 1f;
                numObstaculos[38] = 5; timeObstaculos[38] = 0.3f;
                numObstaculos[39] = 1; timeObstaculos[39] = 2f;

                numObstaculos[40] = -2; timeObstaculos[40] = 4f;
                break;

            // Clusters of two or three obstacles 0.16 to 0.2 s apart, separated by 1 to 2 s gaps.
            // At 60 fps a 0.16 s gap rounds up to 10 frames, about 0.167 s.
            case 152:
                RunnerManager.instance.extraVelInicial = 1;
                numObstaculos = new int[18];
                timeObstaculos = new float[18];

                numObstaculos[0] = 1; timeObstaculos[0] = 1f;
                numObstaculos[1] = 1; timeObstaculos[1] = 0.18f;
                numObstaculos[2] = 1; timeObstaculos[2] = 2f;
                numObstaculos[3] = 1; timeObstaculos[3] = 0.19f;
                numObstaculos[4] = 1; timeObstaculos[4] = 1f;
                numObstaculos[5] = 1; timeObstaculos[5] = 0.19f;
                numObstaculos[6] = 1; timeObstaculos[6] = 2f;
                numObstaculos[7] = 1; timeObstaculos[7] = 0.2f;
                numObstaculos[8] = 0; timeObstaculos[8] = 1f;
                numObstaculos[9] = 2; timeObstaculos[9] = 0.16f;
                numObstaculos[10] = 0; timeObstaculos[10] = 0.16f;
                numObstaculos[11] = 2; timeObstaculos[11] = 2f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.17f;
                numObstaculos[13] = 2; timeObstaculos[13] = 0.17f;
                numObstaculos[14] = 1; timeObstaculos[14] = 1f;
                numObstaculos[15] = 2; timeObstaculos[15] = 0.3f;
                numObstaculos[16] = 0; timeObstaculos[16] = 2.2f;

                numObstaculos[17] = -2; timeObstaculos[17] = 2f; //meta
                break;
            // Opens with type 1 alternating 1 s and 0.3 s gaps, then a run with 0.15 s gaps. The
            // list uses types 0 to 5 only.
            case 16:
                RunnerManager.instance.extraVelInicial = 2;
                numObstaculos = new int[34];
                timeObstaculos = new float[34];

                numObstaculos[0] = 1; timeObstaculos[0] = 1f;
                numObstaculos[1] = 1; timeObstaculos[1] = 0.3f;
                numObstaculos[2] = 1; timeObstaculos[2] = 1f;
                numObstaculos[3] = 1; timeObstaculos[3] = 0.3f;
                numObstaculos[4] = 1; timeObstaculos[4] = 1f;
                numObstaculos[5] = 1; timeObstaculos[5] = 0.3f;
                numObstaculos[6] = 1; timeObstaculos[6] = 1f;
                numObstaculos[7] = 1; timeObstaculos[7] = 0.15f;
                numObstaculos[8] = 0; timeObstaculos[8] = 0.15f;
                numObstaculos[9] = 2; timeObstaculos[9] = 1f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.8f;
                numObstaculos[11] = 0; timeObstaculos[11] = 0.3f;
                numObstaculos[12] = 2; timeObstaculos[12] = 1f;
                numObstaculos[13] = 1; timeObstaculos[13] = 2f;
                numObstaculos[14] = 1; timeObstaculos[14] = 0.2f;
                numObstaculos[15] = 1; timeObstaculos[15] = 0.2f;
                numObstaculos[16] = 1; timeObstaculos[16] = 1f;
                numObstaculos[17] = 4; timeObstaculos[17] = 0.3f;
                numObstaculos[18] = 5; timeObstaculos[18] = 0.6f;
                numObstaculos[19] = 2; timeObstaculos[19] = 1f;
                numObstaculos[20] = 5; timeObstaculos[20] = 0.6f;
                numObstaculos[21] = 2; timeObstaculos[21] = 0.5f;
                numObstaculos[22] = 4; timeObstaculos[22] = 0.7f;
                numObstaculos[23] = 2; timeObstaculos[23] = 0.7f;
                numObstaculos[24] = 1; timeObstaculos[24] = 0.2f;
                numObstaculos[25] = 1; timeObstaculos[25] = 1f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.2f;
                numObstaculos[27] = 1; timeObstaculos[27] = 1f;
                numObstaculos[28] = 3; timeObstaculos[28] = 0.7f;
                numObstaculos[29] = 1; timeObstaculos[29] = 0.7f;
                numObstaculos[30] = 5; timeObstaculos[30] = 0.5f;
                numObstaculos[31] = 1; timeObstaculos[31] = 0.5f;
                numObstaculos[32] = 5; timeObstaculos[32] = 2.2f;

                numObstaculos[33] = -2; timeObstaculos[33] = 2f; //meta
                break;
            // Timer challenge: survive 75 s of random spawns.
            case 19:
                retoCronometro = true;

                timeObstaculos = new float[1];
                timeObstaculos[0] = 75f; //numero de segundos a aguantar
                StartCoroutine(GanarCronometro());
                break;
            // Starting-speed bonus 3. The list opens with type 1 repeated, alternating 0.28 s gaps
            // with longer ones.
            case 23:
                RunnerManager.instance.extraVelInicial = 3;
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 1; timeObstaculos[0] = 0.28f;
                numObstaculos[1] = 1; timeObstaculos[1] = 0.7f;
                numObstaculos[2] = 1; timeObstaculos[2] = 0.28f;
                numObstaculos[3] = 1; timeObstaculos[3] = 1f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.28f;
                numObstaculos[5] = 1; timeObstaculos[5] = 0.7f;
                numObstaculos[6] = 1; timeObstaculos[6] = 0.3f;
                numObstaculos[7] = 1; timeObstaculos[7] = 1f;
                numObstaculos[8] = 0; timeObstaculos[8] = 0.2f;
                numObstaculos[9] = 2; timeObstaculos[9] = 0.5f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.5f;
                numObstaculos[11] = 3; timeObstaculos[11] = 1f;
                numObstaculos[12] = 4; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 1; timeObstaculos[13] = 0.3f;
                numObstaculos[14] = 1; timeObstaculos[14] = 0.9f;
                numObstaculos[15] = 0; timeObstaculos[15] = 1f;
                numObstaculos[16] = 4; timeObstaculos[16] = 0.5f;
                numObstaculos[17] = 5; timeObstaculos[17] = 0.5f;
                numObstaculos[18] = 2; timeObstaculos[18] = 0.5f;
                numObstaculos[19] = 4; timeObstaculos[19] = 1f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.5f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.4f;
                numObstaculos[22] = 4; timeObstaculos[22] = 0.4f;
                numObstaculos[23] = 1; timeObstaculos[23] = 1f;
                numObstaculos[24] = 1; timeObstaculos[24] = 0.28f;
                numObstaculos[25] = 1; timeObstaculos[25] = 0.7f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.4f;
                numObstaculos[27] = 3; timeObstaculos[27] = 1f;
                numObstaculos[28] = 1; timeObstaculos[28] = 0.5f;
                numObstaculos[29] = 5; timeObstaculos[29] = 0.5f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.5f;
                numObstaculos[31] = 5; timeObstaculos[31] = 3f;

                numObstaculos[32] = -2; timeObstaculos[32] = 2f; //meta
                break;
            // Case 146 below uses this exact sequence of types with its own gaps.
            case 24:
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 1; timeObstaculos[0] = 2f;
                numObstaculos[1] = 1; timeObstaculos[1] = 0.8f;
                numObstaculos[2] = 2; timeObstaculos[2] = 0.7f;
                numObstaculos[3] = 4; timeObstaculos[3] = 0.8f;
                numObstaculos[4] = 1; timeObstaculos[4] = 2f;
                numObstaculos[5] = 3; timeObstaculos[5] = 0.8f;
                numObstaculos[6] = 2; timeObstaculos[6] = 0.7f;
                numObstaculos[7] = 3; timeObstaculos[7] = 0.8f;
                numObstaculos[8] = 0; timeObstaculos[8] = 0.7f;
                numObstaculos[9] = 4; timeObstaculos[9] = 0.7f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.6f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.7f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.6f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.7f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.6f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.6f;
                numObstaculos[16] = 3; timeObstaculos[16] = 1f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.25f;
                numObstaculos[18] = 0; timeObstaculos[18] = 0.4f;
                numObstaculos[19] = 4; timeObstaculos[19] = 0.6f;
                numObstaculos[20] = 3; timeObstaculos[20] = 0.4f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.6f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.5f;
                numObstaculos[23] = 3; timeObstaculos[23] = 0.6f;
                numObstaculos[24] = 0; timeObstaculos[24] = 1f;
                numObstaculos[25] = 4; timeObstaculos[25] = 0.6f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.5f;
                numObstaculos[27] = 3; timeObstaculos[27] = 0.5f;
                numObstaculos[28] = 0; timeObstaculos[28] = 0.6f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.5f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.6f;
                numObstaculos[31] = 3; timeObstaculos[31] = 2.2f;

                numObstaculos[32] = -2; timeObstaculos[32] = 4f;
                break;
            // Same types in the same order as case 24 with different gaps, most of the second half
            // 0.4 s.
            case 146:
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 1; timeObstaculos[0] = 2f;
                numObstaculos[1] = 1; timeObstaculos[1] = 0.7f;
                numObstaculos[2] = 2; timeObstaculos[2] = 0.7f;
                numObstaculos[3] = 4; timeObstaculos[3] = 0.7f;
                numObstaculos[4] = 1; timeObstaculos[4] = 2f;
                numObstaculos[5] = 3; timeObstaculos[5] = 0.6f;
                numObstaculos[6] = 2; timeObstaculos[6] = 0.6f;
                numObstaculos[7] = 3; timeObstaculos[7] = 0.6f;
                numObstaculos[8] = 0; timeObstaculos[8] = 0.6f;
                numObstaculos[9] = 4; timeObstaculos[9] = 0.5f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.5f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.5f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.5f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.5f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.5f;
                numObstaculos[16] = 3; timeObstaculos[16] = 1f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.4f;
                numObstaculos[18] = 0; timeObstaculos[18] = 0.4f;
                numObstaculos[19] = 4; timeObstaculos[19] = 0.4f;
                numObstaculos[20] = 3; timeObstaculos[20] = 0.4f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.4f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.4f;
                numObstaculos[23] = 3; timeObstaculos[23] = 0.4f;
                numObstaculos[24] = 0; timeObstaculos[24] = 1f;
                numObstaculos[25] = 4; timeObstaculos[25] = 0.4f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.4f;
                numObstaculos[27] = 3; timeObstaculos[27] = 0.4f;
                numObstaculos[28] = 0; timeObstaculos[28] = 0.4f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.4f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.4f;
                numObstaculos[31] = 3; timeObstaculos[31] = 2f;

                numObstaculos[32] = -2; timeObstaculos[32] = 4f;
                break;
            // Starting-speed bonus 2, with a long stretch of 0.44 s gaps from entry 14 onwards.
            case 27:
                RunnerManager.instance.extraVelInicial = 2;
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 3; timeObstaculos[0] = 0.5f;
                numObstaculos[1] = 0; timeObstaculos[1] = 1f;
                numObstaculos[2] = 4; timeObstaculos[2] = 0.6f;
                numObstaculos[3] = 1; timeObstaculos[3] = 0.5f;
                numObstaculos[4] = 5; timeObstaculos[4] = 0.5f;
                numObstaculos[5] = 1; timeObstaculos[5] = 0.5f;
                numObstaculos[6] = 3; timeObstaculos[6] = 0.5f;
                numObstaculos[7] = 2; timeObstaculos[7] = 1f;
                numObstaculos[8] = 3; timeObstaculos[8] = 0.5f;
                numObstaculos[9] = 2; timeObstaculos[9] = 0.5f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.5f;
                numObstaculos[11] = 1; timeObstaculos[11] = 0.5f;
                numObstaculos[12] = 4; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 3; timeObstaculos[13] = 1f;
                numObstaculos[14] = 4; timeObstaculos[14] = 0.44f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.44f;
                numObstaculos[16] = 5; timeObstaculos[16] = 0.44f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.44f;
                numObstaculos[18] = 4; timeObstaculos[18] = 0.44f;
                numObstaculos[19] = 2; timeObstaculos[19] = 1f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.44f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.44f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.2f;
                numObstaculos[23] = 1; timeObstaculos[23] = 1f;
                numObstaculos[24] = 2; timeObstaculos[24] = 0.2f;
                numObstaculos[25] = 2; timeObstaculos[25] = 0.7f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.44f;
                numObstaculos[27] = 4; timeObstaculos[27] = 0.44f;
                numObstaculos[28] = 1; timeObstaculos[28] = 0.44f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.44f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.44f;
                numObstaculos[31] = 3; timeObstaculos[31] = 3f;

                numObstaculos[32] = -2; timeObstaculos[32] = 2.2f;
                break;
            // Timer challenge: survive 95 s of random spawns.
            case 30:
                retoCronometro = true;

                timeObstaculos = new float[1];
                timeObstaculos[0] = 95f; //numero de segundos a aguantar
                StartCoroutine(GanarCronometro());
                break;
            // Case 149 sends the same types in the same order with slightly different gaps.
            case 31:
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 2; timeObstaculos[0] = 0.5f;
                numObstaculos[1] = 3; timeObstaculos[1] = 0.5f;
                numObstaculos[2] = 2; timeObstaculos[2] = 0.5f;
                numObstaculos[3] = 4; timeObstaculos[3] = 0.5f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.5f;
                numObstaculos[5] = 3; timeObstaculos[5] = 0.5f;
                numObstaculos[6] = 2; timeObstaculos[6] = 0.5f;
                numObstaculos[7] = 3; timeObstaculos[7] = 0.5f;
                numObstaculos[8] = 0; timeObstaculos[8] = 1f;
                numObstaculos[9] = 4; timeObstaculos[9] = 0.5f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.5f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.5f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.5f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.5f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.5f;
                numObstaculos[16] = 3; timeObstaculos[16] = 1f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.6f;
                numObstaculos[18] = 0; timeObstaculos[18] = 0.4f;
                numObstaculos[19] = 4; timeObstaculos[19] = 0.4f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.4f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.45f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.4f;
                numObstaculos[23] = 3; timeObstaculos[23] = 0.5f;
                numObstaculos[24] = 0; timeObstaculos[24] = 0.4f;
                numObstaculos[25] = 4; timeObstaculos[25] = 0.4f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.39f;
                numObstaculos[27] = 3; timeObstaculos[27] = 0.39f;
                numObstaculos[28] = 0; timeObstaculos[28] = 0.4f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.4f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.4f;
                numObstaculos[31] = 3; timeObstaculos[31] = 2.2f;

                numObstaculos[32] = -2; timeObstaculos[32] = 2f;
                break;
            // Differs from case 31 only in gaps. Entries 21, 23, 26 and 27 have shorter gaps, and
            // the last gap before the meta is 3 s instead of 2.2 s.
            case 149:
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 2; timeObstaculos[0] = 0.5f;
                numObstaculos[1] = 3; timeObstaculos[1] = 0.5f;
                numObstaculos[2] = 2; timeObstaculos[2] = 0.5f;
                numObstaculos[3] = 4; timeObstaculos[3] = 0.5f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.5f;
                numObstaculos[5] = 3; timeObstaculos[5] = 0.5f;
                numObstaculos[6] = 2; timeObstaculos[6] = 0.5f;
                numObstaculos[7] = 3; timeObstaculos[7] = 0.5f;
                numObstaculos[8] = 0; timeObstaculos[8] = 1f;
                numObstaculos[9] = 4; timeObstaculos[9] = 0.5f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.5f;
                numObstaculos[11] = 5; timeObstaculos[11] = 0.5f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.5f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.5f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.5f;
                numObstaculos[16] = 3; timeObstaculos[16] = 1f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.6f;
                numObstaculos[18] = 0; timeObstaculos[18] = 0.4f;
                numObstaculos[19] = 4; timeObstaculos[19] = 0.4f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.4f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.4f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.4f;
                numObstaculos[23] = 3; timeObstaculos[23] = 0.4f;
                numObstaculos[24] = 0; timeObstaculos[24] = 0.4f;
                numObstaculos[25] = 4; timeObstaculos[25] = 0.4f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.35f;
                numObstaculos[27] = 3; timeObstaculos[27] = 0.32f;
                numObstaculos[28] = 0; timeObstaculos[28] = 0.4f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.4f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.4f;
                numObstaculos[31] = 3; timeObstaculos[31] = 3f;

                numObstaculos[32] = -2; timeObstaculos[32] = 2f;
                break;
            // Interleaves type 13, which InstanciarObstaculo lifts to y = 3.5, with the
            // ground-level types 0 to 2.
            case 161:
                RunnerManager.instance.extraVelInicial = 2;
                numObstaculos = new int[18];
                timeObstaculos = new float[18];

                numObstaculos[0] = 13;  timeObstaculos[0] = 0.7f;
                numObstaculos[1] = 0;   timeObstaculos[1] = 2f;
                numObstaculos[2] = 1;   timeObstaculos[2] = 0.85f;
                numObstaculos[3] = 13;  timeObstaculos[3] = 1f;
                numObstaculos[4] = 1;   timeObstaculos[4] = 0.8f;
                numObstaculos[5] = 13;  timeObstaculos[5] = 0.7f;
                numObstaculos[6] = 2;   timeObstaculos[6] = 2f;
                numObstaculos[7] = 2;   timeObstaculos[7] = 0.8f;
                numObstaculos[8] = 13;  timeObstaculos[8] = 1f;
                numObstaculos[9] = 1;   timeObstaculos[9] = 0.8f;
                numObstaculos[10] = 13; timeObstaculos[10] = 2f;

                numObstaculos[11] = 13; timeObstaculos[11] = 0.5f;
                numObstaculos[12] = 0;  timeObstaculos[12] = 0.75f;
                numObstaculos[13] = 13; timeObstaculos[13] = 0.6f;
                numObstaculos[14] = 2;  timeObstaculos[14] = 0.75f;
                numObstaculos[15] = 13;  timeObstaculos[15] = 0.5f;
                numObstaculos[16] = 2;   timeObstaculos[16] = 2.2f;
                
                numObstaculos[17] = -2; timeObstaculos[17] = 2f; //meta
                break;
            // Like case 161, alternates type 13 with types 0 to 3, over a longer list with two 2.2
            // s gaps.
            case 162:
                RunnerManager.instance.extraVelInicial = 2;
                numObstaculos = new int[23];
                timeObstaculos = new float[23];

                numObstaculos[0] = 2; timeObstaculos[0] = 0.85f;
                numObstaculos[1] = 13; timeObstaculos[1] = 2f;
                numObstaculos[2] = 1; timeObstaculos[2] = 0.85f;
                numObstaculos[3] = 13; timeObstaculos[3] = 1f;
                numObstaculos[4] = 2; timeObstaculos[4] = 0.8f;
                numObstaculos[5] = 13; timeObstaculos[5] = 0.7f;
                numObstaculos[6] = 2; timeObstaculos[6] = 2f;
                numObstaculos[7] = 2; timeObstaculos[7] = 0.75f;
                numObstaculos[8] = 13; timeObstaculos[8] = 0.65f;
                numObstaculos[9] = 3; timeObstaculos[9] = 0.75f;
                numObstaculos[10] = 13; timeObstaculos[10] = 2f;
                numObstaculos[11] = 2; timeObstaculos[11] = 0.7f;
                numObstaculos[12] = 13; timeObstaculos[12] = 0.65f;
                numObstaculos[13] = 1; timeObstaculos[13] = 0.6f;
                numObstaculos[14] = 13; timeObstaculos[14] = 0.8f;
                numObstaculos[15] = 3; timeObstaculos[15] = 2.2f;
                
                numObstaculos[16] = 13; timeObstaculos[16] = 0.5f;
                numObstaculos[17] = 0; timeObstaculos[17] = 0.7f;
                numObstaculos[18] = 13; timeObstaculos[18] = 0.6f;
                numObstaculos[19] = 2; timeObstaculos[19] = 0.7f;
                numObstaculos[20] = 13; timeObstaculos[20] = 0.5f;
                numObstaculos[21] = 2;  timeObstaculos[21] = 2.2f;

                numObstaculos[22] = -2; timeObstaculos[22] = 2f; //meta
                break;
            // Starting-speed bonus 4 and forty obstacles, mostly 0.5 s apart. Type 13 is mixed in,
            // and a 2.5 s gap precedes the meta.
            case 34:
                RunnerManager.instance.extraVelInicial = 4;
                numObstaculos = new int[41];
                timeObstaculos = new float[41];

                numObstaculos[0] = 3; timeObstaculos[0] = 0.5f;
                numObstaculos[1] = 0; timeObstaculos[1] = 0.5f;
                numObstaculos[2] = 4; timeObstaculos[2] = 0.5f;
                numObstaculos[3] = 1; timeObstaculos[3] = 0.6f;
                numObstaculos[4] = 13; timeObstaculos[4] = 0.5f;
                numObstaculos[5] = 1; timeObstaculos[5] = 0.6f;
                numObstaculos[6] = 13; timeObstaculos[6] = 0.5f;
                numObstaculos[7] = 2; timeObstaculos[7] = 0.5f;
                numObstaculos[8] = 13; timeObstaculos[8] = 0.5f;
                numObstaculos[9] = 2; timeObstaculos[9] = 0.5f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.5f;
                numObstaculos[11] = 1; timeObstaculos[11] = 0.5f;
                numObstaculos[12] = 4; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.5f;
                numObstaculos[14] = 13; timeObstaculos[14] = 0.5f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.5f;
                numObstaculos[16] = 5; timeObstaculos[16] = 0.5f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.5f;
                numObstaculos[18] = 4; timeObstaculos[18] = 0.5f;
                numObstaculos[19] = 2; timeObstaculos[19] = 0.65f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.5f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.5f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.2f;
                numObstaculos[23] = 1; timeObstaculos[23] = 0.6f;
                numObstaculos[24] = 2; timeObstaculos[24] = 0.3f;
                numObstaculos[25] = 2; timeObstaculos[25] = 0.7f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.5f;
                numObstaculos[27] = 4; timeObstaculos[27] = 0.5f;
                numObstaculos[28] = 1; timeObstaculos[28] = 0.5f;
                numObstaculos[29] = 13; timeObstaculos[29] = 0.5f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.5f;
                numObstaculos[31] = 13; timeObstaculos[31] = 1f;
                numObstaculos[32] = 2; timeObstaculos[32] = 0.4f;
                numObstaculos[33] = 13; timeObstaculos[33] = 0.7f;
                numObstaculos[34] = 1; timeObstaculos[34] = 0.5f;
                numObstaculos[35] = 13; timeObstaculos[35] = 0.6f;
                numObstaculos[36] = 0; timeObstaculos[36] = 0.5f;
                numObstaculos[37] = 13; timeObstaculos[37] = 0.5f;
                numObstaculos[38] = 2; timeObstaculos[38] = 0.4f;
                numObstaculos[39] = 13; timeObstaculos[39] = 2.5f;

                numObstaculos[40] = -2; timeObstaculos[40] = 2f; //meta
                break;
            // Starting-speed bonus 4. Runs of type 1 with 0.15 to 0.2 s gaps are broken by 1 to 3
            // s gaps.
            case 35:
                RunnerManager.instance.extraVelInicial = 4;
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 1; timeObstaculos[0] = 1f;
                numObstaculos[1] = 1; timeObstaculos[1] = 0.2f;
                numObstaculos[2] = 1; timeObstaculos[2] = 1f;
                numObstaculos[3] = 1; timeObstaculos[3] = 0.2f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.2f;
                numObstaculos[5] = 1; timeObstaculos[5] = 1f;
                numObstaculos[6] = 1; timeObstaculos[6] = 0.15f;
                numObstaculos[7] = 1; timeObstaculos[7] = 0.15f;
                numObstaculos[8] = 0; timeObstaculos[8] = 0.15f;
                numObstaculos[9] = 2; timeObstaculos[9] = 1f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.8f;
                numObstaculos[11] = 0; timeObstaculos[11] = 0.2f;
                numObstaculos[12] = 2; timeObstaculos[12] = 0.2f;
                numObstaculos[13] = 1; timeObstaculos[13] = 3f;
                numObstaculos[14] = 1; timeObstaculos[14] = 0.4f;
                numObstaculos[15] = 0; timeObstaculos[15] = 1f;
                numObstaculos[16] = 4; timeObstaculos[16] = 0.3f;
                numObstaculos[17] = 5; timeObstaculos[17] = 0.6f;
                numObstaculos[18] = 2; timeObstaculos[18] = 1f;
                numObstaculos[19] = 4; timeObstaculos[19] = 0.3f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.3f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.3f;
                numObstaculos[22] = 4; timeObstaculos[22] = 1f;
                numObstaculos[23] = 1; timeObstaculos[23] = 0.15f;
                numObstaculos[24] = 1; timeObstaculos[24] = 0.15f;
                numObstaculos[25] = 1; timeObstaculos[25] = 0.15f;
                numObstaculos[26] = 1; timeObstaculos[26] = 3f;
                numObstaculos[27] = 3; timeObstaculos[27] = 0.7f;
                numObstaculos[28] = 1; timeObstaculos[28] = 0.7f;
                numObstaculos[29] = 5; timeObstaculos[29] = 0.5f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.3f;
                numObstaculos[31] = 5; timeObstaculos[31] = 3f;


                numObstaculos[32] = -2; timeObstaculos[32] = 2f; //meta
                break;
            // Types match case 31 except entries 0 and 28, which swap types 2 and 0.
            // Starting-speed bonus 1.
            case 1401:
                RunnerManager.instance.extraVelInicial = 1;
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 0; timeObstaculos[0] = 0.5f;
                numObstaculos[1] = 3; timeObstaculos[1] = 0.5f;
                numObstaculos[2] = 2; timeObstaculos[2] = 0.5f;
                numObstaculos[3] = 4; timeObstaculos[3] = 1f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.5f;
                numObstaculos[5] = 3; timeObstaculos[5] = 0.5f;
                numObstaculos[6] = 2; timeObstaculos[6] = 0.5f;
                numObstaculos[7] = 3; timeObstaculos[7] = 1f;
                numObstaculos[8] = 0; timeObstaculos[8] = 0.5f;
                numObstaculos[9] = 4; timeObstaculos[9] = 0.5f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.5f;
                numObstaculos[11] = 5; timeObstaculos[11] = 1f;
                numObstaculos[12] = 1; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 3; timeObstaculos[13] = 0.5f;
                numObstaculos[14] = 2; timeObstaculos[14] = 0.5f;
                numObstaculos[15] = 4; timeObstaculos[15] = 0.5f;
                numObstaculos[16] = 3; timeObstaculos[16] = 1f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.6f;
                numObstaculos[18] = 0; timeObstaculos[18] = 0.4f;
                numObstaculos[19] = 4; timeObstaculos[19] = 0.4f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.4f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.4f;
                numObstaculos[22] = 1; timeObstaculos[22] = 0.4f;
                numObstaculos[23] = 3; timeObstaculos[23] = 0.4f;
                numObstaculos[24] = 0; timeObstaculos[24] = 0.3f;
                numObstaculos[25] = 4; timeObstaculos[25] = 0.3f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.3f;
                numObstaculos[27] = 3; timeObstaculos[27] = 0.31f;
                numObstaculos[28] = 2; timeObstaculos[28] = 0.4f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.4f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.4f;
                numObstaculos[31] = 3; timeObstaculos[31] = 3f;

                numObstaculos[32] = -2; timeObstaculos[32] = 2f; //meta
                break;
            // Starting-speed bonus 2. Mid-list, three type 1 entries are sent 0.15 s apart.
            case 40:
                RunnerManager.instance.extraVelInicial = 2;
                numObstaculos = new int[33];
                timeObstaculos = new float[33];

                numObstaculos[0] = 2; timeObstaculos[0] = 0.4f;
                numObstaculos[1] = 0; timeObstaculos[1] = 0.5f;
                numObstaculos[2] = 2; timeObstaculos[2] = 0.4f;
                numObstaculos[3] = 1; timeObstaculos[3] = 1f;
                numObstaculos[4] = 1; timeObstaculos[4] = 0.3f;
                numObstaculos[5] = 1; timeObstaculos[5] = 0.5f;
                numObstaculos[6] = 2; timeObstaculos[6] = 0.5f;
                numObstaculos[7] = 3; timeObstaculos[7] = 1f;
                numObstaculos[8] = 0; timeObstaculos[8] = 0.5f;
                numObstaculos[9] = 2; timeObstaculos[9] = 0.5f;
                numObstaculos[10] = 3; timeObstaculos[10] = 0.5f;
                numObstaculos[11] = 3; timeObstaculos[11] = 1f;
                numObstaculos[12] = 4; timeObstaculos[12] = 0.5f;
                numObstaculos[13] = 1; timeObstaculos[13] = 0.15f;
                numObstaculos[14] = 1; timeObstaculos[14] = 0.15f;
                numObstaculos[15] = 1; timeObstaculos[15] = 1f;
                numObstaculos[16] = 5; timeObstaculos[16] = 0.5f;
                numObstaculos[17] = 2; timeObstaculos[17] = 0.5f;
                numObstaculos[18] = 0; timeObstaculos[18] = 0.5f;
                numObstaculos[19] = 4; timeObstaculos[19] = 1f;
                numObstaculos[20] = 2; timeObstaculos[20] = 0.5f;
                numObstaculos[21] = 4; timeObstaculos[21] = 0.4f;
                numObstaculos[22] = 4; timeObstaculos[22] = 0.4f;
                numObstaculos[23] = 1; timeObstaculos[23] = 1f;
                numObstaculos[24] = 2; timeObstaculos[24] = 0.4f;
                numObstaculos[25] = 2; timeObstaculos[25] = 0.4f;
                numObstaculos[26] = 1; timeObstaculos[26] = 0.34f;
                numObstaculos[27] = 3; timeObstaculos[27] = 1f;
                numObstaculos[28] = 1; timeObstaculos[28] = 0.4f;
                numObstaculos[29] = 3; timeObstaculos[29] = 0.4f;
                numObstaculos[30] = 1; timeObstaculos[30] = 0.4f;
                numObstaculos[31] = 3; timeObstaculos[31] = 3f;

                numObstaculos[32] = -2; timeObstaculos[32] = 2f; //meta
                break;

            // Timer challenge: survive 110 s, the longest survival time set in this switch.
            case 36:
                retoCronometro = true;

                timeObstaculos = new float[1];
                timeObstaculos[0] = 110f; //numero de segundos a aguantar
                StartCoroutine(GanarCronometro());
                break;
        }
    }

    /// <summary>
    /// Survival timer for the timer challenges. It shows the time on the GUI counter, waits for the
    /// race to start, then waits the full time. It reports the challenge passed only if the player
    /// is still alive. As a coroutine of this component, it stops if this GameObject is disabled or
    /// destroyed.
    /// </summary>
    public IEnumerator GanarCronometro()
    {
        // The int cast drops any fraction, so 40f shows as 40; every value set in DefinirRetos is
        // a whole number of seconds.
        GamePlayGui.instance.tiempoCounter = (int)timeObstaculos[0];

        // Polls once per frame, so the countdown starts with the race rather than with Start.
        while (!RunnerManager.instance.iniciado)
        {
            yield return 0;
        }

        // WaitForSeconds counts scaled game time, so the wait lengthens only if a pause also
        // changes Time.timeScale.
        yield return new WaitForSeconds(timeObstaculos[0]);

        // A player who died during the wait gets no notification from here.
        if (!RunnerManager.instance.muerto)
        {
            RunnerManager.instance.NotificarRetoPasado();
        }
    }
}
