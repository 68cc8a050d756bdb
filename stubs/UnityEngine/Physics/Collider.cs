// Stand-in for Unity's colliders (UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider): each is its world bounds.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every collider registers itself in PhysicsWorld.allColliders and reduces its shape to a
    /// world-space axis-aligned box. Boxes and meshes get their box by summing the absolute
    /// transformed half-axes, spheres by radius times the largest lossy scale, and capsules from
    /// their segment end points plus the radius. A bare Collider collapses to its position. Unlike
    /// Unity, bounds and ClosestPoint both come from that box, so ClosestPoint on a sphere or
    /// capsule can lie outside the shape. A MeshCollider caches its local box per mesh reference,
    /// so edited vertices of the same mesh are not picked up.
    /// </summary>
    public class Collider : Component
    {
        PhysicMaterial m_SharedMaterial;

        public Collider()
        {
            PhysicsWorld.allColliders.Add(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public PhysicMaterial sharedMaterial
        {
            get => m_SharedMaterial;
            set => m_SharedMaterial = value;
        }

        public PhysicMaterial material
        {
            get
            {
                if (ReferenceEquals(m_SharedMaterial, null) || !ReferenceEquals(m_SharedMaterial.owner, this))
                {
                    PhysicMaterial instance = ReferenceEquals(m_SharedMaterial, null) ? new PhysicMaterial() : m_SharedMaterial.CloneFor();
                    instance.owner = this;
                    m_SharedMaterial = instance;
                }
                return m_SharedMaterial;
            }
            set => m_SharedMaterial = value;
        }

        public Bounds bounds
        {
            get
            {
                GetWorldBox(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            GetWorldBox(out Vector3 min, out Vector3 max);
            return Vector3.Max(min, Vector3.Min(max, position));
        }

        internal virtual void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            min = max = transform.position;
        }

        internal static void WorldBoxOfLocalBox(Transform t, Vector3 center, Vector3 half, out Vector3 min, out Vector3 max)
        {
            Vector3 c = t.TransformPoint(center);
            Vector3 ax = t.TransformVector(new Vector3(half.x, 0f, 0f));
            Vector3 ay = t.TransformVector(new Vector3(0f, half.y, 0f));
            Vector3 az = t.TransformVector(new Vector3(0f, 0f, half.z));
            Vector3 e = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            min = c - e;
            max = c + e;
        }

        internal static float MaxAbs(Vector3 v)
        {
            return Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            WorldBoxOfLocalBox(transform, center, size * 0.5f, out min, out max);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = Math.Abs(radius) * MaxAbs(transform.lossyScale);
            Vector3 e = new Vector3(r, r, r);
            min = c - e;
            max = c + e;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float axisScale = Math.Abs(scale[direction == 0 ? 0 : direction == 2 ? 2 : 1]);
            float sideScale = direction == 0 ? Math.Max(Math.Abs(scale.y), Math.Abs(scale.z))
                : direction == 2 ? Math.Max(Math.Abs(scale.x), Math.Abs(scale.y))
                : Math.Max(Math.Abs(scale.x), Math.Abs(scale.z));
            float r = Math.Abs(radius) * sideScale;
            float halfLine = Math.Max(0f, Math.Abs(height) * 0.5f * axisScale - r);
            Vector3 c = t.TransformPoint(center);
            Vector3 worldAxis = t.TransformDirection(axis).normalized * halfLine;
            Vector3 a = c + worldAxis;
            Vector3 b = c - worldAxis;
            Vector3 e = new Vector3(r, r, r);
            min = Vector3.Min(a, b) - e;
            max = Vector3.Max(a, b) + e;
        }
    }

    public class MeshCollider : Collider
    {
        Mesh m_BoxMesh;
        Vector3 m_LocalMin;
        Vector3 m_LocalMax;

        public Mesh sharedMesh { get; set; }

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Mesh mesh = sharedMesh;
            if (ReferenceEquals(mesh, null))
            {
                base.GetWorldBox(out min, out max);
                return;
            }
            if (!ReferenceEquals(mesh, m_BoxMesh))
            {
                Vector3[] vertices = mesh.vertices;
                m_LocalMin = Vector3.zero;
                m_LocalMax = Vector3.zero;
                if (vertices != null && vertices.Length > 0)
                {
                    m_LocalMin = vertices[0];
                    m_LocalMax = vertices[0];
                    for (int i = 1; i < vertices.Length; i++)
                    {
                        m_LocalMin = Vector3.Min(m_LocalMin, vertices[i]);
                        m_LocalMax = Vector3.Max(m_LocalMax, vertices[i]);
                    }
                }
                m_BoxMesh = mesh;
            }
            WorldBoxOfLocalBox(transform, (m_LocalMin + m_LocalMax) * 0.5f, (m_LocalMax - m_LocalMin) * 0.5f, out min, out max);
        }
    }
}
