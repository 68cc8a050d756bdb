/// <summary>
/// Sets the morning-buzz flag on the target while active, with a sound and particle on apply, and
/// clears it on removal. A decay time of -1 makes it last until removed.
/// </summary>
public class MorningBuzz : StatusEffect {
    public MorningBuzz(float totalDecayTime = -1f) : base() {
        this.decayOverTime = (totalDecayTime != -1f);
        this.totalDecayTime = totalDecayTime;
        this.decayTime = totalDecayTime;
    }

    public override void OnApplied(Entity target) {
        target.view.PlaySound("ShellAbilities/MorningBuzz");
        target.statusEffects.morningBuzz = true;
        InstantiateParticle(target, GlobalSettings.settings.statusEffects.morningBuzzParticlePrefab);
    }

    public override void OnRemoved(Entity target) {
        target.statusEffects.morningBuzz = false;
    }
}
