/*
 * Runs endless enemy waves as a three-state cycle: COUNTING down between waves, SPAWNING through a
 * coroutine, then WAITING until no object tagged Enemy remains. Update drives the cycle, and
 * SpawnWave chooses between a random regular wave and a scripted controlled wave whose number
 * matches. Both spawning coroutines set SPAWNING before their first yield and WAITING when done.
 * Spawned instances go into spawnedEnemies, which Update prunes of destroyed objects so
 * maxActiveAtOnce counts only live ones. WaveCompleted schedules health regeneration, grows the
 * pool and cap through CheckEnemySettings, and advances nextWave, which is zero-based while
 * startingWave is one-based.
 */
using System.Collections;
using UnityEngine;

public class WaveSpawner : MonoBehaviour
{
    #region Variables

    [System.Serializable]
    public class Wave
    {        
        //Controlled Wave modifications values 
        public ControlledWave controlledWave;
        public SpawnList[] spawnList;
    }

    [System.Serializable]
    public class EnemyLevel
    {
        public GameObject[] enemies;
    }

    [HideInInspector] public enum SpawnState { SPAWNING, WAITING, COUNTING };


    public EnemyLevel[] enemyLevels;

    /// <summary>
    /// Starts in COUNTING, so the first wave begins once timeBetweenWaves has run down.
    /// </summary>
    [HideInInspector] public SpawnState state = SpawnState.COUNTING;
    [SerializeField] private System.Collections.Generic.List<Wave> waves = new System.Collections.Generic.List<Wave>();

    [HideInInspector] public System.Collections.Generic.List<GameObject> enemies = new System.Collections.Generic.List<GameObject>();

    [Space]
    public bool autoChangeEnemyLevel;
    /// <summary>
    /// Counts completed waves since enemyLevel last rose; CheckEnemySettings resets it.
    /// </summary>
    private int wavesPastTillNextLevel;

    [Space]
    [Header("Special Settings")]
    public bool ignoreSpawnChance;
    public bool ignoreBossEnemyLimits;
    public bool autoChangeEnemyCount;
    private int wavesPastTillNextCount;
    public bool useMultiplier;
    public bool replenishHealthBetweenWaves;
    [HideInInspector] public int nextWave;
    [HideInInspector] public float waveCountdown;
    [HideInInspector] public float difficultyMultiplier;

    [Space]
    public Transform[] spawnPoints;

    private PlayerHud playerHud;
    private PlayerController player;
    private float newHealth;
    [HideInInspector] public bool bossFight;

    private int currentMaxActive;
    private int currentControlledWave;
    private int enemyLevel = 1; //How deep in the enemies array we will choose enemies to spawn

    [Header("Active at once settings")]
    public int maxActiveAtOnce = 10;
    public int wavesBeforeNewEnemy = 5;
    public int wavesBeforeNewCount = 5;
    public int waveToBeginIncreasingEnemytDifficulty = 1;
    public int changeInEnemyCount = 1;
    public float difficultyIncreasePerWave = 0.05f; 


    [Header("Spawn time settings")]
    public float timeBetweenSpawns = 1f; //Time between enemy spawns
    public float spawnTimeMultiplier = 0.995f;

    [Header("Wave settings")]
    public int startingWave = 1;
    public float timeBetweenWaves = 5f;
    public int healthGainedBetweenWaves = 10;

    private float searchCountdown = 1f;
    private System.Collections.Generic.List<GameObject> spawnedEnemies = new System.Collections.Generic.List<GameObject>();

    #endregion

    #region Unity

    /// <summary>
    /// Resets the shared difficulty multiplier to 1 and seeds newHealth with the player's current
    /// health, so the first wave start leaves health as it is. The pool starts with the enemies of
    /// the first enemyLevel entries of enemyLevels, which is only level 0 at its initial value.
    /// </summary>
    private void Start()
    {
        //Replenish Difficutly
        SaveManager.Instance.state.enemyDifficultyMult = 1;
        player = FindObjectOfType<PlayerController>();
        playerHud = FindObjectOfType<PlayerHud>();
        newHealth = player.health;

        nextWave = startingWave - 1;
        waveCountdown = timeBetweenWaves;

        for (int level = 0; level < enemyLevel; level++)
        {
            for(int i = 0; i < enemyLevels[level].enemies.Length; i++)
            {
                enemies.Add(enemyLevels[level].enemies[i]);
            }
        }

        currentMaxActive = maxActiveAtOnce;

        if (ignoreBossEnemyLimits)
        {
            InvokeRepeating(nameof(NullifyBoss), 0, 0.5f);
        }
    }

    /// <summary>
    /// Remembers the last cap above 4 and puts it back whenever the cap is found at 4 or below. For
    /// example, 10 lowered to 2 returns to 10 within half a second, while a raise to 12 becomes the
    /// new remembered value.
    /// </summary>
    private void NullifyBoss()
    {
        if (maxActiveAtOnce <= 4)
        {
            maxActiveAtOnce = currentMaxActive;
        }
        else
        {
            currentMaxActive = maxActiveAtOnce;
        }
        
    }

    private void Update()
    {
        // Mirrors the saved multiplier every frame so it can be read from this component.
        difficultyMultiplier = SaveManager.Instance.state.enemyDifficultyMult;

        // Unity's overloaded null check makes destroyed instances compare equal to null, so this
        // drops killed enemies and frees room under the cap.
        spawnedEnemies.RemoveAll(item => item == null);

        // While waiting, Update returns early each frame until no enemy is found. After
        // WaveCompleted the countdown has just been reset, so this frame only starts decreasing
        // it.
        if (state == SpawnState.WAITING)
        {
            if (EnemyIsAlive() == false)
            {
                WaveCompleted();
            }
            else
            {
                return;
            }
        }

        if (waveCountdown <= 0)
        {
            // Stops a second wave from starting while one is spawning. The spawn coroutines set
            // SPAWNING before their first yield, so the next frame already sees it.
            if (state != SpawnState.SPAWNING)
            {
                if (replenishHealthBetweenWaves)
                {
                    // Applies the target from WaveCompleted at once, capped at maxHealth, covering
                    // any shortfall left by the gradual regeneration.
                    if (newHealth > player.maxHealth)
                    {
                        player.health = player.maxHealth;
                    }
                    else
                    {
                        player.health = newHealth;
                    }
                }

                SpawnWave(nextWave);
            }
        }
        else
        {
            waveCountdown -= Time.deltaTime;
        }
    }

    private void WaveCompleted()
    {
        if (replenishHealthBetweenWaves)
        {
            // Sets the target health for the coming wave. RegenHealth moves toward it gradually,
            // and the wave start then snaps to it.
            newHealth = player.health + healthGainedBetweenWaves;
            StartCoroutine(RegenHealth());
        }

        CheckEnemySettings();

        playerHud.WaveComplete();

        bossFight = false;
        state = SpawnState.COUNTING;
        waveCountdown = timeBetweenWaves;

        nextWave++;
    }

    /// <summary>
    /// Ticks every 0.1 s for the length of the break and spreads healthGainedBetweenWaves evenly
    /// over the ticks: with 10 health and 5 s, that is about 50 ticks of 0.2. It adds only while
    /// health is below both the target and maxHealth, checked before each step, so the last step
    /// can pass them slightly.
    /// </summary>
    private IEnumerator RegenHealth()
    {
        for (int i = 0; i < timeBetweenWaves / 0.1f; i++)
        {
            if(player.health < newHealth)
            {
                if(player.health < player.maxHealth)
                {
                    player.health += healthGainedBetweenWaves / timeBetweenWaves / 10;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    #endregion
    private void CheckEnemySettings()
    {
        if (autoChangeEnemyLevel)
        {
            // Counts waves from zero; with wavesBeforeNewEnemy 5 the level rises on every fifth
            // completed wave, its enemies join the pool while enemyLevels has that level, and the
            // counter restarts.
            if (wavesPastTillNextLevel < wavesBeforeNewEnemy - 1)
            {
                wavesPastTillNextLevel++;
            }
            else if (wavesPastTillNextLevel == wavesBeforeNewEnemy - 1)
            {
                enemyLevel++;
                if (enemyLevel <= enemyLevels.Length)
                {
                    enemies.AddRange(enemyLevels[enemyLevel - 1].enemies);
                }
                wavesPastTillNextLevel = 0;
            }
        }

        // Uses the same counting as the level: with wavesBeforeNewCount 5, the cap rises by one on
        // every fifth completed wave.
        if (autoChangeEnemyCount)
        {
            if (wavesPastTillNextCount < wavesBeforeNewCount - 1)
            {
                wavesPastTillNextCount++;
            }
            else if (wavesPastTillNextCount == wavesBeforeNewCount - 1)
            {
                maxActiveAtOnce++;
                wavesPastTillNextCount = 0;
            }
        }
    }

    /// <summary>
    /// Searches by tag at most once per second and reports enemies as alive in between, so a wave
    /// can end up to about a second after its last enemy dies.
    /// </summary>
    private bool EnemyIsAlive()
    {
        searchCountdown -= Time.deltaTime;
        if (searchCountdown <= 0f)
        {
            searchCountdown = 1f;

            if (GameObject.FindGameObjectWithTag("Enemy") == null)
            {
                return false;
            }
        }
        return true;
    }

    public void SpawnWave(int waveIndex)
    {
        // CheckForControlledWave also sets currentControlledWave, which every waves[...] access
        // below relies on.
        if (CheckForControlledWave(waveIndex))
        {
            // Entries that only update variables apply their settings and then spawn a regular
            // random wave.
            if (waves[currentControlledWave].controlledWave.onlyUpdateVariables)
            {
                if(waves[currentControlledWave].controlledWave.updateEnemyLevel)
                {
                    enemyLevel = waves[currentControlledWave].controlledWave.newEnemyLevel;
                    for (int level = 0; level < enemyLevel; level++)
                    {
                        for (int i = 0; i < enemyLevels[level].enemies.Length; i++)
                        {
                            if (!enemies.Contains(enemyLevels[level].enemies[i]))
                            {
                                enemies.Add(enemyLevels[level].enemies[i]);
                            }
                        }
                    }
                }

                if (waves[currentControlledWave].controlledWave.updateTimeBetweenSpawns)
                {
                    timeBetweenSpawns = waves[currentControlledWave].controlledWave.newTimeBetweenSpawns;
                }

                if (waves[currentControlledWave].controlledWave.updateMaxEnemyCount)
                {
                    maxActiveAtOnce = waves[currentControlledWave].controlledWave.newMaxEnemyCount;
                }

                if (waves[currentControlledWave].controlledWave.autoChangeEnemyCount)
                {
                    autoChangeEnemyCount = true;
                }

                if (waves[currentControlledWave].controlledWave.autoChangeEnemyLevel)
                {
                    autoChangeEnemyLevel = true;
                }

                if (waves[currentControlledWave].controlledWave.useMultiplierOnTimeBetweenSpawns)
                {
                    useMultiplier = true;
                }

                StartCoroutine(SpawnRegularWave(waveIndex));
            }
            else
            {
                StartCoroutine(SpawnControlledWave(waveIndex));
            }
        }
        else
        {
            StartCoroutine(SpawnRegularWave(waveIndex));
        }
    }

    private IEnumerator SpawnControlledWave(int waveIndex)
    {
        playerHud.NewWave(waveIndex + 1);

        state = SpawnState.SPAWNING;

        //Enemy List and count List for Controlled Wave
        SpawnList[] spawnList = waves[currentControlledWave].spawnList;
        // Builds parallel lists, so entry k's prefab and its amountToSpawn share index k.
        var waveEnemies = new System.Collections.Generic.List<GameObject>();

        //Set up enemy list
        for (int i = 0; i < spawnList.Length; i++)
        {
            waveEnemies.Add(spawnList[i].enemy);
        }

        //Set up count of each enemy as it spawns
        var enemyCounts = new System.Collections.Generic.List<int>();
        for (int i = 0; i < spawnList.Length; i++)
        {
            enemyCounts.Add(spawnList[i].amountToSpawn);
        }

        float newTBS = timeBetweenSpawns;

        if (useMultiplier)
        {
            // Shrinks the spawn gap geometrically with the wave index and clamps it between 0.25 s
            // and the base gap: a 1 s base at 0.995 for wave index 100 gives about 0.61 s.
            newTBS = Mathf.Clamp(timeBetweenSpawns * Mathf.Pow(spawnTimeMultiplier, waveIndex), 0.25f, timeBetweenSpawns);
        }

        //Enemy difficulty ramps up after set waves
        if (waveIndex + 1 >= waveToBeginIncreasingEnemytDifficulty)
        {
            // Ramps difficulty linearly: with start wave 1 and 0.05 per wave, wave 10 (index 9)
            // gives 1 + 9 × 0.05 = 1.45.
            SaveManager.Instance.state.enemyDifficultyMult = 1 + ((waveIndex + 1) - waveToBeginIncreasingEnemytDifficulty) * difficultyIncreasePerWave;
        }

        if (waves[currentControlledWave].controlledWave.updateEnemyLevel)
        {
            enemyLevel = waves[currentControlledWave].controlledWave.newEnemyLevel;
            for (int level = 0; level < enemyLevel; level++)
            {
                for (int i = 0; i < enemyLevels[level].enemies.Length; i++)
                {
                    if (!enemies.Contains(enemyLevels[level].enemies[i]))
                    {
                        enemies.Add(enemyLevels[level].enemies[i]);
                    }
                }
            }
        }

        // newTBS was already taken above, so a new base gap set here first affects later waves.
        // This wave keeps the old gap unless the entry's own timeBetweenSpawns is nonzero.
        if (waves[currentControlledWave].controlledWave.updateTimeBetweenSpawns)
        {
            timeBetweenSpawns = waves[currentControlledWave].controlledWave.newTimeBetweenSpawns;
        }

        if (waves[currentControlledWave].controlledWave.updateMaxEnemyCount)
        {
            maxActiveAtOnce = waves[currentControlledWave].controlledWave.newMaxEnemyCount;
        }


        // A nonzero per-wave gap replaces the computed one for this wave only; zero keeps newTBS.
        if (waves[currentControlledWave].controlledWave.timeBetweenSpawns != 0 )
        {
            newTBS = waves[currentControlledWave].controlledWave.timeBetweenSpawns;
        }

        if(waves[currentControlledWave].controlledWave.autoChangeEnemyCount)
        {
            autoChangeEnemyCount = true;
        }

        if (waves[currentControlledWave].controlledWave.autoChangeEnemyLevel)
        {
            autoChangeEnemyLevel = true;
        }

        if (waves[currentControlledWave].controlledWave.useMultiplierOnTimeBetweenSpawns)
        {
            useMultiplier = true;
        }

        // Hands the actual spawning to a separate coroutine. This one has no earlier yield, so it
        // runs start to finish in the frame it began.
        StartCoroutine(SpawnControlledEnemies(waveEnemies.Count, waveEnemies, enemyCounts, newTBS));

        yield break;
    }

    private IEnumerator SpawnRegularWave(int waveIndex)
    {
        playerHud.NewWave(waveIndex + 1);

        state = SpawnState.SPAWNING;

        // Grows the count with the wave number: index 3 (wave 4) draws from [12, 14) and floors to
        // 12 or 13.
        int totalEnemiesToSpawn = Mathf.FloorToInt(Random.Range((waveIndex + 1) * 3, (waveIndex + 1) * 3.5f));
        int enemiesBlockedFromSpawning = 0;

        float newTBS = timeBetweenSpawns;

        if (useMultiplier)
        {
            newTBS = Mathf.Clamp(timeBetweenSpawns * Mathf.Pow(spawnTimeMultiplier, waveIndex), 0.25f, timeBetweenSpawns);
        }

        //Enemy difficulty ramps up after set waves
        if (waveIndex + 1 >= waveToBeginIncreasingEnemytDifficulty)
        {
            SaveManager.Instance.state.enemyDifficultyMult = 1 + ((waveIndex + 1) - waveToBeginIncreasingEnemytDifficulty) * difficultyIncreasePerWave;
        }

        // The loop re-reads its bound on each pass, so every rejected roll adds one more pass and
        // the wave still spawns totalEnemiesToSpawn enemies. Rejected passes still wait newTBS.
        for (int i = 0; i < totalEnemiesToSpawn + enemiesBlockedFromSpawning; i++)
        {
            // Waits while the active count is at or above the cap, which may have been lowered
            // meanwhile.
            if (spawnedEnemies.Count >= maxActiveAtOnce)
            {
                yield return new WaitUntil(CanSpawnEnemies);
            }

            // Picks uniformly from the whole pool; CheckEnemy then decides whether this pick
            // spawns.
            var newEnemy = enemies[Random.Range(0, enemies.Count)];

            if (CheckEnemy(newEnemy.GetComponent<EnemyControl>()))
            {
                SpawnEnemy(newEnemy);
            }
            else
            {
                enemiesBlockedFromSpawning++;
            }

            yield return new WaitForSeconds(newTBS);
        }

        // Hands control back to Update, which waits until every Enemy-tagged object is gone.
        state = SpawnState.WAITING;
    }

    #region Enemy Preferences

    /// <summary>
    /// Rolls a number in [0, 0.99] against percentChanceToSpawn scaled by pool size. With 4 pool
    /// entries, 10 percent gives 0.4, and 25 percent gives 1.0, which always passes. With
    /// ignoreSpawnChance set, every pick passes.
    /// </summary>
    private bool CheckEnemy(EnemyControl enemy)
    {
        {
            bool canSpawn;

            if (!ignoreSpawnChance)
            {
                float rolledChance = Random.Range(0f, 0.99f);

                double enemyChance = 0;

                enemyChance = (0.01 * enemy.percentChanceToSpawn) * enemies.Count;

                if (rolledChance <= enemyChance)
                {
                    canSpawn = true;
                }
                else
                {
                    canSpawn = false;
                }
            }
            else
            {
                canSpawn = true;
            }

            return canSpawn;
        }
    }

    #endregion

    #region Controlled Waves

    /// <summary>
    /// The first entry whose waveNumber equals the one-based wave number wins, and later duplicates
    /// are never reached. A null list means there are no controlled waves.
    /// </summary>
    public bool CheckForControlledWave(int waveIndex)
    {
        if(waves != null)
        {
            for (int i = 0; i < waves.Count; i++)
            {
                if (waves[i].controlledWave.waveNumber == waveIndex + 1)
                {
                    currentControlledWave = i;
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    #region Enemy Spawning

    /// <summary>
    /// Serves as the predicate for WaitUntil, re-checked each frame until pruning in Update brings
    /// the live count below the cap.
    /// </summary>
    private bool CanSpawnEnemies()
    {
        if (spawnedEnemies.Count >= maxActiveAtOnce)
        {
            return false;
        }

        return true;
    }

    private void SpawnEnemy(GameObject _enemy)
    {
        if (spawnPoints.Length == 0)
        {
            Debug.LogError("No Spawnpoints referenced!");
        }

        Transform _sp = spawnPoints[Random.Range(0, spawnPoints.Length)];

        // Tracks the instance so the cap in the spawning loops counts it until it is destroyed.
        spawnedEnemies.Add(Instantiate(_enemy, _sp.position, Quaternion.identity));
    }

    #endregion

    #region Controlled Wave Spawner

    /// <summary>
    /// Walks the entries in order, with i as the entry and j as the count within it, spawning one
    /// enemy per pass. At an entry's last enemy, j is set to -1 so the loop's j++ restarts it at 0
    /// on the next entry; on the final entry, j simply runs out. Counts [2, 1] give three spawns:
    /// entry 0 twice, then entry 1 once. A zero count on the first entry, or on the entry being
    /// moved to, ends the loop there.
    /// </summary>
    private IEnumerator SpawnControlledEnemies(int entryCount, System.Collections.Generic.List<GameObject> waveEnemies, System.Collections.Generic.List<int> enemyCounts, float tbs)
    {
        for (int i = 0, j = 0; j < enemyCounts[i]; j++)
        {
            if (spawnedEnemies.Count >= maxActiveAtOnce)
            {
                yield return new WaitUntil(CanSpawnEnemies);
            }

            //Increase enemy difficulty after set waves
            if (nextWave + 1 >= waveToBeginIncreasingEnemytDifficulty)
            {
                // Recomputes the multiplier each spawn at difficultyIncreasePerWave per wave past the
                // start wave, as the regular waves do.
                SaveManager.Instance.state.enemyDifficultyMult = 1 + ((nextWave + 1) - waveToBeginIncreasingEnemytDifficulty) * difficultyIncreasePerWave;
            }

            Transform _sp = spawnPoints[Random.Range(0, spawnPoints.Length)];

            spawnedEnemies.Add(Instantiate(waveEnemies[i], _sp.position, Quaternion.identity));

            if (j == enemyCounts[i] -1)
            {
                if(i != entryCount - 1)
                {
                    j = -1;
                    i++;
                }
            }

            yield return new WaitForSeconds(tbs);
        }

        // Hands control back to Update, which waits until every Enemy-tagged object is gone.
        state = SpawnState.WAITING;
    }

    #endregion
}
