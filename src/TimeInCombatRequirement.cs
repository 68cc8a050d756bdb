/*
 * Passes only when the state has an enemy whose timeSpentTeltavex is strictly greater than
 * requiredTime.
 */
using UnityEngine;

public class TimeInCombatRequirement : AIStateValidityCheck
{
    public float requiredTime;
    
    public override bool MeetsRequirement()
    {
        if (!state.enemy) return false;
        return state.enemy.timeSpentTeltavex > requiredTime;
    }
}
