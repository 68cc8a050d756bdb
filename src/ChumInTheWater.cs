/*
 * While active, marks the target with the chum flag, spawns a particle, and adds an MSG modifier
 * scaled from the player's base stat. It also raises the stowaway damage multiplier of umami hits
 * made by affected entities. Its duration comes from settings, and a -1 duration disables decay.
 * Stacking another instance only plays the pickup effect and sound. ResetTimer restarts the
 * countdown.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ChumInTheWater : StatusEffect
{
    /// <summary>
    /// This field is static, so every instance shares it. Each OnApplied overwrites it, and
    /// OnRemoved removes whichever modifier was stored last.
    /// </summary>
    public static StatBlock.GameStat stat;
    
    public ChumInTheWater() : base(-1f)
    {
        var globalSettings = GlobalSettings.settings.statusEffects;
        totalDecayTime = globalSettings.chumDamageBuffDuration;
        // A configured duration of -1 turns off decay. Any other value counts down.
        decayOverTime = totalDecayTime != -1f;
        totalDecayTime = totalDecayTime;
        decayTime = totalDecayTime;
        _ = Player.singlePlayer.stats;
    }

    public override void OnApplied(Entity target)
    {
        target.statusEffects.chumInTheWater = true;
        
        var pStats = Player.singlePlayer.playerStatBlock;
        var settings = GlobalSettings.settings.statusEffects;
        
        InstantiateParticle(target, settings.chumHealingBuffParticlePrefab);

        var inc = pStats.MultiplyBaseStat(StatBlock.StatType.MSG, settings.chumDamageBuff);
        stat = new StatBlock.GameStat(StatBlock.StatType.MSG, inc, "Chum In The Water");
        Player.singlePlayer.playerStatBlock.AddNewStatModifier(stat);
    }

    public override void Stack(Entity target)
    {
        //Spawn pickup effect
        ParticleManager.instance.SpawnUmamiCrystalCollect(Player.singlePlayer.GetCenter());
        AudioManager.PlayOneShot("PickupUmamiCrystal", Player.singlePlayer.GetCenter(), false);
    }

    public override void Unstack(Entity target)
    {
    }

    public void ResetTimer()
    {
        // Restores the full duration. For example, 2 s left of a 10 s buff goes back to 10 s.
        decayTime = totalDecayTime;
    }

    public override void OnRemoved(Entity target)
    {
        target.statusEffects.chumInTheWater = false;
        Player.singlePlayer.playerStatBlock.RemoveStatModifier(stat);
    }

    protected override void SubscribeToEvents()
    {
        GameManager.events.OnHitCreated += ModifyMeleeDamage;
    }

    protected override void UnsubscribeFromEvents()
    {
        GameManager.events.OnHitCreated -= ModifyMeleeDamage;
    }
    
    public void ModifyMeleeDamage(HitEvent e)
    {
        if (affectedEntities.Contains(e.source))
        {
            // Only umami-type hits are boosted, despite the handler's name.
            if (e.damageType == HitEvent.DAMAGETYPE.UMAMI)
            {
                // Adds chumDamageBuff to the hit's multiplier mod, so other effects adding to the
                // same hit sum with it.
                e.stowawayDamageMultiplierMod += GlobalSettings.settings.statusEffects.chumDamageBuff;
            }
        }
    }

    public override void UpdateEffect(Entity target)
    {
        
    }
}
