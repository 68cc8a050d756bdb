/*
 * A timed affliction that drains the player's equipped shell, or their health when no shell is
 * equipped, at a configured rate. For a player target it registers itself as the player's current
 * scour, starts the loop sound and fades in a blue tint; removal undoes these only if the player
 * still points at this instance, so a newer scour is not cut short. A status popup is spawned for
 * any target.
 */
using System.Collections;
using UnityEngine;

public class ScourEffect : StatusEffect {
    const string tintColor = "_TintColor";
    Player player;
    public float damagePerSecond;
    public ScourEffect() : base() {
        decayTime = GlobalSettings.settings.statusEffects.scourStatusTime;
        totalDecayTime = decayTime;
        decayOverTime = true;
        damagePerSecond = GlobalSettings.settings.statusEffects.scourDamagePerSecond;
    }

    public override void OnApplied(Entity target) {
        if (target is Player) {
            Player.singlePlayer.currentScour = this;
            AudioManager.StartLoop("UI/Afflictions/GunkedLoop", Player.singlePlayer.transform);
            Player.singlePlayer.StartCoroutine(TintScour(true));
        }
        ParticleManager.instance.SpawnStatusPopup("STATUS_SCOURED", target.GetCenter());
    }

    /// <summary>
    /// Same ramp as the gunk tint with a blue color: about one second from alpha 1 to 0 when adding
    /// or 0 to 1 when removing, then snapped to the end value.
    /// </summary>
    IEnumerator TintScour(bool adding) {
        float t = 0;
        while (t < 1) {
            t += Time.deltaTime;
            Player.singlePlayer.view.SetProperty(tintColor, new Color(0, .1f, 1, adding ? 1 - t : t));
            yield return null;
        }
        Player.singlePlayer.view.SetProperty(tintColor, new Color(0, .1f, 1, adding ? 0 : 1));
    }

    public override void OnRemoved(Entity target) {
        if (Player.singlePlayer.currentScour == this) {
            AudioManager.StopLoop("UI/Afflictions/GunkedLoop", Player.singlePlayer.transform, FMOD.Studio.STOP_MODE.IMMEDIATE);
            Player.singlePlayer.StartCoroutine(TintScour(false));
            Player.singlePlayer.currentScour = null;
        }
    }

    public override void UpdateEffect(Entity target) {
        // Non-player targets take no damage from scour.
        if (target is Player) {
            if (Player.singlePlayer.HasEquippedShell) {
                // damage the shell if one is equipped
                Player.singlePlayer.TakeShellDamage(damagePerSecond * Time.deltaTime);
            } else {
                // true damage
                target.RegisterHitEvent(new HitEvent(target, null, damagePerSecond * Time.deltaTime, Vector3.zero, Vector3.zero, HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.TRUE));
            }
        }
    }
}
