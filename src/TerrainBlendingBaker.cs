using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

/// <summary>
/// Scene singleton that keeps the terrain pieces to blend with; each TerrainInstanceLater adds
/// itself while enabled.
/// </summary>
public class TerrainBlendingBaker : MonoBehaviour
{
    public static TerrainBlendingBaker instance;

    [ReadOnly] public List<TerrainInstanceLater> terrainPieces = new List<TerrainInstanceLater>();

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
