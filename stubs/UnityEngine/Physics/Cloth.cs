// Stand-in for Unity's UnityEngine.Cloth: keeps its colliders and accelerations; no cloth is simulated.
namespace UnityEngine
{
    public class Cloth : Component
    {
        public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];
        public Vector3 externalAcceleration { get; set; }
        public Vector3 randomAcceleration { get; set; }
    }
}
