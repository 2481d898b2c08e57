/*
 * Runs the infected truck and the exploder zombie through spawning, movement, attacks and death on
 * the shared zombie fixture. Each test checks wall hit points, effects, pool reuse and kill
 * counting. Each spawns from a prepared prefab, calls MoveIn, then advances the host in slices
 * that bracket the moment each change is expected.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Zombie.EZombieStatus;

public class VersionTests : ZombieTest
{
    [Fact]
    public void InfectedTruckDrivesItsRouteAndHitsTheWallInTwoParts()
    {
        Wave("truck", Z(0), Z(10), Z(20));
        var truck = Spawn<InfectedTruck>(ZombiePrefab<InfectedTruck>(), Data(5, 105, 2));
        truck.MoveIn();
        DrivesToTheWall(truck, 31);
        Host.Run(2f);
        Assert.Equal(895, game.wallHp);
        Assert.False(truck.gameObject.activeSelf);
        Assert.Empty(Errors());
    }

    [Fact]
    public void InfectedTruckEasesOutOnOptionAndStopsWhenKilled()
    {
        Wave("truck", Z(0), Z(10), Z(20));
        GameObject prefab = ZombiePrefab<InfectedTruck>();
        var early = Spawn<InfectedTruck>(prefab, Data(5, 100, 2));
        early.MoveIn();
        Host.Run(1f);
        early.Kill();
        float z = early.transform.position.z;
        Host.Run(3.9f);
        // A killed truck freezes where it stood and stays in Death for at least 3.9 s. It is
        // counted once, looping is off, and it is gone by 4.1 s.
        Assert.Equal((z, "Death", 1, false), (early.transform.position.z, early.animator.CurrentState, zombies.killCount, Looping));
        Host.Run(0.2f);
        Assert.False(early.gameObject.activeSelf);

        var truck = Spawn<InfectedTruck>(prefab, Data(5, 100, 2, "easeout"));
        truck.truck = InfectedTruck.eTruck.DumpTruck;
        truck.MoveIn();
        Host.Run(3f);
        // With the easeout option the dump truck is between z 17 and 18 after 3 s, and by 4.05 s
        // it has taken the wall to 970.
        Assert.InRange(truck.transform.position.z, 17f, 18f);
        Host.Run(1.05f);
        Assert.Equal(970, game.wallHp);
        truck.Kill();
        Host.Run(4.1f);
        Assert.False(truck.gameObject.activeSelf);
        // Killing it stops any further wall damage.
        Assert.Equal(970, game.wallHp);
        SmokeWindsDown();
        Assert.Empty(Errors());
    }

    GameObject ExploderPrefab(float deathLength)
    {
        GameObject prefab = ZombiePrefab<ExploderZombie>(deathLength);
        prefab.GetComponent<Animator>().AddStateBehaviour<ExploderDeathAnimation>("Death");
        return prefab;
    }

    [Fact]
    public void ExploderZombieChargesThenExplodesIntoZombieTowers()
    {
        Tile[] board = Board();
        GameObject button = Make("Item", null, false);
        items.itemButtons.Add(button);
        var exploder = Spawn<ExploderZombie>(ExploderPrefab(2f), Data(1, 4, 5));
        exploder.MoveIn();
        Host.Run(2.95f);
        Assert.Empty(Shown(effects.explosionRadiusEffectPrefab));
        // The blast radius appears between 2.95 s and 4 s after MoveIn, scaled to 4 and centred on
        // the exploder's z.
        Host.Run(1.05f);
        GameObject radius = Shown(effects.explosionRadiusEffectPrefab)[0];
        Assert.Equal(Vector3.one * 4f, radius.transform.localScale);
        Assert.Equal(exploder.transform.position.z, radius.transform.position.z, 3);
        SwellsAndExplodes(exploder, board);
        Assert.Single(Shown(effects.exploderGroundBloodEffectPrefab));
        // The explosion also switches on the inactive item button and hides the radius marker
        // again.
        Assert.True(button.activeSelf);
        Assert.False(radius.activeSelf);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ExploderZombieKilledFirstShrinksAndLeavesABloodSplat()
    {
        Wave("walk", Z(0), Z(20));
        Tile tile = Tile(Z(4), 8);
        GameObject prefab = ExploderPrefab(1f);
        var exploder = Spawn<ExploderZombie>(prefab, Data(1, 4, 5));
        exploder.MoveIn();
        Host.Run(4f);
        var missions = Singleton<MissionManager>.Instance.progress;
        string kill = "kill_zombie/Exploder_Zombie";
        int before = missions.GetValueOrDefault(kill);
        exploder.Kill();
        // The kill count, the looping stop and the mission step all happen at once inside Kill,
        // not at the end of the clip.
        Assert.Equal((1, false), (zombies.killCount, Looping));
        Assert.Equal(before + 1, missions[kill]);
        Host.Run(0.35f);
        Assert.InRange(exploder.transform.localScale.x, 0.81f, 1.2f);
        Host.Run(0.6f);
        // The body shrinks to 0.8 between 0.35 s and 0.95 s after death and stays near z 4.
        Assert.Equal(0.8f, exploder.transform.localScale.x, 3);
        Assert.Equal(4f, exploder.transform.position.z, 1);
        Host.Run(0.1f);
        GameObject splat = Shown(effects.exploderGroundBloodEffectPrefab)[0];
        Assert.False(exploder.gameObject.activeSelf);
        Assert.Empty(Shown(effects.explosionRadiusEffectPrefab));
        // By 1.05 s the blood splat shows and the body is released. No radius appears, and the
        // tile's block keeps its value of 8.
        Assert.Equal(8, tile.CurrentBlock.Value);
        Host.Run(0.5f);
        Assert.Equal(Vector3.one, splat.transform.localScale);
        // Reuse from the pool restores the exploder to full scale.
        Assert.Same(exploder, GameObjectPool.Instantiate<ExploderZombie>(prefab));
        Assert.Equal(Vector3.one, exploder.transform.localScale);
        Assert.Empty(Errors());
    }
}
