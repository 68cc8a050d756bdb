// Stand-in for Post Processing v2's PostProcessVolume: a profile applied with a weight, globally or inside its colliders.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public bool isGlobal;
        public float weight = 1f;
        public float priority;

        /// The weight this volume has at a point: its weight when global or when the point is inside one of its colliders.
        internal float WeightAt(Vector3 point)
        {
            float w = Mathf.Clamp01(weight);
            if (isGlobal) return w;
            foreach (Collider collider in GetComponents<Collider>())
            {
                if (collider == null || !collider.enabled) continue;
                if ((collider.ClosestPoint(point) - point).sqrMagnitude < 1e-6f) return w;
            }
            return 0f;
        }
    }
}
