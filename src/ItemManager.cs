using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item buttons, shown only while the board holds a zombie tower.
/// </summary>
public class ItemManager : SceneSingleton<ItemManager>
{
    public List<GameObject> itemButtons = new List<GameObject>();

    public void UpdateItemButtonStatus()
    {
        bool hasZombieTower = SceneSingleton<TileManager>.Instance.GetAllTiles()
            .Exists(tile => !tile.IsEmpty() && tile.CurrentBlock.Value < 0);
        foreach (GameObject button in itemButtons)
        {
            button.SetActive(hasZombieTower);
        }
    }
}
