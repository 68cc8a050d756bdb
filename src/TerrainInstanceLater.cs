/*
 * Registers this component in the TerrainBlendingBaker instance's terrainPieces while enabled and
 * removes it on disable. If terrain is unset, it is filled from this object.
 */
using UnityEngine;

public class TerrainInstanceLater : MonoBehaviour
{
    public Terrain terrain;

    void OnEnable()
    {
        if (TerrainBlendingBaker.instance)
        {
            if(terrain == null)
            {
                terrain = GetComponent<Terrain>();
            }
            TerrainBlendingBaker.instance.terrainPieces.Add(this);
        }
    }

    void OnDisable()
    {
        if (TerrainBlendingBaker.instance)
        {
            TerrainBlendingBaker.instance.terrainPieces.Remove(this);
        }
    }

    [ContextMenu("setup")]
    void Setup()
    {
        // Context-menu action that reassigns terrain from this object even when one is already
        // set.
        terrain = GetComponent<Terrain>();
    }
}
