/*
 * A breakable prop that plays a glass sound and a hit pause on every hit but shatters only under a
 * hitbox tagged MantisPunchHitbox, swapping to the broken model, launching its pieces and
 * destroying itself after five seconds.
 */
using UnityEngine;

public class MantisBreakableProp : Entity
{
    public GameObject originalProp;
    public GameObject crackedProp;
    public GameObject brokenProp;
    public Rigidbody[] brokenPropPieces;

    public bool damageOnHit = false;

    /// <summary>
    /// Starts true, so the first qualifying hit goes straight to the broken state.
    /// </summary>
    bool cracked = true;

    protected override bool ProcessHitEvent(HitEvent e)
    {
        damageCache.Add(e);
        AudioManager.PlayOneShot("BreakGlass", transform.position);
        if (e.source.hasView)
        {
            e.source.view.AddHitPause(HITWEIGHT.FalconPunch);
        }
        if (!cracked)
        {
            originalProp.SetActive(false);
            crackedProp.SetActive(true);
            cracked = true;
        }
        else if (cracked)
        {
            if (!e.hitbox.CompareTag("MantisPunchHitbox"))
            {
                // Other hitboxes are rejected after the sound and pause have played, and the prop
                // takes no damage from them.
                return false;
            }
            if (damageOnHit)
            {
                // Optionally hits the attacker back for 50, with knockback 30 times the flattened
                // direction from prop to attacker.
                e.source.RegisterHitEvent(new HitEvent(e.source, this, 50, Util.ZeroY(e.source.GetCenter() - GetCenter()) * 30, e.contactPoint, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.MELEE, null, null, HitEvent.AFFLICTIONTYPE.NONE));
            }
            CameraController.instance.Shake(2);
            originalProp.SetActive(false);
            crackedProp.SetActive(false);
            brokenProp.SetActive(true);
            brokenProp.transform.localEulerAngles = new Vector3(0, Random.value * 360, 0);
            foreach (Rigidbody rb in brokenPropPieces)
            {
                rb.isKinematic = false;
                rb.AddForceAtPosition(e.knockback, e.contactPoint);
            }
            Hurtbox hb = GetComponent<Hurtbox>();
            if (hb)
            {
                Destroy(hb);
            }
            BreakableObjectSounds bos = GetComponent<BreakableObjectSounds>();
            if (bos)
            {
                bos.PlaySound(GetCenter());
            }
            this.enabled = false;
            Destroy(gameObject, 5);
        }
        TakeDamage(e);
        return true;
    }
}
