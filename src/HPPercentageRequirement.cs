/*
 * Met at or below percentage, or strictly above it when requireBelowPercentage is off, and never
 * without an enemy. Example: 0.5 with a ratio of 0.5 meets only the below case.
 */
using UnityEngine;

public class HPPercentageRequirement : AIStateValidityCheck
{
    [Range(0, 1)]
    public float percentage;

    public bool requireBelowPercentage = true;

    public override bool MeetsRequirement()
    {
        if (!state.enemy)
            return false;
        
        if (requireBelowPercentage)
            return state.enemy.healthRatio <= percentage;
        else
            return state.enemy.healthRatio > percentage;
    }
}
