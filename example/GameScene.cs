/*
 * Builds the Game scene from code and runs 21 seconds of it. A GameManager gets three waves, one
 * per route, in the order road, walk_left, walk_right. Next come the managers, a camera with
 * MovieCamera, an EffectManager whose prefab fields are filled by reflection, and prefabs for
 * infected trucks, exploders and an ExploderZombie. After activation Run lays an 18-tile board and
 * registers watches. It then steps frame by frame, printing a watch whenever its text changes, and
 * presses keys and spawns zombies at fixed frames. Spawn, Watch and Run share the static fields
 * game, watches and labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The Game scene: managers, a board of towers, routes to the wall at z 20, infected trucks and exploders
/// of both versions, an attack truck, the water surface and the debug camera.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Set once in Run; Spawn writes currentWave on it before each spawn.
    /// </summary>
    static GameManager game;
    /// <summary>
    /// Each entry is printed only when value() returns text different from the last printed text;
    /// detail is appended when it is present.
    /// </summary>
    static readonly List<(string label, Func<string> value, Func<string> detail)> watches = new();
    /// <summary>
    /// Keyed by instance, so a pooled object that comes out again keeps the label it got the first
    /// time.
    /// </summary>
    static readonly Dictionary<Zombie, string> labels = new();

    public static void Run()
    {
        GameObject root = Program.Make("Game", null, false);
        root.AddComponent<NotificationCenter>();
        game = root.AddComponent<GameManager>();
        game.wallHp = 1000;
        foreach (string way in new[] { "road", "walk_left", "walk_right" })
        {
            game.zombieWaves.Add(new ZombieWaveData { ZombieWay = way });
            // The route's x is 0 for road, -4 for walk_left and 4 for walk_right, so Spawn's wave
            // index 0, 1 or 2 picks that route.
            Route(root, way, way == "road" ? 0f : way == "walk_left" ? -4f : 4f);
        }
        ZombieManager zombies = root.AddComponent<ZombieManager>();
        TileManager tiles = root.AddComponent<TileManager>();
        BlockManager blocks = root.AddComponent<BlockManager>();
        blocks.board = Program.Make("Board", root).transform;
        blocks.blockPrefab = Program.Make("Block", null, false).AddComponent<Block>().gameObject;
        GameObject itemButton = Program.Make("ItemButton", root, false);
        root.AddComponent<ItemManager>().itemButtons.Add(itemButton);
        GameSceneSound sound = root.AddComponent<GameSceneSound>();
        sound.oneShotSource = root.AddComponent<AudioSource>();
        sound.clips = Enum.GetNames(typeof(EGameSceneSound)).Select(n => new AudioClip(n)).ToArray();
        GameObject cam = Program.Make("MainCamera", root);
        cam.transform.position = new Vector3(0f, 20f, -5f);
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraEffectController>();
        MovieCamera movie = cam.AddComponent<MovieCamera>();
        EffectManager effects = Program.Make("EffectManager", root).AddComponent<EffectManager>();
        effects.effectParent = Program.Make("Effects", root);
        // Every public field ending in "Prefab" gets an inactive empty object named without that
        // suffix. For example, infectedDumpTruckSmokeEffectPrefab becomes an object named
        // infectedDumpTruckSmokeEffect.
        foreach (var field in typeof(EffectManager).GetFields().Where(f => f.Name.EndsWith("Prefab")))
            field.SetValue(effects, Program.Make(field.Name.Replace("Prefab", ""), null, false));
        // These three prefabs get the components that the watches and prints below read from them.
        effects.infectedDumpTruckSmokeEffectPrefab.AddComponent<ParticleSystem>();
        effects.exploderGroundBloodEffectPrefab.AddComponent<GroundBloodExploder>();
        effects.explosionRadiusEffectPrefab.AddComponent<ExplosionRadiusEffect>();
        GameObject water = Program.Make("Water", root);
        water.AddComponent<MapWaterSufaceEffect>().curve = TransformData.linearCurve;

        // InfectedZombie as truck and exploder; the other version's InfectedTruck and ExploderZombie.
        InfectedZombie truckPrefab = ZombiePrefab<InfectedZombie>("InfectedZombieTruck", "DeadAnimationEnded");
        truckPrefab.trails = new List<TrailRenderer>();
        // The truck prefab's Death clip fires DeadAnimationEnded at 1 s; this exploder's clip
        // fires CheckTowerInRadius instead.
        InfectedZombie exploderPrefab = ZombiePrefab<InfectedZombie>("InfectedZombieExploder", "CheckTowerInRadius");
        // A null event name leaves the Death clip without a clip event.
        InfectedTruck dumpPrefab = ZombiePrefab<InfectedTruck>("InfectedTruck", null);
        dumpPrefab.truck = InfectedTruck.eTruck.DumpTruck;
        truckPrefab.particles = Exhaust(truckPrefab);
        dumpPrefab.particles = Exhaust(dumpPrefab);
        // For ExploderZombie the Animator sits on a Model child together with
        // ZombieAnimationEvent, not on the root.
        ExploderZombie ezPrefab = Program.Make("ExploderZombie", null, false).AddComponent<ExploderZombie>();
        GameObject model = Program.Make("Model", ezPrefab.gameObject);
        model.AddComponent<ZombieAnimationEvent>();
        Animator animator = model.AddComponent<Animator>();
        animator.SetState("Walk", 1f, true);
        // Walk loops every second and calls AddAnimationEffect halfway through each loop.
        animator.AddClipEvent("Walk", 0.5f, "AddAnimationEffect");
        animator.SetState("Death", 1.5f);
        animator.AddStateBehaviour<ExploderDeathAnimation>("Death");

        // The attack truck stays inactive until frame 1020 and is switched off again at frame
        // 1080.
        GameObject attack = Program.Make("AttackTruck", root, false);
        attack.transform.position = new Vector3(1.5f, 0f, 3f);
        attack.AddComponent<AttackTruck>().bulletPosObject = Program.Make("Gun", attack);

        root.SetActive(true);
        // The 18 values fill three rows of six tiles. A 0 leaves its tile empty, and negative
        // values are zombie towers.
        int[] values = { 3, 5, 2, 6, 1, 4, 8, 0, -2, 7, -3, 5, 1, 6, 3, 2, 8, 3 };
        for (int i = 0; i < values.Length; i++)
        {
            Tile tile = Program.Make("Tile", blocks.board.gameObject).AddComponent<Tile>();
            // i % 6 picks the column's x and i / 6 the row. For example, i = 7 gives x -4, z 6,
            // where values[7] = 0 leaves the tile empty. i = 8 puts -2 at x -2.5, z 6.
            tile.transform.localPosition = new Vector3(new[] { -5.5f, -4f, -2.5f, 2.5f, 4f, 5.5f }[i % 6], 0f, 7.5f - 1.5f * (i / 6));
            tiles.tiles.Add(tile);
            if (values[i] == 0) continue;
            tile.SetBlock(blocks.CreateBlock(values[i]));
            // Tile and block are both children of board, so copying the local position places the
            // block on its tile.
            tile.CurrentBlock.transform.localPosition = tile.transform.localPosition;
        }
        Console.WriteLine("towers at x -5.5 -4 -2.5 (walk_left at -4) 2.5 4 5.5 (walk_right at 4), rows z 7.5 | 6 | 4.5");
        Transform fx = effects.effectParent.transform;
        // Stays null until frame 480, so the smoke watch prints "none" until then.
        InfectedTruck dump = null;
        Watch("wall HP", () => game.wallHp.ToString(), () => ", camera at " + cam.transform.position);
        // Row r is tiles 6r to 6r+5, with "." for an empty tile.
        Watch("towers", () => string.Join(" | ", Enumerable.Range(0, 3).Select(r => string.Join(" ", tiles.tiles.Skip(6 * r).Take(6)
            .Select(t => t.IsEmpty() ? "." : t.CurrentBlock.Value.ToString())))));
        Watch("kills", () => zombies.killCount + ", by skill " + zombies.skillKillCount);
        Watch("item buttons", () => itemButton.activeSelf ? "shown" : "hidden");
        // Counts one-shots by clip name, which works because the clips are named after the
        // EGameSceneSound names.
        Watch("attack truck shots", () => sound.oneShotSource.oneShots.Count(c => c.name == "ShotRiffle").ToString());
        Watch("dump truck smoke", () => dump?.fireEffect == null ? "none" : !dump.fireEffect.activeSelf ? "back in the pool"
            : dump.fireEffect.GetComponent<ParticleSystem>().main.loop ? "looping" : "winding down");
        // Wave 0 puts the truck on the road at speed 5, value 100, lifetime 2 and option "truck".
        Spawn(truckPrefab, 0, 5, 100, 2, "truck").StartCharge();
        Spawn(exploderPrefab, 1, 1, 4, 5, null).StartCharge();
        Dictionary<string, string> shown = new();
        // Maps a frame number to a key and whether it is pressed or released. Frame 60 is 1 s, 540
        // is 9 s and 720 is 12 s.
        var keys = new Dictionary<int, (string, KeyCode, bool)>
        {
            [60] = ("W held", KeyCode.W, true), [75] = ("W up", KeyCode.W, false), [120] = ("X", KeyCode.X, true),
            [540] = ("1 (follow)", KeyCode.Alpha1, true), [546] = ("1 up", KeyCode.Alpha1, false), [720] = ("Q (unfollow)", KeyCode.Q, true),
        };
        // 60 × 21 = 1260 frames of 1/60 s each.
        for (int frame = 1; frame <= 60 * 21; frame++)
        {
            Host.Step(1f / 60f);
            foreach (var w in watches)
            {
                string now = w.value();
                // A label printed for the first time has no entry in shown, so it always prints.
                if (!shown.TryGetValue(w.label, out string before) || before != now)
                {
                    shown[w.label] = now;
                    Console.WriteLine(At() + w.label + ": " + now + w.detail?.Invoke());
                }
            }
            // Keys are set after this frame's step, so their effect shows from the next frame.
            if (keys.TryGetValue(frame, out var key))
            {
                Host.SetKey(key.Item2, key.Item3);
                Console.WriteLine(At() + "key " + key.Item1 + ", camera at " + cam.transform.position);
            }
            // Every 180 frames, which is every 3 seconds, only active clones under the effect
            // parent are counted.
            if (frame % 180 == 0)
            {
                Console.WriteLine(At() + "camera at " + cam.transform.position + ", water at " + water.transform.localPosition
                    + ", foot dust " + Clones(fx, "footDust").Count() + ", splats "
                    + string.Join(" ", Clones(fx, "exploderGroundBlood").Select(t => t.localScale.x.ToString("F2"))));
            }
            // Frame 480 is 8 s. The dump truck goes onto the road, and an ExploderZombie on
            // walk_right becomes MovieCamera's only target.
            if (frame == 480)
            {
                dump = Spawn(dumpPrefab, 0, 5, 100, 2, null);
                dump.MoveIn();
                movie.targets = new[] { Walk(Spawn(ezPrefab, 2, 1, 4, 5, null)) };
            }
            // Frame 1020 is 17 s.
            if (frame == 1020)
            {
                Console.WriteLine(At() + "attack truck on, at x 1.5 z 3");
                attack.SetActive(true);
                Spawn(truckPrefab, 0, 5, 100, 2, "truck").StartCharge();
                Walk(Spawn(ezPrefab, 0, 2, 4, 10, null));
            }
            if (frame == 1080)
            {
                Console.WriteLine(At() + "attack truck off");
                attack.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Makes an inactive prefab with a 1.5 s Death state, with an optional clip event at 1 s.
    /// </summary>
    static T ZombiePrefab<T>(string name, string deathEvent) where T : Zombie
    {
        GameObject prefab = Program.Make(name, null, false);
        Animator animator = prefab.AddComponent<Animator>();
        animator.SetState("Death", 1.5f);
        if (deathEvent != null) animator.AddClipEvent("Death", 1f, deathEvent);
        return prefab.AddComponent<T>();
    }

    static List<ParticleSystem> Exhaust(Zombie prefab) =>
        new List<ParticleSystem> { Program.Make("Exhaust", prefab.gameObject).AddComponent<ParticleSystem>() };

    /// <summary>A route at x along z 0, 10, 20 to the wall, or z 0, 6, 30 for a walking route.</summary>
    static void Route(GameObject root, string name, float x)
    {
        GameObject way = Program.Make(name, root);
        // The x passed in is always one of the literals 0, -4 or 4, so the exact comparison with
        // 0f selects the road route. MoveWay is added only after the Point children exist.
        foreach (float z in x == 0f ? new[] { 0f, 10f, 20f } : new[] { 0f, 6f, 30f })
            Program.Make("Point", way).transform.position = new Vector3(x, 0f, z);
        way.AddComponent<MoveWay>();
    }

    /// <summary>A zombie from the pool with its data, on the route of that wave.</summary>
    static T Spawn<T>(T prefab, int wave, float speed, int value, float lifeTime, string option) where T : Zombie
    {
        // Set before pooling, so GetCurrentZombieWaveData in the print below reports this spawn's
        // route.
        game.currentWave = wave;
        T zombie = GameObjectPool.Instantiate<T>(prefab.gameObject);
        var data = new ZombieData { Hp = 10, Speed = speed, Value = value, LifeTime = lifeTime, Option = option };
        // Infected zombies get the SetData declared on InfectedZombie; all other zombies get the
        // base one.
        if (zombie is InfectedZombie infected) infected.SetData(data);
        else zombie.SetData(data);
        bool reused = labels.ContainsKey(zombie);
        if (!reused)
        {
            // The "(Clone)" suffix is replaced by " #n", where n is the number of labels so far.
            // For example, the first truck becomes "InfectedZombieTruck #0".
            labels[zombie] = zombie.name.Replace("(Clone)", " #" + labels.Count);
            Watch(labels[zombie], () => zombie.gameObject.activeSelf ? zombie.status.ToString() : "back in the pool",
                () => " at " + zombie.transform.position + ", scale " + zombie.transform.localScale.x.ToString("F2"));
        }
        Console.WriteLine(At() + labels[zombie] + (reused ? " out of the pool again" : " out") + " on "
            + game.GetCurrentZombieWaveData().ZombieWay + ", scale " + zombie.transform.localScale.x.ToString("F2"));
        return zombie;
    }

    /// <summary>Starts an ExploderZombie's walk clip, as its controller's default state would.</summary>
    static GameObject Walk(Zombie exploder)
    {
        // Plays Walk before MoveIn so the walk clip's events run while the zombie moves.
        exploder.animator.Play("Walk");
        exploder.MoveIn();
        return exploder.gameObject;
    }

    /// <summary>
    /// Only active children whose names start with the prefix are counted; inactive clones are left
    /// out.
    /// </summary>
    static IEnumerable<Transform> Clones(Transform parent, string name) =>
        Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.gameObject.activeSelf && t.name.StartsWith(name));

    /// <summary>
    /// A null detail appends nothing, because the print uses ?.Invoke.
    /// </summary>
    static void Watch(string label, Func<string> value, Func<string> detail = null) => watches.Add((label, value, detail));

    static string At() => "[" + Time.time.ToString("F2") + "s] ";
}
