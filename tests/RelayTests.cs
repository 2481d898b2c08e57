/*
 * Checks the animation-event relays and the notification center. Clip events on zombie and tower
 * models must reach listeners or spawn effects, and posted notifications must reach matching
 * observers before being pooled. The class also listens as an IZombieAnimationEvent and logs each
 * call with the state it sees at that moment, so the log shows the order of listeners.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RelayTests : GameTest, IZombieAnimationEvent
{
    readonly List<string> calls = new();
    Zombie zombie;

    void IZombieAnimationEvent.Attack() => calls.Add("Attack " + game.wallHp);
    void IZombieAnimationEvent.AddAnimationEffect() => calls.Add("Dust " + Spawned("footDust").Length);
    void IZombieAnimationEvent.DeadAnimationEnded() => calls.Add("Dead " + zombie.gameObject.activeSelf);

    Transform[] Spawned(string e)
    {
        Transform p = effects.effectParent.transform;
        // Pooled effects are found by their clone name under the shared effect parent.
        return Enumerable.Range(0, p.childCount).Select(p.GetChild).Where(t => t.name == e + "EffectPrefab(Clone)").ToArray();
    }

    [Fact]
    public void ZombieClipEventsReachEachListenerOnceInOrder()
    {
        var prefab = Prefab("Zombie", typeof(Zombie));
        var anim = Make("Model", prefab).AddComponent<Animator>();
        anim.gameObject.AddComponent<ZombieAnimationEvent>();
        foreach (var (s, t, m) in new[] { ("Attack", .2f, "AddAnimationEffect"), ("Attack", .5f, "Attack"), ("Death", .5f, "AddAnimationEffectAtParent"), ("Death", .9f, "DeadAnimationEnded") })
            anim.AddClipEvent(s, t, m);
        zombie = GameObjectPool.Instantiate<Zombie>(prefab);
        zombie.SetData(new ZombieData { Hp = 1, Value = 30 });
        var relay = zombie.GetComponentInChildren<ZombieAnimationEvent>();
        relay.AddAnimationEventListener(zombie);
        relay.AddAnimationEventListener(this);
        // This class is added twice, but the expected log holds each event once.
        relay.AddAnimationEventListener(this);

        zombie.animator.Play("Attack");
        Host.Run(1f);
        zombie.Kill();
        Host.Run(1f);
        // The one Attack event spawns a single wall-damage effect, and once Death ends the zombie
        // is back in the pool for reuse.
        Assert.Single(Spawned("wallDamage"));
        Assert.Same(zombie.gameObject, GameObjectPool.Instantiate(prefab));
        relay.RemoveAnimationEventListener(this);
        // After removal only the zombie hears this direct call, which takes the wall from 970 to
        // 940 and adds nothing to the log.
        relay.Attack();
        Assert.Equal(940, game.wallHp);
        // "Attack 970" and "Dead False" show that the zombie, registered first, has already hit
        // the wall and deactivated itself before this class hears the same event. "Dust 2" comes
        // from the Death clip's parent-effect event.
        Assert.Equal(new[] { "Dust 1", "Attack 970", "Dust 2", "Dead False" }, calls);
    }

    [Fact]
    public void TowerFireClipShowsTheBlocksFireEffect()
    {
        blocks.blockPrefab = Prefab("Tower", typeof(Block));
        GameObject model = Make("Model", blocks.blockPrefab);
        model.AddComponent<Animator>().AddClipEvent("Fire", 0.5f, "FireAnimationEffect");
        // Called on the prefab's own model this spawns no fire light; the clip on a created block
        // does.
        model.AddComponent<TowerAnimationEvent>().FireAnimationEffect();
        Assert.Empty(Spawned("fireLightShort"));

        var block = blocks.CreateBlock(4);
        block.transform.position = Vector3.one;
        block.GetComponentInChildren<Animator>().Play("Fire");
        Host.Run(1f);
        Assert.Equal(Vector3.one, Spawned("fireLightShort").Single().position);
    }

    [Fact]
    public void NotificationsReachObserversThenPoolReset()
    {
        GameObject a = Make("A"), b = Make("B");
        var info = new Dictionary<string, object> { { "k", 1 } };
        System.Action<Notification> any = n => calls.Add("any " + n.message + n.sender?.name + (n.userInfo == info));
        center.AddObserver(any, "M", null);
        center.AddObserver(n => calls.Add("a " + n.sender.name), "M", a);

        center.PostNotification("M", info);
        center.PostNotification(Notification.Instantiate("M", a));
        center.PostNotification(Notification.Instantiate("M", b));
        center.PostNotification("N");
        center.RemoveObserver(any);
        var last = Notification.Instantiate("M", a);
        center.PostNotification(last);
        // Posting returns the notification to the pool, so the next parameterless Instantiate
        // hands back the same object, cleared.
        Assert.Same(last, Notification.Instantiate());
        Assert.True(last.message == null && last.sender == null && last.userInfo.Count == 0);
        // A destroyed object compares equal to null in Unity, so the last posts check that neither
        // a sender-less post nor one from b reaches the observer bound to a.
        Object.Destroy(a);
        Host.Step(0.01f);
        center.PostNotification("M");
        center.PostNotification(Notification.Instantiate("M", b));
        Assert.Equal(new[] { "any MTrue", "any MAFalse", "a A", "any MBFalse", "a A" }, calls);
        // Clearing the pooled notification must leave the caller's dictionary intact.
        Assert.Equal(1, info["k"]);
    }
}
