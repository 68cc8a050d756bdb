/*
 * Stores a save-state UUID, its linked SaveStateObjectManager and duplicate and dirty flags; the
 * two static counters are shared by every instance.
 */
using UnityEngine;

using NaughtyAttributes;

public class SaveStateID : MonoBehaviour
{

    [ReadOnly]
    [SerializeField]
    SaveStateObjectManager linkedManager;

    [ReadOnly]
    [SerializeField]
    public string UUID;

    [ReadOnly]
    public bool isDuplicate;

    [HideInInspector]
    public bool willDirty;

    public static int totalNewUUIDs = 0;
    public static int totalUUIDsRegistered = 0;
}
