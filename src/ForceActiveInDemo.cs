/*
 * Re-enables its own object in demo mode, both at Awake and on every frame.
 */
using UnityEngine;

public class ForceActiveInDemo : MonoBehaviour
{
    void Awake()
    {
        if (DebugSettings.settings.debugBuildSettings.demoModeActive)
        {
            gameObject.SetActive(true);
        }
    }

    void Update()
    {
        if (DebugSettings.settings.debugBuildSettings.demoModeActive)
        {
            gameObject.SetActive(true);
        }
    }
}
