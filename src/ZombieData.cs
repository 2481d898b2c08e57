/// <summary>
/// One zombie's settings: hit points, route speed, LifeTime (a truck's wait between its two hits, an
/// exploder's charge), Value (wall damage, or an exploder's blast diameter) and Option ("truck", "easeout").
/// </summary>
public class ZombieData
{
    public int Hp;
    public float Speed;
    public float LifeTime;
    public int Value;
    public string Option;
}

/// <summary>
/// One wave: ZombieWay names the MoveWay route, or group of routes, its zombies take.
/// </summary>
public class ZombieWaveData
{
    public string ZombieWay;
}

public enum eTruck
{
    iceCreamTruck,
    DumpTruck,
}
