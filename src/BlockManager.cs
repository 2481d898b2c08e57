/*
 * Takes blocks from the object pool, parents them under board with unit scale and the given value,
 * and can clear the new flag on every tower data row.
 */
using UnityEngine;

/// <summary>
/// Makes the blocks of the board from a pooled prefab.
/// </summary>
public class BlockManager : SceneSingleton<BlockManager>
{
    public GameObject blockPrefab;
    public Transform board;

    public Block CreateBlock(int value)
    {
        Block block = GameObjectPool.Instantiate<Block>(blockPrefab);
        block.transform.parent = board;
        // The scale is reset here, so a block taken from the pool starts at unit scale.
        block.transform.localScale = Vector3.one;
        block.Value = value;
        return block;
    }

    public void ClearNewCollectionTower()
    {
        foreach (TowerData data in Singleton<GameDataManager>.Instance.GetAllTowerDataList())
        {
            data.isNew = false;
        }
    }
}
