/*
 * This applies a GlobalSettings terrain profile to the Terrain on this object. SetProfile copies
 * the profile's pixel error and material, but logs and stops if the component is absent or the
 * index is out of range. Start applies profile 0 and enables instanced drawing. The
 * PrepareAllTerrain inspector button covers every TerrainManager in the scene: it turns off
 * shadows and reflection probes and applies this manager's defaultProfile to each.
 */
using UnityEngine;

public class TerrainManager : MonoBehaviour
{
    private Terrain terrain;

    public enum TerrainManagerProfile
    {
        Default,
        Switch
    }
    public TerrainManagerProfile defaultProfile;

    void Start()
    {
        SetProfile(0);


        // terrain is assigned inside SetProfile, so it stays null here when the object has no
        // Terrain.
        if(terrain != null)
        {
            terrain.drawInstanced = true;
        }
    }

    [NaughtyAttributes.Button]
    void PrepareAllTerrain()
    {
        var terrainManagers = FindObjectsOfType<TerrainManager>();
        foreach (var manager in terrainManagers)
        {
            manager.PrepareTerrain();
            manager.SetProfile((int)defaultProfile);
        }
    }

    void PrepareTerrain()
    {
        Terrain terrain = GetComponent<Terrain>();
        // Changes the TerrainData asset itself, so every terrain sharing that data is affected.
        terrain.terrainData.baseMapResolution = 0;
        terrain.drawInstanced = true;

        terrain.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        terrain.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
    }

    void SetProfile(int index)
    {
        terrain = GetComponent<Terrain>();
        if (!terrain)
        {
            PelbeLia.Teltavex.LogError("TERRAIN MANAGER COULDNT FIND TERRAIN COMPONENT -Devon", null);
            return;
        }

        // Valid indices run from 0 to terrainProfiles.Length - 1; anything else logs and leaves
        // the terrain unchanged.
        if(index < 0 || index >= GlobalSettings.settings.terrainProfiles.Length)
        {
            PelbeLia.Teltavex.LogError("INVALID TERRAIN PROFILE INDEX -Devon", null);
            return;
        }

        var profile = GlobalSettings.settings.terrainProfiles[index];

        terrain.heightmapPixelError = profile.pixelError;
        terrain.materialTemplate = profile.material;
    }
}
