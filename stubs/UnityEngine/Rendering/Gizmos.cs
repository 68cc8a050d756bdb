// Stand-in for Unity's UnityEngine.Gizmos, Graphics and StaticBatchingUtility: editor drawing, blits and batching have nothing to draw here (the gizmo colour is kept).
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Gizmos
    {
        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onReset += () => color = Color.white;
        }

        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// dest keeps its contents, whereas Unity draws source into it through the material's
        /// shader.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }
}
