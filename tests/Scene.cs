using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Test helpers: each test class starts from an empty scene, builds it inactive and switches it on,
/// as a scene load does.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Host.Reset("Test");
        Random.InitState(7);
    }

    protected static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    protected static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    protected static List<string> Errors()
    {
        return Host.Log.FindAll(l => l.StartsWith("[Error]"));
    }
}
