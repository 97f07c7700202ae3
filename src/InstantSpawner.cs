/*
 * Serializable data holders for spawn settings, editable in the Unity Inspector: EnemyLevel groups
 * enemy prefabs for one level, SpawnList pairs a prefab with a count, and ControlledWave holds
 * per-wave flags and replacement values.
 */
using UnityEngine;


[System.Serializable]
public class EnemyLevel
{
   public GameObject[] enemies;
}

[System.Serializable]
public class SpawnList
{
    public GameObject enemy;
    public int amountToSpawn;
}

[System.Serializable]
public class ControlledWave
{
    public bool onlyUpdateVariables;
    public int waveNumber;

    public bool updateMaxEnemyCount;
    public int newMaxEnemyCount;
    public float timeBetweenSpawns;

    public bool updateEnemyLevel;
    public int newEnemyLevel;

    public bool updateTimeBetweenSpawns;
    public int newTimeBetweenSpawns;

    public bool autoChangeEnemyLevel;
    public bool autoChangeEnemyCount;
    public bool useMultiplierOnTimeBetweenSpawns;
}
