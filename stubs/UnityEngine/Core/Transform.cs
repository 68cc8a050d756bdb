// Stand-in for Unity's UnityEngine.Transform: the hierarchy and local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// lossyScale multiplies the local scales up the parent chain axis by axis and ignores the
    /// rotations between levels, unlike Unity, where a child rotated under a non-uniformly scaled
    /// parent sees that scale on its own turned axes; SetParent with worldPositionStays rebuilds
    /// localScale from that same per-axis product.
    /// </summary>
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPositionValue = Vector3.zero;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;

        // ---- hierarchy ----

        public Transform parent
        {
            get => parentRef;
            set => SetParent(value, true);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == parentRef) return;
            for (Transform t = parent; t != null; t = t.parentRef)
                if (t == this) return;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            Lifecycle.Reparent(this, parent);
            if (worldPositionStays)
            {
                localScaleValue = parentRef == null ? worldScale : Divide(worldScale, parentRef.lossyScale);
                rotation = worldRot;
                position = worldPos;
            }
        }

        internal void AttachTo(Transform p, int index)
        {
            if (parentRef != null) Lifecycle.RemoveRef(parentRef.children, this);
            parentRef = p;
            if (p != null)
            {
                if (index < 0 || index > p.children.Count) p.children.Add(this);
                else p.children.Insert(index, this);
            }
        }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in current.children)
                    if (c.gameObjectRef.name == part) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            if (parentRef != null) return parentRef.children.IndexOf(this);
            SceneManagement.SceneData s = gameObjectRef.sceneData;
            return s == null ? 0 : s.roots.IndexOf(gameObjectRef);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentRef != null)
            {
                List<Transform> list = parentRef.children;
                Lifecycle.RemoveRef(list, this);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            }
            else if (gameObjectRef.sceneData != null)
            {
                List<GameObject> list = gameObjectRef.sceneData.roots;
                Lifecycle.RemoveRef(list, gameObjectRef);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), gameObjectRef);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        /// <summary>
        /// Enumerates a copy of the children taken when the loop starts, so reparenting inside a
        /// foreach neither skips nor repeats a child, unlike Unity, whose enumerator reads the live
        /// child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

        // ---- local values ----

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotationValue = Quaternion.Euler(value);
        }

        // ---- world values ----

        public Vector3 position
        {
            get => parentRef == null ? localPositionValue : parentRef.TransformPoint(localPositionValue);
            set => localPositionValue = parentRef == null ? value : parentRef.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentRef == null ? localRotationValue : parentRef.rotation * localRotationValue;
            set => localRotationValue = Quaternion.Normalize(parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScaleValue;
                for (Transform t = parentRef; t != null; t = t.parentRef) s = Vector3.Scale(s, t.localScaleValue);
                return s;
            }
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(localPositionValue, localRotationValue, localScaleValue);
                return parentRef == null ? m : parentRef.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.rotation = rotation;
            this.position = position;
        }

        // ---- conversions ----

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, p);
            return parentRef == null ? r : parentRef.TransformPoint(r);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = parentRef == null ? p : parentRef.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(localRotationValue) * (local - localPositionValue), localScaleValue);
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public Vector3 TransformVector(Vector3 v)
        {
            Vector3 r = localRotationValue * Vector3.Scale(localScaleValue, v);
            return parentRef == null ? r : parentRef.TransformVector(r);
        }

        public Vector3 InverseTransformVector(Vector3 v)
        {
            Vector3 local = parentRef == null ? v : parentRef.InverseTransformVector(v);
            return Divide(Quaternion.Inverse(localRotationValue) * local, localScaleValue);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
            => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        // ---- movement ----

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotationValue * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self) rotation = rotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }
}
