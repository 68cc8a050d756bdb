/*
 * Holds the player tuning values that have defaults written in code. Unity serializes each public
 * field into the PlayerStats asset, so an initializer only supplies a value for a field the asset
 * has not already saved, and a saved value always wins. The Foldout attributes only group fields
 * in the inspector. The other half of this partial class declares the fields without initializers
 * and the knockback lookup that reads the three thresholds below. StatBlockScaleValues is a small
 * serializable struct stored inline in the asset.
 */
using System;
using UnityEngine;
using NaughtyAttributes;
public partial class PlayerStats : ScriptableObject
{
	[Foldout("Basic Movement")] public float maxAirControlVelocity = 18.0f;
	[Foldout("Basic Movement")] public float climbForce = 10.0f;
	[Foldout("Basic Movement")] public float clingForce = 10.0f;
	[Foldout("Basic Movement")] public float climbDrag = 4.0f;

	[Foldout("Basic Movement")] public float climbBoostForce = 100.0f;

	[Foldout("Basic Movement")] public float airDragStunned = 4.0f;
	[Foldout("Basic Movement")] public float airDragStunnedVelocityThreshold = 5.0f;

	[Foldout("Basic Movement")] public float groundDragMoving = 5.0f;

	[Foldout("Basic Movement")] public float runSpeedAnimParam = 1.0f;
	[Foldout("Basic Movement")] public float gravity = 1.0f;

	[Foldout("Basic Movement")] public float blockAccelerationMultiplier = 0.5f;

	[Foldout("Dodging")] public float dodgeCooldown = 0.8f;
	[Foldout("Dodging")] public float dodgeInputTime = 0.3f;

	[Foldout("Dodging")] public int dodgeCliffFrames = 8;
	[Foldout("Dodging")] public float dodgeCliffRaycastDistance = 2.0f;
	[Foldout("Dodging")] public float dodgeCliffHeight = 4.0f;

	[Foldout("Dodging")] public float airDodgeUpwardForce = 100.0f;

	[Foldout("Basic Movement")] public float maxSlopeWalkAngle = 55.0f;

	[Foldout("Basic Movement")] public float autoExitSprintSpeed = 1.2f;

	[Foldout("Basic Movement")] public float viewLerpRateWalking = 16f;
	[Foldout("Basic Movement")] public float viewLerpRateSprinting = 4f;
	[Foldout("Basic Movement")] public float throwAimSensitivityMultiplier = .5f;
	[Foldout("Basic Movement")] public float focusThrowAimSensitivityMultiplier = .5f;

	[Foldout("Jumping")] public float jumpForce = 100.0f;
	[Foldout("Jumping")] public float timeBetwenJumps = 0.3f;

	[Foldout("Jumping")] public float wallJumpForce = 100.0f;

	[Foldout("Jumping")] public float airAttackJumpVelocity = 10.0f;
	[Foldout("Jumping")] public float airAttackXZForce = 10.0f;

	[Foldout("Jumping")] public float slapstickRegainControlHeightDifference = 5.0f;

	/// <summary>
	/// GetKnockbackThresholdFromShellWeight returns the Light, Med and Heavy thresholds for the
	/// matching shell weight. With these defaults a Light shell gets 20, and changing one threshold
	/// affects only that weight.
	/// </summary>
	[Foldout("Blocking")] public float defaultShellReduction = .33f;
	[Foldout("Blocking")] public float knockbackThresholdLight = 20f;
	[Foldout("Blocking")] public float knockbackThresholdMed = 30f;
	[Foldout("Blocking")] public float knockbackThresholdHeavy = 40f;

	[Foldout("Rolling")] public float additionalRollForce = 20.0f;
	[Foldout("Rolling")] public float rollSteerSpeed = 45.0f;
	[Foldout("Rolling")] public float autoExitRollSpeed = 1.2f;
	[Foldout("Rolling")] public float autoExitRollTime = 1f;
	[Foldout("Rolling")] public float exitRollHopForce = 8.0f;

	[Foldout("Rolling")] public float rolloutVelocity = 50.0f;
	[Foldout("Rolling")] public float minSpeedModeVelo = 22.0f;
	[Foldout("Rolling")] public float maxSpeedModeExitVelo = 15.0f;

	[Foldout("Combat")] public float damagedIFrames = 0.4f;
	/// <summary>
	/// All ten entries are 0.3, so the same heal amount results whichever index is read. Unity
	/// serializes arrays whole, so an asset that already saved this array keeps its own length and
	/// values instead of these.
	/// </summary>
	[Foldout("Combat")] public float[] flaskHealAmount = { .3f, 0.3f, .3f, .3f, .3f, .3f, .3f, 0.3f, 0.3f, 0.3f };
	/// <summary>
	/// Rises by 5 per entry over six entries, from 0 to 25. vitFromBloodstar below follows the same
	/// pattern over eleven entries, from 0 to 50. Entry 0 is zero in both.
	/// </summary>
	[Foldout("Combat")] public float[] atkFromForkUpgrade = { 0, 5, 10, 15, 20, 25 };
	[Foldout("Combat")] public float[] vitFromBloodstar = { 0, 5, 10, 15, 20, 25, 30, 35, 40, 45, 50 };

	[Foldout("Umami")] public int startingUmami = 80;
	[Foldout("Umami")] public float umamiRegenOnHit = 10.0f;

	/// <summary>
	/// flaskCount (3 to 10) and maxBarbedHookCarry (1 to 8) each have eight entries and climb by
	/// one per entry.
	/// </summary>
	[Foldout("Combat")] public int[] flaskCount = { 3, 4, 5, 6, 7, 8, 9, 10 };
	[Foldout("Combat")] public int[] maxBarbedHookCarry = { 1, 2, 3, 4, 5, 6, 7, 8 };

	[Foldout("Interact")] public float shellSwapInputLockTime = 1.0f;
	[Foldout("Interact")] public float interactHoldTime = 0.5f;

	[Foldout("Spear")] public float maxSpearRange = 30.0f;

	[Foldout("Spear")] public float maxSpearAngle = 45.0f;
	[Foldout("Spear")] public float grappleTime = 0.5f;

	[Foldout("Environment Interactions")] public float cliffDamagePercentage = 0.25f;

	/// <summary>
	/// These constructors take positional arguments whose meaning is set by each stats type.
	/// damageBuffOnHit starts with all three values at zero.
	/// </summary>
	[Foldout("Unlockables Stats")] public StepbackDodgeStats stepbackDodgeStats = new StepbackDodgeStats(21, 0.1f, 0.2f, 50, 1f);

	[Foldout("Unlockables Stats")] public DamageBuffOnHitStats damageBuffOnHit = new DamageBuffOnHitStats(0, 0, 0);

	[Foldout("Unlockables Stats")] public SelfRepairStats selfRepairStats = new SelfRepairStats(20, 3f, 0.2f, 0.2f, 0.5f);

	[Foldout("Unlockables Stats")] public float corpseEatRegen = 0.2f;

	[Foldout("Unlockables Stats")] public float riposteRegen = 100f;

	[Foldout("Unlockables Stats")] public float oneWithNatureAtkSpeedBuff = 0.5f;
	[Foldout("Unlockables Stats")] public float oneWithNatureWalkSpeedBuff = 0.5f;
	[Foldout("Unlockables Stats")] public float oneWithNatureDodgeSpeedBuff = 0.5f;

	[Foldout("Unlockables Stats")] public float hydroSpeedBuff = .25f;

	[Foldout("Unlockables Stats")] public float elusivePreyDuration = 2.0f;

	[Foldout("Unlockables Stats")] public float decoyDuration = 6.0f;

	[Foldout("Wavebreaker")] public float wb_umamiCost = 100f;
	[Foldout("Wavebreaker")] public float wb_baseDamage = 100f;

	[Foldout("Unlockables Stats")] public int msgPerUmamiTraining = 5;

	/// <summary>
	/// Through the StatBlockScaleValues constructor, the arguments map in order to VITScale 5,
	/// DEFScale 0.03, ATKScale 0.07, MSGScale 0.07 and RESScale 3.
	/// </summary>
	[Foldout("StatBlockValues")] public StatBlockScaleValues statBlockValues = new StatBlockScaleValues(5, 0.03f, 0.07f, 0.07f, 3);

	[Foldout("StatBlockValues")] public float resHammerReduction = 0.03f;
	[Foldout("StatBlockValues")] public float resAfflictionReduction = 0.03f;

	/// <summary>
	/// stowawayCarryLimit and stowawayWeightCost both have seven entries. The cost table doubles
	/// from 2500 to 20000, then rises by 10000 and repeats 40000 in its last two entries.
	/// </summary>
	[Foldout("Stowaways")] public int[] stowawayCarryLimit = { 3, 4, 5, 6, 7, 8, 9 };

	[Foldout("Stowaways")] public int stowawayTrainingBaseCost = 5;
	[Foldout("Stowaways")] public int[] stowawayWeightCost = { 2500, 5000, 10000, 20000, 30000, 40000, 40000 };

	/// <summary>
	/// Four evenly spaced steps from 0 to 1.
	/// </summary>
	[Foldout("AssistMode")] public float[] noneSomeLots = { 0f, 0.33f, 0.66f, 1f };
	[Foldout("AssistMode")] public int assistInvincibilityFrames = 14;
	[Foldout("AssistMode")] public float assistParryWindow = 14;
}


/// <summary>
/// Serializable lets Unity store this struct inline in the PlayerStats asset and show its five
/// scales in the inspector. Because it is a struct, reading statBlockValues yields a copy, so
/// changing that copy does not change the asset's value.
/// </summary>
[Serializable]
public struct StatBlockScaleValues
{
	public float VITScale;
	public float DEFScale;
	public float ATKScale;
	public float MSGScale;
	public float RESScale;

	/// <summary>
	/// Takes the scales in field order with no range check, so swapping two arguments silently
	/// swaps two stats.
	/// </summary>
	public StatBlockScaleValues(float v, float d, float a, float m, float r)
    {
		VITScale = v;
		DEFScale = d;
		ATKScale = a;
		MSGScale = m;
		RESScale = r;
    }
}
