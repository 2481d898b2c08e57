/*
 * Builds a Collection scene with the managers CollectionPopup calls, then drives the popup as a
 * player would. Every popup reference is created here: two scroll views with a grid each, inactive
 * entry samples, and tab sprites and labels. Run switches the root on and steps one frame, then
 * prints each grid through Tab and switches tabs back and forth. It then clicks OK and steps
 * again. Marks reports which GameDataManager rows are flagged new before and after each tab.
 */
using System;
using System.Linq;
using UnityEngine;
using static Program;

/// <summary>
/// The Collection scene: CollectionPopup and the managers it calls.
/// </summary>
public static class CollectionScene
{
    public static void Run()
    {
        // The root is built inactive, so every component and reference below is in place before
        // SetActive(true) switches it on.
        GameObject root = Make("Collection", null, false);
        var center = root.AddComponent<NotificationCenter>();
        root.AddComponent<ZombieManager>();
        root.AddComponent<BlockManager>();
        var popups = root.AddComponent<PopupManager>();
        var sound = root.AddComponent<GameSceneSound>();
        sound.oneShotSource = root.AddComponent<AudioSource>();
        // One named placeholder clip per EGameSceneSound name, in declaration order.
        sound.clips = Enum.GetNames(typeof(EGameSceneSound)).Select(n => new AudioClip(n)).ToArray();
        Add<CameraEffectController>("Camera", root);

        GameObject ui = Make("Popup", root);
        var pop = ui.AddComponent<CollectionPopup>();
        pop.bgSprite = Add<UISprite>("Bg", ui);
        pop.scrollviewTower = Add<UIPanel>("TowerView", ui).gameObject.AddComponent<UIScrollView>();
        pop.scrollviewZombie = Add<UIPanel>("ZombieView", ui).gameObject.AddComponent<UIScrollView>();
        pop.gridTower = Add<UIGrid>("Grid", pop.scrollviewTower.gameObject);
        pop.gridZombie = Add<UIGrid>("Grid", pop.scrollviewZombie.gameObject);
        pop.towerCollectionObjectSample = Sample<TowerCollectionObject>(ui);
        pop.zombieCollectionObjectSample = Sample<ZombieCollectionObject>(ui);
        pop.tabTowerSprite = Add<UISprite>("Tab", ui);
        pop.tabZombieSprite = Add<UISprite>("Tab", ui);
        pop.tabTowerLabel = Add<UILabel>("Label", ui);
        pop.tabZombieLabel = Add<UILabel>("Label", ui);
        // The count printed after OK is read from this list.
        popups.openPopups.Add(ui);
        // The observer prints any Update_Collection_Status notification posted during the run.
        center.AddObserver(n => Print("observer got " + n.message), Message.Update_Collection_Status, null);

        Marks("before");
        root.SetActive(true);
        Host.Step(1f / 60f);
        Print("bg width " + pop.bgSprite.width + ", panel height " + pop.scrollviewTower.panel.height);
        Tab("tower", pop.gridTower);
        pop.OnZombieButtonClicked();
        Tab("zombie", pop.gridZombie);
        pop.OnTowerButtonClicked();
        // The childCount values printed next show whether reopening a tab adds entries to its grid
        // again.
        pop.OnZombieButtonClicked();
        Print("tabs opened again: " + pop.gridTower.transform.childCount + " tower, " + pop.gridZombie.transform.childCount + " zombie entries");

        Print("click OK");
        pop.OnOkButtonClicked();
        Print("PopupManager open popups " + popups.openPopups.Count + ", click sounds " + sound.oneShotSource.oneShots.Count);
        Host.Step(1f / 60f);
        // Unity's overloaded == makes a destroyed component compare equal to null, so this prints
        // true once the popup is gone.
        Print("popup destroyed: " + (pop == null));
    }

    static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Creates an inactive template under parent, with the name label and NewMark child that
    /// CollectionObject.Show sets.
    /// </summary>
    static GameObject Sample<T>(GameObject parent) where T : CollectionObject
    {
        GameObject go = Make("Sample", parent, false);
        T entry = go.AddComponent<T>();
        entry.nameLabel = Add<UILabel>("NameLabel", go);
        entry.newMark = Make("NewMark", go);
        return go;
    }

    static void Tab(string name, UIGrid grid)
    {
        Print(name + " tab:");
        Transform t = grid.transform;
        // Each grid child must have a UILabel below it and a direct child named NewMark, as Sample
        // builds them; otherwise Find returns null and the line throws.
        foreach (Transform entry in Enumerable.Range(0, t.childCount).Select(t.GetChild))
        {
            Console.WriteLine("  " + entry.GetComponentInChildren<UILabel>().text + " at " + entry.localPosition + (entry.Find("NewMark").gameObject.activeSelf ? "  NEW" : ""));
        }
        Marks("after");
    }

    static void Marks(string when)
    {
        var data = Singleton<GameDataManager>.Instance;
        // Both lists come from the same GameDataManager singleton, so any isNew flags cleared in
        // memory show up here.
        Print("new marks " + when + ": towers [" + string.Join(", ", data.GetAllTowerDataList().Where(d => d.isNew).Select(d => d.name))
            + "], zombies [" + string.Join(", ", data.GetAllZombieDataCollectionList().Where(d => d.isNew).Select(d => d.name)) + "]");
    }

    static void Print(string line)
    {
        Console.WriteLine("[" + Time.time.ToString("F2") + "s] " + line);
    }
}
