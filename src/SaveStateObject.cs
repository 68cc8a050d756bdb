/*
 * Stores one integer state in the save file under "obj_state_" plus the UUID. ExecuteAlways makes
 * OnEnable run in the editor too, but loading happens only in play mode and only on the first
 * enable.
 */
using PelbeLia;
using NaughtyAttributes;
using UnityEngine;

[ExecuteAlways]
public class SaveStateObject : SaveStateID
{
    public bool debugPrint = false;

    [ReadOnly] public int state;
    bool loaded;

    public bool loadOnAwake = true;

    protected virtual void OnEnable()
    {
        if (Application.isPlaying && !loaded)
        {
            // loaded is set even when loadOnAwake is false, so later enables never load either.
            loaded = true;
            if (loadOnAwake)
                LoadFromFile();
        }
    }

    public virtual void SaveToFile(int newState)
    {
        state = newState;
        CrabFile.current.SetInt(GetSaveIndex(), state);
    }
    /// <summary>
    /// Writes the current state as it is, without changing it.
    /// </summary>
    public virtual void SaveToFile()
    {
        CrabFile.current.SetInt(GetSaveIndex(), state);
    }

    public virtual void LoadFromFile()
    {
        state = CrabFile.current.GetInt(GetSaveIndex(), debugPrint);

        if (debugPrint)
            Teltavex.LogError(GetSaveIndex() + " state set to " + state);
    }

    protected string GetSaveIndex()
    {
        return "obj_state_" + UUID;
    }
}
