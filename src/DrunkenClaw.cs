using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class DrunkenClaw : StatusEffect
{
    private float damageMultiplier;
    LensDistortion distortion;


    /// <summary>
    /// A -1 duration means no decay; the full multiplier then applies on every hit.
    /// </summary>
    public DrunkenClaw(float damageMultiplier, float totalDecayTime = -1f) : base(-1f)
    {
        decayOverTime = totalDecayTime != -1f;
        this.totalDecayTime = totalDecayTime;
        decayTime = totalDecayTime;
        this.damageMultiplier = damageMultiplier;
    }

    public override void OnApplied(Entity target)
    {
        target.statusEffects.drunkenClaw = true;
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.drunkenClawParticlePrefab);

        target.view.PlaySound("ShellAbilities/DrunkenClaw");
    }

    public override void UpdateEffect(Entity target)
    {
        
    }

    protected override void SubscribeToEvents()
    {
        GameManager.events.OnHitCreated += TryAdjustHitDamage;
    }

    protected override void UnsubscribeFromEvents()
    {
        GameManager.events.OnHitCreated -= TryAdjustHitDamage;
    }

    public override void OnRemoved(Entity target)
    {
        target.statusEffects.drunkenClaw = false;
        if (particleSystem)
        {
            particleSystem.Stop();
        }
    }

    private void TryAdjustHitDamage(HitEvent e)
    {
        if (e.source)
        {
            if (e.damageType == HitEvent.DAMAGETYPE.MELEE)
            {
                if (affectedEntities.Contains(e.source))
                {
                    // Bonus follows a sine over a decaying effect's life: 0 at start, full multiplier
                    // halfway, 0 at the end; e.g. 3 of 4 s left gives sin(45°) ≈ 0.71 times.
                    float multThisFrame = decayOverTime ?
                        Mathf.Sin((1f - decayTime / totalDecayTime) * Mathf.PI) * damageMultiplier : damageMultiplier;
                    e.stowawayDamageMultiplierMod += multThisFrame;
                }
            }
        }
    }
}
