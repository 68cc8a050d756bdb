/*
 * Finds which terrain texture layer is strongest under this object, using the player's ground
 * detector to tell which terrain is underfoot. The terrain's alphamaps are read once and cached
 * until the ground terrain changes. Positions are converted to splatmap cells before the layer
 * weights are compared.
 */
using UnityEngine;

public class TerrainDetector : MonoBehaviour
{
    [SerializeField]
    LayerMask layerMask;

    UnityEngine.Terrain activeTerrain;

    int alphamapWidth;
    int alphamapHeight;
    float[,,] splatmapData;

    private Terrain GetTerrainUnderPlayer()
    {
        // Only ground on layer 27 that carries a terrain counts. Anything else returns null and
        // leaves the cache as it was.
        if (Player.singlePlayer.groundDetector.hasGroundObject && Player.singlePlayer.groundDetector.groundLayer == 27)
        {
            Terrain terrain = Player.singlePlayer.groundDetector.terrainInGroundObject;
            if (terrain == null)
            {
                return null;
            }

            //Cache variables only when terrain is different
            if (terrain != activeTerrain)
            {
                activeTerrain = terrain;
                TerrainData tData = activeTerrain.terrainData;
                alphamapHeight = tData.alphamapHeight;
                alphamapWidth = tData.alphamapWidth;
                // GetAlphamaps returns the weights for the whole map, indexed as [y, x, layer].
                splatmapData = tData.GetAlphamaps(0, 0, alphamapWidth, alphamapHeight);
            }
            return terrain;
        }
        return null;
    }

    private Vector3 WorldPosToSplatCoord(Vector3 worldPos)
    {
        Vector3 splatCoord = new Vector3();
        Terrain terrain = GetTerrainUnderPlayer();
        if (terrain)
        {
            Vector3 terrainPos = terrain.transform.position;
            // The offset from the terrain corner, taken as a fraction of terrain size, is scaled
            // to alphamap cells. A terrain at x 0 that is 1000 wide, with alphamap width 512, maps
            // worldPos.x 250 to 128.
            splatCoord.x = (worldPos.x - terrainPos.x) / terrain.terrainData.size.x * terrain.terrainData.alphamapWidth;
            splatCoord.z = (worldPos.z - terrainPos.z) / terrain.terrainData.size.z * terrain.terrainData.alphamapHeight;

            return splatCoord;
        }

        // With no terrain the result is zero, so GetActiveTerrainSplatIndex checks the terrain
        // again before using it.
        return Vector3.zero;
    }

    public int GetActiveTerrainSplatIndex()
    {
        Vector3 coord = WorldPosToSplatCoord(transform.position);
        int index = -1;
        float max = 0;
        if (splatmapData != null && GetTerrainUnderPlayer() != null)
        {
            // The total number of weights divided by cells per layer gives the layer count. A 512
            // by 512 map with 4 layers holds 1048576 values, which gives 4.
            int numLayers = splatmapData.Length / (alphamapWidth * alphamapHeight);
            for (int i = 0; i < numLayers; i++)
            {
                int y = (int)coord.z;
                int x = (int)coord.x;
                // Coordinates outside the splatmap bounds are rejected here.
                if (y >= 0 && x >= 0 && y < splatmapData.GetLength(0) && x < splatmapData.GetLength(1) && i < splatmapData.GetLength(2) && max < splatmapData[y, x, i])
                {
                    // Strict greater-than keeps the first of tied layers. A cell whose weights are
                    // all zero leaves the index at -1.
                    index = i;
                    max = splatmapData[y, x, i];
                }
            }

            return index;
        }
        return -1;
    }

}
