using UnityEngine;


/// <summary>
/// Pairs a loaded SaveData with a flag telling whether the file read succeeded.
/// </summary>
public class LoadSavedDataResult
{
    public SaveData data; // The saved data that was successfully pulled from file
    public bool success; // Whether the load was pulled from file successfully

    public LoadSavedDataResult(SaveData data, bool success)
    {
        this.data = data;
        this.success = success;
    }
}
