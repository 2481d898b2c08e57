/*
 * Builds a Story scene and plays up to ten seconds of it. The intro has four roads 10 apart along
 * z, three groups of two inactive props at z 20, and an ice cream truck animator for
 * IntroStoryProduction. A StorySceneManager gets a typewriter text label, a continue label, two
 * backgrounds and four keyboard clips. Each frame logs road wraps, text progress, props switching
 * on, the prompt, and the grayBg alpha every half second after the click. The loop stops early
 * once the active scene is no longer "Story". Clicks come at frames 120, 300 and 310.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Story scene: IntroStoryProduction's road and props under StorySceneManager's text.
/// </summary>
public static class StoryScene
{
    public static void Run()
    {
        GameObject root = Program.Make("Story", null, false);
        GameObject intro = Program.Make("Intro", root);
        GameObject roads = Program.Make("Roads", intro);
        for (int i = 0; i < 4; i++)
        {
            // The roads sit at z 20, 10, 0 and -10.
            Program.Make("Road" + i, roads).transform.position = new Vector3(0f, 0f, 20f - 10f * i);
        }
        GameObject other = Program.Make("OtherObject", intro);
        var props = new System.Collections.Generic.List<GameObject>();
        foreach (string group in new[] { "Zombies", "Cars", "Rocks" })
        {
            GameObject parent = Program.Make(group, other);
            for (int i = 0; i < 2; i++)
            {
                props.Add(Program.Make(group + i, parent, false));
                props.Last().transform.position = new Vector3(0f, 0f, 20f);
            }
        }
        var production = intro.AddComponent<IntroStoryProduction>();
        production.iceCreamTruckAnim = Program.Make("IceCreamTruck", intro).AddComponent<Animator>();

        GameObject ui = Program.Make("StorySceneManager", root);
        GameObject text = Program.Make("TextLabel", ui);
        var manager = ui.AddComponent<StorySceneManager>();
        manager.textLabel = text.AddComponent<UILabel>();
        text.AddComponent<TypewriterEffect>();
        manager.continueLabel = Program.Make("ContinueLabel", ui).AddComponent<UILabel>();
        manager.bg = Program.Make("Bg", ui).AddComponent<UI2DSprite>();
        manager.grayBg = Program.Make("GrayBg", ui).AddComponent<UISprite>();
        // Starts fully transparent; the value printed after the early click is read against this
        // 0.
        manager.grayBg.alpha = 0f;
        manager.audioSource = ui.AddComponent<AudioSource>();
        manager.audioclip = Enumerable.Range(1, 4).Select(i => new AudioClip("keyboard" + i)).ToArray();
        root.SetActive(true);

        GameObject road0 = roads.transform.GetChild(0).gameObject;
        Transform[] roadList = Enumerable.Range(0, 4).Select(i => roads.transform.GetChild(i)).ToArray();
        // Holds each road's z from the previous frame. A road whose z went up since then is
        // reported as having wrapped back.
        var roadZ = roadList.ToDictionary(r => r, r => r.position.z);
        string lastText = null;
        bool continueShown = false;
        var shown = new System.Collections.Generic.HashSet<GameObject>();
        float nextAlphaPrint = 0f;
        for (int frame = 1; frame <= 60 * 10; frame++)
        {
            Host.Step(1f / 60f);
            // Checked right after the step, so the loop stops in the first frame where the active
            // scene is no longer "Story". The final line then reports the scene and nextSceneName.
            if (SceneManager.GetActiveScene().name != "Story")
            {
                break;
            }
            if (frame == 1)
            {
                Console.WriteLine("truck animator plays \"" + production.iceCreamTruckAnim.CurrentState + "\"");
            }
            if (frame <= 3 || frame == 240)
            {
                Console.WriteLine(At() + "Road0 z " + road0.transform.position.z.ToString("F2"));
            }
            string typed = manager.textLabel.gameObject.activeSelf ? manager.textLabel.text : null;
            // Prints when the label first turns on, then at typed lengths where length % 13 == 1
            // (1, 14, 27 …), and when the text equals the localized intro_story_0 string.
            if (typed != lastText && (lastText == null || typed.Length % 13 == 1 || typed == Localization.Get("intro_story_0")))
            {
                Console.WriteLine(At() + (lastText == null ? "text label on, typing" : "text: \"" + typed + "\""));
            }
            lastText = typed;
            // ToArray takes a snapshot of the matching roads before printing.
            foreach (Transform road in roadList.Where(r => r.position.z > roadZ[r]).ToArray())
            {
                Console.WriteLine(At() + road.name + " passed z -10, back to " + road.position.z.ToString("F2"));
            }
            foreach (Transform road in roadList)
            {
                roadZ[road] = road.position.z;
            }
            // shown makes each prop's activation print once only.
            foreach (GameObject prop in props.Where(p => p.activeSelf && !shown.Contains(p)).ToArray())
            {
                shown.Add(prop);
                Console.WriteLine(At() + "prop " + prop.name + " on at x " + prop.transform.position.x.ToString("F2"));
            }
            if (!continueShown && manager.continueLabel.gameObject.activeSelf)
            {
                continueShown = true;
                Console.WriteLine(At() + "continue prompt shown");
            }
            if (frame == 120)
            {
                Console.WriteLine(At() + "click before the prompt");
                manager.OnContinueButtonClicked();
                Console.WriteLine(At() + "grayBg alpha " + manager.grayBg.alpha.ToString("F2") + " (ignored)");
                manager.PlayKeyboardSound();
                Console.WriteLine(At() + "PlayKeyboardSound played " + manager.audioSource.oneShots.Last().name);
            }
            if (frame == 300)
            {
                Console.WriteLine(At() + "click");
                manager.OnContinueButtonClicked();
                // Starts the half-second alpha timer at the click, so the first alpha is printed
                // in this same frame.
                nextAlphaPrint = Time.time;
            }
            if (frame == 310)
            {
                Console.WriteLine(At() + "second click");
                manager.OnContinueButtonClicked();
            }
            // manager != null uses Unity's null check, which is true for a destroyed manager, so
            // printing stops if the manager is destroyed.
            if (frame >= 300 && Time.time >= nextAlphaPrint && manager != null)
            {
                Console.WriteLine(At() + "grayBg alpha " + manager.grayBg.alpha.ToString("F2"));
                // Adding 0.5 instead of restarting from Time.time keeps the prints on a fixed
                // half-second grid.
                nextAlphaPrint += 0.5f;
            }
        }
        Console.WriteLine(At() + "active scene \"" + SceneManager.GetActiveScene().name + "\", LoadingSceneManager.nextSceneName \"" + LoadingSceneManager.nextSceneName + "\"");
    }

    static string At()
    {
        return "[" + Time.time.ToString("F2") + "s] ";
    }
}
