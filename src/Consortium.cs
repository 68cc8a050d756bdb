/*
 * A crab boss that can't be speared or focused and loses health through its knots. Each entity
 * update aims the head and gun at the player's center and the tentacle look target at the player
 * at a fixed local height. It then removes one destroyed knot and charges that knot's share of
 * health, and records whether the player stands on top, which freezes its facing. Animation event
 * 0 fires a flare within a limited aim cone, and death detaches a riding player before the
 * climbable back is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Consortium : Crab
{
	public Transform gunLookTransform; //for head and gun
	public Transform tentacleLookTransform; //for all parent tentacles
	public Transform tentacleFollowTransform; //follows look pos but has set y
	public ProjectileEntity flareBullet;
	public Transform flareBulletSpawnPoint;
	public float maxAimCorrection;
	public float flareBulletSpeed = 30f;
	public float tentacleLookPositionY = 10.2f;
	public ParticleSystem knotDestroyedParticle;
	public List<Entity> knots;
	private float healthLossPerKnot;
	public bool playerAtop;
	public GameObject climbableBack;

	public override bool currentlySpearable
	{
		get{ return false; }
	}

	public override bool canBeFocused
	{
		get{ return false; }
	}

	protected override void Awake()
	{
		base.Awake();
		// Health is split evenly across the knots present at start; with startingHealth 300 and 4
		// knots, each lost knot costs 75.
		healthLossPerKnot = startingHealth/knots.Count;
	}

	protected override void UpdateEntity()
	{
		base.UpdateEntity();
		gunLookTransform.position = Player.singlePlayer.GetCenter();
		if(tentacleFollowTransform.gameObject.activeSelf)
		{
			tentacleLookTransform.position = Player.singlePlayer.GetCenter();
			// The world position is set first and the local y then replaced, so the target keeps
			// the player's placement in parent space but sits at tentacleLookPositionY.
			tentacleLookTransform.localPosition = new Vector3(tentacleLookTransform.localPosition.x, tentacleLookPositionY, tentacleLookTransform.localPosition.z);
		}
		UpdateKnots();
		playerAtop = PlayerAtop();
	}

	public bool PlayerAtop()
	{
		// True only while teltavex is set, the player is more than 18 units above this object and
		// within 15 units of it horizontally.
		if(teltavex && Player.singlePlayer.transform.position.y > this.transform.position.y + 18f)
		{
			return Vector3.Distance(Player.singlePlayer.transform.position.ZeroY(), this.transform.position.ZeroY()) < 15f;
		}
		return false;
	}

	public override void AnimationTrigger(int index)
	{
		switch(index)
		{
			case(0)://fire bullet
				ProjectileEntity projectile = Instantiate(flareBullet);
				projectile.transform.position = flareBulletSpawnPoint.transform.position;
				Vector3 target = (teltavexTarget.GetCenter() - projectile.transform.position).normalized;
				// The shot leaves along the spawn point's forward, turned toward the target by at
				// most maxAimCorrection degrees; with 10 and a target 30 degrees off, it flies 10
				// degrees off forward.
				Vector3 spinTarget = Vector3.RotateTowards(flareBulletSpawnPoint.transform.forward, target, (Mathf.Deg2Rad * maxAimCorrection), 0f);
				projectile.Launch(this, spinTarget.normalized * flareBulletSpeed);
				break;
		}
	}

	public override bool bouncePlayer
	{
		get{ return false; }
	}

	/// <summary>
	/// Remove destroyed targets from list, causes parent to lose health
	/// </summary>
	private void UpdateKnots()
	{
		for (int i = 0; i < knots.Count; i++)
		{
			if(knots[i] == null || knots[i].dead)
			{
				if(knots[i] != null)
				{
					knots[i].gameObject.SetActive(false);
					knotDestroyedParticle.transform.position = knots[i].GetCenter();
				}
				knotDestroyedParticle.Play();
				CameraController.instance.Shake(1f);
				// The break after removal handles at most one knot per frame, since Remove shifts
				// the remaining entries under the loop index.
				knots.Remove(knots[i]);
				TakeDamage(healthLossPerKnot);
				break;
			}
		}
		// Once every knot is gone, 100 damage is applied each update until the entity is dead.
		if(!dead && knots.Count == 0)
		{
			TakeDamage(100f);
		}
	}

	public override void Die(HitEvent killEvent)
	{
		if(climbableBack)
		{
			// player is riding on the back, unparent to avoid destroying them
			if(Player.singlePlayer.transform.parent == climbableBack.transform)
			{
				Player.singlePlayer.transform.parent = null;
			}
			Destroy(climbableBack);
		}
		base.Die(killEvent);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void UpdateFacing()
	{
		if(playerAtop)
			return;

		base.UpdateFacing();
	}
}
