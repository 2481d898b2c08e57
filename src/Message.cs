/// <summary>
/// The names of the messages posted through NotificationCenter.
/// </summary>
public static class Message
{
    public const string Zombie_Initialized = "Zombie_Initialized";
    public const string InfectedTruck_Crush = "InfectedTruck_Crush";
    public const string Update_Collection_Status = "Update_Collection_Status";
    public const string Bullet_MakeDamage = "Bullet_MakeDamage";
}
