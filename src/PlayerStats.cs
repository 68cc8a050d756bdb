/*
 * Declares the PlayerStats asset type, which can be created from the Game Data/Settings
 * Files/Player Stats asset menu, and the tuning fields that have no code default. Each of these
 * fields starts at zero, false or null until it is set in the asset. The other partial half holds
 * the fields with inline defaults. The only logic here is a lookup that turns a shell weight into
 * one of the three knockback thresholds from that half.
 */
using UnityEngine;
using NaughtyAttributes;

[CreateAssetMenu(menuName = "Game Data/Settings Files/Player Stats")]
public partial class PlayerStats : ScriptableObject
{
	[Foldout("Basic Movement")]
	public float walkAccelerationRate;
	[Foldout("Basic Movement")]
	public float walkAccelerationRateAir;
	[Foldout("Basic Movement")]
	public float walkAccelerationRateBackwards;
	[Foldout("Basic Movement")]
	public float walkAccelerationRateDrinking;
	[Foldout("Basic Movement")]
	public float walkAccelerationRateSludgeMultiplier;
	[Foldout("Basic Movement")]
	public float walkAccelerationRateFocusSide;

	[Foldout("Basic Movement")]
	public AnimationCurve slopeHelperCurve;
	[Foldout("Basic Movement")]
	public AnimationCurve walkStartupCurve;
	[Foldout("Basic Movement")]
	public bool walkStartupBoostEnabled;

	[Foldout("Basic Movement")]
	public float velocityHardCap;

	// Drag
	[Foldout("Basic Movement")]
	public float airDrag;
	[Foldout("Basic Movement")]
	public float groundDragStatic;
	[Foldout("Basic Movement")]
	public float stunnedDrag;

	// Physics Materials
	[Foldout("Basic Movement")]
	public PhysicMaterial frictionlessMaterial;
	/// <summary>
	/// This and the other object references in the class, such as spear, fakeSpear and the
	/// Explosion prefabs, stay null until assigned in the asset, unlike the value fields, which
	/// start at zero.
	/// </summary>
	[Foldout("Basic Movement")]
	public PhysicMaterial frictionMaterial;

	// Sprint
	[Foldout("Sprinting")]
	public float sprintStartupTime;
	[Foldout("Sprinting")]
	public float sprintEndTime;
	[Foldout("Sprinting")]
	public float sprintAccelerationRate;

	// Dodge
	// Values for each dodge type
	[Foldout("Dodging")]
    public float initDodgeSpeedFast;
	/// <summary>
	/// Fast, Med, Slow and Air each get one field in this group and in the two fixed-frame groups
	/// below.
	/// </summary>
	[Foldout("Dodging")]
    public float initDodgeSpeedMed;
	[Foldout("Dodging")]
    public float initDodgeSpeedSlow;
	[Foldout("Dodging")]
    public float initDodgeSpeedAir;

    [Foldout("Dodging")]
    public float dodgeForce;
	[Foldout("Dodging")]
    public float airDodgeForce;

	[Foldout("Dodging")]
    public float dodgeDrag;
	[Foldout("Dodging")]
    public float airDodgeDrag;

    // Time in fixed frames that control should be locked for
    [Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeForceTimeFast;
	[Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeForceTimeMed;
	[Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeForceTimeSlow;
	[Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeForceTimeAir;

    [Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeInputLockTimeFast;
	[Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeInputLockTimeMed;
	[Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeInputLockTimeSlow;
	[Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeInputLockTimeAir;

	/// <summary>
	/// Shares the fixed-frame display with the dodge timings above but holds a single value for all
	/// dodge types.
	/// </summary>
	[Foldout("Dodging")]
    [ShowFixedFrames] public float dodgeMinActionBufferTime;

	//the number of frames into a dodge where the player becomes damagable/hittable.
	[Foldout("Dodging")]
    public int dodgeInvincibilityFramesLight;
	[Foldout("Dodging")]
    public int dodgeInvincibilityFramesMed;
	[Foldout("Dodging")]
    public int dodgeInvincibilityFramesHeavy;

    [Foldout("Basic Movement")]
    public float mouseSensitivity;
    [Foldout("Basic Movement")]
    public float controllerSensitivity;


    // Jump
    [Foldout("Jumping")]
    public float longJumpTimeMin;
    /// <summary>
    /// Min and max are separate fields, and nothing here checks that longJumpTimeMin stays below
    /// longJumpTimeMax.
    /// </summary>
    [Foldout("Jumping")]
    public float longJumpTimeMax;
    [Foldout("Jumping")]
    public float shortHopGravity;

    [Foldout("Jumping")]
    public float flutterJumpVelocityThreshold;
    [Foldout("Basic Movement")]
    public float coyoteTime;

	[Foldout("Blocking")]
    public float blockCooldown;
	[Foldout("Blocking")]
    public float minUnblockTime;
	[Foldout("Blocking")]
    public float parryWindow;
	[Foldout("Blocking")]
    public float parryInvincibility;
	[Foldout("Blocking")]
    public float blockDrag;
	[Foldout("Blocking")]
    public float rattleTimeDefault;
	[Foldout("Blocking")]
    public float rattleTimeHeavy;
	[Foldout("Blocking")]
    public AnimationCurve rattleDragCurve;

	// Gliding
	[Foldout("Gliding")]
    public float glideDrag;
	[Foldout("Gliding")]
    public float minGlideHeight;
	[Foldout("Gliding")]
    public float glideTime;
	[Foldout("Gliding")]
    public float glideStartupCost;
	[Foldout("Gliding")]
    public AnimationCurve glideCurve;

	[Foldout("Rolling")]
	public float powerRollSpeedThreshhold;

	/// <summary>
	/// Each Vector2 packs both ends of a range into x and y, and nothing here checks their order.
	/// </summary>
	[Foldout("Rolling")]
	public Vector2 rollDamageSpeedMinMax;
	[Foldout("Rolling")]
	public Vector2 rollDamageMinMax;

    // Auto aim 
	[Foldout("Combat")]
	public LayerMask autoAimMask;
	[Foldout("Combat")]
	public float maxAutoAimAngle;
	[Foldout("Combat")]
	public float maxAutoAimDistance;
	[Foldout("Combat")]
	public float maxDashAutoAimDistance;

	[Foldout("Basic Movement")]
	public AnimationCurve stunDragCurve;

	[Foldout("Umami")]
	public int umamiCostFishing;

	[Foldout("Spear")]
	public float throwChargeTime;
	[Foldout("Spear")]
	public float throwCooldown;
	[Foldout("Spear")]
	public PlayerSpear spear;
	[Foldout("Spear")]
	public GameObject fakeSpear;
	[Foldout("Spear")]
	public LayerMask spearHitMask;
	[Foldout("Spear")]
	public float spearTargetingRadius;
	[Foldout("Spear")]
	public AnimationCurve grappleTravelCurve;
	[Foldout("Spear")]
	public AnimationCurve grapplePointSwingCurve;
	[Foldout("Spear")]
	public float grapplePointLaunchSpeed;
	[Foldout("Spear")]
	public float minGrapplePointDescent;
	[Foldout("Spear")]
	public float maxGrapplePointVerticalTargetingDistance;

	[Foldout("Combat")]
	public Vector2 enemyLandBumpForce;
	[Foldout("Combat")]
	public float bubbleLandBumpForce;
	[Foldout("Combat")]
	public float enemyLandSlipForce;
	[Foldout("Combat")]
	public float bubbleLandForwardForce;

	/// <summary>
	/// Fear, gunk, venom, hypnosis, scour and bleach each have a decay speed and a decay cooldown,
	/// making six pairs in all.
	/// </summary>
	[Foldout("Status Effects")]
	public float fearDecaySpeed;
	[Foldout("Status Effects")]
	public float fearDecayCooldown;
	[Foldout("Status Effects")]
	public float gunkDecaySpeed;
	[Foldout("Status Effects")]
	public float gunkDecayCooldown;
	[Foldout("Status Effects")]
	public float venomDecaySpeed;
	[Foldout("Status Effects")]
	public float venomDecayCooldown;
	[Foldout("Status Effects")]
	public float hypnosisDecaySpeed;
	[Foldout("Status Effects")]
	public float hypnosisDecayCooldown;
	[Foldout("Status Effects")]
	public float scourDecaySpeed;
	[Foldout("Status Effects")]
	public float scourDecayCooldown;
	[Foldout("Status Effects")]
	public float bleachDecaySpeed;
	[Foldout("Status Effects")]
	public float bleachDecayCooldown;

	[Foldout("Additional prefabs")]
	public Explosion electrocuteAOEPrefab;
	[Foldout("Additional prefabs")]
	public Explosion explosionAOEPrefab;
	[Foldout("Additional prefabs")]
	public Explosion bubblyAOEPrefab;
	[Foldout("Additional prefabs")]
	public Explosion frozenAOEPrefab;
	[Foldout("Additional prefabs")]
	public Explosion shellshockPrefab;

	[Foldout("Unlockables Stats")]
	public int addItemDropChance;

	[Foldout("Dispatch")]
	public float dispatch_Damage;
	
	[Foldout("Etc")]
	public float idleTimerLimit;

	/// <summary>
	/// Maps each shell weight to the threshold field declared with defaults in the other half of
	/// the class. With those defaults Light gives 20, Medium 30 and Heavy 40. Values are read from
	/// the asset at call time, so inspector edits take effect without code changes.
	/// </summary>
	public float GetKnockbackThresholdFromShellWeight(ShellStats.WEIGHT weight)
    {
		switch (weight)
        {
			case ShellStats.WEIGHT.Light:
				return this.knockbackThresholdLight;
			case ShellStats.WEIGHT.Medium:
				return this.knockbackThresholdMed;
			case ShellStats.WEIGHT.Heavy:
				return this.knockbackThresholdHeavy;
		}
		// Any weight not matched by the three cases returns 0 instead of throwing, which is below
		// every default threshold.
		return 0f;
    }
}
