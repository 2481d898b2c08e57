using UnityEngine;

/// <summary>
/// The effect of a destroyed tower; value is the tower value it stands for.
/// </summary>
public class DestoryBuildingObjectEffect : MonoBehaviour
{
    public int value;
}
