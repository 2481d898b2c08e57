// The host's part of the example: builds one scene from code with blank placeholder art (empty
// objects, named clips and prefabs), steps the frame loop, does what a player would and prints what
// happened. Usage: dotnet run --project example -- <Story|Game|Lobby|Collection>
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "";
        Host.Reset(scene);
        UnityEngine.Random.InitState(1);
        switch (scene)
        {
            case "Story":
                StoryScene.Run();
                return 0;
            case "Collection":
                CollectionScene.Run();
                return 0;
            case "Lobby":
                LobbyScene.Run();
                return 0;
            case "Game":
                GameScene.Run();
                return 0;
            default:
                Console.WriteLine("usage: dotnet run --project example -- <Story|Game|Lobby|Collection>");
                return 1;
        }
    }

    /// <summary>An empty object named so, under parent when one is given.</summary>
    public static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        return go;
    }
}
