using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lifts a gliding player upward while they are inside the trigger; the force ramps up along a
/// curve over the time spent in it.
/// </summary>
public class Updraft : MonoBehaviour
{
	public AnimationCurve forceIncreaseCurve;
	public float maxForce;

	float currentForce;
	float timeInCurrent;

	/// <summary>
	/// Tracks every overlapping water collider so the glide only resumes once all of them have
	/// left.
	/// </summary>
	List<Collider> colliders = new List<Collider>();

	public float clothVisualForce = 100f;
	public float clothRandomVisualForce = 100f;
	int tick = 0;

	private void OnTriggerStay(Collider other)
	{
		// This is kinda whatever, but we only want it to work when in the water and nothing else.
		if (other.gameObject.layer == Player.LAYER)
		{
			if (!colliders.Contains(other))
				colliders.Add(other);

			// Player is gliding already
			if (Player.singlePlayer.gliding)
			{
				// Reset velocity on update ticks, without affecting actual update
				if (tick <= 1)
				{
					Player.singlePlayer.velocity = Vector3.zero;
					Player.singlePlayer.anim.SetFloat("SwimSpeed", .5f);
				}

				// The curve is sampled in seconds spent in the current; its output is scaled by
				// maxForce.
				float force = forceIncreaseCurve.Evaluate(timeInCurrent) * maxForce;

				Player.singlePlayer.GlideMaintain(force, transform);

				timeInCurrent += Time.fixedDeltaTime;
				tick++;
			}

			// Player is not gliding but collides with the updraft
			else
			{
				Player.singlePlayer.GlideReset();
				tick = 0;
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject.layer == Player.LAYER)
		{
			Player.singlePlayer.anim.SetFloat("SwimSpeed", 1f);
			
			if (colliders.Contains(other))
				colliders.Remove(other);

			if (colliders.Count == 0)
			{
				tick = 0;
				Player.singlePlayer.GlideResume();
				timeInCurrent = 0;
			}
		}
	}
}
