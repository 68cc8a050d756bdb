// Stand-in for Unity's renderers (UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, LineRenderer, TrailRenderer, ParticleSystemRenderer): materials, property blocks, settings and world bounds kept as values; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool enabledValue = true;
        Material[] materialSlots = new Material[0];
        Dictionary<int, ShaderProperties> propertyBlocks = new Dictionary<int, ShaderProperties>();
        ShadowCastingMode shadowMode = ShadowCastingMode.On;
        LightProbeUsage probeUsage = LightProbeUsage.BlendProbes;
        MotionVectorGenerationMode motionVectors = MotionVectorGenerationMode.Object;

        public bool enabled
        {
            get => enabledValue;
            set => enabledValue = value;
        }

        public ShadowCastingMode shadowCastingMode
        {
            get => shadowMode;
            set => shadowMode = value;
        }

        public LightProbeUsage lightProbeUsage
        {
            get => probeUsage;
            set => probeUsage = value;
        }

        public MotionVectorGenerationMode motionVectorGenerationMode
        {
            get => motionVectors;
            set => motionVectors = value;
        }

        public Material sharedMaterial
        {
            get => materialSlots.Length > 0 ? materialSlots[0] : null;
            set
            {
                if (materialSlots.Length == 0) materialSlots = new Material[1];
                materialSlots[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])materialSlots.Clone();
            set => materialSlots = value != null ? (Material[])value.Clone() : new Material[0];
        }

        // The renderer's own copy of its first material, made on first use.
        public Material material
        {
            get
            {
                if (materialSlots.Length == 0) return null;
                return OwnMaterial(0);
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < materialSlots.Length; i++) OwnMaterial(i);
                return (Material[])materialSlots.Clone();
            }
            set => sharedMaterials = value;
        }

        Material OwnMaterial(int index)
        {
            Material m = materialSlots[index];
            if (m == null) return null;
            if (!ReferenceEquals(m.instanceOwner, this))
            {
                m = m.InstanceFor(this);
                materialSlots[index] = m;
            }
            return m;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => SetBlock(-1, properties);

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) => SetBlock(materialIndex, properties);

        void SetBlock(int index, MaterialPropertyBlock properties)
        {
            if (properties == null) propertyBlocks.Remove(index);
            else propertyBlocks[index] = properties.properties.Copy();
        }

        // World-space bounds: the local bounds of what is drawn, through the transform.
        public Bounds bounds
        {
            get
            {
                if (TryWorldBounds(out Bounds direct)) return direct;
                Transform t = transform;
                if (!TryLocalBounds(out Bounds local)) return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
                if (t == null) return local;
                Vector3 min = local.min, max = local.max;
                Bounds world = new Bounds(t.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
                return world;
            }
        }

        internal virtual bool TryLocalBounds(out Bounds local)
        {
            local = default;
            return false;
        }

        internal virtual bool TryWorldBounds(out Bounds world)
        {
            world = default;
            return false;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override bool TryLocalBounds(out Bounds local)
        {
            MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            local = mesh != null ? mesh.LocalBounds() : default;
            return mesh != null;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Mesh meshValue;
        Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh
        {
            get => meshValue;
            set => meshValue = value;
        }

        public void SetBlendShapeWeight(int index, float value) => blendShapeWeights[index] = value;

        public float GetBlendShapeWeight(int index) => blendShapeWeights.TryGetValue(index, out float w) ? w : 0f;

        // No skinning here: the baked mesh is the shared mesh as it is.
        public void BakeMesh(Mesh mesh, bool useScale)
        {
            // The blend shape weights set above are not applied and useScale is ignored. Unity
            // bakes the current pose, blend shapes included.
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            if (meshValue != null) mesh.CopyFrom(meshValue);
        }

        internal override bool TryLocalBounds(out Bounds local)
        {
            local = meshValue != null ? meshValue.LocalBounds() : default;
            return meshValue != null;
        }
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        bool worldSpace = true;
        Color startColorValue = Color.white;
        Color endColorValue = Color.white;

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, Math.Max(0, value));
        }

        public bool useWorldSpace
        {
            get => worldSpace;
            set => worldSpace = value;
        }

        public Color startColor
        {
            get => startColorValue;
            set => startColorValue = value;
        }

        public Color endColor
        {
            get => endColorValue;
            set => endColorValue = value;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length) throw new ArgumentOutOfRangeException(nameof(index));
            points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= points.Length) throw new ArgumentOutOfRangeException(nameof(index));
            return points[index];
        }

        // Sets as many points as positionCount holds; the count itself is left alone.
        public void SetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Length);
            Array.Copy(positions, points, n);
        }

        internal override bool TryLocalBounds(out Bounds local) => PointBounds(!worldSpace, out local);

        internal override bool TryWorldBounds(out Bounds world) => PointBounds(worldSpace, out world);

        bool PointBounds(bool wanted, out Bounds b)
        {
            b = default;
            if (!wanted || points.Length == 0) return false;
            b = new Bounds(points[0], Vector3.zero);
            foreach (Vector3 p in points) b.Encapsulate(p);
            return true;
        }
    }

    public class TrailRenderer : Renderer
    {
        bool emittingValue = true;

        public bool emitting
        {
            get => emittingValue;
            set => emittingValue = value;
        }
    }
}
