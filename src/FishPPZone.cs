/*
 * Keeps a static registry of zones and toggles them all together, active only when the saved
 * current level is TheUnfathom.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishPPZone : MonoBehaviour
{
    public static List<FishPPZone> instances = new List<FishPPZone>();

    private void Awake()
    {
        if (!instances.Contains(this))
        {
            instances.Add(this);
        }
    }

    private void OnDestroy()
    {
        if (instances.Contains(this))
        {
            instances.Remove(this);
        }
    }

    public static void SetPPZone() {
        bool active = CrabFile.current.locationData.currentLevel == Level.TheUnfathom;
        // Looping over the count taken at the start is fine here, since activating a zone does not
        // change the list.
        int length = instances.Count;
        for (int i = 0; i < length; i++)
        {
            instances[i].gameObject.SetActive(active);
        }
    }
}
