using UnityEngine;

/// <summary>
/// One entry of the collection popup's zombie tab.
/// </summary>
public class ZombieCollectionObject : MonoBehaviour
{
    public UILabel nameLabel;
    public GameObject newMark;

    public void SetZombieData(ZombieCollectionData data)
    {
        nameLabel.text = data.name;
        newMark.SetActive(data.isNew);
    }
}
