using UnityEngine;

/// <summary>
/// One entry of the collection popup: its name and, while it is new, its new mark.
/// </summary>
public class CollectionObject : MonoBehaviour
{
    public UILabel nameLabel;
    public GameObject newMark;

    protected void Show(string entryName, bool isNew)
    {
        nameLabel.text = entryName;
        newMark.SetActive(isNew);
    }
}
