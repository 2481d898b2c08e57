/*
 * Exercises EffectManager and the effect components it spawns, using the blank prefabs and effect
 * parent from GameTest. Parent is where pooled effects are placed. Free hands each child of a
 * transform back to GameObjectPool, so later spawns can be checked for reuse by child count or by
 * identity. Timing tests step the host by set intervals. They read positions, scales and activity
 * just before and just after an expected change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
    static readonly Vector3 P = new Vector3(1f, 0f, 2f);
    Transform Parent => effects.effectParent.transform;

    static void Near(Vector3 e, Vector3 a, float d = 0.001f) => Assert.InRange(Vector3.Distance(e, a), 0f, d);

    static Zombie NewZombie() => GameObjectPool.Instantiate<Zombie>(Prefab("Zombie", typeof(Zombie), typeof(Animator)));

    static void Free(Transform t)
    {
        for (int i = 0; i < t.childCount; i++) GameObjectPool.Destroy(t.GetChild(i).gameObject);
    }

    [Fact]
    public void CallsSpawnPooledEffectsUnderTheParentAndSkipUnsetPrefabs()
    {
        Transform truck = Make("Truck").transform;
        truck.position = P;
        truck.rotation = Quaternion.Euler(0f, 90f, 0f);
        // Supplies one argument per parameter type: the point P, the truck's transform or object,
        // 2 for floats, false for bools and 1 for anything else.
        object Arg(Type t) => t == typeof(Vector3) ? P : t == typeof(Transform) ? truck : t == typeof(GameObject) ? truck.gameObject : t == typeof(float) ? 2f : t == typeof(bool) ? false : 1;
        object Call(MethodInfo m) => m.Invoke(effects, m.GetParameters().Select(p => Arg(p.ParameterType)).ToArray());
        // Calls every public method EffectManager declares, except ZombieSlowEffect, which needs a
        // zombie, and the Get lookups.
        MethodInfo[] calls = typeof(EffectManager).GetMethods().Where(m => m.DeclaringType == typeof(EffectManager) && m.Name != "ZombieSlowEffect" && !m.Name.StartsWith("Get")).ToArray();

        var returned = new List<object>();
        foreach (MethodInfo m in calls)
        {
            int n = Parent.childCount;
            object r = Call(m);
            returned.Add(r);
            // The truck smoke is parented to the truck instead of Parent and sits 0.5 along its
            // forward, which is +x at 90 degrees yaw.
            if (m.Name == "InfectedTruckSmokeEffect")
            {
                Assert.Same(truck, ((GameObject)r).transform.parent);
                Near(P + truck.forward * 0.5f, truck.GetChild(0).position);
                continue;
            }
            Assert.True(Parent.childCount > n, m.Name);
            // A spawned effect may sit up to 0.15 from the requested point.
            for (int i = n; i < Parent.childCount; i++) Near(P, Parent.GetChild(i).position, 0.15f);
            // A method that returns an object returns the first child it added.
            if (m.ReturnType != typeof(void)) Assert.Same(Parent.GetChild(n).gameObject, r);
        }
        int count = Parent.childCount;
        Free(Parent);
        Free(truck);
        // After freeing, a second round returns the same objects and Parent gains no children, so
        // pooled objects are reused; void methods give null both times.
        Assert.Equal(returned, calls.Select(Call));
        Assert.Equal(count, Parent.childCount);

        // With every prefab field cleared, each call returns null, adds nothing and logs no error.
        foreach (var f in typeof(EffectManager).GetFields().Where(f => f.Name.EndsWith("Prefab"))) f.SetValue(effects, null);
        Assert.All(calls.Select(Call), Assert.Null);
        Assert.Equal(count, Parent.childCount);
        Assert.Empty(Errors());
    }

    [Fact]
    public void CoinsComeATenthOfASecondApartAndRise()
    {
        effects.CoinEffect(P, 0);
        Host.Run(0.2f);
        Assert.Equal(0, Parent.childCount);
        effects.CoinEffect(P, 5);
        Host.Run(0.05f);
        // With 5 coins, one coin is out at 0.05 s and each further 0.1 s adds one until the count
        // stops at 5: i = 1..6 gives 1, 2, 3, 4, 5, 5.
        for (int i = 1; i <= 6; i++, Host.Run(0.1f)) Assert.Equal(Math.Min(i, 5), Parent.childCount);
        Host.Run(0.3f);
        // By 0.95 s every coin has risen one unit above P.
        for (int i = 0; i < 5; i++) Near(P + Vector3.up, Parent.GetChild(i).position);
    }

    [Fact]
    public void BlockDestroyEffectIsTintedByValueAndNoneForZero()
    {
        // Value 0 spawns nothing.
        effects.BlockDestroyEffect(P, 0);
        Assert.Equal(0, Parent.childCount);
        Color Tint(int v)
        {
            Free(Parent);
            effects.BlockDestroyEffect(P, v);
            // Frees the previous effect, then reads the start color of the one just spawned.
            return Parent.GetChild(0).GetComponent<ParticleSystem>().main.startColor;
        }
        Color c2 = Tint(2);
        Assert.NotEqual(c2, Tint(4));
        Assert.Equal(c2, Tint(2));
        // Three spawns with frees in between leave one child, because each spawn reuses the pooled
        // object.
        Assert.Equal(1, Parent.childCount);
    }

    [Fact]
    public void DestroyTowerPrefabsAreFoundByTheirNamesValue()
    {
        // Only the two prefabs carrying DestoryBuildingObjectEffect can match; the plain Tower
        // prefab has none.
        GameObject[] prefabs = { Prefab("Tower_2", typeof(DestoryBuildingObjectEffect)), Prefab("Tower_4", typeof(DestoryBuildingObjectEffect)), Prefab("Tower") };
        foreach (GameObject p in prefabs) Host.RegisterResource("Prefabs/Effect/DestoryTowerEffect/" + p.name, p);
        var manager = Add<EffectManager>("Effects2");
        // The new manager loads the registered resources during its first step.
        Host.Step(0.01f);
        Assert.Same(prefabs[1], manager.GetDestoryBuildingObjectEffectPrefab(4));
        // The match for 4 is the prefab named Tower_4, whose value reads 4 after loading.
        Assert.Equal(4, prefabs[1].GetComponent<DestoryBuildingObjectEffect>().value);
        Assert.Null(manager.GetDestoryBuildingObjectEffectPrefab(3));
        Assert.Empty(Errors());
    }

    [Fact]
    public void SlowedZombieHasOneTrailThatFadesBackToThePool()
    {
        Zombie z = NewZombie();
        // Runs once with the slow ending because TimeScale returns to 1, and once with the zombie
        // killed; both rounds use one pooled trail.
        foreach (bool dies in new[] { false, true })
        {
            z.transform.position = Vector3.zero;
            z.TimeScale = 0.5f;
            effects.ZombieSlowEffect(z);
            // A second call for the same zombie adds no second trail.
            effects.ZombieSlowEffect(z);
            Assert.Equal(1, Parent.childCount);
            TrailRenderer trail = Parent.GetChild(0).GetComponent<TrailRenderer>();
            // The trail follows the zombie at 0.05 above it.
            Vector3 at = P + Vector3.up * 0.05f;
            z.transform.position = P;
            Host.Step(0.1f);
            Near(at, trail.transform.position);
            if (dies) z.Kill();
            else z.TimeScale = 1f;
            z.transform.position = Vector3.zero;
            // Once the slow ends, the trail no longer follows the zombie back to the origin; it
            // stays at its last place for 0.9 s.
            Host.Run(0.9f);
            Assert.True(trail.gameObject.activeSelf);
            Near(at, trail.transform.position);
            Assert.NotEqual(0, trail.positionCount);
            // Between 0.9 s and 1 s the trail is deactivated and its points are cleared.
            Host.Run(0.1f);
            Assert.False(trail.gameObject.activeSelf);
            Assert.Equal(0, trail.positionCount);
        }
    }

    [Fact]
    public void RadiusEffectFollowsItsZombieAndDumpSmokeLoops()
    {
        Zombie z = NewZombie();
        Transform ring = effects.ExplosionRadiusEffect(z.gameObject, 4f).transform;
        // The ring's local scale equals the radius, 4 on each axis.
        Near(Vector3.one * 4f, ring.localScale);
        z.transform.position = P;
        Host.Step(0.1f);
        // The ring follows the zombie at 0.031 above it.
        Near(P + Vector3.up * 0.031f, ring.position);
        var main = effects.infectedDumpTruckSmokeEffectPrefab.GetComponent<ParticleSystem>().main;
        main.loop = false;
        GameObject smoke = effects.InfectedDumpTruckSmokeEffect(P);
        // Spawned smoke loops even though the prefab's loop was switched off.
        Assert.True(smoke.GetComponent<ParticleSystem>().main.loop);
        // Freeing and spawning again gives back the same object each time.
        for (int i = 0; i < 2; i++) { GameObjectPool.Destroy(smoke); Assert.Same(smoke, effects.InfectedDumpTruckSmokeEffect(P)); }
        // The smoke points straight up.
        Near(Vector3.up, smoke.transform.forward);
    }

    [Fact]
    public void AutoDestoryEffectFreesItsObjectAfterTheLastEnable()
    {
        GameObject prefab = Prefab("Smoke", typeof(AutoDestoryEffect));
        prefab.GetComponent<AutoDestoryEffect>().duration = 0.5f;
        for (int i = 0; i < 2; i++)
        {
            var auto = GameObjectPool.Instantiate<AutoDestoryEffect>(prefab);
            Host.Run(0.3f);
            auto.enabled = false;
            // Disabling and re-enabling at 0.3 s restarts the 0.5 s countdown, so the object is
            // still active 0.45 s later and gone by 0.55 s; the second round checks this on a
            // pooled copy.
            auto.enabled = true;
            Host.Run(0.45f);
            Assert.True(auto.gameObject.activeSelf);
            Host.Run(0.1f);
            Assert.False(auto.gameObject.activeSelf);
        }
    }

    [Fact]
    public void GroundBloodGrowsToTheRadiusUnlessDeath()
    {
        Transform blood = effects.ExploderGroundBloodEffect(P, 3f).transform;
        Transform death = effects.ExploderGroundBloodEffect(P, 3f, true).transform;
        Vector3 deathScale = death.localScale;
        Host.Run(0.15f);
        // Plain blood grows toward radius 3, reaching about 2 to 2.3 at 0.15 s and exactly 3 by
        // 0.35 s.
        Assert.InRange(blood.localScale.x, 1.9f, 2.3f);
        Host.Run(0.2f);
        Near(Vector3.one * 3f, blood.localScale);
        // The death variant keeps its starting scale.
        Assert.Equal(deathScale, death.localScale);
    }

    [Fact]
    public void WaterDriftsAndPulsesAlsoAfterReenable()
    {
        GameObject go = Make("Water", null, false);
        var water = go.AddComponent<MapWaterSufaceEffect>();
        // The linear curve shapes both the drift and the scale pulse for the looped part.
        water.curve = TransformData.linearCurve;
        go.SetActive(true);
        // The loop's step disables and re-enables the component, so the second pass checks that
        // the motion restarts.
        for (int i = 0; i < 2; i++, water.enabled = false, water.enabled = true)
        {
            var moves = new List<Vector3>();
            var scales = new List<float>();
            // 840 frames at 60 per second give 14 s of motion.
            for (int f = 0; f < 840; f++, Host.Step(1f / 60f))
            {
                moves.Add(go.transform.localPosition);
                scales.Add(go.transform.localScale.x);
            }
            // Drift distance runs from 0 to 20 in cycles 2 to 4 s long; scale runs from 1.2 to a
            // peak between 1.2225 and 1.225 in cycles 4 to 6 s long.
            Cycles(moves.Select(v => v.magnitude).ToList(), 0f, 20f, 20f, 2f);
            Cycles(scales, 1.2f, 1.2225f, 1.225f, 4f);
            // Peaks at more than two distinct positions show that the drift direction changes
            // between cycles.
            Assert.True(moves.Where(v => v.magnitude > 19.999f).Distinct().Count() > 2);
        }
        go.SetActive(false);
        water.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        go.SetActive(true);
        var drift = new List<float>();
        for (int f = 0; f < 600; f++, Host.Step(1f / 60f)) drift.Add(go.transform.localPosition.magnitude);
        // With a curve that rises and falls, the drift distance changes by at most 1 per frame, so
        // there is no jump between cycles.
        Assert.All(drift.Skip(1).Zip(drift), d => Assert.InRange(d.First - d.Second, -1f, 1f));
    }

    // Cycles restart at start, peak in lo..hi, min..min + 2 s apart.
    static void Cycles(List<float> v, float start, float lo, float hi, float min)
    {
        // A cycle starts at a frame whose value drops below the previous one and lies within 2
        // percent of the span from start to lo; for the drift, start 0 and lo 20 give a threshold
        // of 0.4.
        List<int> starts = Enumerable.Range(1, v.Count - 1).Where(i => v[i] < v[i - 1] && v[i] < start + (lo - start) / 50f).ToList();
        Assert.True(starts.Count > 1);
        for (int i = 1; i < starts.Count; i++)
        {
            // Frame gaps are turned into seconds at 60 frames each, with 0.02 s of slack.
            Assert.InRange((starts[i] - starts[i - 1]) / 60f, min - 0.02f, min + 2.02f);
            Assert.InRange(v.GetRange(starts[i - 1], starts[i] - starts[i - 1]).Max(), lo - 1e-4f, hi + 1e-4f);
        }
        // No value ever leaves the range from start to hi.
        Assert.All(v, x => Assert.InRange(x, start, hi + 1e-4f));
    }

    [Fact]
    public void ExtraTimeShowsPlusSeconds()
    {
        var effect = Add<ExtraTimeEffect>("ExtraTime");
        effect.label = Add<UILabel>("Label", effect.gameObject);
        effect.SetTime(3);
        Assert.Equal("+3", effect.label.text);
        // SetTime(3) shows "+3" at font size 55.
        Assert.Equal(55, effect.label.fontSize);
    }
}
