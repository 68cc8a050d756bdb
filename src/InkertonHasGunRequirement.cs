/*
 * AI state check that passes when the inkerton's gun possession equals needsGun.
 */
using UnityEngine;

public class InkertonHasGunRequirement : AIStateValidityCheck
{
    public bool needsGun;
    public Inkerton inkerton;
    public override bool MeetsRequirement()
    {
        return inkerton.hasGun == needsGun;
    }
}
