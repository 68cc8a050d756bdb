/*
 * When a hit is confirmed, the urchin transform pops to 1.6 scale and eases back to 1.25 over 0.6
 * seconds. Hits register while a collider stays inside the trigger, not when it enters.
 */
using DG.Tweening;

public class UrchinHitbox : StaticHitbox
{
    public UnityEngine.Transform urchin;
    public override void ConfirmHit(HitEvent e)
    {
        base.ConfirmHit(e);
        urchin.localScale = 1.6f * UnityEngine.Vector3.one;
        urchin.DOScale(1.25f, 0.6f).SetEase(Ease.InOutBack);
    }
    protected override void OnTriggerEnter(UnityEngine.Collider coll)
    {
        
    }
    private void OnTriggerStay(UnityEngine.Collider coll)
    {
        base.OnTriggerEnter(coll);
    }
}
