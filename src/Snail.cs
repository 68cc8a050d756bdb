/*
 * Lobster variant: hits blocked by its shield ask extendHitHelper to lengthen the current state,
 * and the base result is still returned.
 */
using NaughtyAttributes;
using UnityEngine;
using PelbeLia;

public class Snail : Lobster
{
    public ExtendStateTimeOnHit extendHitHelper;



    protected override bool ProcessHitEvent(HitEvent e)
    {
        bool isRepeatedHit = base.ProcessHitEvent(e);
        if(e.blockedByShield)
            extendHitHelper.TryExtendStateTime(e);
        return isRepeatedHit;
    }
}
