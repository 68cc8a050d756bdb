/*
 * Passes only when the boss's rangeExtended equals requireExtended.
 */
using NaughtyAttributes;
using UnityEngine;

public class VoltaiExtendedRequirement : AIStateValidityCheck
{
    [Required]
    public Voltai voltai;
    public bool requireExtended;
    public override bool MeetsRequirement()
    {
        return voltai.rangeExtended == requireExtended;
    }
}
