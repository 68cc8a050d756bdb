/*
 * Passes only when the distance to the teltavex target lies between minDistance and maxDistance,
 * both multiplied by sizeScalar; a missing state or enemy fails.
 */
using UnityEngine;

public class DistanceFromTargetRequirement : AIStateValidityCheck
{
    public float minDistance;
    public float maxDistance = Mathf.Infinity;

    float scaledMinDistance => state.character.sizeScalar * minDistance;
    float scaledMaxDistance => state.character.sizeScalar * maxDistance;

    public override bool MeetsRequirement()
    {
        if (!state || !state.enemy) return false;

        var vector = state.enemy.vectorToTeltavexTarget;

        if (vector.magnitude < scaledMinDistance)
            return false;

        if (vector.magnitude > scaledMaxDistance)
            return false;

        return true;
	}

    #region dev
    /// <summary>
    /// Draws a unit sphere minDistance ahead along forward, not scaled by sizeScalar.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (minDistance > 0)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position + transform.forward * minDistance, 1.0f);
        }
    }
    #endregion
}
