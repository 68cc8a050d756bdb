/*
 * A crab that drives an IK rig holding two props. The debt ball is a separate DraggableBall
 * created in Awake and chained to debtBallChainOrigin. Each physics step copies its position and
 * the cached tea ball position onto the IK targets, and the late update points the ball's up axis
 * away from the chain origin. Gunk puddles are placed by a ground ray and each one dies after 15
 * seconds, or all of them go together on death or destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations.Rigging;

public class Duchess : Crab
{
	public int maxGunkPuddles = 5;
	List<GunkPuddle> gunkPuddles = new List<GunkPuddle>();
	public Rig rig;
	public GunkPuddle gunkPuddle;
	public Transform teaBallIK;
	public Transform debtBallIK;
	public DraggableBall draggableBallPrefab;
	DraggableBall debtBallTarget;
	public Transform debtBallFollowTarget;
	public Transform debtBallChainOrigin;

	public Transform teaBallCenter;
	public Transform vomitSpot;
	public Collider teaBallBoundsCollider;
	Vector3 gunkZfightOffset = new Vector3(0f,0f,0f);
	Vector3 cachedTeaballPosition;
	public bool dragging;
	bool playedGrabBanter;

	protected override void Awake()
	{
		base.Awake();
		debtBallTarget = Instantiate(draggableBallPrefab, debtBallFollowTarget.position, Quaternion.identity);
		debtBallTarget.attachedTransform = debtBallChainOrigin;
	}

	protected override void UpdateEntity()
	{
		// The IK rig has effect only while there is an teltavex target.
		rig.weight = teltavexTarget ? 1 : 0;
		base.UpdateEntity();
	}

	protected override void PhysicsUpdate()
	{
		// Re-applies the last SetTeaballPosition result each physics step; before any call, the
		// cached value is the world origin.
		teaBallIK.position = cachedTeaballPosition;
		debtBallIK.position = debtBallTarget.transform.position;
		base.PhysicsUpdate();
	}

	protected override void UpdateEntityLate()
	{
		UpdateDebtBallPosition();
		base.UpdateEntityLate();
	}

	public void UpdateDebtBallPosition()
	{
		debtBallIK.transform.up = -(debtBallChainOrigin.position - debtBallIK.position);
	}

	public void SetTeaballPosition()
	{
		if(teltavexTarget)
		{
			// Leads the target by 0.2 seconds of its velocity and sits 2 units back along
			// lookVector, then is clamped into the bounds collider.
			teaBallIK.position = teltavexTarget.transform.position + (teltavexTarget.rb.velocity * 0.2f) - lookVector * 2f;
			teaBallIK.position = teaBallBoundsCollider.ClosestPoint(teaBallIK.position);
			cachedTeaballPosition = teaBallIK.position;
		}
	}

	public void SpawnGunkPuddle()
	{
		SpawnGunkPuddle(teaBallCenter);
	}

	public void SpawnGunkPuddleVomit()
	{
		SpawnGunkPuddle(vomitSpot);
	}

	public void StartDragging()
	{
		dragging = true;
		view.anim.SetFloat("Dragging", 1);
	}

	public void StopDragging()
	{
		dragging = false;
		view.anim.SetFloat("Dragging", 0);
	}

	public void SpawnGunkPuddle(Transform tf)
	{
		// Created under this object, then detached while keeping its world position.
		GunkPuddle gunk = Instantiate(gunkPuddle, transform);
		gunk.transform.SetParent(null, true);
		RaycastHit hit;

		// The ray starts 1 above the spot and reaches 20 down on ground layers; with no hit,
		// hit.collider is null and the spot itself is used.
		Physics.Raycast(tf.position + Vector3.up, Vector3.down, out hit, 20f, GlobalSettings.settings.groundLayers.value, QueryTriggerInteraction.Ignore);
		if(hit.collider)
			gunk.transform.position = hit.point;
		else
			gunk.transform.position = tf.position;

		gunk.transform.position += gunkZfightOffset;
		gunk.transform.rotation = Quaternion.Euler(0, Random.value * 360f, 0);
		GameManager.instance.StartCoroutine(DestroyGunkPuddleAfterTimer(gunk));

		gunkPuddles.Add(gunk);
		// Each later puddle sits 0.001 higher, so overlapping puddles never share a height.
		gunkZfightOffset.y += .001f;
	}

	IEnumerator DestroyGunkPuddleAfterTimer(GunkPuddle p)
	{
		yield return new WaitForSeconds(15);
		if(p)
		{
			p.Die();
		}
	}

	void DestroyAllGunkPuddles()
	{
		for (int i = 0; i < gunkPuddles.Count; i++)
		{
			if(gunkPuddles[i])
			{
				gunkPuddles[i].Die();
			}
		}
		gunkPuddles.Clear();
	}

	protected override void OnDestroy()
	{
		// The ball was created without a parent, so it has to be destroyed here together with this
		// object.
		if(debtBallTarget && debtBallTarget.gameObject)
		{
			Destroy(debtBallTarget.gameObject);
		}
		DestroyAllGunkPuddles();
		base.OnDestroy();
	}

	public override void Die(HitEvent killEvent)
	{
		DestroyAllGunkPuddles();
		HideOnDeath();
		base.Die(killEvent);
	}

	protected override IEnumerator DieRoutine(HitEvent killEvent)
	{
		yield return new WaitForSeconds(.01f);
		yield return DieVisuallyRoutine();
		yield return new WaitForSeconds(1f);
		yield return new WaitForSeconds(.01f);
		Destroy(gameObject);
	}

	public void TryPlayGrabBanter()
	{
		// The grab banter plays once per instance.
		if(!playedGrabBanter)
		{
			playedGrabBanter = true;
			DialogueManager.instance.StartFightBanter("Duchess_Combat_Banter_Grab");
		}
	}

	public void HitSelfInFace()
	{
		// Deals 50 heavy melee damage from itself with no knockback, plus 30 extra poise.
		HitEvent hit = new HitEvent(this, null, 50f, Vector3.zero, GetCenter(), HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.MELEE, null, null, HitEvent.AFFLICTIONTYPE.NONE, 0, 0);
		hit.extraPoise = 30f;
		this.RegisterHitEvent(hit);
	}

	// Since the ledge detector is detecting the tea and passing it off as a cliff
	public override bool FacingCliff(Vector3 dir, float distance, float minCliffHeight, bool detailed = false, float minDetailedDistance = 5f, bool debug = false)
	{
		if(dir.magnitude == 0)
		{
			return false;
		}

		if(!ledgeDetector)
			return false;

		// The detailed and debug parameters are not forwarded; fixed false flags and 5 are passed
		// instead.
		return ledgeDetector.FacingLedge(dir, distance, minCliffHeight, false, false, 5f);
	}
}
