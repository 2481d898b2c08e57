/*
 * Plays zombie scenarios on the GameTest scene. Each test makes routes, waves and zombies, runs
 * the host for set times, then checks positions, statuses, wall HP, board values, sounds and shown
 * effects. ZombieTest holds the shared helpers and the timed checks used by more than one test.
 * GameTests holds the scenarios and helpers for dump trucks and attack trucks. Run times bracket
 * each expected event, with one check just before it and one just after.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Zombie.EZombieStatus;

public abstract class ZombieTest : GameTest
{
    /// <summary>
    /// Builds a ground point, taking z first and then x.
    /// </summary>
    protected static Vector3 Z(float z, float x = 0f) => new Vector3(x, 0f, z);

    protected void Wave(string way, params Vector3[] points)
    {
        Route(way, points);
        // The wave's ZombieWay names the route just made.
        game.zombieWaves.Add(new ZombieWaveData { ZombieWay = way });
    }

    /// <summary>
    /// HP is always 10; the other values default to 1 with no option.
    /// </summary>
    protected static ZombieData Data(float speed = 1, int value = 1, float lifeTime = 1, string option = null) =>
        new ZombieData { Hp = 10, Speed = speed, Value = value, LifeTime = lifeTime, Option = option };

    protected static GameObject ZombiePrefab<T>(float death = 1f) where T : Zombie
    {
        GameObject prefab = Prefab(typeof(T).Name, typeof(T), typeof(Animator));
        foreach (var f in typeof(T).GetFields().Where(f => f.Name == "particles" || f.Name == "trails"))
            f.SetValue(prefab.GetComponent<T>(), Activator.CreateInstance(f.FieldType));
        // Sets the Death state's length in seconds on the test Animator.
        prefab.GetComponent<Animator>().SetState("Death", death);
        return prefab;
    }

    protected static T Spawn<T>(GameObject prefab, ZombieData data, Vector3 at = default) where T : Zombie
    {
        T zombie = GameObjectPool.Instantiate<T>(prefab);
        zombie.transform.position = at;
        // The pattern match calls SetData through the InfectedZombie type, so InfectedZombie's own
        // SetData is the one bound.
        if (zombie is InfectedZombie infected) infected.SetData(data);
        else zombie.SetData(data);
        return zombie;
    }

    protected GameObject[] Shown(GameObject prefab)
    {
        Transform parent = effects.effectParent.transform;
        return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject)
            .Where(g => g.activeSelf && g.name == prefab.name + "(Clone)").ToArray();
    }

    protected ParticleSystem Smoke() => Shown(effects.infectedDumpTruckSmokeEffectPrefab).Single().GetComponent<ParticleSystem>();

    /// <summary>The dump truck's smoke, no longer looping, is gone 2 s later.</summary>
    protected void SmokeWindsDown()
    {
        ParticleSystem smoke = Smoke();
        Assert.False(smoke.main.loop);
        Host.Run(1.9f);
        Assert.True(smoke.gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.False(smoke.gameObject.activeSelf);
    }

    /// <summary>Route z 0, 10, 20 at speed 5: the last leg eases in at double speed.</summary>
    protected void DrivesToTheWall(Zombie truck, int firstHit)
    {
        Host.Run(2.5f);
        // The first leg ends at z 10 after 2 s; the remaining 0.5 s adds only 2 to 3 units because
        // the last leg starts slowly.
        Assert.InRange(truck.transform.position.z, 12f, 13f);
        Host.Run(0.45f);
        // Arrival falls between 2.95 s and 3.05 s: the wall is intact before it, has taken
        // firstHit after it, and the camera is off its origin from shaking.
        Assert.Equal(1000, game.wallHp);
        Host.Run(0.1f);
        Assert.Equal(20f, truck.transform.position.z);
        Assert.Equal(1000 - firstHit, game.wallHp);
        Assert.NotEqual(Vector3.zero, cameraEffect.transform.position);
    }

    /// <summary>Tiles near z 5, where an exploder of speed 1 stops at the end of its 5 s charge.</summary>
    protected Tile[] Board()
    {
        Wave("walk", Z(0), Z(2), Z(6), Z(20));
        // The tiles with values 8, 2, -4 and 5 sit 2, 3, 1 and about 3.16 from z 5; the last tile
        // is empty.
        return new[] { Tile(Z(7), 8), Tile(Z(8), 2), Tile(Z(4), -4), Tile(Z(6, 3), 5), Tile(Z(5), 0) };
    }

    protected static int[] Values(Tile[] board) => board.Select(t => t.IsEmpty() ? 0 : t.CurrentBlock.Value).ToArray();

    /// <summary>At 4 s of LifeTime 5 and Value 4; "Death" lasts 2 s.</summary>
    protected void SwellsAndExplodes(Zombie exploder, Tile[] board)
    {
        // At 4 s the exploder is half grown, at scale 1.5 and z 4.
        Assert.Equal(1.5f, exploder.transform.localScale.x, 1);
        Assert.Equal(4f, exploder.transform.position.z, 1);
        Host.Run(1.05f);
        // At 5.05 s it reaches scale 2 and is killed, playing Death with the looped sound off.
        Assert.Equal(Vector3.one * 2f, exploder.transform.localScale);
        Assert.Equal(("Death", Killed, false), (exploder.animator.CurrentState, exploder.status, Looping));
        Host.Run(1.85f);
        // At 6.9 s it stands at z 5 and no tower has changed yet.
        Assert.Equal(5f, exploder.transform.position.z, 1);
        Assert.Equal(new[] { 8, 2, -4, 5, 0 }, Values(board));
        Host.Run(0.2f);
        // By 7.1 s only the 8 tower, 2 away, is negated; the -4 tower is already negative, and the
        // towers 3 and about 3.16 away keep their values.
        Assert.Equal(new[] { -8, 2, -4, 5, 0 }, Values(board));
        Assert.Single(Shown(effects.exploderExplosionEffectPrefab));
        Assert.NotEqual(Vector3.zero, cameraEffect.transform.position);
        // The explosion also shows one effect, shakes the camera and returns the exploder to the
        // pool.
        Assert.False(exploder.gameObject.activeSelf);
    }
}

public class GameTests : ZombieTest
{
    [Fact]
    public void InfectedTruckDrivesItsRouteAndHitsTheWallInTwoParts()
    {
        Wave("truck", Z(0), Z(10), Z(20));
        var truck = DumpTruck(ZombiePrefab<InfectedZombie>());
        // The first hit takes 30 of the 100 value.
        DrivesToTheWall(truck, 30);
        Assert.True(Smoke().main.loop);
        Host.Run(2f);
        // The remaining 70 lands within 2 s, leaving 900, and the truck is gone.
        Assert.Equal(900, game.wallHp);
        Assert.False(truck.gameObject.activeSelf);
        SmokeWindsDown();
        Assert.Empty(Errors());
    }

    [Fact]
    public void TruckWithoutWaveOrRouteLogsAndStaysPut()
    {
        Route("truck", Z(0), Z(10));
        GameObject prefab = ZombiePrefab<InfectedZombie>();
        // With no wave yet, this truck logs that its wave data is missing.
        Spawn<InfectedZombie>(prefab, Data(5, 100, 1, "truck")).StartCharge();
        game.zombieWaves.Add(new ZombieWaveData { ZombieWay = "none" });
        // The wave now names a route "none" that does not exist, so this truck logs that its route
        // is missing.
        Spawn<InfectedZombie>(prefab, Data(5, 100, 1, "truck")).StartCharge();
        Host.Run(3f);
        Assert.Equal(new[] { "[Error] zombieWaveData is Null!!", "[Error] truck moveWay is Null!!" }, Errors());
        // Neither truck moves, and neither hurts the wall.
        Assert.All(zombies.ZombiesOnOuter, z => Assert.Equal(Vector3.zero, z.transform.position));
        Assert.Equal(1000, game.wallHp);
    }

    [Fact]
    public void InfectedExploderTurnsNearbyTowersIntoZombieTowers()
    {
        Tile[] board = Board();
        GameObject prefab = ZombiePrefab<InfectedZombie>(2f);
        prefab.GetComponent<Animator>().AddClipEvent("Death", 1f, "CheckTowerInRadius");
        var exploder = Spawn<InfectedZombie>(prefab, Data(1, 4, 5));
        exploder.StartCharge();
        Host.Run(4f);
        SwellsAndExplodes(exploder, board);
        Assert.Empty(Errors());
    }

    [Fact]
    public void AttackTruckKillsLiveZombiesWithinReach()
    {
        GameObject prefab = ZombiePrefab<Zombie>();
        Zombie near = Spawn<Zombie>(prefab, Data(), Z(2)), far = Spawn<Zombie>(prefab, Data(), Z(3));
        AttackTruck attack = AttackTruckAt(Z(0));
        Host.Run(0.1f);
        // The zombie 2 away dies to the skill within 0.1 s and counts only in skillKillCount; the
        // zombie 3 away stays alive.
        Assert.Equal((0, true, Killed, Live), (near.HP, near.killbySkill, near.status, far.status));
        Assert.Equal((0, 1), (zombies.killCount, zombies.skillKillCount));
        Host.Run(0.3f);
        // Within 0.4 s one rifle shot sounds and one gunshot effect shows.
        Assert.Equal(1, Played(EGameSceneSound.ShotRiffle));
        Assert.Single(Shown(effects.gunShotEffectPrefab));
        attack.enabled = false;
        Zombie late = Spawn<Zombie>(prefab, Data(), Z(1));
        Host.Run(0.3f);
        // A disabled attack truck kills nothing.
        Assert.Equal(Live, late.status);
    }

    [Fact]
    public void KilledInfectedTruckStopsAndHitsTheWallNoMore()
    {
        Wave("truck", Z(0), Z(10), Z(20));
        GameObject prefab = ZombiePrefab<InfectedZombie>();
        var driving = DumpTruck(prefab);
        Zombie walker = Spawn<Zombie>(ZombiePrefab<Zombie>(), Data(5));
        walker.MoveIn();
        // After 1 s both speed-5 zombies are near z 5, within reach of an attack truck at z 6.
        Host.Run(1f);
        AttackTruck attack = AttackTruckAt(Z(6));
        Host.Run(0.05f);
        attack.enabled = false;
        Assert.Equal((Killed, Killed), (driving.status, walker.status));
        var at = (driving.transform.position.z, walker.transform.position.z);
        Host.Run(4f);
        // Once killed, both stay where they stopped, and the loop sound is off.
        Assert.Equal((at, false), ((driving.transform.position.z, walker.transform.position.z), Looping));

        var arrived = DumpTruck(prefab);
        // A new truck reaches the wall after 3 s and takes its first 30.
        Host.Run(3.05f);
        arrived.Kill();
        Host.Run(4.1f);
        // Killed after its first hit, it never lands the second, so HP stays at 970 and its smoke
        // stops looping.
        Assert.Equal(970, game.wallHp);
        Assert.False(Smoke().main.loop);
        Assert.Empty(Errors());
    }

    InfectedZombie DumpTruck(GameObject prefab)
    {
        // Speed 5, value 100, lifetime 2 and the "truck" option.
        var truck = Spawn<InfectedZombie>(prefab, Data(5, 100, 2, "truck"));
        truck.truck = eTruck.DumpTruck;
        truck.StartCharge();
        return truck;
    }

    AttackTruck AttackTruckAt(Vector3 position)
    {
        // The prefab is inactive, so its position and gun child are set before the component
        // starts.
        var attack = Prefab("AttackTruck", typeof(AttackTruck)).GetComponent<AttackTruck>();
        attack.transform.position = position;
        attack.bulletPosObject = Make("Gun", attack.gameObject);
        attack.gameObject.SetActive(true);
        return attack;
    }

    [Fact]
    public void MoveWayRegistersRoutesByNameAndGroup()
    {
        MoveWay a1 = Route("a_1", Z(0), Z(1)), a2 = Route("a_2", Z(2)), abc = Route("a_b_c", Z(3)), b = Route("b", Z(4));
        Route("b", Z(5));
        Assert.Same(a1, MoveWay.Get("a_1"));
        // Asking for "a" returns a_1 or a_2; 20 draws find both and never a_b_c.
        Assert.Equal(new[] { a1, a2 }, Enumerable.Range(0, 20).Select(i => MoveWay.Get("a")).Distinct().OrderBy(w => w.name));
        Assert.Same(abc, MoveWay.Get("a_b_c"));
        Assert.Null(MoveWay.Get("x"));
        // The second route named b does not replace the first.
        Assert.Same(b, MoveWay.Get("b"));
        var points = MoveWay.GetAllPoints();
        // Points come from the registered routes only, so the second b's point at z 5 is absent.
        Assert.Equal(new[] { 0f, 1f, 2f, 3f, 4f }, points.Select(p => p.transform.position.z).OrderBy(z => z));
        // Registered points are deactivated.
        Assert.All(points, p => Assert.False(p.activeSelf));
        UnityEngine.Object.Destroy(a2.gameObject);
        Host.Step(0.01f);
        // Destroying one route empties the whole registry, so a_1 and every point are gone as
        // well.
        Assert.Null(MoveWay.Get("a_1"));
        Assert.Empty(MoveWay.GetAllPoints());
    }
}
