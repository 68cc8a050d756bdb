/*
 * Stores display data for each SHELLMODTYPE (name, icon and colour) in an editable list, reached
 * globally through GlobalSettings. Lookups scan the list in order, so the first entry for a type
 * wins and a missing type yields the placeholder name "[SHELLMODTYPE]".
 */
using UnityEngine;
using NaughtyAttributes;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Game Data/Shell Mod Data")]
public class ShellModData : ScriptableObject
{
    public static ShellModData data
    {
        get
        {
            return GlobalSettings.settings.shellModData;
        }
    }

    [System.Serializable]
    public class ShellModDataEntry
    {
        public SHELLMODTYPE type;
        public string displayName;
        public Sprite icon;
        public Color color;
    }

    public string GetDisplayName(SHELLMODTYPE type)
    {
        ShellModDataEntry entry = GetDataEntry(type);

        if (entry != null)
        {
            return entry.displayName;
        }
        else
        {
            return "[SHELLMODTYPE]";
        }
    }

    public List<ShellModDataEntry> entries = new List<ShellModDataEntry>();

    /// <summary>
    /// Linear search; returns null when no entry has the type.
    /// </summary>
    private ShellModDataEntry GetDataEntry(SHELLMODTYPE type)
    {
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].type == type)
            {
                return entries[i];
            }
        }

        return null;
    }
}
