/*
 * Hurtbox that always blocks attacks, holding a hit weight to break it.
 */
using UnityEngine;

public class ShieldBox : Hurtbox
{
    public HITWEIGHT hitWeightToBreak;

    public override bool blocksAttacks => true;
}
