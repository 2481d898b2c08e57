using UnityEngine;

/// <summary>
/// A board cell that holds at most one block.
/// </summary>
public class Tile : MonoBehaviour
{
    public Block CurrentBlock;

    public bool IsEmpty()
    {
        return CurrentBlock == null;
    }

    public void SetBlock(Block block)
    {
        CurrentBlock = block;
    }
}
