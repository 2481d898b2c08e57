using UnityEngine;

/// <summary>
/// The lobby's road points, laid out row by row, columnCount to a row.
/// </summary>
public class NpcManager : SceneSingleton<NpcManager>
{
    public int columnCount;
    public GameObject[] roadPoints;

    /// <summary>
    /// The road point at that column (x) and row (y), null where there is none.
    /// </summary>
    public GameObject GetRoadPointObject(Vector2 coord)
    {
        int col = (int)coord.x;
        int row = (int)coord.y;
        int index = row * columnCount + col;
        if (col < 0 || col >= columnCount || row < 0 || index >= roadPoints.Length)
        {
            return null;
        }
        return roadPoints[index];
    }
}
