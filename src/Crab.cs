/*
 * Base behaviour for legged enemies: physics-driven chasing that bends the move force onto the
 * ground, halts at cliffs and steep slopes and swaps collider friction materials, plus facing,
 * gravity and hit reactions tied to a procedural leg rig. UpdateMovement turns leg IK on while the
 * crab chases, has teltavex, is forced, or is within five seconds of DropTeltavex. Subclasses
 * react to AnimationTrigger indices, with the shared enum values kept at 100 and up.
 */
using UnityEngine;

public class Crab : Enemy
{
	/// <summary>
	/// Indices passed to AnimationTrigger, which BossBanter entries match by playOnAnimationTrigger.
	/// They start at 100, clear of the small indices that animation clip events send.
	/// </summary>
	public enum AnimationEvents
	{
		FirthDeathBanter = 100,
		FirthTeleport = 101,
	}

	[HideInInspector]
	private ProceduralLegController _legController;
	public ProceduralLegController legController
	{
		get
		{
			// Looked up lazily and cached; while no child controller exists, the lookup repeats on
			// every access.
			if(_legController == null)
			{
				_legController = GetComponentInChildren<ProceduralLegController>();
			}
			return _legController;
		}
	}

	public bool debugPathfinding;
	public bool useOverrideFrictionMaterial;
	private bool? _wasFriction = null;
	private bool droppedTeltavex;

	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(pathfindingTarget, 1f);
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void UpdateNavigation()
	{
		//do nothing so crabs dont break navmesh
		//progress navigation disabled in base class
	}

	protected override void UpdateGravityDead()
	{
		// Gravity follows stats.gravityOnDeath and is written only when it differs.
		if(rb && rb.useGravity != stats.gravityOnDeath)
		{
			rb.useGravity = stats.gravityOnDeath;
		}
	}

	protected override void UpdateGravity()
	{
		if(dead)
		{
			UpdateGravityDead();
			return;
		}

		// Gravity is off when forced off, when swimming and not stunned, or when the ground
		// detector touches ground; otherwise it is on, and writes happen only on change.
		if(forceNoGravity || ((canSwim && !stunned) || (groundDetector != null && groundDetector.touchingGround)))
		{
			if(rb.useGravity)
			{
				rb.useGravity = false;
			}
		}
		else if(!rb.useGravity)
		{
			rb.useGravity = true;
		}
	}

	protected override void UpdateMovement()
	{
		if(legController != null)
		{
			// Leg IK keeps running for the five seconds after teltavex is dropped, so the legs do not
			// freeze mid-walk.
			bool legIK = !dead && (teltavex || pathfinding || forceIKActive || droppedTeltavex);
			if(legController.active != legIK)
				legController.active = legIK;
		}

		bool friction = false;
		if(pathfinding)
		{
			Vector3 vector = vectorToPathfindingTarget;
			// Force magnitude is moveForce times chaseSpeedMultiplier, e.g. 10 × 1.5 = 15.
			Vector3 moveVector = vector.normalized * moveForce * chaseSpeedMultiplier;

			if(vector.magnitude > minChaseDistance)
			{
				if(!canSwim)
				{
					if(groundDetector != null && onGround)
					{
						// Projecting onto the ground plane and rescaling keeps that 15 while
						// following the slope; off the ground the vector is flattened onto the
						// horizontal plane instead.
						moveVector = Vector3.ProjectOnPlane(moveVector, groundDetector.groundNormal).normalized * moveVector.magnitude;
					}
					else
					{
						moveVector = Vector3.ProjectOnPlane(moveVector, Vector3.up).normalized * moveVector.magnitude;
					}
				}

				Debug.DrawLine(cachedSelfTransform.position, vector.normalized * 3f, Color.cyan);
				Debug.DrawLine(cachedSelfTransform.position, cachedSelfTransform.position + moveVector, Color.red);

				// Slopes of 60 degrees or more count as steep; a steep slope or a cliff ahead
				// withholds the move force and accumulates timeFacedCliff.
				bool isOnSteepSlope = groundDetector != null && Vector3.Angle(groundDetector.groundNormal, Vector3.up) >= 60;
				bool facedCliff = this.FacingCliff(rb.velocity.normalized.ZeroY(), currentLedgeAvoidanceDistance, currentLedgeAvoidanceHeight, false, 5f, true);

				if(canSwim || (!isOnSteepSlope && !facedCliff))
				{
					timeFacedCliff = 0f;
					Vector3 goalVelocity = rb.velocity;
					if(pathfindingMode == PATHFINDINGMODE.Direct) // rotate movement vector to have smooth turning in direct mode
					{
						// Direct mode turns the existing velocity toward the move direction by at
						// most rotateSpeed degrees per physics step and writes it back before the
						// force is added.
						goalVelocity = Vector3.RotateTowards(goalVelocity, moveVector, Mathf.Deg2Rad * rotateSpeed, 0f);
						if(!canSwim && groundDetector != null)
						{
							goalVelocity = Vector3.ProjectOnPlane(goalVelocity, groundDetector.groundNormal).normalized * goalVelocity.magnitude;
						}
						rb.velocity = goalVelocity;
					}

					// actual movement forces
					rb.AddForce(moveVector);
				}
				else
				{
					timeFacedCliff += Time.fixedDeltaTime;
				}

				Vector3 vel = rb.velocity;
				if(!canSwim && facedCliff)
				{
					// Horizontal velocity is zeroed only during the first half second of facing a
					// cliff; after that only the push-back below acts.
					if(timeFacedCliff <= 0.5f)
					{
						if(debugPathfinding)
						{
							PelbeLia.Teltavex.LogError(gameObject.name + " HALTING DUE TO CLIFF");
						}
						rb.velocity = new Vector3(0, vel.y, 0);
					}


					friction = true;

					// roll back
					if(vel.magnitude > 0.2f)
					{
						// Pushes back against the current horizontal motion when moving faster
						// than 0.2, otherwise against the direction to the target.
						rb.AddForce(-vel.normalized.ZeroY() * moveForce * chaseSpeedMultiplier);
					}
					else
					{
						rb.AddForce(-vector.normalized.ZeroY() * moveForce * chaseSpeedMultiplier);
					}
				}
				Debug.DrawLine(cachedSelfTransform.position, cachedSelfTransform.position + moveVector, Color.red);
			}

			if(canSwim)
			{
				// Swimmers get an extra vertical force of twice the move vector's y.
				rb.AddForce(new Vector3(0f, moveVector.y * 2f, 0f));
			}

		}
		else
		{
			timeFacedCliff = 0f;
			friction = true;
		}

		// _wasFriction starts null, so the first update always assigns materials; afterwards
		// colliders are touched only when the friction state changes.
		if(!useOverrideFrictionMaterial && (!_wasFriction.HasValue || friction != _wasFriction.Value))
		{
			foreach(Collider c in physicalColliders)
			{
				c.material = friction ? GlobalSettings.settings.frictionMaterial : GlobalSettings.settings.noFrictionMaterial;
			}
		}
		_wasFriction = friction;
	}

	#region Dropping Teltavex
	public override void DropTeltavex()
	{
		base.DropTeltavex();
		droppedTeltavex = true;
		// After five seconds EndDroppedTeltavex clears the flag; the string name must match that
		// method.
		this.Invoke("EndDroppedTeltavex", 5f);
	}

	public void EndDroppedTeltavex()
	{
		droppedTeltavex = false;
	}
	#endregion		

	protected override void UpdateFacing()
	{
		if(hasView && view.hitPauseActive)
			return;

		if(forceAimAtTarget)
		{
			lookVector = vectorToTeltavexTarget;
		}

		Vector3 goalDir = lookVector;
		// The smoothing rate climbs by 10 per second and caps at 1, so from 0 turning reaches full
		// rotateSpeed after 0.1 seconds.
		currentLookSmoothRate = Mathf.Min(currentLookSmoothRate + 10f * Time.deltaTime, 1f);
		Vector3 aim = Vector3.Slerp(viewForward, goalDir.ZeroY(), 10f * Time.deltaTime);
		if(!stunned || forceAimAtTarget)
		{
			viewForward = Vector3.RotateTowards(viewForward, aim, (rotateSpeed * Mathf.Deg2Rad * Time.deltaTime * currentLookSmoothRate), 0);
		}

		// Facing isn't written during a lunge whose attack behaviour controls rotation, and a zero
		// vector is skipped because it has no direction.
		if(!lunging || currentAttackBehavior == null || !currentAttackBehavior.lungeControlsRotation)
		{
			if(viewForward != Vector3.zero)
				transform.forward = viewForward;
		}
	}

	protected override bool ProcessHitEvent(HitEvent e)
	{
		if(e.blockedByShield)
		{
			// Shield-blocked hits still kick the legs; unblocked hits with damage or knockback
			// also flash the view.
			if(legController)
				ProceduralLegController.Punt(10f, e.knockback, legController);
		}
		else if(e.damage > 0f || e.knockback.magnitude > 0f)
		{
			if(legController)
				ProceduralLegController.Punt(10f, e.knockback, legController);
			view.Flash();
		}

		return base.ProcessHitEvent(e);
	}

	public Shell GetWornShell()
	{
		// Returns the last Shell found among the death drops, or null when none has one.
		int dropLength = dropOnDeath.Length;
		Shell worn = null;
		for (int i = 0; i < dropLength; i++)
		{
			Shell shell = dropOnDeath[i].GetComponent<Shell>();
			if(shell)
			{
				worn = shell;
			}
		}
		return worn;
	}
}
