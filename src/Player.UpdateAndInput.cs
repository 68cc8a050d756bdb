/*
 * Per-frame update, input dispatch and resource bookkeeping for the player character, as one part
 * of the partial Player class. Update runs each frame and fans out into input handling (skipped
 * while controls are locked or hypnotized), view input, affliction and self-repair decay, stun
 * tests, void detection and the idle timer that can start the hacky-sack AFK animation. Umami
 * spending and gaining clamp the value to the range from zero to the unlock-based cap and refresh
 * the HUD bar and icons after each change. Rolling is started by Rollout or ChargeRollout,
 * animated by UpdateRollingTransform, scored by UpdateSpeedMode and ended by StopRolling or
 * CrashRolling, all sharing the rolling and chargingRollout flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;

public partial class Player : Character
{
	/// <summary>
	/// Switches between the two technique slots, and only when the slot not shown now holds a valid
	/// attack; the index wraps so it stays 0 or 1.
	/// </summary>
	private void CycleUmamiAttack()
	{
		if (EquippedUmamiAttackValid(HUDManager.nonCurrentUmamiTechIndex))
		{
			HUDManager.currentUmamiTechIndex++;
			if (HUDManager.currentUmamiTechIndex >= 2)
			{
				HUDManager.currentUmamiTechIndex = 0;
			}
			AudioManager.PlayOneShot("UI/UI_CycleUmami");
			GUIManager.instance.HUD.UpdateUmamiTechniqueIcons();
		}
	}

	public void SpendAttackUmami()
	{
		// The FreeUmami god-mode flag makes attacks cost nothing.
		if (!DebugSettings.GetGodModeBool(GodModeBool.FreeUmami))
		{
			SpendUmami(currentAttackUmamiCost);
		}
	}

	public void SpendUmami(float u, float cooldownOverride = -1f, bool showWarning = true)
	{
		// A zero cost leaves umami alone and skips the HUD refresh.
		if (u != 0f)
		{
			umami -= u;
			if (umami < 0f)
			{
				umami = 0f;
			}
			GUIManager.instance.HUD.umamiBar.SetAmount(umami, showWarning);
			GUIManager.instance.HUD.UpdateShellAbilityUsable(equippedShell);
			GUIManager.instance.HUD.UpdateUmamiTechniqueIcons();
		}
	}

	/// <summary>
	/// Adds umami up to the cap and plays the refresh sound when the gain crosses the cost of
	/// something that was unaffordable just before it.
	/// </summary>
	public void GainUmami(float u)
	{
		// num ends as the smallest cost among the shell ability and both technique slots that
		// HasUmami rejects before the gain, or stays infinite so the sound can't play. Example:
		// umami 20, shell cost 30, slot 0 cost 50 gives num 30; gaining 15 reaches 35, which is at
		// least 30, so the sound plays.
		float num = float.PositiveInfinity;
		if (HasEquippedShell && (bool)equippedShell.stats.umamiAbility && !HasUmami(equippedShell.stats.umamiAbility.umamiCost))
		{
			num = Mathf.Min(equippedShell.stats.umamiAbility.umamiCost, num);
		}
		if (EquippedUmamiAttackValid(0) && !HasUmami(EquippedUmamiAttack(0).GetAttackData.umamiCost))
		{
			num = Mathf.Min(EquippedUmamiAttack(0).GetAttackData.umamiCost, num);
		}
		if (EquippedUmamiAttackValid(1) && !HasUmami(EquippedUmamiAttack(1).GetAttackData.umamiCost))
		{
			num = Mathf.Min(EquippedUmamiAttack(1).GetAttackData.umamiCost, num);
		}
		// Cap is startingUmami plus 100 per unlock, e.g. 100 + 2 × 100 = 300.
		umami = Mathf.Min(umami + u, stats.startingUmami + umamiUnlockTotal * 100);
		if (umami >= num && !bleached)
		{
			AudioManager.PlayOneShot("UI/UI_UmamiRefresh");
		}
		GameManager.events.TriggerPlayerUmamiRegen(singlePlayer, u);
		GUIManager.instance.HUD.umamiBar.SetAmount(umami, false, false);
		GUIManager.instance.HUD.UpdateShellAbilityUsable(equippedShell);
		GUIManager.instance.HUD.UpdateUmamiTechniqueIcons();
	}

	/// <summary>
	/// Fill fraction against the same cap as GainUmami, e.g. 150 of 300 gives 0.5.
	/// </summary>
	public float umamiRatio => umami / (float)(stats.startingUmami + umamiUnlockTotal * 100);

	/// <summary>
	/// Zeroes every affliction meter, destroys the active affliction objects and refreshes all six
	/// HUD affliction displays.
	/// </summary>
	public void ResetAfflictions()
	{
		fearAffliction = 0f;
		gunkAffliction = 0f;
		hypnosisAffliction = 0f;
		venomAffliction = 0f;
		scourAffliction = 0f;
		bleachAffliction = 0f;
		if (currentFear != null)
		{
			currentFear.Destroy();
		}
		if (currentGunk != null)
		{
			currentGunk.Destroy();
		}
		if (currentScour != null)
		{
			currentScour.Destroy();
		}
		if (currentBleach != null)
		{
			currentBleach.Destroy();
		}
		GUIManager.instance.HUD.SetAffliction(HitEvent.AFFLICTIONTYPE.GUNK);
		GUIManager.instance.HUD.SetAffliction(HitEvent.AFFLICTIONTYPE.FEAR);
		GUIManager.instance.HUD.SetAffliction(HitEvent.AFFLICTIONTYPE.VENOM);
		GUIManager.instance.HUD.SetAffliction(HitEvent.AFFLICTIONTYPE.HYPNOSIS);
		GUIManager.instance.HUD.SetAffliction(HitEvent.AFFLICTIONTYPE.SCOUR);
		GUIManager.instance.HUD.SetAffliction(HitEvent.AFFLICTIONTYPE.BLEACH);
	}

	/// <summary>
	/// While the shell's health is under the cached armor value, the wait timer runs down first and
	/// then the cached value decays at decayPerSec until it meets health; with no shell, or health
	/// at or above it, the cache resets to 0.
	/// </summary>
	private void UpdateSelfRepair()
	{
		if (HasEquippedShell && selfRepairCachedArmor > equippedShell.health)
		{
			if (selfRepairWaitTime > 0f)
			{
				selfRepairWaitTime -= Time.deltaTime;
			}
			else
			{
				selfRepairCachedArmor -= stats.selfRepairStats.decayPerSec * Time.deltaTime;
			}
		}
		else
		{
			selfRepairCachedArmor = 0f;
		}
	}

	/// <summary>
	/// Each meter above zero first runs down its own delay cooldown and only then decays at its
	/// stat rate plus a stowaway modifier. Example: fear 1.0, fearDecaySpeed 2, deltaTime 0.016
	/// gives 0.968. A meter may dip a little below zero on its last step, after which its &gt; 0
	/// test stops further decay.
	/// </summary>
	public void UpdateAfflictions()
	{
		if (fearAffliction > 0f)
		{
			if (fearDecayCooldown > 0f)
			{
				fearDecayCooldown -= Time.deltaTime;
			}
			else
			{
				fearAffliction -= Time.deltaTime * stats.fearDecaySpeed;
			}
		}
		if (gunkAffliction > 0f)
		{
			if (gunkDecayCooldown > 0f)
			{
				gunkDecayCooldown -= Time.deltaTime;
			}
			else
			{
				gunkAffliction -= Time.deltaTime * (stats.gunkDecaySpeed + PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.GunkBuildup));
			}
		}
		if (venomAffliction > 0f)
		{
			if (venomDecayCooldown > 0f)
			{
				venomDecayCooldown -= Time.deltaTime;
			}
			else
			{
				venomAffliction -= Time.deltaTime * (stats.venomDecaySpeed + PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.ScourBuildup));
			}
		}
		if (hypnosisAffliction > 0f)
		{
			if (hypnosisDecayCooldown > 0f)
			{
				hypnosisDecayCooldown -= Time.deltaTime;
			}
			else
			{
				hypnosisAffliction -= Time.deltaTime * (stats.hypnosisDecaySpeed + PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.HypnosisBuildup));
			}
		}
		if (scourAffliction > 0f)
		{
			if (scourDecayCooldown > 0f)
			{
				scourDecayCooldown -= Time.deltaTime;
			}
			else
			{
				scourAffliction -= Time.deltaTime * (stats.scourDecaySpeed + PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.GunkBuildup));
			}
		}
		if (bleachAffliction > 0f)
		{
			if (bleachDelayCooldown > 0f)
			{
				bleachDelayCooldown -= Time.deltaTime;
				return;
			}
			bleachAffliction -= Time.deltaTime * (stats.bleachDecaySpeed + PassengerManager.instance.totalStowawayMods.GetStowawayModValue(StowawayModType.GunkBuildup));
		}
	}

	private void ClearHypnosis()
	{
		if (currentHypnosis != null)
		{
			currentHypnosis.Destroy();
			GUIManager.instance.HUD.SetAffliction(HitEvent.AFFLICTIONTYPE.HYPNOSIS);
		}
	}

	/// <summary>
	/// God-mode free umami is checked first, so it overrides bleaching; while bleached no cost
	/// counts as affordable.
	/// </summary>
	public bool HasUmami(int amount = 1)
	{
		if (DebugSettings.GetGodModeBool(GodModeBool.FreeUmami))
		{
			return true;
		}
		if (bleached)
		{
			return false;
		}
		return umami >= (float)amount;
	}

	public void UmamiWarning(float umamiCost)
	{
		AudioManager.PlayOneShot("UI/UI_OOM_Umami");
		GUIManager.instance.HUD.umamiBar.MultiBlinkWarning(umamiCost);
	}

	/// <summary>
	/// Unity's overloaded == treats a destroyed shell as null, so this assignment turns such a
	/// reference into a true null before base.OnEnable runs.
	/// </summary>
	protected override void OnEnable()
	{
		if (equippedShell == null)
		{
			equippedShell = null;
		}
		base.OnEnable();
		// Puppet players neither become singlePlayer nor subscribe to game events; OnDisable
		// mirrors these four subscriptions so handlers don't pile up across enable cycles.
		if (!isPuppetPlayer)
		{
			singlePlayer = this;
			GameManager.instance.SetDebugRespawn();
			if ((bool)GUIManager.instance)
			{
				GUIManager.instance.HUD.SetShell(equippedShell);
			}
			GameManager.events.OnDialogueEnded += UpdateInteractable;
			GameManager.events.OnHitCreated += ModifyBaseDamage;
			GameManager.events.OnInventoryUpdated += ParseInventoryUpdated;
			GameManager.events.OnOptionsChanged += OptionsChanged;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (!isPuppetPlayer)
		{
			grabRadius.ClearAllInteractables();
			GameManager.events.OnDialogueEnded -= UpdateInteractable;
			GameManager.events.OnHitCreated -= ModifyBaseDamage;
			GameManager.events.OnInventoryUpdated -= ParseInventoryUpdated;
			GameManager.events.OnOptionsChanged -= OptionsChanged;
			// Clears action flags and ends any stun so re-enabling starts from a neutral state.
			attacking = false;
			prone = false;
			EndStun();
		}
	}

	/// <summary>
	/// Reacts only to the assist option that gives the gun shell: turning it on equips the gun;
	/// turning it off uninsures it, removes it if worn, and clears it as the starting shell.
	/// </summary>
	public void OptionsChanged(string index)
	{
		if (!(index == "assist_giveKrilGun"))
		{
			return;
		}
		if (CrabFile.current.GetAssistBool("assist_giveKrilGun"))
		{
			EquipGun();
			return;
		}
		(CrabFile.current.inventoryData["Inv_Shell_Gun"].LookupItem() as ShellCollectable).UninsureShell();
		if (HasEquippedShell && equippedShell.stats.shellCollectable.name == "Inv_Shell_Gun")
		{
			RemoveAndDestroyShell();
			if (CrabFile.current.inventoryData.startingShell.LookupItem() != null && CrabFile.current.inventoryData.startingShell.LookupItem().name == "Inv_Shell_Gun")
			{
				CrabFile.current.inventoryData.startingShell = null;
			}
		}
	}

	public override TEAM team => TEAM.Player;

	public void LockMovement(bool locked = true, bool camLocked = false)
	{
		if (locked)
		{
			// Locking also stops walk velocity so the character doesn't slide on under locked
			// controls.
			CancelWalkVelocity();
		}
		camControlsLocked = camLocked;
		controlsLocked = locked;
	}

	[ContextMenu("Debug EVERYTHING")]
	private void DebugEverything()
	{
		Util.DebugEverything(this);
		Util.DebugEverything(rb);
		Util.DebugEverything(view);
	}

	/// <summary>
	/// Turns the rigidbody dynamic again only when none of the states that hold it kinematic apply:
	/// dead, locked, input off, loading, grabbed or stunned.
	/// </summary>
	private void UpdateKinematicFailsafe()
	{
		if (rb.isKinematic && !base.dead && !controlsLocked && inputEnabled && !GUIManager.instance.IsLoading() && !grabbed && !base.stunned)
		{
			rb.isKinematic = false;
		}
	}

	protected void Update()
	{
		// Speed mode and the spear failsafe are updated before the death check, so they still run
		// on a dead player.
		UpdateSpeedMode();
		UpdateRetractingSpearFailsafeActive();
		UnityEngine.Debug.DrawLine(base.transform.position, base.transform.position + cameraRelativeWalkVector * 2f, Color.cyan);
		if (base.dead)
		{
			return;
		}
		// Caches onGround for this frame; UpdateLook reads this value instead of the live one.
		groundedUpdate = base.onGround;
		UpdateThrow();
		if (!controlsLocked && !hypnotized)
		{
			HandleInput();
		}
		if (!camControlsLocked)
		{
			HandleViewInput();
		}
		if (!base.stunned)
		{
			UpdateInteractable();
			UpdateCrackFailSafe();
		}
		UpdateSelfRepair();
		UpdateAfflictions();
		UpdateGlide();
		TestStunEnd();
		TestVoid();
		if (base.onGround)
		{
			UpdateGroundMaterial();
		}
		if ((bool)CameraController.instance)
		{
			audioListener.transform.forward = CameraController.instance.cam.transform.forward;
		}
		// Dev keys: H stores a safe spot at the current position, Backslash dumps debug state, J
		// and K hit the player with 10 and 10000 damage, knocked back and upward.
		if (GameManager.DevKeyDown(KeyCode.H))
		{
			currentSafeSpot = base.transform.position;
			safeSpotActive = true;
		}
		if (GameManager.DevKeyDown(KeyCode.Backslash))
		{
			DebugEverything();
		}
		if (GameManager.DevKeyDown(KeyCode.J))
		{
			RegisterHitEvent(new HitEvent(this, null, 10f, -view.transform.forward * 40f + Vector3.up * 40f, GetCenter(), HITWEIGHT.UltraHeavy, HitEvent.DAMAGETYPE.MELEE));
		}
		if (GameManager.DevKeyDown(KeyCode.K))
		{
			RegisterHitEvent(new HitEvent(this, null, 10000f, -view.transform.forward * 40f + Vector3.up * 40f, GetCenter(), HITWEIGHT.UltraHeavy, HitEvent.DAMAGETYPE.MELEE));
		}
		if ((bool)LevelDirector.instance && LevelDirector.instance.isLoading)
		{
			RestartAfkTimer();
		}
		// Any input, pause, disabled input or level loading restarts the idle timer before this
		// frame's time is added.
		if (!inputEnabled || input.AnyActionPressed() || Mathf.Abs(input.GetHorizontalAxis()) > 0f || Mathf.Abs(input.GetVerticalAxis()) > 0f || GameManager.instance.IsPaused())
		{
			RestartAfkTimer();
		}
		if (inputEnabled && (input.AnyActionPressed() || Mathf.Abs(input.GetHorizontalAxis()) > 0f || Mathf.Abs(input.GetVerticalAxis()) > 0f))
		{
			EndEmoteAnim();
		}
		afkTime += Time.deltaTime;
		// The idle animation needs a still player past idleTimerLimit, at least one healthy egg,
		// which it consumes, and the BasicFork unlock.
		if (!isAfk && afkTime > stats.idleTimerLimit && !isPuppetPlayer && velocity.sqrMagnitude <= 0.05f && !isEmoting && !depressed && healthyEggCount > 0 && !healBlocked && CrabFile.current.unlocks[SkillWorldUnlocks.BasicFork].unlocked)
		{
			StartHackySackAfk();
		}
	}

	private IEnumerator TestBonk()
	{
		RegisterHitEvent(new HitEvent(this, null, 10f, -view.transform.forward * 50f, GetCenter(), HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.MELEE));
		yield return null;
	}

	/// <summary>
	/// Once the state is Dead, later assignments are ignored. Any assignment that leaves the
	/// character stunned stamps lastStunned, which TestStunEnd uses for rattle timing.
	/// </summary>
	public override CHARACTERSTATE state
	{
		get
		{
			return _state;
		}
		set
		{
			if (_state == CHARACTERSTATE.Dead)
			{
				return;
			}
			_state = value;
			if (base.stunned)
			{
				lastStunned = Time.time;
			}
		}
	}

	protected override void TestStunEnd()
	{
		base.TestStunEnd();
		// A rattle ends currentRattleTime after the last stun stamp, e.g. stamped at 10.0 with 0.5
		// it ends once Time.time passes 10.5.
		if (state == CHARACTERSTATE.Rattled && lastStunned + currentRattleTime < Time.time)
		{
			EndStun();
		}
		if (base.stunned)
		{
			view.SetEggActive(0);
			// A dodge buffered while stunned fires as a tech roll when the roll window is open.
			if (canTechRoll && dodgeBuffered)
			{
				TryBufferedDodge();
			}
		}
		// The tech-roll window exists only while prone.
		if (!prone)
		{
			canTechRoll = false;
		}
	}

	private void TestVoid()
	{
		// Falling under y = -250 counts as leaving the level, except during loading or cutscenes.
		if (base.transform.position.y < -250f && !GUIManager.instance.IsLoading() && !DialogueManager.instance.playingCutscene)
		{
			FallOffCliff(true);
		}
	}

	protected virtual void HandleInput()
	{
		// Reset every frame so centered aim counts only for the frame it was requested in.
		_centeredAimThisFrame = false;
		if (inputEnabled)
		{
			if (!fishing && prone)
			{
				TestTechRoll();
			}
			if (!base.stunned)
			{
				TestSprint();
				// Attacks are still read during a step-back dodge or while the buffer window is
				// open.
				if (!dodging || isStepBackDodge || canBufferAction)
				{
					TestFire();
				}
				TestJump();
				TestInteract();
				TestDrink();
				TestHammerSwap();
				TestCycleTechnique();
			}
			// Blocking is read even while stunned, but never during a dodge; focus is always read.
			if (!dodging)
			{
				this.TestBlock();
			}
			TestFocus();
		}
	}

	/// <summary>
	/// Manual aim runs only without focus and with the mouse linked; while focusing, input scrolls
	/// between targets and aims throws instead.
	/// </summary>
	protected virtual void HandleViewInput()
	{
		if (inputEnabled && !fishing)
		{
			if (!focusing)
			{
				if (!GameManager.instance.mouseUnlinked)
				{
					UpdateManualAim();
				}
			}
			else
			{
				TestFocusScroll();
				UpdateThrowFocusAim();
			}
		}
	}

	private void StartAfkEmote()
	{
		// Guarded so the start trigger fires once per idle spell.
		if (!isAfk)
		{
			isAfk = true;
			afkTime = 0f;
			anim.SetTrigger("StartAfk");
			anim.SetBool("IsAfk", true);
		}
	}

	/// <summary>
	/// Decrements healthyEggCount, which the idle check in Update requires to be above zero.
	/// </summary>
	private void StartHackySackAfk()
	{
		StartAfkEmote();
		_playerView.hackSackMesh.gameObject.SetActive(true);
		anim.SetInteger("AFKFlavorAnimation", 0);
		healthyEggCount--;
	}

	/// <summary>
	/// Also hides the hacky-sack mesh, so any input cancels the idle animation at once.
	/// </summary>
	public void RestartAfkTimer()
	{
		afkTime = 0f;
		isAfk = false;
		anim.SetBool("IsAfk", false);
		_playerView.hackSackMesh.gameObject.SetActive(false);
	}

	public void EndEmoteAnim()
	{
		// An emote ends only once canEndEmote allows it, and ending it releases the movement lock.
		if (isEmoting && canEndEmote)
		{
			singlePlayer.anim.SetBool("Emoting", false);
			LockMovement(locked: false, camLocked: false);
			isEmoting = false;
			canEndEmote = false;
		}
	}

	/// <summary>
	/// Ends the idle animation and swaps the held hacky-sack mesh for a dropped one spawned by the
	/// view.
	/// </summary>
	public void HackeysackDrop()
	{
		afkTime = stats.idleTimerLimit * 0.5f;
		afkTime = 0f;
		isAfk = false;
		anim.SetBool("IsAfk", false);
		view.SpawnDroppedHackysack();
		_playerView.hackSackMesh.gameObject.SetActive(false);
	}

	public void ForceLookInControllerDirection()
	{
		// Leaves the look direction as is when there is no walk input.
		if (cameraRelativeWalkVector.magnitude > 0f)
		{
			lookVector = cameraRelativeWalkVector;
		}
	}

	private void OnChargeAttack()
	{
		GameManager.events.TriggerPlayerChargeAttacked();
	}

	/// <summary>
	/// Switches the foot collider to the frictionless material so the body slides while rolling;
	/// StopRolling restores friction. When charging, ChargeRollout has already started the effects.
	/// </summary>
	public void StartRolling()
	{
		rb.AddForce(velocity);
		footCollider.sharedMaterial = stats.frictionlessMaterial;
		rolling = true;
		if (!chargingRollout)
		{
			StartRollFX();
		}
	}

	private void StartRollFX()
	{
		// Stops any running roll loop first so repeated calls don't stack loops.
		AudioManager.StopLoop("PlayerRollLoop", equippedShell.transform);
		rollLoopInstance = AudioManager.StartLoop("PlayerRollLoop", equippedShell.transform);
		rollTransform.localPosition = Vector3.zero;
		// Resets the roll pose, then applies the shell's initial rotation about the body center in
		// z, y, x order and its offset in world space.
		rollTransform.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		rollTransform.RotateAround(GetCenter(), view.transform.forward, equippedShell.stats.initialRollRotation.z);
		rollTransform.RotateAround(GetCenter(), view.transform.up, equippedShell.stats.initialRollRotation.y);
		rollTransform.RotateAround(GetCenter(), view.transform.right, equippedShell.stats.initialRollRotation.x);
		rollTransform.Translate(equippedShell.stats.initialRollPosition, Space.World);
	}

	/// <summary>
	/// Spins rollTransform each frame, then tilts a copy of the pose to the ground slope for
	/// krilTransform. rollTransform is put back untilted so the spin keeps accumulating without the
	/// slope tilt building up.
	/// </summary>
	private void UpdateRollingTransform(float deltaTime)
	{
		if (!chargingRollout)
		{
			SnapLook(Util.ZeroY(velocity));
		}
		// This shell skips the spin and holds its fixed pose, only taking the slope tilt.
		if (HasEquippedShell && (bool)equippedShell.stats && equippedShell.stats.displayName.Equals("Shell_DumpTruck"))
		{
			rollTransform.localPosition = equippedShell.stats.initialRollPosition;
			rollTransform.localEulerAngles = equippedShell.stats.initialRollRotation;
			Vector3 position = rollTransform.position;
			Quaternion rotation = rollTransform.rotation;
			rollTransform.RotateAround(chestPivotTransform.position, Vector3.Cross(groundDetector.groundNormal, Vector3.up), 0f - Vector3.Angle(groundDetector.groundNormal, Vector3.up));
			krilTransform.rotation = rollTransform.rotation;
			krilTransform.position = rollTransform.position;
			rollTransform.position = position;
			rollTransform.rotation = rotation;
		}
		else
		{
			Vector3 axis = Vector3.Cross(chargingRollout ? view.transform.forward : velocity, Vector3.up);
			Vector3 point = GetCenter() + Vector3.up * equippedShell.stats.initialRollPosition.y;
			// Spin rate is twice the speed while rolling, or a fixed 150 while charging; the angle
			// is that times deltaTime times 20. Example: speed 10 gives 20 × 20 = 400 degrees per
			// second, about 6.7 per frame at 60 fps.
			float num = ((!chargingRollout) ? (velocity.magnitude * 2f) : 150f);
			float angle = (0f - num) * deltaTime * 20f;
			rollTransform.RotateAround(point, axis, angle);
			Vector3 position2 = rollTransform.position;
			Quaternion rotation2 = rollTransform.rotation;
			// Tilts about the chest pivot by the angle between the ground normal and up, around
			// the axis at right angles to both.
			rollTransform.RotateAround(chestPivotTransform.position, Vector3.Cross(groundDetector.groundNormal, Vector3.up), 0f - Vector3.Angle(groundDetector.groundNormal, Vector3.up));
			krilTransform.rotation = rollTransform.rotation;
			krilTransform.position = rollTransform.position;
			rollTransform.position = position2;
			rollTransform.rotation = rotation2;
		}
		// Points the roll fire effect downward, with its up along the walk input while charging or
		// along travel while rolling.
		if (chargingRollout)
		{
			view.rollFireTF.rotation = Quaternion.LookRotation(-Vector3.up, Util.ZeroY(cameraRelativeWalkVector));
		}
		else
		{
			view.rollFireTF.rotation = Quaternion.LookRotation(-Vector3.up, Util.ZeroY(velocity));
		}
	}

	public bool Rollout()
	{
		// Only shells whose stats allow rolling can roll out; the launch faces forward at
		// rolloutVelocity with a one-second forced block.
		if ((bool)equippedShell && equippedShell.stats.canRoll)
		{
			forcedBlockTime = 1f;
			velocity = view.transform.forward * stats.rolloutVelocity;
			chargingRollout = false;
			StartRolling();
			return true;
		}
		return false;
	}

	public void ChargeRollout()
	{
		// Charging is allowed 0.5 s after the last crash, since CrashRolling stamps rollCooldown.
		if (Time.time > rollCooldown + 0.5f)
		{
			Attack("Rollout", 100, Player.BufferedAction.ACTIONTYPE.ATTACK);
			chargingRollout = true;
			StartRollFX();
		}
	}

	/// <summary>
	/// Uses hysteresis: speed mode starts on the ground above minSpeedModeVelo and then holds while
	/// speed stays above maxSpeedModeExitVelo, even in the air. The effect and sound play only on
	/// entering.
	/// </summary>
	private void UpdateSpeedMode()
	{
		float magnitude = velocity.magnitude;
		bool flag = false;
		if (isSpeedRolling)
		{
			flag = magnitude > stats.maxSpeedModeExitVelo && rolling;
		}
		else if (onGround)
		{
			flag = magnitude > stats.minSpeedModeVelo && rolling;
		}
		if (isSpeedRolling != flag)
		{
			isSpeedRolling = flag;
			if (isSpeedRolling)
			{
				view.PlayVFX(15);
				view.PlaySound("PlayerRoll_SpeedUp");
			}
		}
		speedModeHitbox.hitboxEnabled = isSpeedRolling;
		if (rolling)
		{
			// Roll damage scales with speed. Example: speed range (10, 30) and damage range (5,
			// 15) at speed 20 gives t 0.5, damage 10 and knockback 15. InverseLerp clamps t to
			// 0..1.
			float t = Mathf.InverseLerp(stats.rollDamageSpeedMinMax.x, stats.rollDamageSpeedMinMax.y, magnitude);
			speedModeHitbox.damageData = Mathf.Lerp(stats.rollDamageMinMax.x, stats.rollDamageMinMax.y, t);
			speedModeHitbox.knockbackData = speedModeHitbox.damageData * 1.5f;
			// Sends the roll loop a 0..1 value, reaching 1 at minSpeedModeVelo.
			rollLoopInstance.setParameterByName(rollVelocityParam, Mathf.InverseLerp(0f, stats.minSpeedModeVelo, magnitude));
		}
	}

	public void SetSpeedMode(bool active)
	{
		speedModeHitbox.gameObject.SetActive(active);
		view.rollFire.gameObject.SetActive(active);
		if (!active)
		{
			fovTime = 0f;
		}
	}

	public void StopRolling()
	{
		// Guarded so repeated calls do nothing; the facing snaps to the last movement direction,
		// flattened.
		if (rolling)
		{
			rolling = false;
			chargingRollout = false;
			if (HasEquippedShell)
			{
				AudioManager.StopLoop("PlayerRollLoop", equippedShell.transform);
			}
			view.transform.localPosition = Vector3.zero;
			SnapLook(Util.ZeroY(previousVelocity));
			footCollider.sharedMaterial = stats.frictionMaterial;
		}
	}

	/// <summary>
	/// Ends a roll with camera shake, slow motion and zoom, then knocks the player back against the
	/// pre-crash travel direction and upward with zero damage. Sparks appear only for stunning
	/// crashes.
	/// </summary>
	public void CrashRolling(Vector3 pos, bool stunned = false)
	{
		if (rolling)
		{
			CameraController.instance.Shake(10f);
			view.PlaySound("Pufferfish/Pufferfish_BodySlam");
			GameManager.instance.SlowMo(0.1f, 0.25f);
			CameraController.instance.AddImpactZoom(previousVelocity.magnitude * 0.15f);
			if (stunned)
			{
				ParticleManager.instance.SpawnSparks(pos, view.transform.forward);
			}
			rollCooldown = Time.time;
			StopRolling();
			BounceLaunch();
			GetKnocked(new HitEvent(this, this, 0f, -previousVelocity.normalized * 30f + Vector3.up * 20f, base.transform.position, HITWEIGHT.UltraHeavy, HitEvent.DAMAGETYPE.MELEE), true);
		}
	}

	protected virtual void UpdateLook()
	{
		// Picks a target look direction by priority: grabbed, dodge, focused enemy, throw charge,
		// then grounded auto-aim or walk input, then airborne travel direction. Stun, locked look
		// or a playing scene keep the previous vector.
		if (!stunned && !lockLook && !DialogueManager.instance.playingScene)
		{
			if (grabbed)
			{
				view.transform.forward = base.transform.forward;
				return;
			}
			if (!climbing)
			{
				if (dodging)
				{
					if (!isStepBackDodge)
					{
						lookVector = velocity.normalized;
					}
				}
				else
				{
					if (focusing && (bool)focusedEnemy && !sprinting && (!visuallyBlocking || (HasEquippedShell && equippedShell.stats.lookWhileBlockingFocused)) && !dodging)
					{
						lookVector = focusedEnemy.GetFocusPos() - base.transform.position;
					}
					else if (chargingThrow)
					{
						lookVector = Util.ZeroY(CameraController.instance.cam.transform.forward);
						view.transform.forward = lookVector;
					}
					else if (groundedUpdate)
					{
						if (autoAiming)
						{
							lookVector = autoAimTarget.GetFocusPos() - base.transform.position;
						}
						if (!lookBlockedByAttacking && !swappingShell && !autoAiming && cameraRelativeWalkVector != Vector3.zero)
						{
							lookVector = cameraRelativeWalkVector;
						}
					}
					else if (groundDetector.groundDistance > 1f)
					{
						lookVector = velocity.normalized;
					}
				}
			}
		}
		// The look vector is flattened, so the view only turns around the vertical axis.
		lookVector = Util.ZeroY(lookVector);
		// During a normal roll the facing is set by UpdateRollingTransform, so no smoothing
		// applies here.
		if (!rolling || chargingRollout)
		{
			if (groundedUpdate || climbing)
			{
				float num = stats.viewLerpRateWalking;
				float time = afterClimbCantClimbAgainMaxTime;
				if (DialogueManager.instance.playingScene)
				{
					num = 10f;
				}
				else if (sprinting)
				{
					num = stats.viewLerpRateSprinting;
				}
				// Scales the turn rate by the time since landing through Util.RangeLerp, with
				// afterClimbCantClimbAgainMaxTime as the span.
				num = Util.RangeLerp(0f, num, 0f, time, Time.time - lastLanded);
				view.transform.forward = Vector3.Slerp(view.transform.forward, lookVector, Time.deltaTime * num);
			}
			else
			{
				// In the air the turn is faster when locked onto an enemy, and is applied only if
				// it brings the facing closer to the walk input, and only 0.4 s after a jump.
				int num2 = ((focusing && (bool)focusedEnemy && !sprinting) ? 8 : 3);
				Vector3 vector = Vector3.Slerp(view.transform.forward, lookVector, Time.deltaTime * (float)num2);
				if (Vector3.Angle(vector, cameraRelativeWalkVector) < Vector3.Angle(view.transform.forward, cameraRelativeWalkVector) && Time.time - lastJumped > 0.4f)
				{
					view.transform.forward = vector;
				}
			}
		}
		UnityEngine.Debug.DrawLine(base.transform.position, base.transform.position + lookVector * 5f, Color.red);
	}

	public void RefreshStarterShell()
	{
		// Only runs for the real player with no shell and a saved starting shell; it spawns that
		// shell and shows a notification with its name in place of the #equippedShell token.
		if (isPuppetPlayer || HasEquippedShell || CrabFile.current.inventoryData.startingShell == null)
		{
			return;
		}
		ShellCollectable shellCollectable = CrabFile.current.inventoryData.startingShell.LookupItem() as ShellCollectable;
		if ((bool)shellCollectable)
		{
			Shell shell = shellCollectable.GetShellPrefab();
			SpawnShell(shell);
			GUIManager.instance.HUD.SetShell(singlePlayer.equippedShell);
			string text = LocalizedText.GetText("shellInsure_Notifcation").Replace("#equippedShell", CrabFile.current.inventoryData.startingShell.LookupItem().GetLocalizedName());
			GUIManager.instance.HUD.itemNotification.Play(text, isStowaway: false, shellCollectable.GetIcon(), "");
		}
	}

	public void StopFocus()
	{
		focusing = false;
		focusedEnemy = null;
	}

	public virtual void SnapLook(Vector3 direction)
	{
		lookVector = direction;
		view.transform.forward = lookVector;
	}

	/// <summary>
	/// True until timeBetwenJumps seconds have passed since the last jump.
	/// </summary>
	public bool jumpOnCooldown => Time.time - lastJumped < stats.timeBetwenJumps;

	/// <summary>
	/// A press jumps, or buffers the jump while busy; holding without a new press starts a glide
	/// when canGlide allows it.
	/// </summary>
	protected virtual void TestJump()
	{
		if (jumpBlocked)
		{
			return;
		}
		if (input.JumpPressed())
		{
			if (!pivoting && !fishing && (!depressed || groundedFailsafeActive) && (onGround || coyoteTimeActive || climbing || DebugSettings.GetGodModeBool(GodModeBool.AirJump)) && (!jumpOnCooldown || DebugSettings.GetGodModeBool(GodModeBool.SpamJump)))
			{
				if (dodging || grabbingItem || drinking || (attacking && !canNonAttackCancel))
				{
					bufferedAction = new BufferedAction(BufferedAction.ACTIONTYPE.JUMP);
				}
				else
				{
					Jump();
				}
			}
		}
		else if (input.JumpHeld() && !pivoting && !visuallyBlocking && !gliding && !airActioned && canGlide && !attacking)
		{
			StartGlide();
		}
	}

	/// <summary>
	/// True when a bounce happened at or after the last jump, so the airborne phase is counted as a
	/// bounce.
	/// </summary>
	public bool lastJumpWasBounce => lastBounced >= lastJumped;

	public bool currentlyJumping => !lastJumpWasBounce && lastJumped > lastOnGround;

	/// <summary>
	/// Gliding needs the player airborne, falling below flutterJumpVelocityThreshold and outside an
	/// air pocket; after a real jump the player must also be at least minGlideHeight above the
	/// ground.
	/// </summary>
	private bool canGlide
	{
		get
		{
			bool flag = velocity.y < stats.flutterJumpVelocityThreshold;
			bool flag2 = cachedSelfTransform.position.y - groundDetector.groundHeight >= stats.minGlideHeight;
			if (currentlyJumping && !flag2)
			{
				return false;
			}
			if (onGround)
			{
				return false;
			}
			if (!flag)
			{
				return false;
			}
			if (inAirPocket)
			{
				return false;
			}
			return true;
		}
	}

	public bool gliding
	{
		get
		{
			// The stored flag reads as false while dead, grounded or with input disabled, without
			// being cleared.
			return _gliding && !dead && !onGround && inputEnabled;
		}
		set
		{
			_gliding = value;
		}
	}
}
