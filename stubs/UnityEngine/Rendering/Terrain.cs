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
    }
}
