/*
 * Builds a CollectionPopup from blank NGUI widgets under a PopupManager, and checks what it shows
 * on start, on switching tabs and on OK. The constructor fills every serialized field while the
 * popup object is inactive. It marks the first and third tower and zombie entries new, registers
 * the popup as open, and only then activates it. As a result the popup's start-up sees a complete
 * setup. AssertTab compares one grid's entries against its data list and checks the look of both
 * tabs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CollectionTests : GameTest
{
    readonly CollectionPopup popup;
    readonly PopupManager popups;
    readonly GameDataManager data = Singleton<GameDataManager>.Instance;

    public CollectionTests()
    {
        var go = Make("Popup", null, false);
        popup = go.AddComponent<CollectionPopup>();
        popup.bgSprite = Add<UISprite>("Bg", go);
        popup.scrollviewTower = Add<UIPanel>("Tower", go).gameObject.AddComponent<UIScrollView>();
        popup.scrollviewZombie = Add<UIPanel>("Zombie", go).gameObject.AddComponent<UIScrollView>();
        popup.gridTower = Add<UIGrid>("Grid", popup.scrollviewTower.gameObject);
        popup.gridZombie = Add<UIGrid>("Grid", popup.scrollviewZombie.gameObject);
        popup.towerCollectionObjectSample = Sample<TowerCollectionObject>(go);
        popup.zombieCollectionObjectSample = Sample<ZombieCollectionObject>(go);
        popup.tabTowerSprite = Add<UISprite>("Tab", go);
        popup.tabZombieSprite = Add<UISprite>("Tab", go);
        popup.tabTowerLabel = Add<UILabel>("Label", go);
        popup.tabZombieLabel = Add<UILabel>("Label", go);
        // Sets entries 0 and 2 new and entry 1 not new, which AssertTab expects back as the true,
        // false, true new-mark pattern; both lists need at least three entries.
        for (int i = 0; i < 3; i++) data.GetAllTowerDataList()[i].isNew = data.GetAllZombieDataCollectionList()[i].isNew = i != 1;
        (popups = Add<PopupManager>("Popups")).openPopups.Add(go);
        go.SetActive(true);
        // One short step lets the popup's start-up run and fill the tower tab.
        Host.Step(0.01f);
    }

    static GameObject Sample<T>(GameObject parent) where T : CollectionObject
    {
        var go = Make("Entry", parent, false);
        T entry = go.AddComponent<T>();
        entry.nameLabel = Add<UILabel>("Name", go);
        entry.newMark = Make("New", go);
        return go;
    }

    /// <summary>
    /// The list is dynamic so that tower and zombie data can both be read through their name and
    /// isNew members.
    /// </summary>
    void AssertTab(bool tower, Transform g, IEnumerable<dynamic> list)
    {
        var entries = Enumerable.Range(0, g.childCount).Select(i => g.GetChild(i).GetComponent<CollectionObject>());
        Assert.Equal(list.Select(d => (string)d.name), entries.Select(e => e.nameLabel.text));
        Assert.Equal(new[] { true, false, true }, entries.Select(e => e.newMark.activeSelf));
        // Entries sit 200 apart along x, starting at 0.
        Assert.Equal(new[] { 0f, 200f, 400f }, entries.Select(e => e.transform.localPosition.x));
        // Showing a tab clears the new flag on the data of every entry it shows.
        Assert.All(list, d => Assert.False(d.isNew));
        var on = ("2048_ui_icon_collection_tab01", new Color(185 / 255f, 177 / 255f, 164 / 255f), true);
        var off = ("2048_ui_icon_collection_tab02", new Color(136 / 255f, 130 / 255f, 124 / 255f), false);
        var p = popup;
        // The shown tab gets the tab01 sprite, the lighter label color and an active scroll view;
        // the other tab gets tab02, the darker color and an inactive scroll view.
        Assert.Equal(tower ? (on, off) : (off, on), ((p.tabTowerSprite.spriteName, p.tabTowerLabel.color, p.scrollviewTower.gameObject.activeSelf),
            (p.tabZombieSprite.spriteName, p.tabZombieLabel.color, p.scrollviewZombie.gameObject.activeSelf)));
    }

    [Fact]
    public void StartFillsTheTowerTabAndOkCloses()
    {
        int posted = 0;
        center.AddObserver(n => posted++, Message.Update_Collection_Status, null);
        UIPanel t = popup.scrollviewTower.panel, z = popup.scrollviewZombie.panel;
        Assert.Equal((720, 720f, 500f, 720f, 500f), (popup.bgSprite.width, t.width, t.height, z.width, z.height));
        AssertTab(true, popup.gridTower.transform, data.GetAllTowerDataList());
        // Opening the popup already counts as one button click.
        Assert.Equal(1, Played(EGameSceneSound.ButtonClick));

        popup.OnOkButtonClicked();
        // OK adds a second click, removes the popup from the open list and posts one
        // collection-status notification.
        Assert.Equal((2, 0, 1), (Played(EGameSceneSound.ButtonClick), popups.openPopups.Count, posted));
        Host.Step(0.01f);
        // After a step the destroyed component compares equal to null through Unity's overloaded
        // ==.
        Assert.True(popup == null);
    }

    [Fact]
    public void ZombieTabFillsOnce()
    {
        popup.OnZombieButtonClicked();
        AssertTab(false, popup.gridZombie.transform, data.GetAllZombieDataCollectionList());
        popup.OnTowerButtonClicked();
        popup.OnZombieButtonClicked();
        // Three clicks plus the opening click make 4, and both grids still hold 3 entries, so
        // returning to a tab that is already filled adds nothing.
        Assert.Equal((4, 3, 3), (Played(EGameSceneSound.ButtonClick), popup.gridTower.transform.childCount, popup.gridZombie.transform.childCount));
        Assert.Empty(Errors());
    }
}
