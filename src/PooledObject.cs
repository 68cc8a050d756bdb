using UnityEngine;

/// <summary>
/// Marker component with no logic; only stores the source prefab reference.
/// </summary>
public class PooledObject : MonoBehaviour
{
    public GameObject pooledObjectPrefab; // link to what kind of object this is
}
