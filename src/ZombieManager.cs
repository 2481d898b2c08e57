using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the zombies of the scene, registered as each is initialized, and counts the kills.
/// </summary>
public class ZombieManager : SceneSingleton<ZombieManager>
{
    readonly List<Zombie> zombies = new List<Zombie>();
    public int killCount;
    public int skillKillCount;

    /// <summary>
    /// A new list of the live zombies, so a caller may kill them while it loops over it.
    /// </summary>
    public List<Zombie> ZombiesOnOuter
    {
        get { return zombies.FindAll(z => z != null && z.status == Zombie.EZombieStatus.Live); }
    }

    void Start()
    {
        SceneSingleton<NotificationCenter>.Instance.AddObserver(On_Zombie_Initialized, Message.Zombie_Initialized, null);
    }

    void OnDestroy()
    {
        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            SceneSingleton<NotificationCenter>.Instance.RemoveObserver(On_Zombie_Initialized);
        }
    }

    void On_Zombie_Initialized(Notification notification)
    {
        Zombie zombie = (Zombie)notification.userInfo["zombie"];
        if (!zombies.Contains(zombie))
        {
            zombies.Add(zombie);
        }
    }

    public void KillZombie(Zombie zombie)
    {
        zombies.Remove(zombie);
        if (zombie.killbySkill)
        {
            skillKillCount++;
        }
        else
        {
            killCount++;
        }
    }

    public void ClearNewCollectionZombie()
    {
        foreach (ZombieCollectionData data in Singleton<GameDataManager>.Instance.GetAllZombieDataCollectionList())
        {
            data.isNew = false;
        }
    }
}
