/*
 * Listens to global hit events while enabled. It gives a Vulnerable status to characters struck by
 * this object's hitbox when the hit was not blocked by a shield.
 */
using UnityEngine;

/// <summary>
/// Applies vulnerable to hit entities
/// </summary>
public class ApplyVulnerableOnHit : MonoBehaviour {
    private Hitbox hitbox;

    private void OnEnable() {
        hitbox = GetComponent<Hitbox>();
        GameManager.events.OnEntityHit += ProcessEntityHit;
    }

    private void OnDisable() {
        GameManager.events.OnEntityHit -= ProcessEntityHit;
    }

    void ProcessEntityHit(HitEvent e) {
        if (e.hitbox == hitbox && !e.blockedByShield && e.target is Character) {
            Character targ = (Character)e.target;
            // An existing Vulnerable effect has its decay time reset instead of a second one being
            // added.
            StatusEffect effect = targ.statusEffects.GetFirstEffectOfType(typeof(VulnerableEffect));
            if (effect != null) {
                effect.ResetDecayTime();
            } else {
                targ.statusEffects.AddStatusEffect(new VulnerableEffect());
            }
        }
    }
}
