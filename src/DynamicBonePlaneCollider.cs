/*
 * Builds a plane from the chosen local axis through the transformed center, then pushes any
 * particle found on the forbidden side of that plane back onto it. Collide reads the plane as it
 * was last set by Prepare, and the selection gizmo calls Prepare itself before drawing.
 */
using UnityEngine;

[AddComponentMenu("Dynamic Bone/Dynamic Bone Plane Collider")]
public class DynamicBonePlaneCollider : DynamicBoneColliderBase
{
    Plane m_Plane;

    void OnValidate()
    {
    }

    public override void Prepare()
    {
        // Vector3.up is the fallback normal when m_Direction matches none of the three cases.
        Vector3 n = Vector3.up;
        switch (m_Direction)
        {
            case Direction.X:
                n = transform.right;
                break;
            case Direction.Y:
                n = transform.up;
                break;
            case Direction.Z:
                n = transform.forward;
                break;
        }
        Vector3 p = transform.TransformPoint(m_Center);
        m_Plane.SetNormalAndPosition(n, p);
    }

    public override bool Collide(ref Vector3 particlePosition, float particleRadius)
    {
        float dist = m_Plane.GetDistanceToPoint(particlePosition);
        // Outside forbids the side opposite the normal; for example, dist -0.3 collides, and
        // subtracting normal * -0.3 moves the particle 0.3 along the normal so that it lands
        // exactly on the plane.
        bool collide = m_Bound == Bound.Outside ? dist < 0.0f : dist > 0.0f;
        if (collide)
        {
            particlePosition -= m_Plane.normal * dist;
            return true;
        }
        return false;
    }

    void OnDrawGizmosSelected()
    {
        if (!enabled)
            return;

        Prepare();

        if (m_Bound == Bound.Outside)
            Gizmos.color = Color.yellow;
        else
            Gizmos.color = Color.magenta;

        Vector3 p = transform.TransformPoint(m_Center);
        // The line is one unit long, since Plane keeps its normal normalized.
        Gizmos.DrawLine(p, p + m_Plane.normal);
    }
}
