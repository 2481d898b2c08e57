/*
 * Builds and shows a two-tab collection popup for towers and zombies. Start sizes the background
 * and both scroll panels to the camera's width, then opens the tower tab. The first time a tab is
 * shown, it fills its grid from GameDataManager with one pooled copy of a sample object per data
 * entry. After that, a tab click only switches which scroll view is active and restyles the tab
 * sprites and labels. The OK button closes and destroys the popup, then posts a collection-status
 * update.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectionPopup : MonoBehaviour
{
    public UISprite bgSprite;
    public UIScrollView scrollviewZombie;
    public UIScrollView scrollviewTower;
    public UIGrid gridZombie;
    public UIGrid gridTower;
    public GameObject zombieCollectionObjectSample;
    public GameObject towerCollectionObjectSample;

    /// <summary>
    /// Set once the matching grid has been filled, so every later tab switch skips the rebuild and
    /// rows are never added twice.
    /// </summary>
    bool isInitZombieCollection = false;
    bool isInitTowerCollection = false;

    public UISprite tabTowerSprite;
    public UISprite tabZombieSprite;
    public UILabel tabTowerLabel;
    public UILabel tabZombieLabel;

    void Start()
    {
        int height = (int)SceneSingleton<CameraEffectController>.Instance.height;
        int width = (int)SceneSingleton<CameraEffectController>.Instance.width;

        bgSprite.width = width;
       
        // Each scroll panel spans the screen width, with a fixed height of 500.
        scrollviewZombie.panel.SetRect(0f, 0.0f, width, 500.0f);
        scrollviewTower.panel.SetRect(0f, 0.0f, width, 500.0f);
        
        isInitZombieCollection = false;
        isInitTowerCollection = false;

        // Opens on the tower tab, which also builds the tower grid and plays the click sound once
        // at startup.
        OnTowerButtonClicked();
    }

    void Update()
    {

    }

    void InitZombieCollection()
    {
        if (isInitZombieCollection)
        {
            return;
        }
        
        List<ZombieCollectionData> zombieDataList = Singleton<GameDataManager>.Instance.GetAllZombieDataCollectionList();
        for (int i = 0; i < zombieDataList.Count; i++)
        {
            ZombieCollectionObject zombieCollectionObject = GameObjectPool.Instantiate<ZombieCollectionObject>(zombieCollectionObjectSample);
            // An entry whose pooled instance comes back null is skipped, so the grid can hold
            // fewer rows than the data list.
            if (zombieCollectionObject != null)
            {
                zombieCollectionObject.transform.parent = gridZombie.transform;
                // Setting transform.parent keeps the world transform, so local scale, position and
                // rotation are reset here before Reposition lays the rows out.
                zombieCollectionObject.transform.localScale = Vector3.one;
                zombieCollectionObject.transform.localPosition = Vector3.zero;
                zombieCollectionObject.transform.localRotation = Quaternion.identity;

                zombieCollectionObject.SetZombieData(zombieDataList[i]);
            }
        }
        gridZombie.Reposition();

        isInitZombieCollection = true;

        // The new-zombie marks are cleared only on the first open of this tab, after the rows have
        // been given their data.
        SceneSingleton<ZombieManager>.Instance.ClearNewCollectionZombie();
    }

    void InitTowerCollection()
    {
        if (isInitTowerCollection)
        {
            return;
        }

        List<TowerData> towerDataList = Singleton<GameDataManager>.Instance.GetAllTowerDataList();
        for(int i = 0; i < towerDataList.Count; i++)
        {
            TowerCollectionObject towerCollectionObject = GameObjectPool.Instantiate<TowerCollectionObject>(towerCollectionObjectSample);
            if (towerCollectionObject != null)
            {
                towerCollectionObject.SetTowerData(towerDataList[i]);
                towerCollectionObject.transform.parent = gridTower.transform;
                towerCollectionObject.transform.localScale = Vector3.one;
                towerCollectionObject.transform.localPosition = Vector3.zero;
                towerCollectionObject.transform.localRotation = Quaternion.identity;
            }
        }
        gridTower.Reposition();

        isInitTowerCollection = true;

        // As on the zombie tab, the new-tower marks are cleared once, on the first build of this
        // grid.
        SceneSingleton<BlockManager>.Instance.ClearNewCollectionTower();
    }
    //-----------------------------------------------------------
    public void OnOkButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
        // Unity destroys the object at the end of the frame, so the notification below is still
        // posted.
        GameObject.DestroyObject(gameObject);

        //更新收藏状态
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Update_Collection_Status);
    }

    public void OnZombieButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        InitZombieCollection();
        // Only one scroll view is active at a time. The active tab gets the tab01 sprite and the
        // lighter label color (185, 177, 164); the other tab gets tab02 and the darker color (136,
        // 130, 124).
        scrollviewZombie.gameObject.SetActive(true);
        scrollviewTower.gameObject.SetActive(false);
        tabTowerSprite.spriteName = "2048_ui_icon_collection_tab02";
        tabZombieSprite.spriteName = "2048_ui_icon_collection_tab01";
        tabTowerLabel.color = new Color(136 / 255.0f, 130 / 255.0f, 124 / 255.0f);
        tabZombieLabel.color = new Color(185 / 255.0f, 177 / 255.0f, 164 / 255.0f);
    }

    public void OnTowerButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        InitTowerCollection();
        scrollviewZombie.gameObject.SetActive(false);
        scrollviewTower.gameObject.SetActive(true);
        tabTowerSprite.spriteName = "2048_ui_icon_collection_tab01";
        tabZombieSprite.spriteName = "2048_ui_icon_collection_tab02";
        tabTowerLabel.color = new Color(185 / 255.0f, 177 / 255.0f, 164 / 255.0f);
        tabZombieLabel.color = new Color(136 / 255.0f, 130 / 255.0f, 124 / 255.0f);
    }
}
