using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tiles of the board.
/// </summary>
public class TileManager : SceneSingleton<TileManager>
{
    public List<Tile> tiles = new List<Tile>();

    public List<Tile> GetAllTiles()
    {
        return tiles;
    }
}
