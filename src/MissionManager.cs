using System.Collections.Generic;

/// <summary>
/// Counts mission progress by kind and target, e.g. "kill_zombie" of "Exploder_Zombie".
/// </summary>
public class MissionManager
{
    public readonly Dictionary<string, int> progress = new Dictionary<string, int>();

    public void Check(string kind, string target, string value)
    {
        string key = kind + "/" + target;
        int count;
        progress.TryGetValue(key, out count);
        progress[key] = count + 1;
    }
}
