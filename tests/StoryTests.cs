/*
 * Plays the story scene and the intro road scene on the test host and asserts what is shown at set
 * times. Both scenes are built inactive and then switched on, so their start-up runs as on a scene
 * load. The story test advances by clicks, the intro test by fixed 0.1 s steps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StoryTests : SceneTest
{
    [Fact]
    public void TextTypesOutThenAClickFadesAndLoadsTheLoadingScene()
    {
        GameObject root = Make("Story", null, false);
        var manager = root.AddComponent<StorySceneManager>();
        manager.textLabel = Add<UILabel>("Text", root);
        manager.textLabel.gameObject.AddComponent<TypewriterEffect>();
        manager.continueLabel = Add<UILabel>("Continue", root);
        manager.grayBg = Add<UISprite>("Gray", root);
        manager.grayBg.alpha = 0f;
        manager.audioSource = root.AddComponent<AudioSource>();
        manager.audioclip = Enumerable.Range(0, 4).Select(i => new AudioClip("key" + i)).ToArray();
        root.SetActive(true);
        string text = Localization.Get("intro_story_0");
        Assert.NotEqual("intro_story_0", text);

        // The text label stays hidden for at least the first 1.1 s.
        Host.Run(1.1f);
        Assert.False(manager.textLabel.gameObject.activeSelf);
        Host.Run(0.5f);
        // By 1.6 s the text is partly typed, and always as a prefix of the localized string.
        Assert.InRange(manager.textLabel.text.Length, 1, text.Length - 1);
        Assert.StartsWith(manager.textLabel.text, text);
        manager.PlayKeyboardSound();
        Assert.StartsWith("key", manager.audioSource.oneShots.Single().name);

        // At 20 or more characters per second, typing ends within this run.
        Host.Run(text.Length / 20f + 0.2f);
        Assert.Equal(text, manager.textLabel.text);
        manager.OnContinueButtonClicked();
        // A click on the finished text hides the continue label without darkening the background,
        // and the label returns by 0.6 s.
        Host.Run(0.3f);
        Assert.False(manager.continueLabel.gameObject.activeSelf);
        Assert.Equal(0f, manager.grayBg.alpha);

        Host.Run(0.3f);
        Assert.True(manager.continueLabel.gameObject.activeSelf);
        manager.OnContinueButtonClicked();
        // The second click fades the gray background to about half alpha within 1.3 s.
        Host.Run(1.3f);
        Assert.InRange(manager.grayBg.alpha, 0.45f, 0.55f);
        manager.OnContinueButtonClicked();
        // The third click loads Loading, aimed at Map, once, between 1.2 s and 1.4 s after it.
        Host.Run(1.2f);
        Assert.Equal("Test", SceneManager.GetActiveScene().name);
        Host.Run(0.2f);
        Assert.Equal(1, Host.Log.Count(l => l == "editor / Load next Scene"));
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Assert.Equal("Map", LoadingSceneManager.nextSceneName);
        Assert.Empty(Errors());
    }

    [Fact]
    public void IntroRoadScrollsAndLoopsWhilePropsSwitchOnBesideIt()
    {
        GameObject intro = Make("Intro", null, false);
        GameObject roads = Make("Roads", intro);
        for (int i = 0; i < 3; i++) Make("Road" + i, roads).transform.position = new Vector3(0f, 0f, 10f - 10f * i);
        GameObject other = Make("OtherObject", intro);
        GameObject[] props = new[] { "Zombies", "Cars", "Rocks" }.Select(g => Make("Prop", Make(g, other), false)).ToArray();
        var production = intro.AddComponent<IntroStoryProduction>();
        production.iceCreamTruckAnim = Add<Animator>("Truck", intro);
        intro.SetActive(true);

        Transform road0 = roads.transform.GetChild(0), road2 = roads.transform.GetChild(2);
        Host.Step(0.1f);
        Assert.Equal("run", production.iceCreamTruckAnim.CurrentState);
        // Roads scroll toward -z by 0.05 per step. Road 2, starting at -10, is placed at z 10 on
        // the first step instead, then scrolls like the others.
        Assert.Equal(9.95f, road0.position.z, 3);
        Assert.Equal(10f, road2.position.z, 3);
        Assert.Equal(1, props.Count(p => p.activeSelf));
        Host.Step(0.1f);
        Assert.Equal(9.95f, road2.position.z, 3);

        // A second prop switches on only after about 2 s. Each new one appears with |x| between 2
        // and 6.5, and all are on before 10 s.
        Host.Run(1.9f, 0.1f);
        Assert.Equal(1, props.Count(p => p.activeSelf));
        var on = props.Where(p => p.activeSelf).ToList();
        while (on.Count < 3)
        {
            Host.Step(0.1f);
            foreach (GameObject p in props.Where(p => p.activeSelf).Except(on).ToArray())
            {
                Assert.InRange(System.Math.Abs(p.transform.position.x), 2f, 6.5f);
                on.Add(p);
            }
            Assert.True(Time.time < 10f);
        }
        // Once on, props drift toward -z at the roads' speed of 0.5 per second.
        Vector3[] at = on.Select(p => p.transform.position - new Vector3(0f, 0f, 0.5f)).ToArray();
        Host.Run(1f, 0.1f);
        for (int i = 0; i < 3; i++) Assert.True(Vector3.Distance(at[i], on[i].transform.position) < 1e-3f);
    }
}
