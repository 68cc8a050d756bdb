/*
 * Charge-then-release effect for the player. While the elapsed time is within the charge window,
 * the alt attack must stay held or the effect removes itself. Once the window passes, it fires
 * once. It spawns a particle, locks the player, stops blocking, converts the shell's health into
 * umami, and destroys the shell. While active, umami hits from affected entities get an extra
 * stowaway multiplier. OnRemoved clears the lock and tears down the particle.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CycleOfDecay : StatusEffect
{
    private Player player;
    public bool hasActivated;

    public CycleOfDecay(float totalDecayTime = -1f) : base(-1f)
    {
        // A -1 duration means no decay. Any other value is the total countdown in seconds.
        decayOverTime = totalDecayTime != -1f;
        this.totalDecayTime = totalDecayTime;
        decayTime = totalDecayTime;
    }

    public override void OnApplied(Entity target)
    {
        if (player == null)
            player = (target as Player);

        // Looks in the target's current effects. If another CycleOfDecay is found, this new one
        // removes itself.
        if (target.statusEffects.GetFirstEffectOfType(typeof(CycleOfDecay)) != null)
            Remove(target);
    }

    public override void UpdateEffect(Entity target)
    {
        if (player == null)
            player = (target as Player);

        // CycleOfDecay is performed either by holding the skill button for a sec or by activating the status effect
        if (totalDecayTime - decayTime <= GlobalSettings.settings.statusEffects.cycleOfDecayChargeTime)
        {
            // Elapsed time is total minus remaining. For example, total 3 s with 2.4 s left gives
            // 0.6 s elapsed. With a 1 s charge time the player is still charging, so releasing the
            // button cancels.
            if (!player.input.AltAttackHeld()) // cancel cycleofdecay charge up
                Remove(player);
        }
        // Trigger CycleOfDecay fully after enough hold time
        else if (!hasActivated)
        {
            ActivateCycleOfDecay(player);
            // Activation runs only once per instance, even though later updates still reach this
            // branch.
            hasActivated = true;
        }
    }

    protected override void SubscribeToEvents()
    {
        GameManager.events.OnHitCreated += ModifyUmamiDamage;
    }

    protected override void UnsubscribeFromEvents()
    {
        GameManager.events.OnHitCreated -= ModifyUmamiDamage;
    }

    public void ModifyUmamiDamage(HitEvent e)
    {
        if (affectedEntities.Contains(e.source))
        {
            if (e.damageType == HitEvent.DAMAGETYPE.UMAMI)
            {
                e.stowawayDamageMultiplierMod += GlobalSettings.settings.statusEffects.cycleOfDecayUmamiIncrease;
            }
        }
    }

    public void ActivateCycleOfDecay(Entity target)
    {
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.cycleOfDecayParticle);
        player.cycleOfDecayLock = true;
        player.StopBlocking(true, true);
        // Umami gained is five times shell health, so health 20 gives 100. This must be read
        // before the shell is removed on the next line.
        player.GainUmami(player.equippedShell.health * 5);
        player.RemoveAndDestroyShell();
        player.BreakShell();
        player.CancelThrow(true);
        // The lock is cleared 0.1 s later through the player as well as in OnRemoved.
        player.Invoke("SetCycleLockFalse", 0.1f);
    }

    public override void OnRemoved(Entity target)
    {
        player.cycleOfDecayLock = false;
        if (particleSystem)
        {
            // Object.Destroy is deferred until the end of the frame, so the Stop call that follows
            // still reaches the live object.
            Object.Destroy(particleSystem);
            particleSystem.Stop();
        }
        Destroy();
    }
}
