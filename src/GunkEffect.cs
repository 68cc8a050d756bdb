/*
 * A gunk affliction built on Sludge: it lasts a configured time, deals true damage every frame and
 * replaces the sludge speed and jump multipliers with gunk values. For the player it also starts a
 * looping sound and fades a black tint in on apply and out on removal through the TintGunk
 * coroutine.
 */
using System.Collections;
using UnityEngine;
public class GunkEffect : Sludge {
    const string tintColor = "_TintColor";

    float damagePerSecond;

    public override void OnApplied(Entity target) {
        if (target is Player) {
            AudioManager.StartLoop("UI/Afflictions/GunkedLoop", Player.singlePlayer.transform);
            Player.singlePlayer.StartCoroutine(TintGunk(true));
        }
    }

    public override void OnRemoved(Entity target) {
        if (target is Player) {
            AudioManager.StopLoop("UI/Afflictions/GunkedLoop", Player.singlePlayer.transform, FMOD.Studio.STOP_MODE.IMMEDIATE);
            Player.singlePlayer.StartCoroutine(TintGunk(false));
        }
    }

    /// <summary>
    /// Run on the player because this class cannot host coroutines itself. Alpha ramps over about
    /// one second, from 1 toward 0 when adding and from 0 toward 1 when removing; the final set
    /// snaps to the exact end value because t overshoots 1.
    /// </summary>
    IEnumerator TintGunk(bool adding) {
        float t = 0;
        while (t < 1) {
            t += Time.deltaTime;
            Player.singlePlayer.view.SetProperty(tintColor, new Color(0, 0, 0, adding ? 1 - t : t));
            yield return null;
        }
        Player.singlePlayer.view.SetProperty(tintColor, new Color(0, 0, 0, adding ? 0 : 1));
    }

    public GunkEffect() {
        decayOverTime = true;
        decayTime = GlobalSettings.settings.statusEffects.gunkStatusTime;
        totalDecayTime = decayTime;
        damagePerSecond = GlobalSettings.settings.statusEffects.gunkDamagePerSecond;
    }

    public override void UpdateEffect(Entity target) {
        // Damage is scaled by deltaTime so the total over one second equals damagePerSecond.
        target.RegisterHitEvent(new HitEvent(target, null, damagePerSecond * Time.deltaTime, Vector3.zero, Vector3.zero, HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.TRUE));
    }

    public override float speedMultiplier {
        get {
            return GlobalSettings.settings.statusEffects.gunkSpeedMultiplier;
        }
    }

    public override float jumpMultiplier {
        get {
            return GlobalSettings.settings.statusEffects.gunkJumpMultiplier;
        }
    }
}
