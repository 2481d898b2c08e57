using UnityEngine;

/// <summary>
/// The scene's one live T, found on first use and again after it is destroyed; null where the scene has none.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : SceneSingleton<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
