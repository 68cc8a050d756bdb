/*
 * Shows a shield particle around a fortified entity and reshapes it as the single player starts or
 * stops blocking. OnApplied sets the fortified flag, spawns and plays the particle, starts the
 * audio loop, tweens into the blocking pose and subscribes FlashFortify to entity hits; OnRemoved
 * clears the flag, stops the loop and particle and unsubscribes. UpdateEffect polls the player's
 * blocking flag every frame and reruns Tween only when it changes. FlashFortify briefly enlarges
 * and whitens the shield when the player is hit while blocking, then eases back.
 */
using UnityEngine;
using DG.Tweening;

public class Fortify : StatusEffect {
    /// <summary>
    /// Last blocking state seen, so Tween runs only on a change instead of every frame.
    /// </summary>
    bool blocking;
    const string opacityString = "_Opacity";
    Player player;
    ParticleSystemRenderer psr;
    private float opacity = 1f;
    Tween scaleTween;
    Tween opacityTween;
    /// <summary>
    /// A decay time of -1, the default, makes the effect last until removed; any other value counts
    /// down from that many seconds.
    /// </summary>
    public Fortify(float totalDecayTime = -1f) : base() {
        this.decayOverTime = (totalDecayTime != -1f);
        this.totalDecayTime = totalDecayTime;
        this.decayTime = totalDecayTime;
    }

    public override void OnApplied(Entity target) {
        target.statusEffects.fortified = true;
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.fortifyParticlePrefab);

        var main = this.particleSystem.main;
        // Particle lifetime follows the configured fortify time.
        main.startLifetime = GlobalSettings.settings.statusEffects.fortifyTime;
        this.particleSystem.Play();

        AudioManager.StartLoop("ShellAbilities/Fortify", target.transform);
        blocking = true;
        // Forced into the blocking pose on apply, because blocking was just set true without
        // reading the player.
        Tween(true);

        GameManager.events.OnEntityHit += FlashFortify;
    }

    public override void UpdateEffect(Entity target) {
        if (player == null) {
            player = target as Player;
        }
        if (blocking != Player.singlePlayer.blocking) {
            blocking = Player.singlePlayer.blocking;
            Tween();
        }
        // Only a Player target is checked; once it has no equipped shell the effect ends.
        if (player && !player.HasEquippedShell) {
            Destroy();
        }
    }

    void Tween(bool forceBlockEffect = false) {
        bool f = Player.singlePlayer.blocking || forceBlockEffect;
        // Blocking scales to 1.1 with an overshoot ease, otherwise it shrinks to 0.75 with an
        // exponential ease, both over 0.5 seconds.
        scaleTween = particleSystem.transform.DOScale(f ? 1.1f : 0.75f, 0.5f).SetEase(f ? Ease.OutBack : Ease.OutExpo);

        if (!psr) {
            psr = particleSystem.GetComponent<ParticleSystemRenderer>();
        }
        if (psr) {
            opacityTween = psr.material.DOFloat(f ? 0.5f : 0.375f, opacityString, 0.5f).SetEase(f ? Ease.OutExpo : Ease.InExpo);
        }
    }

    void FlashFortify(HitEvent e) {
        if (e.target is Player && Player.singlePlayer.blocking) {
            // Stops the running tweens so they do not overwrite the flash values set below.
            scaleTween.Kill();
            opacityTween.Kill();

            psr.material.SetColor("_EmitColor", Color.white);
            psr.material.SetFloat(opacityString, 0.5f);

            particleSystem.transform.localScale = 1.5f * Vector3.one;

            psr.material.DOColor(Color.black, "_EmitColor", 0.5f).SetEase(Ease.InSine);
            Tween();
        }
    }

    public override void OnRemoved(Entity target) {
        target.statusEffects.fortified = false;
        AudioManager.StopLoop("ShellAbilities/Fortify", target.transform, FMOD.Studio.STOP_MODE.IMMEDIATE);
        if (this.particleSystem) {
            particleSystem.Stop();
        }
        GameManager.events.OnEntityHit -= FlashFortify;
    }
}
