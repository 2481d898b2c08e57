/*
 * Builds an inactive Lobby with an NpcManager of six road points in two rows of three, and three
 * NPCs. Each NPC's animator carries PrintState on its Walk, LookAround and Idle states, so every
 * state entry is printed. After activation each NPC gets a coord, is moved onto that coord's road
 * point and starts playing. Run then advances twelve one-second steps and prints positions and
 * coords every four seconds.
 */
using System;
using UnityEngine;

/// <summary>
/// The Lobby scene: NPCs set on the road points of an NpcManager wander, each choosing Walk,
/// LookAround or Idle again whenever one ends.
/// </summary>
public static class LobbyScene
{
    // Prints each animation an NPC's animator enters.
    class PrintState : StateMachineBehaviour
    {
        /// <summary>
        /// Runs on each entry into any of the three states PrintState is attached to.
        /// </summary>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Console.WriteLine(At() + animator.name + " plays \"" + animator.CurrentState + "\" at " + animator.transform.position);
        }
    }

    public static void Run()
    {
        GameObject lobby = Program.Make("Lobby", null, false);
        var manager = lobby.AddComponent<NpcManager>();
        manager.columnCount = 3;
        manager.roadPoints = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            manager.roadPoints[i] = Program.Make("RoadPoint" + i, lobby);
            // Point i sits at x = (i % 3) × 2 and z = (i / 3) × 2, matching columnCount 3. For
            // example, i = 4 is at (2, 0, 2).
            manager.roadPoints[i].transform.position = new Vector3(i % 3 * 2f, 0f, i / 3 * 2f);
        }
        var npcs = new Npc[3];
        for (int n = 0; n < npcs.Length; n++)
        {
            GameObject go = Program.Make("Npc" + n, lobby);
            npcs[n] = go.AddComponent<Npc>();
            npcs[n].animator = go.AddComponent<Animator>();
            foreach (string state in new[] { "Walk", "LookAround", "Idle" })
            {
                npcs[n].animator.AddStateBehaviour<PrintState>(state);
            }
        }
        lobby.SetActive(true);

        for (int n = 0; n < npcs.Length; n++)
        {
            // n = 0 gives (0, 0), n = 1 gives (2, 1) and n = 2 gives (1, 0), so the three NPCs
            // start on three different points.
            int col = n * 2 % 3, row = n % 2;
            npcs[n].SetCoord(col, row);
            GameObject point = manager.GetRoadPointObject(npcs[n].Coord);
            npcs[n].transform.position = point.transform.position;
            Console.WriteLine(npcs[n].name + " SetCoord(" + col + ", " + row + "): on " + point.name + " at " + point.transform.position);
            npcs[n].PlayAnimation();
        }
        // Column 3 lies beyond the three columns; this prints whether the lookup returns null.
        Console.WriteLine("no road point at (3, 0): " + (manager.GetRoadPointObject(new Vector2(3f, 0f)) == null));

        for (int second = 1; second <= 12; second++)
        {
            // Advances one second per call, so the position print runs at 4, 8 and 12 seconds.
            Host.Run(1f);
            if (second % 4 == 0)
            {
                foreach (Npc npc in npcs)
                {
                    Console.WriteLine(At() + npc.name + " at " + npc.transform.position + ", coord " + npc.Coord);
                }
            }
        }
    }

    static string At()
    {
        return "[" + Time.time.ToString("F2") + "s] ";
    }
}
