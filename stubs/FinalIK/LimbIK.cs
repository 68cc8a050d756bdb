// Stand-in for Final IK's LimbIK, IKSolver and IKSolverTrigonometric: a three-bone limb turned so its end reaches the target.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    [Serializable]
    public abstract class IKSolver
    {
        [Serializable]
        public class Point
        {
            public Transform transform;

            internal Quaternion defaultLocalRotation;
            internal bool hasDefault;

            internal void StoreDefault()
            {
                if (transform == null) return;
                defaultLocalRotation = transform.localRotation;
                hasDefault = true;
            }

            internal void Restore()
            {
                if (transform != null && hasDefault) transform.localRotation = defaultLocalRotation;
            }
        }

        [Serializable]
        public class Bone : Point
        {
        }

        [Range(0f, 1f)]
        public float IKPositionWeight = 1f;

        internal abstract void FixTransforms();

        internal abstract void Update();
    }

    [Serializable]
    public class IKSolverTrigonometric : IKSolver
    {
        public Transform target;
        public Bone bone1 = new Bone();
        public Bone bone2 = new Bone();
        public Bone bone3 = new Bone();

        private bool _solved;

        internal override void FixTransforms()
        {
            if (!_solved) return;
            bone1.Restore();
            bone2.Restore();
            bone3.Restore();
        }

        /// <summary>
        /// Only positions are solved and the end bone keeps its animated rotation, whereas Final
        /// IK's trigonometric solver also blends that bone toward a target rotation by
        /// IKRotationWeight.
        /// </summary>
        internal override void Update()
        {
            // With no target nothing is solved, while Final IK's solver then aims at an IKPosition
            // that callers set directly, and this class has no such field.
            if (target == null || bone1.transform == null || bone2.transform == null || bone3.transform == null) return;
            bone1.StoreDefault();
            bone2.StoreDefault();
            bone3.StoreDefault();
            _solved = true;

            float weight = Mathf.Clamp01(IKPositionWeight);
            if (weight <= 0f) return;

            Vector3 a = bone1.transform.position;
            Vector3 b = bone2.transform.position;
            Vector3 c = bone3.transform.position;
            Vector3 goal = Vector3.Lerp(c, target.position, weight);

            float upper = (b - a).magnitude;
            float lower = (c - b).magnitude;
            Vector3 toGoal = goal - a;
            float reach = Mathf.Clamp(toGoal.magnitude, Mathf.Abs(upper - lower) + 1e-4f, upper + lower - 1e-4f);
            if (upper < 1e-5f || lower < 1e-5f || toGoal.sqrMagnitude < 1e-10f) return;

            // The limb keeps bending in its current plane.
            Vector3 bendNormal = Vector3.Cross(b - a, c - b);
            if (bendNormal.sqrMagnitude < 1e-10f) bendNormal = Vector3.Cross(toGoal, bone1.transform.up);
            Vector3 goalDir = toGoal.normalized;
            bendNormal -= Vector3.Dot(bendNormal, goalDir) * goalDir;
            if (bendNormal.sqrMagnitude < 1e-10f) bendNormal = Vector3.Cross(goalDir, Mathf.Abs(goalDir.y) < 0.9f ? Vector3.up : Vector3.right);
            bendNormal.Normalize();

            // Law of cosines gives the angle at the first bone between the goal direction and the upper bone.
            float cosA = Mathf.Clamp((upper * upper + reach * reach - lower * lower) / (2f * upper * reach), -1f, 1f);
            float angleA = Mathf.Acos(cosA) * Mathf.Rad2Deg;
            Vector3 newB = a + Quaternion.AngleAxis(angleA, bendNormal) * goalDir * upper;
            Vector3 otherB = a + Quaternion.AngleAxis(-angleA, bendNormal) * goalDir * upper;
            Vector3 side = (b - a) - Vector3.Dot(b - a, (c - a).normalized) * (c - a).normalized;
            if (Vector3.Dot(otherB - newB, side) > 0f) newB = otherB;

            bone1.transform.rotation = Quaternion.FromToRotation(b - a, newB - a) * bone1.transform.rotation;
            Vector3 bNow = bone2.transform.position;
            Vector3 cNow = bone3.transform.position;
            Vector3 newC = a + goalDir * reach;
            bone2.transform.rotation = Quaternion.FromToRotation(cNow - bNow, newC - bNow) * bone2.transform.rotation;
        }
    }

    public class LimbIK : SolverManager
    {
        public IKSolverTrigonometric solver = new IKSolverTrigonometric();

        protected override void FixTransforms() => solver.FixTransforms();

        protected override void UpdateSolver() => solver.Update();
    }
}
