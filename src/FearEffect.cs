/*
 * Spawns a fear particle and a frightened popup on any target. On the player, it also becomes
 * currentFear and starts the feared loop sound.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FearEffect : StatusEffect
{
    private Player player;
    private float startingFearBlockTime = 5f;

    public FearEffect(float totalDecayTime = -1f) : base(-1f)
    {
        decayOverTime = totalDecayTime != -1f;
        this.totalDecayTime = totalDecayTime;
        decayTime = totalDecayTime;
    }

    public override void OnApplied(Entity target)
    {
        if (target is Player)
        {
            Player.singlePlayer.currentFear = this;
            AudioManager.StartLoop("UI/Afflictions/FearedLoop", Player.singlePlayer.transform);
        }
        InstantiateParticle(target, ParticleManager.instance.fearFX);

        ParticleManager.instance.SpawnStatusPopup("STATUS_FRIGHTENED", target.GetCenter());
    }

    public override void OnRemoved(Entity target)
    {
        // Only the instance still registered as currentFear stops the loop, so an older fear
        // ending doesn't silence a newer one.
        if (Player.singlePlayer.currentFear == this)
        {
            AudioManager.StopLoop("UI/Afflictions/FearedLoop", Player.singlePlayer.transform);
            Player.singlePlayer.currentFear = null;
        }
    }
}
