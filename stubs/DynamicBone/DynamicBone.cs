// Stand-in for the Dynamic Bone plug-in (DynamicBone, DynamicBoneColliderBase): collider settings are kept; no bones are simulated.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
}

public abstract class DynamicBoneColliderBase : MonoBehaviour
{
    public enum Direction { X, Y, Z }

    public enum Bound { Outside, Inside }

    public Direction m_Direction = Direction.Y;
    public Vector3 m_Center = Vector3.zero;
    public Bound m_Bound = Bound.Outside;

    public virtual void Prepare()
    {
    }

    public abstract bool Collide(ref Vector3 particlePosition, float particleRadius);
}
