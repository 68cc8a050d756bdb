// Stand-in for Unity's UnityEngine.CullingGroup and CullingGroupEvent: bounding spheres tested against the target camera's frustum (and the distance bands) after LateUpdate; state changes raise onStateChanged.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Only isVisible is public here, whereas Unity's event also gives the index, the previous
    /// visibility and the distance bands.
    /// </summary>
    public struct CullingGroupEvent
    {
        internal int indexValue;
        internal bool visible;

        public bool isVisible => visible;
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        static readonly List<CullingGroup> groups = new List<CullingGroup>();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onLateUpdate += UpdateAll;
            EngineLoop.onReset += () => groups.Clear();
        }

        BoundingSphere[] spheres = new BoundingSphere[0];
        int sphereCount;
        float[] bands = new float[0];
        Transform referenceTransform;
        Vector3 referencePoint;
        bool[] visibleState = new bool[0];
        int[] bandState = new int[0];
        bool disposed;

        public CullingGroup()
        {
            groups.Add(this);
        }

        public bool enabled { get; set; } = true;

        public Camera targetCamera { get; set; }

        public StateChanged onStateChanged { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            spheres = array ?? new BoundingSphere[0];
            sphereCount = spheres.Length;
            Resize();
        }

        public void SetBoundingSphereCount(int count)
        {
            sphereCount = Math.Max(0, Math.Min(count, spheres.Length));
            Resize();
        }

        public void SetBoundingDistances(float[] distances)
        {
            bands = distances != null ? (float[])distances.Clone() : new float[0];
        }

        public void SetDistanceReferencePoint(Transform transform)
        {
            referenceTransform = transform;
        }

        public bool IsVisible(int index)
        {
            if (index < 0 || index >= sphereCount) throw new IndexOutOfRangeException("Index was outside the bounds of the bounding spheres.");
            Plane[] frustum = Frustum();
            // Recomputed on the spot and stored, unlike Unity, which returns the state from its
            // last culling pass; a change found here is then not reported by the next LateUpdate
            // event.
            visibleState[index] = Evaluate(index, frustum, out int band);
            bandState[index] = band;
            return visibleState[index];
        }

        public void Dispose()
        {
            disposed = true;
            groups.Remove(this);
            onStateChanged = null;
        }

        void Resize()
        {
            Array.Resize(ref visibleState, sphereCount);
            Array.Resize(ref bandState, sphereCount);
        }

        Plane[] Frustum()
        {
            Camera cam = targetCamera;
            return cam != null ? GeometryUtility.CalculateFrustumPlanes(cam) : null;
        }

        // In the frustum (always, with no camera) and nearer than the last distance band, when bands are set.
        bool Evaluate(int index, Plane[] frustum, out int band)
        {
            BoundingSphere s = spheres[index];
            band = 0;
            if (bands.Length > 0)
            {
                Vector3 from = referenceTransform != null ? referenceTransform.position : referencePoint;
                float distance = Mathf.Max(0f, Vector3.Distance(from, s.position) - s.radius);
                while (band < bands.Length && distance >= bands[band]) band++;
                if (band == bands.Length) return false;
            }
            return frustum == null || GeometryUtility.TestPlanesSphere(frustum, s.position, s.radius);
        }

        static void UpdateAll()
        {
            foreach (CullingGroup g in groups.ToArray())
                if (!g.disposed && g.enabled) g.Update();
        }

        void Update()
        {
            Plane[] frustum = Frustum();
            for (int i = 0; i < sphereCount && !disposed; i++)
            {
                bool visible = Evaluate(i, frustum, out int band);
                if (visible == visibleState[i] && band == bandState[i]) continue;
                visibleState[i] = visible;
                bandState[i] = band;
                StateChanged handler = onStateChanged;
                if (handler == null) continue;
                try { handler(new CullingGroupEvent { indexValue = i, visible = visible }); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
