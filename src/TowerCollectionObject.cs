using UnityEngine;

/// <summary>
/// One entry of the collection popup's tower tab.
/// </summary>
public class TowerCollectionObject : MonoBehaviour
{
    public UILabel nameLabel;
    public GameObject newMark;

    public void SetTowerData(TowerData data)
    {
        nameLabel.text = data.name;
        newMark.SetActive(data.isNew);
    }
}
