// Stand-in for Unity's UnityEngine.PhysicMaterial: bounciness and its combine mode, used when contacts are resolved.
namespace UnityEngine
{
    /// <summary>
    /// Unity also has Multiply (1) and Minimum (2), plus friction settings; this stub models only
    /// bounce with these two modes.
    /// </summary>
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Maximum = 3
    }

    public class PhysicMaterial : Object
    {
        internal Collider owner;

        public float bounciness { get; set; }
        public PhysicMaterialCombine bounceCombine { get; set; }

        internal PhysicMaterial CloneFor()
        {
            PhysicMaterial copy = new PhysicMaterial();
            copy.name = name + " (Instance)";
            copy.bounciness = bounciness;
            copy.bounceCombine = bounceCombine;
            return copy;
        }

        internal static float CombinedBounciness(PhysicMaterial a, PhysicMaterial b)
        {
            float ea = ReferenceEquals(a, null) ? 0f : a.bounciness;
            float eb = ReferenceEquals(b, null) ? 0f : b.bounciness;
            PhysicMaterialCombine ca = ReferenceEquals(a, null) ? PhysicMaterialCombine.Average : a.bounceCombine;
            PhysicMaterialCombine cb = ReferenceEquals(b, null) ? PhysicMaterialCombine.Average : b.bounceCombine;
            if (ca == PhysicMaterialCombine.Maximum || cb == PhysicMaterialCombine.Maximum)
                return Mathf.Max(ea, eb);
            return (ea + eb) * 0.5f;
        }
    }
}
