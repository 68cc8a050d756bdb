/*
 * Status effect that slows a target's animator by slowdownAmount, tints it, adds hit pause, zeroes
 * its velocity and spawns a particle. On removal it undoes the speed change and the tint.
 */
using UnityEngine;

public class Freeze : StatusEffect
{

	float slowdownAmount;
	float hitPause;

	public Freeze(float totalDecayTime = -1, float hitPause = 0, float slowdownAmount = 0.5f) : base(-1)
	{
		// A totalDecayTime of -1 turns off decay over time.
		decayOverTime = !(totalDecayTime == -1);
		this.totalDecayTime = totalDecayTime;
		this.decayTime = totalDecayTime;
		this.slowdownAmount = slowdownAmount;
		this.hitPause = hitPause;
	}

	public override void OnApplied(Entity target)
	{
		target.view.animatorSpeed *= slowdownAmount;
		target.view.SetProperty("_TintColor", new Color(0.6f, 1.3f, 1.5f));
		target.view.AddHitPause(hitPause);
		target.rb.velocity = Vector3.zero;

		InstantiateParticle(target, GlobalSettings.settings.statusEffects.freezeParticlePrefab);
	}

	public override void OnRemoved(Entity target)
	{
		target.view.SetProperty("_TintColor", new Color(1, 1, 1));
		// Dividing undoes the multiply in OnApplied (0.5: speed 1 becomes 0.5, then 1 again). A
		// zero factor cannot be divided out, so speed is set to 1 instead.
		if(slowdownAmount > 0)
			target.view.animatorSpeed /= slowdownAmount;
		else
			target.view.animatorSpeed = 1;
	}
}
