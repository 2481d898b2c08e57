/*
 * Keeps a static registry of waypoint paths keyed by GameObject name. A name with exactly one
 * underscore, such as "left_1", is also added to a group keyed by the part before it ("left"). Get
 * prefers an exact name and otherwise picks a random member of the group. The child transforms act
 * as hidden waypoints.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoveWay : MonoBehaviour
{
    static Dictionary<string, MoveWay> moveWayDict = new Dictionary<string, MoveWay>();
    static Dictionary<string, List<MoveWay>> moveWayGroupListDict = new Dictionary<string, List<MoveWay>>();

    void Awake()
    {
        if (moveWayDict == null) moveWayDict = new Dictionary<string, MoveWay>();
        if (moveWayGroupListDict == null) moveWayGroupListDict = new Dictionary<string, List<MoveWay>>();
        // If two ways have the same name, the first one to wake is kept.
        if (!moveWayDict.ContainsKey(name)) moveWayDict.Add(name, this);
        if (name.Contains("_"))
        {
            var parseResult = name.Split('_');
            // A name such as "a_b_c" splits into three parts and is not grouped.
            if (parseResult.Length == 2)
            {
                if (!moveWayGroupListDict.ContainsKey(parseResult[0]))
                {
                    var list = new List<MoveWay>();
                    list.Add(this);
                    moveWayGroupListDict.Add(parseResult[0], list);
                }
                else
                {
                    var list = moveWayGroupListDict[parseResult[0]];
                    if (list != null) list.Add(this);
                }
            }
        }
        for (int i = 0; i < transform.childCount; ++i)
        {
            var child = transform.GetChild(i);
            // Children are hidden, but their positions still serve as path points.
            child.gameObject.SetActive(false);
        }
    }

    public static MoveWay Get(string name)
    {
        if (moveWayDict.ContainsKey(name)) return moveWayDict[name];
        else if (moveWayGroupListDict.ContainsKey(name))
        {
            var list = moveWayGroupListDict[name];
            // The int overload of Random.Range excludes its upper bound, so the index always lies
            // within the list.
            var index = Random.Range(0, list.Count);
            return list[index];
        }
        return null;
    }

    void OnDestroy()
    {
        // Clears both static registries entirely, removing every registered way, not only this
        // one.
        moveWayDict.Clear();
        moveWayGroupListDict.Clear();
    }

    public static List<GameObject> GetAllPoints()
    {
        List<GameObject> list = new List<GameObject>();

        foreach (MoveWay way in moveWayDict.Values)
        {
            for (int i = 0; i < way.transform.childCount; ++i)
            {
                var child = way.transform.GetChild(i);
                list.Add(child.gameObject);
            }
        }
        return list;
    }
}
