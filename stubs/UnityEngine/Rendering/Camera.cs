// Stand-in for Unity's UnityEngine.Camera and GeometryUtility: camera settings kept as values, real perspective projection over the screen size; nothing is rendered.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        [ModuleInitializer]
        internal static void Init()
        {
            EngineLoop.onReset += () => cameras.Clear();
        }

        float fov = 60f;
        float orthoSize = 5f;
        float near = 0.3f;
        float far = 1000f;
        int mask = -1;
        CameraClearFlags flags = CameraClearFlags.Skybox;
        RenderTexture target;
        bool occlusionCulling = true;
        float[] cullDistances = new float[32];

        public Camera()
        {
            cameras.Add(this);
        }

        // The first enabled camera tagged MainCamera in a loaded scene.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.isDestroyed);
                foreach (Camera c in cameras)
                    if (c.gameObjectRef != null && c.gameObjectRef.sceneData != null && c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        public float fieldOfView
        {
            get => fov;
            set => fov = value;
        }

        public float orthographicSize
        {
            get => orthoSize;
            set => orthoSize = value;
        }

        public float nearClipPlane
        {
            get => near;
            set => near = value;
        }

        public float farClipPlane
        {
            get => far;
            set => far = value;
        }

        public int cullingMask
        {
            get => mask;
            set => mask = value;
        }

        public CameraClearFlags clearFlags
        {
            get => flags;
            set => flags = value;
        }

        public RenderTexture targetTexture
        {
            get => target;
            set => target = value;
        }

        public bool useOcclusionCulling
        {
            get => occlusionCulling;
            set => occlusionCulling = value;
        }

        public float[] layerCullDistances
        {
            get => (float[])cullDistances.Clone();
            set
            {
                if (value == null || value.Length != 32) throw new ArgumentException("Array needs to contain exactly 32 floats for layerCullDistances.");
                cullDistances = (float[])value.Clone();
            }
        }

        public void Render()
        {
        }

        // The view always follows the transform here, so there is no custom matrix to drop.
        public void ResetWorldToCameraMatrix()
        {
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = WorldToCamera().MultiplyPoint3x4(position);
            Vector4 clip = Projection() * new Vector4(view.x, view.y, view.z, 1f);
            float w = clip.w != 0f ? clip.w : 1e-7f;
            // Screen coordinates span the whole target texture or screen, whereas Unity maps into
            // the camera's pixel rect, which its viewport rect can shrink.
            return new Vector3((clip.x / w * 0.5f + 0.5f) * PixelWidth(), (clip.y / w * 0.5f + 0.5f) * PixelHeight(), -view.z);
        }

        internal int PixelWidth() => target != null ? target.widthValue : Screen.width;

        internal int PixelHeight() => target != null ? target.heightValue : Screen.height;

        internal float Aspect()
        {
            int h = PixelHeight();
            return h > 0 ? (float)PixelWidth() / h : 1f;
        }

        // Camera space looks down -z, as in Unity.
        internal Matrix4x4 WorldToCamera()
        {
            Transform t = transform;
            Matrix4x4 world = t != null ? Matrix4x4.TRS(t.position, t.rotation, Vector3.one) : Matrix4x4.identity;
            return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * world.inverse;
        }

        internal Matrix4x4 Projection()
        {
            float f = 1f / Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);
            Matrix4x4 p = Matrix4x4.zero;
            p[0, 0] = f / Aspect();
            p[1, 1] = f;
            p[2, 2] = (far + near) / (near - far);
            p[2, 3] = 2f * far * near / (near - far);
            p[3, 2] = -1f;
            return p;
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Plane[] planes = new Plane[6];
            CalculateFrustumPlanes(camera, planes);
            return planes;
        }

        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes)
        {
            if (planes == null) throw new ArgumentNullException(nameof(planes));
            if (planes.Length < 6) throw new ArgumentException("Planes array must be of length 6.", nameof(planes));
            Matrix4x4 m = camera.Projection() * camera.WorldToCamera();
            for (int i = 0; i < 6; i++)
            {
                int row = i / 2;
                float sign = i % 2 == 0 ? 1f : -1f;
                Vector3 n = new Vector3(m[3, 0] + sign * m[row, 0], m[3, 1] + sign * m[row, 1], m[3, 2] + sign * m[row, 2]);
                float d = m[3, 3] + sign * m[row, 3];
                float len = n.magnitude;
                if (len > 0f)
                {
                    n /= len;
                    d /= len;
                }
                Plane p = new Plane(n, 0f);
                p.distance = d;
                planes[i] = p;
            }
            Transform t = camera.transform;
            if (t == null) return;
            Vector3 forward = t.rotation * Vector3.forward;
            planes[4] = new Plane(forward, t.position + forward * camera.nearClipPlane);
            planes[5] = new Plane(-forward, t.position + forward * camera.farClipPlane);
        }

        internal static bool TestPlanesSphere(Plane[] planes, Vector3 center, float radius)
        {
            foreach (Plane p in planes)
                if (p.GetDistanceToPoint(center) < -radius) return false;
            return true;
        }
    }
}
