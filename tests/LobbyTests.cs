/*
 * Drives an NPC through its Walk, LookAround and Idle animator states and checks a road-point
 * lookup. An Enter behaviour logs each state entry with its time, position and facing, and the
 * assertions read timings and motion from that log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests : SceneTest
{
    // Each state entered, with the position before that frame's coroutines ran.
    class Enter : StateMachineBehaviour
    {
        public static readonly List<(string state, float t, Vector3 at, Vector3 forward)> Log = new();
        public static Vector3 last;
        /// <summary>
        /// Calling OnStateUpdate here refreshes last, so the next entry logs the position at which
        /// this state began.
        /// </summary>
        public override void OnStateEnter(Animator a, AnimatorStateInfo i, int l) { Log.Add((a.CurrentState, Time.time, last, a.transform.forward)); OnStateUpdate(a, i, l); }
        public override void OnStateUpdate(Animator a, AnimatorStateInfo i, int l) => last = a.transform.position;
    }

    [Fact]
    public void NpcWandersAndSetCoordMovesNothing()
    {
        var npc = Add<Npc>("Npc");
        Enter.last = npc.transform.position = new Vector3(1, 0.5f, 2);
        npc.animator = npc.gameObject.AddComponent<Animator>();
        foreach (var s in new[] { "Walk", "LookAround", "Idle" }) npc.animator.AddStateBehaviour<Enter>(s);
        Enter.Log.Clear();
        Host.Step(1f / 60f);
        npc.PlayAnimation();
        Host.Run(40f);
        var log = Enter.Log;
        Assert.Equal(3, log.Select(e => e.state).Distinct().Count());
        Assert.True(log.Last().t > 34f);
        for (int i = 0; i + 1 < log.Count; i++)
        {
            var d = log[i + 1].at - log[i].at;
            bool walk = log[i].state == "Walk";
            // Walk lasts three seconds per unit moved, Idle one second, and any other state (here
            // LookAround) five seconds. Only Walk may move the NPC.
            Assert.Equal(walk ? 3f * d.magnitude : log[i].state == "Idle" ? 1f : 5f, log[i + 1].t - log[i].t, 0.02f);
            if (!walk) Assert.Equal(Vector3.zero, d);
            else
            {
                // Each walk stays within 0.15 on x and z, keeps its height and heads along the
                // forward the NPC had when Walk began.
                Assert.True(d.x * d.x <= .0225f && d.y == 0 && d.z * d.z <= .0225f);
                Assert.True(Vector3.Distance(d.normalized, log[i].forward) < 1e-3f);
            }
        }
        while (log[^1].state != "Walk") Host.Step(.01f);
        var at = (npc.transform.position, log.Count);
        // SetCoord is called during a walk. Over the next second neither the position nor the
        // entry log may change; only Coord does.
        npc.SetCoord(2, 1);
        Host.Run(1f);
        Assert.Equal((at, new Vector2(2, 1)), ((npc.transform.position, log.Count), npc.Coord));
    }

    [Fact]
    public void RoadPointIsFoundByColumnAndRowOrNull()
    {
        var m = Add<NpcManager>("Npcs");
        m.columnCount = 3;
        m.roadPoints = Enumerable.Range(0, 6).Select(i => Make("P" + i)).ToArray();
        // With three columns, (2, 1) maps to index 1 * 3 + 2 = 5. Column 3, column -1 and row 2
        // (index 6 on six points) must give null.
        Assert.Same(m.roadPoints[5], m.GetRoadPointObject(new Vector2(2, 1)));
        foreach (var none in new[] { new Vector2(3, 0), new Vector2(-1, 1), new Vector2(0, 2) })
            Assert.Null(m.GetRoadPointObject(none));
    }
}
