/*
 * Handles the player after release from a grab, wall climbing, bouncing off enemies it lands on,
 * and firing projectiles and traps. OnCollisionStay starts climbs and queues entities into
 * bounceList, and BounceList later drains that list through Bounce and BounceLaunch. While
 * climbing, UpdateClimbing runs wall raycasts each frame and ends the climb through ExitClimb or
 * Jump once contact has been lost for a while. Most launchers share one aiming rule: the focused
 * enemy first, then the camera's potential focus target blended with a base direction, otherwise
 * that base direction alone. The urchin toss takes two calls: SpawnUrchinToss holds an urchin on
 * the view, and LaunchUrchinToss or LoseUrchin releases it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PelbeLia;
using DG.Tweening;
using FMOD;
using FMODUnity;
using NaughtyAttributes;
using Rewired;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public partial class Player : Character
{
	/// <summary>
	/// Restores free movement after a grab. The world position is saved before unparenting and set
	/// again after the scene move. Unity only moves root objects between scenes, so SetParent(null)
	/// has to come first.
	/// </summary>
	public override void GetReleased()
	{
		this.ForceKinematic(false);
		Vector3 position = base.transform.position;
		base.transform.SetParent(null, true);
		if (CameraController.instance)
		{
			SceneManager.MoveGameObjectToScene(base.gameObject, CameraController.instance.gameObject.scene);
		}
		base.transform.position = position;
		base.transform.localScale = Vector3.one;
		this.rb.interpolation = RigidbodyInterpolation.Interpolate;
		this.grabTransform = null;
		this.rb.useGravity = true;
		this.view.dropShadow.SetActive(true);
		this.anim.SetBool(Player.grabbedParam, false);
		this.SetPhysicalCollidersActive(true);
		base.enabled = true;
		base.transform.rotation = Quaternion.identity;
		this.grabbed = false;
		this.GetStunned(false, true, true);
		CameraController.instance.StopCutscene(0.6f, Ease.InOutCubic, false, false);
	}

	/// <summary>
	/// Each call keeps the body kinematic and pins it to its parent's origin and rotation, so it
	/// rides along with whatever holds it.
	/// </summary>
	private void UpdateGrabbed()
	{
		this.rb.isKinematic = true;
		base.transform.localPosition = Vector3.zero;
		base.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Clears the stored velocity so no motion builds up while the player is held.
	/// </summary>
	private void UpdateGrabbedFixed()
	{
		this.velocity = Vector3.zero;
	}

	/// <summary>
	/// Opens a lunge window lasting currentLungeTime. For example, 0.3 at time 10 keeps
	/// attackLungeAllowed true until 10.3, and only while attacking.
	/// </summary>
	public void AllowAttackLunge()
	{
		this.attackLungeEndTime = Time.time + this.currentLungeTime;
	}

	/// <summary>
	/// Works like AllowAttackLunge but uses a separate end time. OnCollisionStay can cut that end
	/// time short when a lunge hits a character.
	/// </summary>
	public void ForceAttackLunge()
	{
		this.forcedLungeEndTime = Time.time + this.currentLungeTime;
	}

	protected bool attackLungeAllowed => this.attacking && Time.time < this.attackLungeEndTime;

	protected bool forcedLungeAllowed => this.attacking && Time.time < this.forcedLungeEndTime;
	
	/// <summary>
	/// One unit above the feet. It is the origin for the bounce raycast and the height reference
	/// for projectile spawns.
	/// </summary>
	public override Vector3 GetCenter()
	{
		return base.transform.position + Vector3.up;
	}

	/// <summary>
	/// Sets the facing and clears both walk vectors, so the player stands still facing the given
	/// direction.
	/// </summary>
	public void CutsceneLook(Vector3 look)
	{
		this.lookVector = look;
		this.cameraRelativeWalkVector = Vector3.zero;
		this.currentWalkVector = Vector3.zero;
	}

	public Vector3 GetCameraRelativeWalkVector()
	{
		return this.cameraRelativeWalkVector;
	}

	protected override void ActivateRagdoll()
	{
		this.SwapShell(null, true, false);
	}

	/// <summary>
	/// Puppet players skip this. Otherwise the player gets startingHealth of healing, full umami,
	/// and all five affliction counters set back to zero.
	/// </summary>
	public void OnBossKilled()
	{
		if (this.isPuppetPlayer)
		{
			return;
		}
		this.Heal(this.startingHealth, false);
		singlePlayer.FillUmami();
		this.gunkAffliction = 0;
		this.venomAffliction = 0;
		this.fearAffliction = 0;
		this.bleachAffliction = 0;
		this.scourAffliction = 0;
	}

	/// <summary>
	/// While climbing, only climbCollider is active. Being stunned drops the player off at once.
	/// Otherwise a ray from 2 units behind the detector checks for a wall up to 6 units ahead.
	/// </summary>
	private void UpdateClimbing()
	{
		this.bodyCollider.enabled = !this.climbing;
		this.footCollider.enabled = !this.climbing;
		this.climbCollider.enabled = this.climbing;
		if (this.climbing)
		{
			if (this.stunned)
			{
				this.ExitClimb();
				return;
			}
			RaycastHit raycastHit = default(RaycastHit);
			bool flag = Physics.Raycast(this.climbDetector.transform.position - this.climbDetector.transform.forward * 2f, this.climbDetector.transform.forward, out raycastHit, 6f, GlobalSettings.settings.environmentLayers.value);
			// A frame counts as being on a wall when the ray hits, the surface is steeper than a
			// dot of 0.8 with up (about 37° or more from flat), and the detector is inside a
			// climbable trigger.
			if (flag && Vector3.Dot(raycastHit.normal, Vector3.up) < 0.8f && this.climbDetector.inClimbableTrigger)
			{
				this.exitClimbFrames = 0;
			}
			else
			{
				this.exitClimbFrames++;
			}
			Vector3 vector;
			// The climb lasts until 10 frames in a row fail that check. Any passing frame resets
			// the count.
			if (this.exitClimbFrames < 10)
			{
				this.climbSurfacePos = raycastHit.point;
				this.climbSurfaceNormal = raycastHit.normal;
				this.lookVector = Util.ZeroY(-this.climbSurfaceNormal);
				vector = (this.inputEnabled ? new Vector3(this.input.GetHorizontalAxis(), this.input.GetVerticalAxis()) : Vector3.zero);
				// Stick input is mapped onto the wall plane. climbGuide faces out along the
				// surface normal, so its right axis is mirrored relative to a player facing the
				// wall, which is why x is negated.
				Vector3 vector2 = -this.climbGuide.right * vector.x + this.climbGuide.up * vector.y;
				RaycastHit raycastHit2;
				// Checks ahead in the input direction. The first ray starts 6 units out from the
				// wall and 3 along the input and casts back into the wall. The fallback ray starts
				// past an edge and casts back against the input to catch corners. Climb and cling
				// forces are applied only if one of them lands on a climbable object.
				bool flag2 = Physics.Raycast(base.transform.position + this.climbSurfaceNormal * 6f + vector2.normalized * 3f, -this.climbSurfaceNormal, out raycastHit2, 10f, GlobalSettings.settings.environmentLayers.value, QueryTriggerInteraction.Ignore);
				if (!flag2)
				{
					flag2 = Physics.Raycast(base.transform.position + vector2.normalized * 6f - this.climbSurfaceNormal * 4f, -vector2, out raycastHit2, 10f, GlobalSettings.settings.environmentLayers.value, QueryTriggerInteraction.Ignore);
				}
				if (flag2 && CanClimbOn(raycastHit2.collider.gameObject))
				{
					this.rb.AddForce(vector2.normalized * this.stats.climbForce);
					this.rb.AddForce(-raycastHit.normal * this.stats.clingForce);
				}
				if (this.climbBoost > 0f)
				{
					float magnitude = vector.magnitude;
					this.climbBoost = 0f;
				}
				this.anim.SetFloat(Player.runningParam, vector.magnitude);
				this.climbGuide.rotation = Quaternion.LookRotation(this.climbSurfaceNormal, Vector3.up);
				if (vector.magnitude > 0f)
				{
					// Turns the body toward the wall with its up axis along the input direction,
					// at a slerp rate of 3 per second.
					this.climbConstraint.transform.rotation = Quaternion.Slerp(this.climbConstraint.transform.rotation, Quaternion.LookRotation(this.climbSurfaceNormal, -this.climbGuide.right * vector.x + this.climbGuide.up * vector.y), Time.deltaTime * 3f);
				}
				if (flag)
				{
					// Points the detector into the wall so that next frame's ray follows the
					// surface as it bends.
					this.climbDetector.transform.forward = -raycastHit.normal;
					return;
				}
			}
			else
			{
				// After the 10 failed frames: if the wall ray missed or the trigger was left, and
				// the climb began more than 0.2 s ago, the player jumps off. Otherwise the climb
				// simply ends.
				this.exitClimbFrames = 0;
				if (!flag)
				{
					Debug.DrawLine(this.GetCenter(), this.GetCenter() + -this.climbConstraint.transform.forward * 4f, Color.yellow);
				}
				if (!flag || !this.climbDetector.inClimbableTrigger)
				{
					if (this.lastEnteredClimb < Time.time - 0.2f)
					{
						this.Jump();
						return;
					}
				}
				this.ExitClimb();
				return;
			}
		}
		else
		{
			// When not climbing, the detector faces the camera-relative walk direction, so it
			// probes where the player is heading. With no input it returns to its rest rotation.
			this.climbConstraint.transform.localRotation = Quaternion.identity;
			Vector3 cameraRelativeWalkVector = this.GetCameraRelativeWalkVector();
			if (cameraRelativeWalkVector.magnitude > 0f)
			{
				this.climbDetector.transform.forward = this.GetCameraRelativeWalkVector();
				return;
			}
			this.climbDetector.transform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Sets a flag that UpdateClimbing clears on its next climbing frame.
	/// </summary>
	public void ClimbBoost()
	{
		this.climbBoost = 1f;
	}

	/// <summary>
	/// Collision callbacks can run several times in one frame. Caching on frameCount limits the
	/// ground raycasts to once per frame.
	/// </summary>
	private void UpdateRaycastsIfNeeded()
	{
		if (this._frameLastUpdatedRaycasts != Time.frameCount)
		{
			this.groundDetector.UpdateRaycasts();
			this._frameLastUpdatedRaycasts = Time.frameCount;
		}
	}

	private void OnCollisionEnter(Collision coll)
	{
		this.UpdateRaycastsIfNeeded();
		// A speed roll crashes only into environment geometry that is not tagged Bouncy.
		if (this.rolling && this.isSpeedRolling && !coll.gameObject.CompareTag("Bouncy") && (GlobalSettings.settings.environmentLayers & 1 << coll.gameObject.layer) != 0)
		{
			float num = Vector3.Dot(coll.GetContact(0).normal, Vector3.up);
			// The contact must face back against the motion (dot below -0.5) and be nearly
			// vertical (dot with up between -0.5 and 0.5). Rolling head-on into a wall gives 0 and
			// -1, so the player crashes. Landing on a floor gives a dot with up of 1, so nothing
			// happens.
			if (Vector3.Dot(coll.GetContact(0).normal, this.previousVelocity.normalized) < -0.5f && num < 0.5f && num > -0.5f && coll.contacts.Length != 0)
			{
				this.CrashRolling(coll.GetContact(0).point, true);
			}
		}
		// A plunge attack in its travel state that hits an enemy switches to the landing animation
		// and stops all motion.
		if ((this.rolling || !this.onGround) && coll.gameObject.layer == Enemy.LAYER && this.attacking && this.anim.GetCurrentAnimatorStateInfo(0).IsName("PlungeTravel"))
		{
			this.anim.Play("PlungeLand");
			this.velocity = Vector3.zero;
		}
		if (!this.stunned && coll.gameObject.CompareTag(Player.electricTag))
		{
			this.Electrocute(1f, true);
			HitEvent hit = new HitEvent(this, null, 20f, 20f * coll.contacts[0].normal, base.transform.position, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.TRUE, null, null, HitEvent.AFFLICTIONTYPE.NONE, 0f, 0f, 1f, HitboxTag.NoTag);
			this.RegisterHitEvent(hit);
		}
	}

	/// <summary>
	/// Shared cooldown stamp. BounceList and the landing slip in OnCollisionStay wait 0.5 s of
	/// fixedTime after it before acting again.
	/// </summary>
	public float lastBounced { get; private set; }

	/// <summary>
	/// Drains the entities queued by OnCollisionStay. Destroyed or dead entries are removed. Live
	/// entries are removed after they are handled, unless a bounce clears the whole list. Removals
	/// are gathered and applied after the loop instead of changing the collection while it is being
	/// enumerated.
	/// </summary>
	public void BounceList()
	{
		if (this.bounceList.Count <= 0)
		{
			return;
		}
		List<Entity> list = new List<Entity>();
		foreach (Entity entity in this.bounceList)
		{
			// While the cooldown runs, processing stops and the remaining entries stay queued for
			// a later call.
			if (this.lastBounced + 0.5f > Time.fixedTime)
			{
				break;
			}
			if (!entity || entity.dead)
			{
				list.Add(entity);
			}
			else
			{
				// Bounces happen only when the entity allows it and the player is neither
				// attacking nor stunned.
				if (entity.bouncePlayer && !this.attacking && !this.stunned)
				{
					// The push points horizontally away from the entity. For enemies the x and z
					// parts are tripled and the y part comes from enemyLandBumpForce.y.
					Vector3 vector = Util.ZeroY(base.transform.position - entity.transform.position).normalized;
					vector *= this.stats.enemyLandBumpForce.x;
					if (entity is BubbleEntity)
					{
						Debug.DrawLine(base.transform.position, base.transform.position + this.lookVector * 10f, Color.green, 10f);
						// A bubble launches the player upward and forward along the view, and
						// snaps them 2.5 units above the bubble.
						this.velocity = new Vector3(this.velocity.x, this.stats.bubbleLandBumpForce, this.velocity.z) + this.view.transform.forward * this.stats.bubbleLandForwardForce;
						base.transform.position = entity.transform.position + Vector3.up * 2.5f;
					}
					else
					{
						this.velocity = new Vector3(vector.x * 3f, this.stats.enemyLandBumpForce.y, vector.z * 3f);
					}
					// When rolling, the velocity still changes, but there is no Bounce call and no
					// cooldown stamp. The entry is then just removed.
					if (!this.rolling)
					{
						this.lastBounced = Time.fixedTime;
						this.Bounce(entity);
						this.bounceList.Clear();
						break;
					}
				}
				list.Add(entity);
			}
		}
		foreach (Entity item in list)
		{
			this.bounceList.Remove(item);
		}
	}

	/// <summary>
	/// Resets the player to a fresh airborne state. It ends the stun, sets the jump and bounce
	/// stamps, clears lastOnGround so the player no longer counts as recently grounded, and
	/// restores the air action and glide.
	/// </summary>
	public void BounceLaunch()
	{
		singlePlayer.EndStun();
		this.anim.Play("Airborne");
		singlePlayer.groundDetector.UpdateRaycasts();
		this.lastJumped = Time.time;
		this.lastBounced = Time.time;
		this.lastOnGround = 0f;
		this.anim.Play("Bounce");
		CameraController.instance.Rumble(afterClimbCantClimbAgainMaxTime);
		this.airActioned = false;
		this.StopGlide(false);
		this.GlideReset();
	}

	/// <summary>
	/// Plays the footstool bounce. An enemy gets a hit pause unless it is attacking. The hit's
	/// damage, poise and poise multiplier come from the stowaway mods, and the hit weight rises to
	/// Medium when FootstoolPoise is above zero.
	/// </summary>
	public void Bounce(Entity e)
	{
		this.StopLunge(false);
		this.BounceLaunch();
		this.view.PlaySound("Player/Player_Footstool");
		if (e && e is Enemy)
		{
			Enemy enemy = (Enemy)e;
			if (!enemy.attacking)
			{
				e.view.AddHitPause(HITWEIGHT.Default);
			}
			HITWEIGHT hitWeight = ((PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.FootstoolPoise) <= 0f) ? HITWEIGHT.Default : HITWEIGHT.Medium);
			HitEvent hitEvent = new HitEvent(e, singlePlayer, PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.FootstoolDamage), Vector3.zero, base.transform.position, hitWeight, HitEvent.DAMAGETYPE.MELEE, null, null, HitEvent.AFFLICTIONTYPE.NONE, 0f, PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.FootstoolPoise), PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.PoiseMulti), HitboxTag.NoTag);
			enemy.Footstool(hitEvent);
			this.OnSuccessfulHit(hitEvent);
		}
		else if (e is BubbleEntity)
		{
			// Bouncing on a bubble pops it.
			e.Die(null);
		}
		// NPCs other than Crab play their bounce-pad animation.
		if (!(e is Crab) && e is NPC)
		{
			e.view.anim.Play("Bouncepad");
		}
	}

	protected override void OnCollisionStay(Collision collision)
	{
		if (this.dead)
		{
			return;
		}
		// Climbing can start only when the after-climb cooldown is at or below zero and the player
		// is not blocking, rolling or charging a throw.
		if (!this.climbing && this.afterClimbCantClimbAgainTime <= 0f && !this.blocking && !this.rolling && !this.chargingThrow)
		{
			Vector3.Dot(collision.contacts[0].normal, -this.view.transform.forward);
			Debug.DrawRay(collision.contacts[0].point, collision.contacts[0].normal);
			// The contact must be steeper than a dot of 0.7 with up, and the player must be
			// falling faster than 0.5. The velocity must also be within 100° of the normal. For
			// example, falling straight down past a wall with normal (1,0,0) gives 90°, which
			// passes.
			if (Vector3.Dot(collision.contacts[0].normal, Vector3.up) < 0.7f && this.velocity.y < -0.5f && Vector3.Angle(this.velocity, collision.contacts[0].normal) < 100f && CanClimbOn(collision.collider.gameObject) && this.climbDetector.inClimbableTrigger)
			{
				this.EnterClimb(collision.contacts[0].normal, collision.rigidbody, collision.contacts[0].point);
			}
		}
		List<Character> list;
		// A lunge with stopLungeOnCollision that hits a living character ends the forced lunge and
		// keeps only vertical velocity. A character that is not stunned has its velocity rewound.
		if (this.view && this.lunging && this.attacking && this.currentAttackBehavior && this.currentAttackBehavior.stopLungeOnCollision && Entity.TryGetTypedEntityFromCollider<Character>(collision.collider, out list))
		{
			foreach (Character character in list)
			{
				if (!character.dead)
				{
					this.forcedLungeEndTime = Time.time;
					this.velocity = new Vector3(0f, this.velocity.y, 0f);
					if (!character.stunned)
					{
						character.RewindVelocity();
					}
				}
			}
		}
		// While attacking or retracting the spear, landing on enemies neither bounces nor slips.
		if (this.attacking || this.retractingSpear)
		{
			return;
		}
		if (this.rolling || !this.onGround)
		{
			if (collision.gameObject.layer == Enemy.LAYER)
			{
				List<Entity> list2;
				if (!Entity.TryGetEntityFromCollider(collision.collider, out list2))
				{
					return;
				}
				foreach (Entity entity in list2)
				{
					// Bubbles are always queued, with no fall-speed check.
					if (entity is BubbleEntity)
					{
						if (!this.bounceList.Contains(entity))
						{
							this.bounceList.Add(entity);
						}
					}
					else
					{
						bool flag = false;
						// A fast fall (y below -10 two frames ago) with an enemy within 3 units
						// below the center queues a bounce. Otherwise, if the player is not rising
						// and the cooldown has passed, they slide off sideways at
						// enemyLandSlipForce and keep their vertical speed.
						if (this.velocityFrom2FramesAgo.y < -10f)
						{
							Ray ray = new Ray(this.GetCenter(), -base.transform.up);
							LayerMask enemyLayers = GlobalSettings.settings.enemyLayers;
							if (Physics.Raycast(this.GetCenter(), Vector3.down, out this.bounceHit, 3f, enemyLayers, QueryTriggerInteraction.Ignore) && !this.bounceList.Contains(entity))
							{
								flag = true;
								this.bounceList.Add(entity);
							}
						}
						if (!flag && this.velocityFrom2FramesAgo.y <= 0f && this.lastBounced + 0.5f < Time.fixedTime)
						{
							Vector3 vector = Util.ZeroY(base.transform.position - entity.transform.position).normalized;
							vector *= this.stats.enemyLandSlipForce;
							this.velocity = new Vector3(vector.x, this.velocity.y, vector.z);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Rewinding is skipped while dodging, so a dodge's velocity is kept.
	/// </summary>
	public override void RewindVelocity()
	{
		if (this.dodging)
		{
			return;
		}
		base.RewindVelocity();
	}

	/// <summary>
	/// Blocking is cancelled. While the caster lives, the player walks toward it on the horizontal
	/// plane at no more than 0.4 magnitude. A caster 10 units away still gives a walk vector of
	/// length 0.4.
	/// </summary>
	private void HandleHypnosis()
	{
		if (this.currentHypnosis != null)
		{
			this.StopBlocking(false, true);
			if (this.currentHypnosis.caster && !this.currentHypnosis.caster.dead)
			{
				Vector3 vector = (this.VectorToEntity(this.currentHypnosis.caster));
				this.cameraRelativeWalkVector = Vector3.ClampMagnitude(Util.ZeroY(vector), 0.4f);
				this.currentWalkVector = this.cameraRelativeWalkVector;
			}
		}
	}

	/// <summary>
	/// Scale is reset to one only when detaching, so a parent's scale does not stay on the player
	/// after it leaves.
	/// </summary>
	private void SetParent(Transform tf)
	{
		base.transform.SetParent(tf);
		if (tf == null)
		{
			base.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Throttled, so the particles, sound and rumble play at most once per 0.5 s.
	/// </summary>
	private void ClimbStartedEffects()
	{
		if (this.lastPlayedClimbEffects < Time.time - 0.5f)
		{
			this.lastPlayedClimbEffects = Time.time;
			ParticleManager.instance.SpawnStartClimb(this.climbFXSpot.position, this.climbSurfaceNormal);
			AudioManager.PlayOneShot("Player/PlayerGrapple_Success", null, false);
			CameraController.instance.Rumble(afterClimbCantClimbAgainMaxTime);
		}
	}

	public override Collider[] physicalColliders
	{
		get
		{
			// Built lazily from the child colliders that are solid, enabled and on the root's
			// layer. Colliders belonging to an equipped shell are left out.
			if (this._physicalColliders == null)
			{
				this._physicalColliders = (from c in base.GetComponentsInChildren<Collider>()
				where !c.isTrigger && (!this.HasEquippedShell || !this.equippedShell.physicalColliders.Contains(c)) && c.enabled && c.gameObject.layer == base.gameObject.layer
				select c).ToArray<Collider>();
			}
			// A destroyed collider compares equal to null in Unity. Finding one rebuilds the whole
			// cache.
			for (int i = 0; i < this._physicalColliders.Length; i++)
			{
				if (this._physicalColliders[i] == null)
				{
					this._physicalColliders = (from c in base.GetComponentsInChildren<Collider>()
					where !c.isTrigger && (!this.HasEquippedShell || !this.equippedShell.physicalColliders.Contains(c)) && c.enabled && c.gameObject.layer == base.gameObject.layer
					select c).ToArray<Collider>();
					break;
				}
			}
			return this._physicalColliders;
		}
	}

	/// <summary>
	/// Detaches the player and moves them into the "Player_Main" scene when that scene is loaded.
	/// It resets the climb rotations and starts the cooldown that OnCollisionStay waits on before
	/// the next climb.
	/// </summary>
	private void ExitClimb()
	{
		this.SetParent(null);
		Scene sceneByName = SceneManager.GetSceneByName("Player_Main");
		if (sceneByName.IsValid())
		{
			SceneManager.MoveGameObjectToScene(base.gameObject, sceneByName);
		}
		base.transform.rotation = Quaternion.identity;
		this.climbing = false;
		this.climbConstraint.transform.localRotation = Quaternion.identity;
		this.climbDetector.transform.localRotation = Quaternion.identity;
		this.afterClimbCantClimbAgainTime = afterClimbCantClimbAgainMaxTime;
	}

	public void LaunchBubbleBullet()
	{
		// Adaptation level 2 or higher selects the mid bubble variant.
		this.LaunchBubbleBullet(0f, CrabFile.GetAdaptation(Adaptation.BubbleBullet).GetCurrentLevel() >= 2);
	}

	public void LaunchBubbleBullet(float angle = 0f, bool mid = false)
	{
		ProjectileEntity projectileEntity = UnityEngine.Object.Instantiate<ProjectileEntity>(mid ? GlobalSettings.settings.playerBubbleBulletMid : GlobalSettings.settings.playerBubbleBullet, this.offhandTransform.position, Quaternion.identity);
		projectileEntity.transform.position = this.offhandTransform.position;
		Vector3 vector = Vector3.zero;
		if (this.focusedEnemy)
		{
			vector = (this.focusedEnemy.GetFocusPos(false) - projectileEntity.transform.position).normalized;
		}
		else if (CameraController.instance.potentialFocusTarget)
		{
			vector = (CameraController.instance.potentialFocusTarget.GetCenter() - projectileEntity.transform.position).normalized;
			// The blend weight is the clamped dot of the two directions. A target dead ahead (1)
			// is aimed at fully, one 60° off (0.5) gets the halfway direction, and one at 90° or
			// behind (0) leaves lookVector unchanged.
			vector = Vector3.Lerp(this.lookVector, vector, Mathf.Clamp01(Vector3.Dot(vector, this.lookVector))).normalized;
		}
		else
		{
			vector = this.lookVector;
		}
		// Turns the shot by angle degrees around the vertical axis, for spread shots.
		vector = Quaternion.Euler(0f, angle, 0f) * vector;
		projectileEntity.Launch(this, vector.normalized * projectileEntity.defaultSpeed, null, false);
		this.bubbleShootDir.forward = vector.normalized;
		this.SnapLook(Util.ZeroY(vector).normalized);
	}

	public void LaunchTwinkle()
	{
		ProjectileEntity projectileEntity = UnityEngine.Object.Instantiate<ProjectileEntity>(GlobalSettings.settings.playerUmamiPebble);
		projectileEntity.transform.position = this.GetCenter() + Vector3.up;
		Vector3 vector = Vector3.zero;
		if (this.focusedEnemy)
		{
			vector = (this.focusedEnemy.GetFocusPos(false) - projectileEntity.transform.position).normalized;
		}
		else if (CameraController.instance.potentialFocusTarget)
		{
			vector = (CameraController.instance.potentialFocusTarget.GetCenter() - projectileEntity.transform.position).normalized;
			vector = Vector3.Lerp(this.lookVector, vector, Mathf.Clamp01(Vector3.Dot(vector, this.lookVector))).normalized;
		}
		else
		{
			vector = this.lookVector;
		}
		// Adds upward lift plus a small sideways offset, 0.2 of lookVector turned 90°. The side
		// switches on every shot, so successive pebbles alternate left and right.
		vector += Vector3.up + Quaternion.Euler(0f, this.leftTwinkle ? 90f : -90f, 0f) * this.lookVector * 0.2f;
		this.leftTwinkle = !this.leftTwinkle;
		// Launched at half the default speed, with the focused or potential target passed to
		// Launch.
		projectileEntity.Launch(this, vector.normalized * projectileEntity.defaultSpeed * 0.5f, (this.focusedEnemy ? this.focusedEnemy : CameraController.instance.potentialFocusTarget), false);
		projectileEntity.view.PlaySound("Player/Tech/SnailSanctum_Projectile_Fire");
		this.bubbleShootDir.forward = vector.normalized;
		this.SnapLook(Util.ZeroY(vector).normalized);
	}

	public void SpawnUrchinToss()
	{
		// The level is one-based and the prefab array is zero-based, so level 1 uses index 0.
		int num = CrabFile.GetAdaptation(Adaptation.UrchinToss).GetCurrentLevel() - 1;
		// The urchin is parented to the view and held 3 units above the center until
		// LaunchUrchinToss or LoseUrchin releases it.
		this.urchin = UnityEngine.Object.Instantiate<UrchinTossUrchin>(GlobalSettings.settings.playerUrchinToss[num], this.view.transform);
		this.urchin.source = this;
		this.urchin.transform.position = this.GetCenter() + Vector3.up * 3f;
		this.SnapLook(Util.ZeroY(this.GetProjectileLaunchDir()).normalized);
	}

	/// <summary>
	/// Uses the same aiming rule as the launchers, measured from the feet, with no yaw offset. With
	/// no target it returns lookVector.
	/// </summary>
	public Vector3 GetProjectileLaunchDir()
	{
		Vector3 vector = this.lookVector;
		if (this.focusedEnemy)
		{
			vector = (this.focusedEnemy.GetFocusPos(false) - base.transform.position).normalized;
		}
		else if (CameraController.instance.potentialFocusTarget)
		{
			vector = (CameraController.instance.potentialFocusTarget.GetCenter() - base.transform.position).normalized;
			vector = Vector3.Lerp(this.lookVector, vector, Mathf.Clamp01(Vector3.Dot(vector, this.lookVector))).normalized;
		}
		return vector;
	}

	public void LaunchUrchinToss()
	{
		if (!this.urchin)
		{
			return;
		}
		// startingAngle is in the view's local space, so the throw follows the player's facing.
		Vector3 vector = this.view.transform.TransformVector(this.urchin.startingAngle);
		Vector3 vector2 = vector.normalized * this.urchin.defaultSpeed;
		Vector3 vector3 = Util.ZeroY(vector2);
		float num = 100f;
		if (this.focusedEnemy)
		{
			num = Vector3.Distance(Util.ZeroY(this.focusedEnemy.transform.position), Util.ZeroY(base.transform.position));
		}
		else if (CameraController.instance.potentialFocusTarget)
		{
			num = Vector3.Distance(Util.ZeroY(CameraController.instance.potentialFocusTarget.transform.position), Util.ZeroY(base.transform.position));
		}
		// Only the horizontal speed scales with target distance, from 0.1 to 1 over 5 to 15 units.
		// For example, 10 units gives 0.5, 3 units is raised to the 0.1 floor, and no target (100)
		// gives the full 1. Vertical speed stays the same, so nearer throws land shorter.
		vector3 *= Mathf.Clamp(Mathf.InverseLerp(5f, 15f, num), 0.1f, 1f);
		this.urchin.Launch(this, vector3 + Vector3.up * vector2.y, null, false);
		this.urchin.transform.SetParent(null);
		this.urchin.rb.isKinematic = false;
		this.urchin.physicalColliders[0].enabled = true;
		this.urchin.rb.angularVelocity = this.urchin.transform.TransformVector(new Vector3(this.urchin.startingRotation, 0f, 0f));
		// Clearing the reference makes a repeated launch or LoseUrchin do nothing.
		this.urchin = null;
	}

	public void LaunchBobbitTrap()
	{
		base.StartCoroutine(this.LaunchBobbitTrapRoutine(0f));
	}

	private IEnumerator LaunchBobbitTrapRoutine(float spawnAngle = 0f)
	{
		// A positive angle waits one frame and a negative angle waits two, which staggers traps
		// spawned together. Only the straight-ahead trap turns the player.
		if (spawnAngle != 0f)
		{
			yield return null;
			if (spawnAngle < 0f)
			{
				yield return null;
			}
		}
		RaycastHit raycastHit = default(RaycastHit);
		bool bobbitPlacementFailed = false;
		Vector3 vector = Util.ZeroY(this.GetProjectileLaunchDir());
		if (spawnAngle == 0f)
		{
			this.SnapLook(vector);
		}
		vector = Quaternion.Euler(0f, spawnAngle, 0f) * vector;
		BobbitTrap bobbit = UnityEngine.Object.Instantiate<BobbitTrap>(GlobalSettings.settings.playerBobbitTrap, this.view.transform);
		this.bobbitQueue.Enqueue(bobbit);
		// At most 9 traps stay queued. The oldest is always dequeued, but it is only ended if it
		// has not grabbed an enemy.
		if (this.bobbitQueue.Count > 9)
		{
			BobbitTrap bobbitTrap = this.bobbitQueue.Dequeue();
			if (bobbitTrap && !bobbitTrap.grabbedEnemy)
			{
				bobbitTrap.End();
			}
		}
		bobbit.transform.forward = vector;
		bobbit.transform.SetParent(null, true);
		Vector3 spawnPos = transform.position;
		float minDistance = 1f;
		float maxDistance = 15f;
		float speed = 0.5f;
		bobbit.transform.position = (spawnPos + vector * minDistance);
		float t = 0f;
		// Slides the trap from 1 to 15 units out over 0.5 s. For example, at t = 0.5 it is 1 + 14
		// × 0.5 = 8 units away.
		while (t < 1f && !bobbitPlacementFailed)
		{
			t += Time.deltaTime / speed;
			if (!bobbitPlacementFailed)
			{
				Vector3 vector2 = spawnPos + vector * (maxDistance - minDistance) * t + vector * minDistance;
				// Each step casts a sphere of radius 0.5 down from 10 units above the trap's
				// current height. The slide stops on a miss, on a slope of 80° or more, or on a
				// height change above 1 unit.
				if (Physics.SphereCast(Util.ZeroY(vector2) + Vector3.up * (10f + bobbit.transform.position.y), 0.5f, Vector3.down, out raycastHit, 20f, (int)GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
				{
					if (Vector3.Angle(Vector3.up, raycastHit.normal) < 80f)
					{
						if (Mathf.Abs(bobbit.transform.position.y - raycastHit.point.y) > 1f)
						{
							Teltavex.LogError("Height failed", null);
							bobbitPlacementFailed = true;
						}
						else
						{
							bobbit.transform.position = raycastHit.point;
						}
					}
					else
					{
						Teltavex.LogError("Angle failed", null);
						bobbitPlacementFailed = true;
					}
				}
				else
				{
					Teltavex.LogError("Raycast failed", null);
					bobbitPlacementFailed = true;
				}
				// After a failure no frame is yielded: the loop ends at once and the trap activates
				// immediately.
				yield return null;
			}
		}
		// The trap activates wherever it stopped, whether the slide finished or failed.
		bobbit.Activate();
		yield break;
	}

	/// <summary>
	/// Lets a held urchin fall under physics with no launch velocity and forgets it.
	/// </summary>
	private void LoseUrchin()
	{
		if (this.urchin)
		{
			this.urchin.rb.isKinematic = false;
			this.urchin.physicalColliders[0].enabled = true;
			this.urchin = null;
		}
	}

	public void EquipGun()
	{
		// Looks up the gun shell item in the current inventory. It equips only while the static
		// Shell.gunShell is unset, so repeated calls do not create another gun shell.
		ShellCollectable shellCollectable = CrabFile.current.inventoryData["Inv_Shell_Gun"].LookupItem() as ShellCollectable;
		if (shellCollectable == null)
		{
			Teltavex.LogError("NO SHELL FOUND", this);
			return;
		}
		if (Shell.gunShell == null)
		{
			Shell.gunShell = shellCollectable.Equip();
			shellCollectable.InsureShell(false);
		}
	}

	public void ShootGun()
	{
		this.anim.Play("GunShoot");
		if (this.HasEquippedShell && this.equippedShell is ShellGun)
		{
			((ShellGun)this.equippedShell).muzzleFire.Play();
		}
		CameraController.instance.Shake(3f);
		ProjectileEntity component = UnityEngine.Object.Instantiate<GameObject>(GlobalSettings.settings.playerGunBullet.gameObject).GetComponent<ProjectileEntity>();
		// The bullet spawns at the feet, or at the equipped shell's SFX origin when there is one.
		component.transform.position = base.transform.position;
		if (this.HasEquippedShell)
		{
			component.transform.position = this.equippedShell.view.SFXOrigin.position;
		}
		Vector3 vector = Vector3.zero;
		// The base aim is the shell's SFX origin forward, or lookVector with no shell. It goes
		// through the same focus and blend rule as the other launchers.
		Vector3 aimForward = this.HasEquippedShell ? this.equippedShell.view.SFXOrigin.forward : this.lookVector;
		if (this.focusedEnemy)
		{
			vector = (this.focusedEnemy.GetFocusPos(false) - component.transform.position).normalized;
		}
		else if (CameraController.instance.potentialFocusTarget)
		{
			vector = (CameraController.instance.potentialFocusTarget.GetCenter() - component.transform.position).normalized;
			vector = Vector3.Lerp(aimForward, vector, Mathf.Clamp01(Vector3.Dot(vector, aimForward))).normalized;
		}
		else
		{
			vector = aimForward;
		}
		this.SnapLook(Util.ZeroY(vector));
		component.Launch(this, vector.normalized * component.defaultSpeed, null, false);
	}
	
	private void OnDrawGizmos()
	{
		// Editor gizmos. The right sphere is green while the player cannot be damaged, the left
		// one is yellow when a tech roll is possible, and the top one is white when a dodge is
		// buffered.
		Gizmos.color = (!this.canBeDamaged ? Color.green : Color.red);
		Gizmos.DrawSphere(base.transform.position + Vector3.up * 3f + this.view.transform.right * 2f, 1f);
		Gizmos.color = (this.canTechRoll ? Color.yellow : Color.blue);
		Gizmos.DrawSphere(base.transform.position + Vector3.up * 3f + -this.view.transform.right * 2f, 1f);
		Gizmos.color = (this.dodgeBuffered ? Color.white : Color.gray);
		Gizmos.DrawSphere(base.transform.position + Vector3.up * 3f + this.view.transform.up * 2f, 1f);
	}
}
