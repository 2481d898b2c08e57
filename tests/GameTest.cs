/*
 * Gives each test its own game scene with every manager wired. The constructor adds the managers
 * to an inactive root and sets their references and blank prefabs. It then activates the root and
 * steps once, so each component starts with its fields already set. Helpers build further prefabs,
 * routes and tiles, and count which sounds played.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A game scene with its managers, blank effect prefabs and a clip per sound, switched on and past
/// its first frame.
/// </summary>
public abstract class GameTest : SceneTest
{
    protected readonly GameManager game;
    protected readonly ZombieManager zombies;
    protected readonly EffectManager effects;
    protected readonly GameSceneSound sound;
    protected readonly TileManager tiles;
    protected readonly BlockManager blocks;
    protected readonly ItemManager items;
    protected readonly CameraEffectController cameraEffect;
    protected readonly NotificationCenter center;

    protected GameTest()
    {
        // The root stays inactive until every field is set, so no component starts early.
        GameObject root = Make("Game", null, false);
        center = root.AddComponent<NotificationCenter>();
        game = root.AddComponent<GameManager>();
        zombies = root.AddComponent<ZombieManager>();
        tiles = root.AddComponent<TileManager>();
        items = root.AddComponent<ItemManager>();
        blocks = root.AddComponent<BlockManager>();
        blocks.board = Make("Board", root).transform;
        blocks.blockPrefab = Prefab("Block", typeof(Block));
        sound = root.AddComponent<GameSceneSound>();
        sound.oneShotSource = Add<AudioSource>("OneShot", root);
        // One clip per EGameSceneSound name, in enum order, so Played can count one-shots by clip
        // name.
        sound.clips = Enum.GetNames(typeof(EGameSceneSound)).Select(n => new AudioClip(n)).ToArray();
        cameraEffect = Add<CameraEffectController>("Camera", root);
        cameraEffect.gameObject.AddComponent<Camera>();
        effects = Add<EffectManager>("Effects", root);
        effects.effectParent = Make("EffectParent", root);
        foreach (var field in typeof(EffectManager).GetFields().Where(f => f.Name.EndsWith("Prefab")))
            field.SetValue(effects, Prefab(field.Name));
        // Adds the components that tests read from these spawned effects: particles, trails and
        // effect scripts.
        effects.infectedDumpTruckSmokeEffectPrefab.AddComponent<ParticleSystem>();
        effects.blockDestroyEffectPrefab.AddComponent<ParticleSystem>();
        effects.blockDestroyEffectPrefab.AddComponent<BlockDestroyParticleEffect>();
        effects.coinEffectPrefab.AddComponent<CoinEffect>();
        effects.zombieSlowEffectPrefab.AddComponent<TrailRenderer>();
        effects.exploderGroundBloodEffectPrefab.AddComponent<GroundBloodExploder>();
        effects.explosionRadiusEffectPrefab.AddComponent<ExplosionRadiusEffect>();
        root.SetActive(true);
        // A short step runs the first frame.
        Host.Step(0.01f);
    }

    /// <summary>A blank prefab: an inactive object with those components.</summary>
    protected static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = Make(name, null, false);
        foreach (Type t in components)
            typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(t).Invoke(go, null);
        return go;
    }

    /// <summary>A route of waypoints, switched on as a scene object.</summary>
    protected static MoveWay Route(string name, params Vector3[] points)
    {
        GameObject way = Make(name, null, false);
        // The points become children before MoveWay is added and the route activated, so MoveWay
        // finds them when it starts.
        foreach (Vector3 p in points) Make("Point", way).transform.position = p;
        MoveWay route = way.AddComponent<MoveWay>();
        way.SetActive(true);
        return route;
    }

    /// <summary>A tile at that position holding a block of that value (0: empty).</summary>
    protected Tile Tile(Vector3 position, int value)
    {
        Tile tile = Add<Tile>("Tile", blocks.board.gameObject);
        tile.transform.localPosition = position;
        // Registers the tile with the TileManager's list.
        tiles.tiles.Add(tile);
        if (value != 0)
        {
            // The block is placed on the tile's position before it is set on the tile.
            Block block = blocks.CreateBlock(value);
            block.transform.localPosition = position;
            tile.SetBlock(block);
        }
        return tile;
    }

    protected int Played(EGameSceneSound s)
    {
        // Counts one-shots whose clip name matches the enum member's name, as set up in the
        // constructor.
        return sound.oneShotSource.oneShots.Count(c => c.name == s.ToString());
    }

    /// <summary>The first looped sound is on.</summary>
    protected bool Looping => sound.GetComponent<AudioSource>().isPlaying;
}
