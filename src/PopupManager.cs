using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The popups open in the scene.
/// </summary>
public class PopupManager : SceneSingleton<PopupManager>
{
    public List<GameObject> openPopups = new List<GameObject>();

    public void ClosedPopup(GameObject popup)
    {
        openPopups.Remove(popup);
    }
}
