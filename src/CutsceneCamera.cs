using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A camera position for cutscenes, looked up by GameObject name from the "camera" dialogue tag.
/// </summary>
public class CutsceneCamera : MonoBehaviour
{
    /// <summary>
    /// Keyed by GameObject name; a later camera with the same name replaces the earlier one.
    /// Entries stay while a camera is disabled and leave only on destroy.
    /// </summary>
    private static Dictionary<string, CutsceneCamera> allCameras = new Dictionary<string, CutsceneCamera>();

    private void OnEnable()
    {
        allCameras[gameObject.name] = this;
    }

    private void OnDestroy()
    {
        if (allCameras.TryGetValue(gameObject.name, out var cam) && cam == this)
        {
            allCameras.Remove(gameObject.name);
        }
    }

    /// <summary>
    /// Returns null for names with no camera.
    /// </summary>
    public static CutsceneCamera GetCamera(string index)
    {
        if (allCameras.TryGetValue(index, out var cam))
        {
            return cam;
        }
        return null;
    }
}
