/*
 * Parses each table the first time it is asked for and caches the list. Later calls return the
 * same list, so isNew flags cleared in memory stay cleared. ReadTable skips the first line and
 * blank lines and splits each line on commas.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZombieCollectionData
{
    public string name;
    public bool isNew;
}

public class TowerData
{
    public int value;
    public string name;
    public bool isNew;
}

/// <summary>
/// The game's data, read once from the text resources: ZombieCollectionList ("name,isNew" lines) and
/// TowerList ("value,name,isNew" lines), each after a header line.
/// </summary>
public class GameDataManager
{
    List<ZombieCollectionData> zombieDataList;
    List<TowerData> towerDataList;

    public List<ZombieCollectionData> GetAllZombieDataCollectionList()
    {
        if (zombieDataList == null)
        {
            zombieDataList = new List<ZombieCollectionData>();
            foreach (string[] cells in ReadTable("ZombieCollectionList"))
            {
                // bool.Parse throws if the second cell is not true or false (any letter case).
                zombieDataList.Add(new ZombieCollectionData { name = cells[0], isNew = bool.Parse(cells[1]) });
            }
        }
        return zombieDataList;
    }

    public List<TowerData> GetAllTowerDataList()
    {
        if (towerDataList == null)
        {
            towerDataList = new List<TowerData>();
            foreach (string[] cells in ReadTable("TowerList"))
            {
                towerDataList.Add(new TowerData { value = int.Parse(cells[0]), name = cells[1], isNew = bool.Parse(cells[2]) });
            }
        }
        return towerDataList;
    }

    static IEnumerable<string[]> ReadTable(string resource)
    {
        // Splits on '\n' only; Trim below removes any trailing '\r' on each line.
        string[] lines = Resources.Load<TextAsset>(resource).text.Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length > 0)
            {
                // A name containing a comma would shift the cells, because the line is split on
                // every comma.
                yield return line.Split(',');
            }
        }
    }
}
