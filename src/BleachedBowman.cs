/*
 * A bowman variant that can begin mounted at a ballista. When startAtBallista is set, Start
 * activates the ballista animator, moves it under the bowman's parent, makes the rigidbody
 * kinematic and uses ballistaState as both starting and default AI state. Each entity update
 * checks the distance to teltavexTargetPosition. Once that distance drops below
 * ballistaLeaveRadius, the bowman unlocks physics, switches to idleState and defaultState and
 * calls BreakAI. Animation triggers 3 and 5 lob arrows from the claw or ballista spawn point, each
 * with its own tuning. Trigger 4 creates a pod explosion and 6 plays the ballista fire animation.
 */
using NaughtyAttributes;
using UnityEngine;

public class BleachedBowman : Bowman
{
	[BoxGroup("BleachedBowman")] public bool startAtBallista;
	[BoxGroup("BleachedBowman")] public Animator ballistaAnim;
	[BoxGroup("BleachedBowman")] public AIState ballistaState;
	[BoxGroup("BleachedBowman")] public AIState idleState;
	[BoxGroup("BleachedBowman")] public AIState defaultState;

	[BoxGroup("ClawShoot")] public float clawMinDistance = 20;
	[BoxGroup("ClawShoot")] public float clawMaxDistance = 200;
	[BoxGroup("ClawShoot")] public float clawAimCorrection;
	[BoxGroup("ClawShoot")] public float clawPredictAmount;
	[BoxGroup("ClawShoot")] public float clawmaxPredictDistance;
	[BoxGroup("ClawShoot")] public float clawVerticalVelocity;
	[BoxGroup("ClawShoot")] public Vector3 clawVelocityRandomization;

	[BoxGroup("Ballista")] public Transform ballistaSpawnPoint;
	[BoxGroup("Ballista")] public float ballistaMinDistance = 20;
	[BoxGroup("Ballista")] public float ballistaMaxDistance = 200;
	[BoxGroup("Ballista")] public float ballistaAimCorrection;
	[BoxGroup("Ballista")] public float ballistaPredictAmount;
	[BoxGroup("Ballista")] public float maxPredictDistance;
	[BoxGroup("Ballista")] public float ballistaLeaveRadius = 30;
	[BoxGroup("Ballista")] public float ballistaVerticalVelocity;
	[BoxGroup("Ballista")] public Vector3 ballistaVelocityRandomization;

	protected override void Start()
	{
		base.Start();

		if (startAtBallista)
        {
			ballistaAnim.gameObject.SetActive(true);
			// Reparenting to the bowman's parent keeps the ballista where it is, independent of
			// the bowman's transform.
			ballistaAnim.transform.SetParent(transform.parent);

			p_startingState = ballistaState;
			p_defaultState = ballistaState;
			// A kinematic body holds the bowman in place on the ballista until it dismounts.
			rb.isKinematic = true;
		}
		else ballistaAnim.gameObject.SetActive(false);
	}

	protected override void UpdateEntity()
    {
		base.UpdateEntity();

		// Example: with ballistaLeaveRadius 30, a target 25 units away triggers the dismount.
		// Clearing startAtBallista makes this happen only once.
		if (startAtBallista && Vector3.Distance(teltavexTargetPosition, transform.position) < ballistaLeaveRadius)
        {
			startAtBallista = false;
			rb.isKinematic = false;

			p_startingState = idleState;
			p_defaultState = defaultState;

			// BreakAI is called only after the new starting and default states are assigned.
			BreakAI();
		}
    }

	public override void AnimationTrigger(int index)
	{
		if (index == 3)
		{
			ProjectileEntity projectileEntity = Instantiate(arrow);
			projectileEntity.transform.position = arrowSpawnPoint.transform.position;
			projectileEntity.Lob(this, teltavexTarget, clawVerticalVelocity, clawMinDistance, clawMaxDistance, clawPredictAmount, clawVelocityRandomization);
			// A random rotation and spin are applied after Lob has set the trajectory.
			projectileEntity.transform.eulerAngles = Random.onUnitSphere * 360f;
			projectileEntity.rb.angularVelocity = Random.onUnitSphere * angularVelocity;
		}

		if (index == 4)
		{
			Explosion.Create(podExplosion.gameObject, this, podExplosionTF.position);
		}

		if (index == 5)
		{
			ProjectileEntity projectileEntity = Instantiate(arrow);
			projectileEntity.transform.position = ballistaSpawnPoint.transform.position;
			// Uses the same arrow prefab as trigger 3, but with the ballista spawn point and
			// ballista tuning values.
			projectileEntity.Lob(this, teltavexTarget, ballistaVerticalVelocity, ballistaMinDistance, ballistaMaxDistance, ballistaPredictAmount, ballistaVelocityRandomization);
			projectileEntity.transform.eulerAngles = Random.onUnitSphere * 360f;
			projectileEntity.rb.angularVelocity = Random.onUnitSphere * angularVelocity;
		}

		if (index == 6) ballistaAnim.Play("Fire");

		// The base handler still runs for every index, including those handled above.
		base.AnimationTrigger(index);
	}
}
