/*
 * A crab whose animation events fire missiles at its target from left or right spawn points and
 * drop an ink cloud object that expires on a timer.
 */
using UnityEngine;
using NaughtyAttributes;

public class Cuttlefish : Crab
{
	[BoxGroup("Cuttlefish")]
	public ProjectileEntity missile;
	[BoxGroup("Cuttlefish")]
	public float missileSpeed;
	[BoxGroup("Cuttlefish")]
	public float missileMaxForce = 20f;
	[BoxGroup("Cuttlefish")]
	public Transform missileSpawnPointL;
	[BoxGroup("Cuttlefish")]
	public Transform missileSpawnPointR;
	public Transform focusBlockSpawnPoint;
	public GameObject focusBlocker;
	public float focusBlockerLifeTime = 5f;

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void UpdateEntity()
	{
		base.UpdateEntity();
	}

	public override void AnimationTrigger(int index)
	{
		switch(index)
		{
			case(0):
				SpawnMissile(true);
				break;
			case(1):
				SpawnMissile(false);
				break;
			case(2):
				SpawnInkCloud();
				break;
		}
	}

	public void SpawnMissile(bool left)
	{
		Transform spawnpoint = left ? missileSpawnPointL : missileSpawnPointR;
		ProjectileEntity pe = Instantiate(missile);
		pe.transform.position = spawnpoint.transform.position;
		// Launch speed grows with the distance to the target and is capped: with missileSpeed 2, a
		// distance of 5 gives 10, while 15 gives 30, which is clamped to missileMaxForce 20.
		pe.Launch(this, Vector3.ClampMagnitude(spawnpoint.forward * missileSpeed * Vector3.Distance(this.transform.position, teltavexTarget.GetCenter()), missileMaxForce), teltavexTarget);
	}

	public void SpawnInkCloud()
	{
		GameObject instance = Instantiate(focusBlocker, focusBlockSpawnPoint.transform.position, Quaternion.identity);
		// The cloud is removed after focusBlockerLifeTime seconds.
		Destroy(instance, focusBlockerLifeTime);
	}
}
