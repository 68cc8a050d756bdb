/*
 * A crab variant whose animation triggers fire a bubble (index 0) or hop (index 1). The bubble
 * aims at the target's center plus one unit up, led by twice the target's normalized velocity. Its
 * turn away from the seahorse's forward is capped by maxAimCorrection degrees, and it launches at
 * pillSpeed. The hop applies an upward impulse only when environment geometry blocks the line to
 * the target.
 */
using NaughtyAttributes;
using UnityEngine;

public class BleachedSeahorse : Crab
{
	[BoxGroup("Seahorse")] public ProjectileEntity bubble;
	[BoxGroup("Seahorse")] public Transform arrowSpawnPoint;
	[BoxGroup("Seahorse")] public float maxAimCorrection;
	[BoxGroup("Seahorse")] public float pillSpeed = 10f;
	[BoxGroup("Seahorse")] public float hopForce;

	protected override void Start()
	{
		base.Start();
	}

	public override void AnimationTrigger(int index)
    {
		if (index == 0)
		{
			ProjectileEntity projectileEntity = Instantiate(bubble);
			projectileEntity.transform.position = arrowSpawnPoint.transform.position;
			// The lead is a fixed 2 units in the movement direction, whatever the target's speed.
			Vector3 vector = (teltavexTarget.rb ? (teltavexTarget.rb.velocity.normalized * 2) : Vector3.zero);
			Vector3 to = (teltavexTarget.GetCenter() + vector + Vector3.up - projectileEntity.transform.position).normalized;
			// 0.017453292 converts degrees to radians. With maxAimCorrection 15, the shot bends at
			// most 15° away from forward.
			Vector3 normalized = Vector3.RotateTowards(transform.forward, to, 0.017453292f * maxAimCorrection, 0f).normalized;
			float magnitude = pillSpeed;
			projectileEntity.Launch(this, normalized * magnitude, teltavexTarget, false);
		}

		if (index == 1)
		{
			RaycastHit hit;
            if (Physics.Linecast(GetCenter(), teltavexTarget.GetCenter(), out hit, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
            {
				rb.AddForce(Vector3.up * hopForce, ForceMode.Impulse);
            }
		}
	}
}
