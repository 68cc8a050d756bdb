// Stand-in for Unity's UnityEngine.RaycastHit: what a ray or sphere cast found.
namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public Collider collider => m_Collider;

        public Rigidbody rigidbody => ReferenceEquals(m_Collider, null) ? null : m_Collider.attachedRigidbody;
    }
}
