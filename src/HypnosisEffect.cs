/// <summary>
/// Hypnotizes the player toward the caster: on apply it records itself as the player's current
/// hypnosis, cancels drinking and focuses the caster, and sets the Hypnotized audio parameter for
/// any target. Removal resets the parameter and clears the player reference only if it still points
/// to this instance.
/// </summary>
public class HypnosisEffect : StatusEffect {
    public Enemy caster;

    Player player;

    public HypnosisEffect(Entity caster, float totalDecayTime = -1f) : base() {
        this.decayOverTime = (totalDecayTime != -1f);
        this.totalDecayTime = totalDecayTime;
        this.caster = caster as Enemy;
        decayTime = totalDecayTime;
    }

    public override void OnApplied(Entity target) {
        if (target is Player) {
            Player.singlePlayer.currentHypnosis = this;
            Player.singlePlayer.CancelDrink();
            Player.singlePlayer.SetFocus(caster);
        }
        AudioManager.SetParameter("Hypnotized", 1);
    }

    public override void OnRemoved(Entity target) {
        if (Player.singlePlayer.currentHypnosis == this) {
            Player.singlePlayer.currentHypnosis = null;
        }
        AudioManager.SetParameter("Hypnotized", 0);
    }
}
