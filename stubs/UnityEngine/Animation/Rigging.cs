// Stand-in for Unity's Animation Rigging (UnityEngine.Animations.Rigging Rig, MultiAimConstraint, TwoBoneIKConstraint, MultiRotationConstraint): weights and constraint data kept as values; bones are not driven.
namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour
    {
        float weightValue = 1f;

        public float weight
        {
            get => weightValue;
            set => weightValue = Mathf.Clamp01(value);
        }
    }

    public class RigConstraint<TData> : MonoBehaviour where TData : struct
    {
        float weightValue = 1f;
        TData dataValue;

        public float weight
        {
            get => weightValue;
            set => weightValue = Mathf.Clamp01(value);
        }

        public ref TData data => ref dataValue;
    }

    /// <summary>
    /// Holds no fields here, whereas Unity's MultiAimConstraintData carries the constrained object,
    /// source objects and aim settings.
    /// </summary>
    public struct MultiAimConstraintData
    {
    }

    public struct MultiRotationConstraintData
    {
    }

    public struct TwoBoneIKConstraintData
    {
        public Transform target { get; set; }
        public float hintWeight { get; set; }
    }

    public class MultiAimConstraint : RigConstraint<MultiAimConstraintData>
    {
    }

    public class MultiRotationConstraint : RigConstraint<MultiRotationConstraintData>
    {
    }

    public class TwoBoneIKConstraint : RigConstraint<TwoBoneIKConstraintData>
    {
        public TwoBoneIKConstraint()
        {
            data.hintWeight = 1f;
        }
    }
}
