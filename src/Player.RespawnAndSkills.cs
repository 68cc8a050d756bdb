/*
 * Handles falling out of the level and respawning, tracks the player's recent ground positions to
 * choose a respawn point, saves what the player drops on death, and holds several combat and
 * movement helpers. UpdateSafeZone keeps a trail of grounded positions in safeSpotCache and points
 * currentSafeSpot at the second-newest one. FallOffCliff deals damage and counts rapid repeat
 * falls. If the player survives, it runs RespawnFromCliffRoutine, which hands
 * RespawnFromCliffRoutine2 to the black fade loader. RespawnFromCliff then calls
 * EnsureSafeSpotIsActuallySafe and teleports the player. The respawningFromCliff flag is shared by
 * these steps and stops a second respawn from starting while one is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelbeLia;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using NaughtyAttributes;
using Rewired;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

public partial class Player : Character
{
	protected float currentMaxWalkSpeed = 21;

	private float maxBufferedActionTime = 1.5f;

	protected List<InputCacheEntry> inputCache = new List<InputCacheEntry>();

	/// <summary>
	/// Holds one queued input type, which TryRunBufferedAction reads and then discards.
	/// </summary>
	public class BufferedAction
	{
		public ACTIONTYPE actionType;

		public BufferedAction(ACTIONTYPE actionType)
		{
			this.actionType = actionType;
		}

		public enum ACTIONTYPE
		{
			ATTACK = 0,
			HEAVYATTACK = 1,
			UMAMIATTACK = 2,
			DODGE = 3,
			DRINK = 4,
			JUMP = 5,
			EBBANDFLOW = 6,
			SHELLSPELL = 7
		}
	}

	/// <summary>
	/// Stamps a walk vector with Time.time when it is built, so an entry's age can be measured
	/// later.
	/// </summary>
	public class InputCacheEntry
	{
		public Vector3 walkVector { get; protected set; }

		public float time { get; protected set; }

		public InputCacheEntry(Vector3 walkVector)
		{
			this.walkVector = walkVector;
			time = Time.time;
		}
	}
	/// <summary>
	/// Grounded positions in order from oldest to newest. UpdateSafeZone appends to it and trims
	/// the front, and ForceSafeSpot empties it.
	/// </summary>
	protected List<Vector3> safeSpotCache = new List<Vector3>();

	private string rollVelocityParam = "Velocity";

	private bool descending = true;

	/// <summary>
	/// The setter raises the LoadingScreen flag only on a change from true to false, which is when
	/// RespawnFromCliff finishes.
	/// </summary>
	public bool respawningFromCliff
	{
		get => _respawningFromCliff;
		set
		{
			if (_respawningFromCliff != value && _respawningFromCliff)
				LoadingScreen.playerRespawningFromCliff = true;
			_respawningFromCliff = value;
		}
	}

	/// <summary>
	/// The handler subscribed here removes itself when it runs, so each fall restores the camera
	/// once, after the next level load completes.
	/// </summary>
	public void FallIntoToilet()
	{
		CancelThrow(false);
		CameraController.instance.StopCutscene(0.6f, Ease.InOutCubic, false);
		CameraController.instance.state = CameraController.CameraState.Deathpit;
		view.PlaySound("Environment/Toilet");
		EventInstance eventInstance = AudioManager.PlayOneShotSource("PlayerFall");
		eventInstance.setParameterByName("Dies", 0.0f);
		GameManager.events.OnLevelLoadingComplete += FinishFallingIntoToilet;
	}

	private void FinishFallingIntoToilet()
	{
		CameraController.instance.state = CameraController.CameraState.TrackingPlayer;
		GameManager.events.OnLevelLoadingComplete -= FinishFallingIntoToilet;
	}

	public void FallOffCliff(bool dealDamage = true)
	{
		// A fall during loading or during a respawn already underway only snaps the player back to
		// currentSafeSpot. This keeps a second respawn routine from starting.
		if (GUIManager.instance.IsLoading() || respawningFromCliff)
		{
			velocity = Vector3.zero;
			velocity = Vector3.zero;
			LevelDirector.SetPlayerPosition(currentSafeSpot);
			return;
		}
		
		CameraController.instance.StopCutscene(0.6f, Ease.InOutCubic, false);
		CameraController.instance.state = CameraController.CameraState.Deathpit;
		StopFocus();

		EventInstance eventInstance;
		if (dealDamage)
		{
			// Flat 10 plus a share of starting health. For example, with startingHealth 100 and
			// cliffDamagePercentage 0.1, damage is 10 + 10 = 20. An assist option or a stowaway
			// mod lowers it to 0.
			float damage = 10 + startingHealth * stats.cliffDamagePercentage;

			if (CrabFile.current.GetAssistBool("assist_preventPitfallDamage") || PassengerManager.GetStowawayModValue(StowawayModType.PitFallDamage) > 0) damage = 0;
			
			HitEvent hitEvent = new HitEvent(
				this,
				null,
				damage,
				Vector3.zero,
				transform.position,
				HITWEIGHT.Phantom,
				HitEvent.DAMAGETYPE.TRUE
				);
			TakeDamage(hitEvent, false);
		}
		
		// A fall within 3 unscaled seconds of the last respawn counts toward the failsafe. Four
		// such falls in a row kill the player. Any slower fall, or a fall that already killed the
		// player, resets the count.
		if (!dead && Time.unscaledTime - lastRespawnedFromCliff < 3)
		{
			cliffFallCounterFailsafe += 1;

			if (cliffFallCounterFailsafe >= 4)
			{
				Die();
				cliffFallCounterFailsafe = 0;
			}
		}
		else
		{
			Debug.Log("Failsafe reset");
			cliffFallCounterFailsafe = 0;
		}
		
		eventInstance = AudioManager.PlayOneShotSource("PlayerFall");
		// Set after the damage and failsafe checks, so the sound reflects whether this fall was
		// fatal.
		eventInstance.setParameterByName("Dies", dead ? 1.0f : 0.0f);
		CancelThrow();
		
		// A fatal fall starts no respawn routine. The flag stays true, so any further fall takes
		// the early-return branch at the top.
		if (dead)
		{
			CrabFile.current.locationData.analytics.SetFallOff();
			
			respawningFromCliff = true;
			view.ApplyForceToRagdoll(Vector3.down * 0.5f + lookVector * 0.2f);
			
		}
		else
		{
			StartCoroutine(RespawnFromCliffRoutine());
		}
	}

	/// <summary>
	/// Uses realtime waits so slow-motion does not stretch the sequence. The player stays
	/// invincible and locked until RespawnFromCliffRoutine2 releases them.
	/// </summary>
	private IEnumerator RespawnFromCliffRoutine()
	{
		respawningFromCliff = true;
		MakeInvincible();
		LockMovement();
		currentWalkVector = Vector3.zero;

		yield return new WaitForSecondsRealtime(0.5f);
		StopRolling();
		velocity = Vector3.zero;
		velocity = Vector3.zero;

		yield return null;
		GUIManager.instance.Load(GUIManager.instance.blackFadeLoader, RespawnFromCliffRoutine2());
	}

	/// <summary>
	/// The player is moved first, then held for one real second. lastRespawnedFromCliff is stamped
	/// after that wait, so the 3-second failsafe window in FallOffCliff starts from the moment
	/// control returns.
	/// </summary>
	private IEnumerator RespawnFromCliffRoutine2()
	{
		groundDetector.ResetTag();
		RespawnFromCliff();
		yield return new WaitForSecondsRealtime(1f);
		
		lastRespawnedFromCliff = Time.unscaledTime;
		LockMovement(false, false);
		velocity = Vector3.zero;
		StopKinematic();
		CancelInvincibility();
	}

	/// <summary>
	/// Re-checks the trail for a better spot before placing the player facing the last grounded
	/// direction. Clearing the flag last also triggers the LoadingScreen flag through the setter.
	/// </summary>
	private void RespawnFromCliff()
	{
		EnsureSafeSpotIsActuallySafe();
		LevelDirector.SetPlayerPosition(currentSafeSpot, lastGroundedForwardDirection);

		CameraController.instance.CenterDefaultCamera(true, true, 0);
		CameraController.instance.state = CameraController.CameraState.TrackingPlayer;
		GameManager.events.PlayerRespawned();
		respawningFromCliff = false;
	}

	public void AquireFirstFishingline()
	{
		CrabFile.current.unlocks[SkillWorldUnlocks.String].unlocked = true;
	}

	/// <summary>
	/// Emptying the trail stops EnsureSafeSpotIsActuallySafe from choosing an older spot.
	/// UpdateSafeZone then needs three new samples before it changes currentSafeSpot again.
	/// </summary>
	public void ForceSafeSpot(Vector3 position)
	{
		safeSpotCache.Clear();
		currentSafeSpot = position;
		lastGroundedPosition = position;
		lastGroundedForwardDirection = view.transform.forward;
	}

	public void UpdateSafeZone()
	{
		// This condition governs the whole if/else-if below. A sample is taken only while the
		// player stands on stable, dry ground with no other special state active.
		if (!dead && !respawningFromCliff && onGround && !climbing && !waterDetector.touchingWater && !groundedFailsafeActive && !stunned)
		if (safeSpotCache.Count == 0)
		{
			// make sure the player isn't hovering over nothing
			if (!groundDetector.groundObject || groundDetector.onMovingPlatform)
				return;

			safeSpotCache.Add(transform.position);
		}
		else if((safeSpotCache[safeSpotCache.Count - 1] - transform.position).ZeroY().magnitude > 1)
		{
			// make sure the player isn't hovering over nothing
			if (!groundDetector.groundObject || groundDetector.onMovingPlatform)
				return;


			safeSpotCache.Add(transform.position);
			
			if (safeSpotCache.Count >= 3)
			{
				safeSpotActive = true;
				// The second-newest sample is used rather than the current position. For example,
				// with the trail [A, B, C], currentSafeSpot becomes B, a point the player has
				// already moved on from.
				currentSafeSpot = safeSpotCache[safeSpotCache.Count - 2];
			}

			// Drops the oldest entries once the trail passes maxSafeSpotCacheSize, which is 100.
			while (safeSpotCache.Count > maxSafeSpotCacheSize)
				safeSpotCache.RemoveAt(0);
		}
	}

	private float lastStartedTestInteract = -99;
	

	/// <summary>
	/// Walks from the second-newest sample back to the oldest. It takes the first spot whose ground
	/// passes CheckSafeSpotArea and that has no enemy collider within 15 units. If no spot passes,
	/// or fewer than three samples exist, currentSafeSpot is left unchanged.
	/// </summary>
	public void EnsureSafeSpotIsActuallySafe()
	{
		if (safeSpotCache.Count >= 3)
		{
			for (int i = safeSpotCache.Count - 2; i >= 0; i--)
			{
				var spot = safeSpotCache[i];
				if (CheckSafeSpotArea(spot))
				{
					int hits = Physics.OverlapSphereNonAlloc(spot, 15, dummy, GlobalSettings.settings.enemyLayers, QueryTriggerInteraction.Ignore);
					if (hits <= 0)
					{
						currentSafeSpot = spot;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Casts five rays downward, 72 degrees apart (0, 72, 144, 216 and 288), each starting 0.5
	/// units out from the spot and 5 units up, with a reach of 15. Every ray must hit environment,
	/// and every hit surface must be flatter than maxSlopeWalkAngle.
	/// </summary>
	private bool CheckSafeSpotArea(Vector3 spot)
	{
		int sectors = 5;
		
		for (int i = 0; i < sectors; ++i)
		{
			float angle = 360f / sectors * i;

			if (Physics.Raycast(spot + Util.DegreesToVector3(angle) * 0.5f + Vector3.up * 5, Vector3.down, out safeSpotHit, 15, GlobalSettings.settings.environmentLayers))
			{
				if (Vector3.Angle(Vector3.up, safeSpotHit.normal) >= stats.maxSlopeWalkAngle)
					return false;
			}
			else
				return false;
		}

		return true;
	}

	/// <summary>
	/// Moves the whole Clips balance out of the wallet into the saved corpseBreadClips value.
	/// </summary>
	public void CollectMPForCorpse()
	{
		int tempClipAmount = CrabFile.current.inventoryData.wallet.GetCurrencyAmount(InventoryData.CURRENCY.Clips);
		CrabFile.current.inventoryData.wallet.SetCurrency(InventoryData.CURRENCY.Clips, 0);
		CrabFile.current.SetInt("corpseBreadClips", tempClipAmount);
	}

	public void SetCorpseValues()
	{
		// Reset first, so the previous corpse's value is gone unless CollectMPForCorpse stores a
		// new one below.
		CrabFile.current.SetInt("corpseBreadClips", 0);

		if (!CrabFile.current.GetAssistBool("assist_preventItemLoss"))
		{
			var sandDollarIndex = PassengerManager.GetIndexOfEquippedStowaway(StowawayModType.SandDollar);
			// An equipped SandDollar stowaway is given up instead of the clips.
			if (sandDollarIndex > -1)
			{
				PassengerManager.instance.LosePassengerAtIndex(sandDollarIndex);
				SandDollarNotif();
			}
			else
				CollectMPForCorpse();
		}
		else
		{
			PelbeLia.Teltavex.LogError("YOU CANNOT LOSE ITEMS CAUSE OF ASSIST MODE");
		}

		if (RespawnSpawnPoint.activePoint)
			CrabFile.current.SetVector3("corpseLocation", RespawnSpawnPoint.activePoint.transform.position + Vector3.up);
		else
			CrabFile.current.SetVector3("corpseLocation", currentSafeSpot);
		// The home shell is not recorded. When no shell is equipped, currentShellID returns an
		// empty string, and that empty string is stored.
		if(currentShellID != "Shell_HomeUmami")
			CrabFile.current.SetString("corpseShellName", currentShellID);
		CrabFile.current.SetInt("corpseShellHealth", currentShellHealth);
	}

	#region DeathDefiance

	public void SandDollarNotif()
	{
		GUIManager.instance.HUD.itemNotification.SandDollarNotif();
	}

	public void DeathDefiance(bool anotherCrab = true)
	{
		StartCoroutine(DeathDefianceRoutine(anotherCrab));
	}

	IEnumerator DeathDefianceRoutine(bool anotherCrab)
	{
		// Heals half of startingHealth per unscaled second for about one second, about 50% in
		// total, with umami gained at a matching rate. Restoring state and prone at the end undoes
		// the stun applied at the start.
		MakeInvincible(3);
		statusEffects.AddStatusEffect(new ElusivePrey(GlobalSettings.settings.statusEffects.elusivePreyDuration));
		GetStunned(true, true);
		GameManager.instance.SlowMo(0.1f, 1f);
		yield return new WaitForSecondsRealtime(0.5f);
		view.PlaySound("UI/Corpse_Retrieved");
		view.PlayVFX(19);
		GUIManager.instance.HUD.itemNotification.DeathDefianceNotif(anotherCrab);
		float t = 0;

		while (t < 1f)
		{
			t += Time.unscaledDeltaTime;
			Heal(Time.unscaledDeltaTime * startingHealth * 0.5f, false);
			// For example, with startingUmami 100 and umamiUnlockTotal 2, this grants about 0.5 ×
			// 300 = 150 umami over the loop.
			GainUmami(Time.unscaledDeltaTime * 0.5f * (singlePlayer.stats.startingUmami + umamiUnlockTotal * 100));
			yield return null;
		}

		state = CHARACTERSTATE.Normal;
		prone = false;
	}
	#endregion
	
	#region Attack

	public string currentShellID
	{
		get
		{
			if (HasEquippedShell)
			{
				return equippedShell.stats.shellCollectable.name;
			}
			return "";
		}
	}

	public int currentShellHealth
	{
		get
		{
			if (HasEquippedShell)
			{
				// Rounds up, so a health of 2.1 is stored as 3.
				return Mathf.CeilToInt(equippedShell.health);
			}
			return 0;
		}
	}
	#endregion
	
	public void ParseInventoryUpdated(InventoryData data)
	{
		GUIManager.instance.HUD.UpdateFishinglineText();
		GUIManager.instance.HUD.UpdateDrinkText();
	}

	/// <summary>
	/// Aims at the focused enemy first, then at the camera's potential target, and does nothing if
	/// neither exists.
	/// </summary>
	public void AutoAimAtTarget()
	{
		if (focusedEnemy)
		{
			AutoAim(focusedEnemy);
		}
		else if (CameraController.instance.potentialFocusTarget)
		{
			AutoAim(CameraController.instance.potentialFocusTarget);
		}
	}

	public void AutoAimAtTargetMantisPunch()
	{
		Entity breakable = GetNearbyMantisBreakable();

		if (breakable)
		{
			AutoAim(breakable);
		}
		else
		{
			AutoAimAtTarget();
		}
	}

	/// <summary>
	/// Returns the first prop in list order within 20 units, which is not necessarily the nearest
	/// one.
	/// </summary>
	public Entity GetNearbyMantisBreakable()
	{
		for (int i = 0; i < BreakableProp.allMantisBreakableProps.Count; i++)
		{
			if (Vector3.Distance(transform.position, BreakableProp.allMantisBreakableProps[i].transform.position) < 20)
			{
				return BreakableProp.allMantisBreakableProps[i];
			}
		}

		return null;
	}
	
	#region AdaptationStuff

	/// <summary>
	/// Only works from adaptation level 3. A nearby breakable takes priority over enemies.
	/// </summary>
	public void MantisTeleport()
	{
		if (CrabFile.GetAdaptation(Adaptation.MantisPunch).GetCurrentLevel() >= 3)
		{
			Entity focusTarget = null;
			SnapLook(GetProjectileLaunchDir().ZeroY().normalized);
			var breakable = GetNearbyMantisBreakable();
			if (breakable)
			{
				SnapLook((breakable.GetCenter() - transform.position).normalized);
				focusTarget = breakable;
			}
			else if(focusedEnemy)
			{
				focusTarget = focusedEnemy;
			}
			else if (CameraController.instance.potentialFocusTarget)
			{
				focusTarget = CameraController.instance.potentialFocusTarget;
			}

			if (focusTarget)
			{
				// The aim point is 5 units back from the target along lookVector. If environment
				// blocks the path from chest height, the player stops one unit short of the hit.
				// Otherwise the player goes to one unit above the aim point.
				Vector3 focusTargetPos = focusTarget.GetFocusPos() - lookVector * 5;

				RaycastHit hit = new RaycastHit();
				Vector3 pos = transform.position + Vector3.up;

				if (Physics.Raycast(pos, (focusTargetPos - pos).normalized, out hit, Vector3.Distance(pos, focusTargetPos),
					GlobalSettings.settings.environmentLayers.value, QueryTriggerInteraction.Ignore))
				{
					pos = hit.point - lookVector;
				}
				else
				{
					pos = focusTargetPos + Vector3.up;
				}

				
				// Settles onto ground found by a sphere cast from 10 units above. If the cast
				// misses, the unadjusted position is kept.
				if (Physics.SphereCast(pos + Vector3.up * 10, 1f, Vector3.down, out hit, 20,
					GlobalSettings.settings.environmentLayers.value, QueryTriggerInteraction.Ignore))
				{
					pos = hit.point + Vector3.up;
				}
				
				transform.position = pos;
				
			}
		}
	}
	#endregion
	
	public void TurnVisible()
	{
		CameraController.instance.TurnPlayerInvisible(false);
		CancelInvincibility();
	}
	
	
	/// <summary>
	/// Invisibility and invincibility both last one second. TurnVisible, invoked after that second,
	/// also cancels the invincibility.
	/// </summary>
	public void TurnInvisible()
	{
		CameraController.instance.TurnPlayerInvisible();
		Invoke(nameof(TurnVisible), 1f);
		MakeInvincible(1f);
		
	}
	
	
	#region Eelectrocute
	public void Eelectrocute()
	{
		// The prefab index is the adaptation level minus one, so level 1 uses the first entry.
		ProjectileEntity projectile = Instantiate(techHolder.eelectrocute[CrabFile.GetAdaptation(Adaptation.Eelectrocute).GetCurrentLevel()-1]);
		projectile.transform.position = offhandTransform.position;

		var dir = GetProjectileLaunchDir();
		projectile.Launch(this, dir.normalized * projectile.defaultSpeed);
		bubbleShootDir.forward = dir.normalized;
		SnapLook(dir.ZeroY().normalized);
	}
	
	#endregion
	
	#region Hook Eel
	public override float damageScalar => 1;

	public int maxFishingHooks
	{
		get
		{	
			int pouchAmount = CrabFile.current.inventoryData["LurePouch"].amount;
			// The pouch count is clamped into the table. For example, with a three-entry table,
			// five pouches read the last entry (index 2).
			pouchAmount = Mathf.Clamp(pouchAmount, 0, stats.maxBarbedHookCarry.Length - 1);
			return stats.maxBarbedHookCarry[pouchAmount];
		}
	}

	public void EnsureMinHooks()
	{
		int currentHook = CrabFile.current.inventoryData["BarbedHook"].amount;
		// With no hooks in the inventory, barbedHooks is left as it is.
		if (currentHook == 0) return;
		
		barbedHooks = Mathf.Min(currentHook, maxFishingHooks);
	}
	#endregion
	
	/// <summary>
	/// Applies only to hits the player creates. MELEE and RANGED scale with ATK, and UMAMI scales
	/// with MSG. PARRY, TRUE and DETECTION get no stat multiplier, and any other damage type
	/// throws. The stowaway bonuses for each matching tag add together, and the poise bonus is
	/// added to every hit.
	/// </summary>
	public void ModifyBaseDamage(HitEvent e)
	{
		if (e.createdByPlayer == false) return;
		
		if (attacking && equippedShellHammer && e.hitboxTag.HasFlag(HitboxTag.Hammer))
		{
			e.baseDamageAdditive += equippedShellHammer.stats.defStat;
		}

		switch (e.damageType)
		{
			case HitEvent.DAMAGETYPE.MELEE:
				e.statDamageMultiplierMod = playerStatBlock.CalculateDamageMod(StatBlock.StatType.ATK, stats.statBlockValues.ATKScale);
				break;
			case HitEvent.DAMAGETYPE.UMAMI:
				e.statDamageMultiplierMod = playerStatBlock.CalculateDamageMod(StatBlock.StatType.MSG, stats.statBlockValues.MSGScale);
				break;
			case HitEvent.DAMAGETYPE.RANGED:
				e.statDamageMultiplierMod = playerStatBlock.CalculateDamageMod(StatBlock.StatType.ATK, stats.statBlockValues.ATKScale);
				break;
			case HitEvent.DAMAGETYPE.PARRY:
			case HitEvent.DAMAGETYPE.TRUE:
			case HitEvent.DAMAGETYPE.DETECTION:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		if (e.hitboxTag.HasFlag(HitboxTag.ChargeAttack))
		{
			e.stowawayDamageMultiplierMod += PassengerManager.GetStowawayModValue(StowawayModType.ChargeAttackDamage);
		}
		if(e.hitboxTag.HasFlag(HitboxTag.Hammer))
		{
			e.stowawayDamageMultiplierMod +=PassengerManager.GetStowawayModValue(StowawayModType.HammerDamage);
		}
		if (e.hitboxTag.HasFlag(HitboxTag.ShellAbility))
		{
			e.stowawayDamageMultiplierMod +=PassengerManager.GetStowawayModValue(StowawayModType.ShellAbilityDamage);
		}
		e.poiseMulti += PassengerManager.GetStowawayModValue(StowawayModType.PoiseMulti);
	}

	public void ClearBufferedAction()
	{
		bufferedAction = null;
	}
	
	public void TryRunBufferedAction()
	{
		// Holding block skips the attack branch and falls through to the dodge and drink checks.
		// Whichever branch runs, the buffered action is cleared at the end.
		if (attackBuffered && !input.BlockHeld())
		{
			// if basic attack, do the attack
			if (bufferedAction.actionType == BufferedAction.ACTIONTYPE.ATTACK)
			{
				Attack("", 0, bufferedAction.actionType);
			}
			else if (bufferedAction.actionType == BufferedAction.ACTIONTYPE.EBBANDFLOW)
			{
				// Runs the named EbbAndFlow chain but records the action as a plain ATTACK.
				Attack("EbbAndFlow", 0, BufferedAction.ACTIONTYPE.ATTACK);
			}
			else if (bufferedAction.actionType == BufferedAction.ACTIONTYPE.UMAMIATTACK)
			{
				// if we're gliding then we stop it first
				if (gliding)
				{
					StopGlide();
					glideJuice = 0;
				}
				
				techHolder.InvokeTech(umamiAttack);
			}
			else if (bufferedAction.actionType == BufferedAction.ACTIONTYPE.SHELLSPELL && HasEquippedShell)
			{
				UseShellAbility();
			}
		}
		else if (dodgeBuffered)
		{
			TryBufferedDodge();
		}
		else if (drinkBuffered)
		{
			Drink();
		}
		bufferedAction = null;
	}

	#region RunSpeedCalc

	private float lastStartedWalking = -1;
	#endregion
	
	/// <summary>
	/// The default is false, so a call with no argument makes the body dynamic and wakes it.
	/// </summary>
	public void ForceKinematic(bool active = false)
	{
		rb.isKinematic = active;

		if (!active)
		{
			rb.WakeUp();
		}
	}


	public void RechargeKintsugi()
	{
		if (CrabFile.current.unlocks[SkillTreeUnlocks.Kintsugi].unlocked)
			canKintsugi = true;
	}

	public override bool TryGetBouncedByBumper(Bumper bumper)
	{
		Vector3 flatVector = Vector3.zero;
		
		// With a shell equipped, the push keeps the bumper normal's vertical part. Without one,
		// the push is flattened to horizontal and any dodge is cancelled. Both paths register a
		// zero-damage hit placed one unit opposite the push direction.
		if (HasEquippedShell) //non-pogo bounce
		{
			flatVector = bumper.GetNormal(this) * bumper.bounceForce;
			
			//temp get out of charge state
			singlePlayer.TestBlock();
			
			HitEvent bumpHit = new HitEvent(singlePlayer, null, 0, flatVector,
				transform.position - flatVector.normalized, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.TRUE);
			
			RegisterHitEvent(bumpHit);
		}
		else
		{

			flatVector = bumper.GetNormal(this).ZeroY().normalized * bumper.bounceForce;
			
			
			//get out of dodge state
			CancelDodge();
			
			//register bouncy hit event
			HitEvent bumpHit = new HitEvent(singlePlayer, null, 0, flatVector,
				transform.position - flatVector.normalized, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.TRUE);
			
			RegisterHitEvent(bumpHit);

		}
		return true;
	}
	
		#region DodgeCalculations
	private float _lastPressedDodge = -1;
	private float lastHeldDodge = -1;
	private int lastFramePressedDodge = -1;
	#endregion
	#region SpringArm
	public float leanAmount = 1, sprintingLeanAmount = 1;
	public Vector3 hipForwardVector = new Vector3(0, 1, 0);
	private float lookTiltLerpSpeed = 5f;
	public float lookTiltStrength = -10;
	public float lookTiltOffset = -10;
	
	float lerpedRunSpeedParam = 1;
	#endregion

	private float ebbAndFlowTime = -1000;

	[HideInInspector]
	public string nextAttackChain = "";

	public string heavyAlternateAttack = "";

	private readonly Collider[] _autoAimCache = new Collider[2048];

	[HideInInspector]
	public float lastSentFlyingTime = -1;

	private List<Entity> bounceList = new List<Entity>();

	private int _frameLastUpdatedRaycasts = -1;

	private Queue<BobbitTrap> bobbitQueue = new Queue<BobbitTrap>();
	private int maxSafeSpotCacheSize = 100;

	/// <summary>
	/// One slot is enough because EnsureSafeSpotIsActuallySafe only needs to know whether any enemy
	/// is near.
	/// </summary>
	private Collider[] dummy = new Collider[1];
}
