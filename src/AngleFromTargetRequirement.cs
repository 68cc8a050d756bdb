using UnityEngine;

public class AngleFromTargetRequirement : AIStateValidityCheck
{
    public float preferredAngle;
    public float maxAngleDifference;

    /// <summary>
    /// Rotates the character's forward by preferredAngle around Y and compares it on the flat plane
    /// with the direction to the teltavex target.
    /// </summary>
    public override bool MeetsRequirement()
    {
        Quaternion r = Quaternion.Euler(0, preferredAngle, 0);
        Vector3 v = Util.ZeroY(r * state.character.transform.forward);
        float angle = Vector3.Angle(v, Util.ZeroY(state.enemy.vectorToTeltavexTarget));
        return angle <= maxAngleDifference;
    }
}
