// Stand-in for Unity's UnityEngine.Collision and ContactPoint: what OnCollisionEnter/Stay/Exit receive.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        readonly ContactPoint[] m_Contacts;

        internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            m_Contacts = contacts;
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }

        public Rigidbody rigidbody => ReferenceEquals(collider, null) ? null : collider.attachedRigidbody;

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null) return body.transform;
                return ReferenceEquals(collider, null) ? null : collider.transform;
            }
        }

        public GameObject gameObject
        {
            get
            {
                Transform t = transform;
                return ReferenceEquals(t, null) ? null : t.gameObject;
            }
        }

        public int contactCount => m_Contacts.Length;

        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();

        public ContactPoint GetContact(int index)
        {
            return m_Contacts[index];
        }
    }
}
