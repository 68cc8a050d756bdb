// Stand-in for Unity's UnityEngine.Mesh and MeshFilter: vertex data kept as values (bounds follow the vertices).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector3[] normalArray = new Vector3[0];
        int[] triangleArray = new int[0];
        internal List<string> blendShapeNames = new List<string>();
        internal MeshFilter instanceOwner;

        public Vector3[] vertices
        {
            get => (Vector3[])vertexArray.Clone();
            set => vertexArray = value != null ? (Vector3[])value.Clone() : new Vector3[0];
        }

        public Vector3[] normals
        {
            get => (Vector3[])normalArray.Clone();
            set => normalArray = value != null ? (Vector3[])value.Clone() : new Vector3[0];
        }

        public int[] triangles
        {
            get => (int[])triangleArray.Clone();
            set => triangleArray = value != null ? (int[])value.Clone() : new int[0];
        }

        /// <summary>
        /// Fixed at true, whereas in Unity a mesh imported without Read/Write enabled reports
        /// false.
        /// </summary>
        public bool isReadable => true;

        public int blendShapeCount => blendShapeNames.Count;

        internal Bounds LocalBounds()
        {
            if (vertexArray.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Bounds b = new Bounds(vertexArray[0], Vector3.zero);
            for (int i = 1; i < vertexArray.Length; i++) b.Encapsulate(vertexArray[i]);
            return b;
        }

        internal void CopyFrom(Mesh source)
        {
            vertexArray = (Vector3[])source.vertexArray.Clone();
            normalArray = (Vector3[])source.normalArray.Clone();
            triangleArray = (int[])source.triangleArray.Clone();
            blendShapeNames = new List<string>(source.blendShapeNames);
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh meshValue;

        public Mesh sharedMesh
        {
            get => meshValue;
            set => meshValue = value;
        }

        // The filter's own copy of its shared mesh, made on first use.
        public Mesh mesh
        {
            get
            {
                if (meshValue == null) meshValue = new Mesh { instanceOwner = this };
                else if (!ReferenceEquals(meshValue.instanceOwner, this))
                {
                    Mesh copy = new Mesh { name = meshValue.name + " Instance", instanceOwner = this };
                    copy.CopyFrom(meshValue);
                    meshValue = copy;
                }
                return meshValue;
            }
            set => meshValue = value;
        }
    }
}
