/// <summary>
/// One entry of the collection popup's tower tab.
/// </summary>
public class TowerCollectionObject : CollectionObject
{
    public void SetTowerData(TowerData data)
    {
        Show(data.name, data.isNew);
    }
}
