using UnityEngine;

/// <summary>
/// The Loading scene's manager; nextSceneName is the scene it goes on to.
/// </summary>
public class LoadingSceneManager : MonoBehaviour
{
    public static string nextSceneName;
}
