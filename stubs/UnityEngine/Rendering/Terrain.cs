// Stand-in for Unity's UnityEngine.Terrain and TerrainData: terrain settings and the splat (alpha) maps kept as values; nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public bool drawInstanced { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public float heightmapPixelError { get; set; } = 5f;
        public Material materialTemplate { get; set; }
    }

    public sealed class TerrainData : Object
    {
        float[,,] alphamaps = new float[512, 512, 0];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        public int baseMapResolution { get; set; } = 1024;

        // Changing the resolution clears the maps (as Unity resamples them, none are kept here).
        public int alphamapResolution
        {
            get => alphamaps.GetLength(0);
            set
            {
                int r = Math.Max(16, value);
                alphamaps = new float[r, r, alphamaps.GetLength(2)];
            }
        }

        public int alphamapWidth => alphamaps.GetLength(1);

        public int alphamapHeight => alphamaps.GetLength(0);

        // [y, x, layer] for the rectangle asked.
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            if (x < 0 || y < 0 || width < 0 || height < 0 || x + width > alphamapWidth || y + height > alphamapHeight)
                throw new ArgumentException("Trying to access out-of-bounds terrain alphamap information.");
            int layers = alphamaps.GetLength(2);
            float[,,] result = new float[height, width, layers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < layers; l++)
                        result[j, i, l] = alphamaps[y + j, x + i, l];
            return result;
        }

        // The layer count follows the maps given.
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            int height = map.GetLength(0), width = map.GetLength(1), layers = map.GetLength(2);
            if (x < 0 || y < 0 || x + width > alphamapWidth || y + height > alphamapHeight)
                throw new ArgumentException("Trying to access out-of-bounds terrain alphamap information.");
            if (layers != alphamaps.GetLength(2))
            {
                float[,,] grown = new float[alphamapHeight, alphamapWidth, layers];
                for (int j = 0; j < alphamapHeight; j++)
                    for (int i = 0; i < alphamapWidth; i++)
                        for (int l = 0; l < Math.Min(layers, alphamaps.GetLength(2)); l++)
                            grown[j, i, l] = alphamaps[j, i, l];
                alphamaps = grown;
            }
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < layers; l++)
                        alphamaps[y + j, x + i, l] = map[j, i, l];
        }
    }
}
