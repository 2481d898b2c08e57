using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the clones of each prefab: Instantiate reactivates one that was returned, else clones the prefab;
/// Destroy returns a clone by deactivating it.
/// </summary>
public static class GameObjectPool
{
    static readonly Dictionary<GameObject, List<GameObject>> clones = new Dictionary<GameObject, List<GameObject>>();

    public static GameObject Instantiate(GameObject prefab)
    {
        List<GameObject> list;
        if (!clones.TryGetValue(prefab, out list))
        {
            clones[prefab] = list = new List<GameObject>();
        }
        list.RemoveAll(go => go == null);
        GameObject clone = list.Find(go => !go.activeSelf);
        if (clone == null)
        {
            clone = Object.Instantiate(prefab);
            list.Add(clone);
        }
        clone.SetActive(true);
        return clone;
    }

    public static T Instantiate<T>(GameObject prefab) where T : Component
    {
        return Instantiate(prefab).GetComponent<T>();
    }

    public static void Destroy(GameObject go)
    {
        go.SetActive(false);
    }
}
