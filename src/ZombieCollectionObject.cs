/// <summary>
/// One entry of the collection popup's zombie tab.
/// </summary>
public class ZombieCollectionObject : CollectionObject
{
    public void SetZombieData(ZombieCollectionData data)
    {
        Show(data.name, data.isNew);
    }
}
