using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wall's hit points and the zombie waves of the stage.
/// </summary>
public class GameManager : SceneSingleton<GameManager>
{
    public int wallHp = 1000;
    public List<ZombieWaveData> zombieWaves = new List<ZombieWaveData>();
    public int currentWave;

    /// <summary>
    /// Null when there is no current wave.
    /// </summary>
    public ZombieWaveData GetCurrentZombieWaveData()
    {
        if (currentWave < 0 || currentWave >= zombieWaves.Count)
        {
            return null;
        }
        return zombieWaves[currentWave];
    }

    public void UpdateWallHp(int delta)
    {
        wallHp += delta;
    }
}
