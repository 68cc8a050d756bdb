/*
 * Keeps a static registry of enabled spots keyed by GameObject name, so other code can find a spot
 * by name. Each spot can also show or hide its first child as its content.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutsceneSpot : MonoBehaviour
{
    public bool disableContentOnStart;

    private void Awake()
    {
        if (disableContentOnStart)
        {
            var child = transform.GetChild(0);
            if (child)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void OnEnable()
    {
        if (!allSpots.ContainsKey(gameObject.name))
        {
            allSpots.Add(gameObject.name, this);
        }
        else
        {
            // A spot enabled later with the same name replaces the earlier one in the registry.
            allSpots[gameObject.name] = this;
        }
    }

    protected virtual void OnDestroy()
    {
        // Removal is by name alone, so a same-named spot registered later is dropped as well.
        if (allSpots.ContainsKey(gameObject.name))
        {
            allSpots.Remove(gameObject.name);
        }
    }

    /// <summary>
    /// Static, so entries outlive scene loads until their spot is destroyed.
    /// </summary>
    private static Dictionary<string, CutsceneSpot> allSpots = new Dictionary<string, CutsceneSpot>();

    /// <summary>
    /// Returns null when no spot is registered under that name.
    /// </summary>
    public static CutsceneSpot GetSpot(string index)
    {
        if (allSpots.TryGetValue(index, out var spot))
        {
            return spot;
        }
        return null;
    }

    public void EnableContent(bool enabled)
    {
        var child = transform.GetChild(0);
        if (child)
        {
            child.gameObject.SetActive(enabled);
        }
    }

}
