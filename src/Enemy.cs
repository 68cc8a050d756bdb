/*
 * Drives an enemy (or, with isAlly, a player-side companion) through targeting, poise, incoming
 * hits, death and loot on top of the shared Character behaviour. The static lists allEnemies and
 * activeEnemies are kept in step with the Unity lifecycle (Awake/OnDestroy and
 * OnEnable/OnDisable), and the ally targeting scan and the culling system read them. Each frame
 * UpdateEntity refreshes targeting, navigation, facing, combat music and poise recovery, while
 * PhysicsUpdate handles movement, lunges, gravity, hand-rolled drag and fall deaths. Incoming hits
 * enter through ProcessHitEvent, which splits parries, shield blocks and real damage, feeding
 * poise damage that can end in PoiseBreak or a weight-based stun. Die locks the state and then
 * chains DieRoutine, DieVisuallyRoutine and SpawnDropsRoutine on the GameManager before destroying
 * the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using NaughtyAttributes;
using Cinemachine;
using PelbeLia;
using DG.Tweening;
using FMOD.Studio;
using PelbeLia.Enemies;

public class Enemy : Character, IFocusTarget, GameManager.ICullable
{

	/// <summary>
	/// Every enemy that has woken, unless dontAddToAllEnemiesOnAwake is set. Awake adds it and
	/// OnDestroy removes it, and both mark GameManager.ListOfCullablesDirty so the cullable list is
	/// rebuilt.
	/// </summary>
	public static List<Enemy> allEnemies = new List<Enemy>();
	/// <summary>
	/// Enemies whose component is currently enabled, kept by OnEnable/OnDisable.
	/// UpdateTeltavexTarget scans it each frame for allies, so disabled enemies are never picked as
	/// ally targets.
	/// </summary>
	public static List<Enemy> activeEnemies = new List<Enemy>();
	/// <summary>
	/// Die builds a SaveData key from this prefix plus stats.name and adds 1 per death, so an asset
	/// named "Crab" counts under "enemyTrackedCrab".
	/// </summary>
	public static string enemyTrackedPrefix = "enemyTracked";

	
	/// <summary>
	/// Besides switching team to Player, this makes Die return at once, blocks focusing in
	/// canBeFocused and skips spawning a health bar in Start.
	/// </summary>
	public bool isAlly = false;

	/// <summary>
	/// Set whenever newTarget is assigned a non-null value; teltavexTarget then prefers newTarget over
	/// the player until that target is destroyed.
	/// </summary>
	bool hasTargetOverride = false; //sometimes you want to temporarily overwrite the enemys target without saving it to newTarget
	Character _newTarget = null;
	public Character newTarget
	{
		get {return _newTarget;}
		set
		{
			// "is object" checks only the C# reference, so a destroyed Unity object that is still
			// referenced still raises the flag. teltavexTarget later drops it once Unity's
			// overloaded == reports the target gone.
			_newTarget = value; hasTargetOverride = value is object;
		}
	}

	[Required]
	public EnemyStats stats;
	/// <summary>
	/// Also used in DieVisuallyRoutine, which disables only the physical colliders on this layer
	/// when the body starts decaying.
	/// </summary>
	public const int LAYER = 9;

	public override SpearTech.SPEARHITTYPE spearableType
	{
		get {return SpearTech.SPEARHITTYPE.ENEMY;}
	}

	public override bool currentlySpearable
	{
		// Reads Player.singlePlayer directly, so asking this before a player exists has nothing to
		// measure the angle against.
		get {return enabled && !dead && SpearAngleValid(Player.singlePlayer.transform.position);}
	}

	/// <summary>
	/// Looked up in Start. Without one, DropUmami spawns nothing and Die writes save data on death
	/// only for bosses.
	/// </summary>
	protected SaveStateKillableEntity saveState;

	/// <summary>
	/// Poise stays in the range from 0 to maxPoise through SetPoise. Hits drain it in
	/// TryTakePoiseDamage, UpdatePoise refills it after a delay, and PoiseBreak resets it to full.
	/// </summary>
	protected float currentPoise;
	protected float maxPoise;

	[BoxGroup("Movement")]
	public bool canSwim;
	[BoxGroup("Movement")]
	public bool alwaysKinematic;

	public override bool isEnemy{get{return true;}}

	[HideInInspector]
	public bool preventVisualTeltavex;

	[BoxGroup("Drops on Death")]
	public DropData[] dropData;

	[HideInInspector]
	public bool lookLocked = false;

	[BoxGroup("Movement"), ReadOnly]
	public float chaseSpeedMultiplier = 1;

	[BoxGroup("Movement"), ReadOnly]
	public float aimSpeedMultiplier = 1;

	[ReadOnly]
	public bool preventTeltavex;

	[ReadOnly, BoxGroup("Movement")]
	public float timeFacedCliff;


	[HideInInspector]
	public float currentLedgeAvoidanceHeight;

	float _ledgeAvoidanceDistance;

	[BoxGroup("References")]
	public Transform focusTransform;

	[BoxGroup("References")]
	public Transform healthbarTransform;

	[HideInInspector]
	public bool hooked;

	[HideInInspector]
	public bool forceNoGravity;

	[HideInInspector]
	public bool suppressTeltavexShout;

	protected float timeSinceSeenTeltavexTarget;
	protected Vector3 cornerPeekTarget;
	protected float lastCheckedPathfindingRaycasts;
	protected float cornerPeekDistance;
	protected float cornerPeekIntervals;

	public override CHARACTERSTATE state
	{
		get
		{
			return _state;
		}
		set
		{
			// Once the state is Dead, further assignments are ignored, which makes death final for
			// all state changes.
			if(_state != CHARACTERSTATE.Dead)
			{
				_state = value;
				// stunned is read after the new state is stored. A stunned state only stamps
				// lastStunned. Any other state re-enables poise damage that PoiseBreak turned off.
				if(stunned)
				{
					lastStunned = Time.time;
					return;
				}
				
				canTakePoiseDamage = true;
			}
		}
	}

	public override bool prioritizeGroundRaycast
	{
		get
		{
			return teltavex;
		}
	}

	public float extraFocusZoom {get{return stats.extraFocusZoom;}}
	public Vector3 focusAimTransformOffset {get{return stats.focusAimTransformOffset;}}
	public virtual float moveForce {get{return stats.moveForce;}}
	
	public float rotateSpeed
	{
		get
		{
			// lookLocked stops turning completely. Otherwise, for example, stats.rotateSpeed 10
			// with aimSpeedMultiplier 0.5 gives 5.
			if(lookLocked) {return 0;}
			return stats.rotateSpeed * aimSpeedMultiplier;
		}
	}
	public virtual float teltavexRadius
	{
		get
		{
			// A scaler override takes priority over the stats asset, and so does every other
			// scaler check in this class.
			if(scaler && scaler.overrideTeltavexRadius)
			{
				return scaler.teltavexRadiusOverrideValue;
			}
			return stats.teltavexRadius;
		}
	}
	public float minChaseDistance {get{return stats.minChaseDistance;}}
	public override bool alwaysShowSpearTarget {get{return stats.alwaysShowSpearTarget;}}

	public float defaultLedgeAvoidanceHeight {get{return stats.defaultLedgeAvoidanceHeight;}}
	public float defaultLedgeAvoidanceDistance {get{return stats.defaultLedgeAvoidanceDistance;}}
	public override Vector2 maxSpearAngle {get{return stats.maxSpearAngle;}}

	public virtual bool withinTeltavexRadius
	{
		get
		{
			// Needs a live reference, a Unity object that is not destroyed and a target that is
			// not dead. The distance is full 3D, so height differences count against the radius.
			if(teltavexTarget is object && teltavexTarget && !teltavexTarget.dead)
			{
				return vectorToTeltavexTarget.magnitude <= teltavexRadius;
			}
			return false;
		}
	}

	protected override int entityColliderLayer
	{
		get {return LAYER;}
	}

	protected override int entityIntangibleColliderLayer
	{
		get {return 17;}
	}

	[HideInInspector]
	public Boss bossScript;

	EnemyView _enemyView;
	bool _hasEnemyView;
	bool _hasTriedEnemyViewGet;
	/// <summary>
	/// Caches a missing view as well, so GetComponentInChildren runs once. A view added after the
	/// first lookup is never found.
	/// </summary>
	void TryViewGet()
	{
		_enemyView = GetComponentInChildren<EnemyView>();
		_hasEnemyView = _enemyView != null;
		_hasTriedEnemyViewGet = true;
	}

	public EnemyView view
	{
		get
		{
			if(!_hasTriedEnemyViewGet) {TryViewGet();}
			return _enemyView;
		}
	}

	public bool hasView
	{
		get
		{
			if(!_hasTriedEnemyViewGet) {TryViewGet();}
			return _hasEnemyView;
		}
	}

	protected override bool showInteractFields
	{
		get {return false;}
	}

	protected override void Start ()
	{
		base.Start();
		
		// Only enemies that have a SaveStateKillableEntity child take part in first-kill rewards
		// (see DropUmami and Die).
		saveState = GetComponentInChildren<SaveStateKillableEntity>();
		
		
		SetCullingModeAlwaysAnimate(CameraController.instance.inCutscene);

		if(view && view.anim) {view.anim.SetFloat("CycleOffset", UnityEngine.Random.value);}
		
		// Bosses, allies and enemies with no positive starting health get no floating health bar,
		// so ehb stays unset for them.
		if(!isBoss && !isAlly && stats && stats.startingHealth > 0)
		{
			SpawnEnemyHealthBar();
		}

		ResetLedgeAvoidance();

		InitializePoise();

		UpdateGhostMaterial();
	}

	protected virtual void SpawnEnemyHealthBar()
	{
		ehb = GUIManager.instance.HUD.SpawnEnemyHealthBar(this);
	}

	/// <summary>
	/// Picks the first rule that applies: the scaler's fixed value, then poiseScaleValue, then
	/// sizeScale, then the raw stats value. For example, starting poise 20 with a scaler whose
	/// sizeScale is 1.5 and no other flags gives 30. Poise always starts full.
	/// </summary>
	void InitializePoise()
	{
		if(scaler && scaler.overridePoise)
		{
			maxPoise = scaler.poiseOverrideValue;
		}
		else if(scaler && scaler.scalePoise)
		{
			maxPoise = stats.GetStartingPoise() * scaler.poiseScaleValue;
		}
		else if(scaler)
		{
			maxPoise = stats.GetStartingPoise() * scaler.sizeScale;
		}
		else
		{
			maxPoise = stats.GetStartingPoise();
		}

		currentPoise = maxPoise;
	}

	public bool isBoss {get{return bossScript is object;}}

	[ShowNativeProperty]
	public virtual bool teltavex
	{
		get
		{
			// With stats.alwaysTeltavex the getter is fixed at true and the setter does nothing,
			// so TriggerTeltavex and lastAggroed are never set from here for such enemies.
			if(stats.alwaysTeltavex) {return true;}
			return _teltavex;
		}
		set
		{
			if(!stats.alwaysTeltavex)
			{
				// Side effects run only on a real change. The culling mode is set from the old
				// value, so aggroing sets the default mode and dropping teltavex sets AlwaysAnimate.
				if(_teltavex != value)
				{
					// The shout, Awaken trigger and aggro event fire only on a false-to-true
					// change. lastAggroed marks when that happened.
					if(value) {lastAggroed = Time.time; TriggerTeltavex();}
					SetCullingModeAlwaysAnimate(_teltavex == true);
				}
				
				_teltavex = value;
			}
		}
	}
	protected bool _teltavex;

	protected float lastAggroed;
	public float timeSpentTeltavex
	{
		get
		{
			// For example, aggroed at 12s and read at 15s gives 3. An alwaysTeltavex enemy never
			// sets lastAggroed, so for it this equals Time.time.
			if(teltavex) {return Time.time - lastAggroed;}
			return 0;
		}
	}

	[ShowNativeProperty]
	public override bool attacking
	{
		get {return _attacking;}
		set
		{
			// Raises the global attack event only when attacking goes from false to true. Repeated
			// true assignments do not fire it again.
			if(_attacking != value)
			{
				if(value) {GameManager.events.TriggerEnemyAttacked(this);}
			}

			_attacking = value;
		}
	}
	[HideInInspector]
	public bool forceIKActive;
	public void ForceIKActive(bool enabled)
	{
		this.forceIKActive = enabled;
	}
	
	public override CHARACTERWEIGHT weight
	{
		get
		{
			if(scaler && scaler.overrideWeight)
			{
				return scaler.weight;
			}
			return stats.weight;
		}
	}

	protected bool _hasFocusTransform = false;
	/// <summary>
	/// startingHealth is computed before base.Awake runs. The assist setting indexes the player's
	/// noneSomeLots table. For example, stats.startingHealth 100, healthScalar 1 and a table factor
	/// of 0.25 give a buffer of 25 and a starting health of 75. With no player the buffer is 0.
	/// </summary>
	protected override void Awake()
	{
		_hasFocusTransform = focusTransform != null;

		float hpBuffer = 0;

		if(Player.singlePlayer != null)
		{
			hpBuffer = stats.startingHealth * healthScalar * Player.singlePlayer.stats.noneSomeLots[UserSettings.GetInt("assist_enemyHealth")];
		}
		
		if(!isBoss) {bossScript = null;}

		startingHealth = stats.startingHealth * healthScalar - hpBuffer;
		
		base.Awake();
		
		// The Contains check keeps an enemy from being listed twice if Awake runs again.
		if(!dontAddToAllEnemiesOnAwake && !allEnemies.Contains(this))
		{
			allEnemies.Add(this);
			GameManager.ListOfCullablesDirty = true;
		}

		// Ragdoll parts are prepared up front only when stats ask for a full ragdoll death.
		// DieRoutine then calls ActivateRagdoll.
		if(stats != null && stats.actualRagdollDeath) {InitRagdoll();}

		SetRelativeFocusCameraTarget();

		InitDrag();
	}

	protected virtual void SetRelativeFocusCameraTarget()
	{
		// Stores the focus point in the view's local space, so GetFocusPos(true) can rebuild it as
		// the view moves or rotates.
		if(hasView && _hasFocusTransform)
		{
			relativeFocusCameraTarget = view.transform.InverseTransformPoint(focusTransform.position);
    		focusCameraTargetOverridden = true;
		}
	}
	
	[Button()]
	public void PrintHealth()
	{
	}
	
	protected override bool serializeWeight
	{
		get {return false;}
	}

	protected override bool showEntityHealth
	{
		get {return false;}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Matches the animator to a cutscene already running when the enemy is enabled. The two
		// event handlers then follow later cutscenes until OnDisable removes them.
		if(CameraController.instance)
		{
			SetCullingModeAlwaysAnimate(CameraController.instance.inCutscene);
		}

		GameManager.events.OnCutsceneStarted += CutsceneCullingModeStarted;
		GameManager.events.OnCutsceneEnded += CutsceneCullingModeEnded;
		
		if(!activeEnemies.Contains(this))
		{
			activeEnemies.Add(this);
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

		GameManager.events.OnCutsceneStarted -= CutsceneCullingModeStarted;
		GameManager.events.OnCutsceneEnded -= CutsceneCullingModeEnded;

		// Assigning null through the property also clears hasTargetOverride, so a re-enabled enemy
		// falls back to its default target.
		newTarget = null;

		activeEnemies.Remove(this);
	}
	
	void CutsceneCullingModeStarted(CutsceneContent content)
	{
		SetCullingModeAlwaysAnimate(true);
	}
	
	void CutsceneCullingModeEnded(CutsceneContent content)
	{
		SetCullingModeAlwaysAnimate(false);
	}

	public void SetCullingModeAlwaysAnimate(bool alwaysAnimate)
	{
		if(view && view.anim)
		{
			// Passing false restores the inspector's defaultAnimatorCullingMode rather than a
			// fixed mode.
			view.anim.cullingMode = alwaysAnimate ? AnimatorCullingMode.AlwaysAnimate : defaultAnimatorCullingMode;
		}
	}

	[BoxGroup("Culling")]
	public AnimatorCullingMode defaultAnimatorCullingMode = AnimatorCullingMode.CullCompletely;

	protected override void UpdateEntity()
	{
		base.UpdateEntity();
		
		// A dead enemy stops retargeting, navigating, turning, driving music and regaining poise.
		if(!dead)
		{
			UpdateTeltavexTarget();

			if(pathfinding)
			{
				UpdateNavigation();
			}

			UpdateView();
			
			UpdateCombatMusic();

			UpdatePoise();
		}
	}

	protected virtual void UpdatePoise()
	{
		// Recovery starts only after the global delay since the last poise damage and pauses while
		// hooked. For example, with delay 2 and rate 10, damage at t=5 means poise climbs 10 per
		// second from t=7 until it reaches maxPoise.
		if(currentPoise < maxPoise && lastTookPoiseDamage + GlobalSettings.settings.enemyPoiseRecoveryDelay < Time.time && !hooked)
		{
			currentPoise = Mathf.Min(currentPoise + GlobalSettings.settings.enemyPoiseRecoveryRate * Time.deltaTime, maxPoise);
		}
	}

	void UpdateTeltavexTarget()
	{
		// Only allies pick targets here. Enemy-team targets are resolved lazily in teltavexTarget.
		if(team == TEAM.Player)
		{
			// The Unity bool check treats a destroyed target as missing, so a new search runs. The
			// loop keeps overwriting newTarget, which ends on the nearest living Enemy-team
			// member. With none, it stays null and the search repeats next frame.
			if(!newTarget)
			{
				float distance = float.MaxValue;

				for(int i = 0, c = activeEnemies.Count; i < c; i++)
				{
					var enemy = activeEnemies[i];

					if(enemy.dead) {continue;}
					if(enemy.team != TEAM.Enemy) {continue;}

					float dist = Vector3.Distance(enemy.cachedSelfTransform.position, cachedSelfTransform.position);
					if(dist < distance)
					{
						distance = dist;
						newTarget = enemy;
					}
				}
			}
			else if(newTarget.dead)
			{
				newTarget = null;
			}
		}
	}

	public int combatMusicWeight
	{
		get
		{
			// Bosses add no weight to combat music.
			if(isBoss) {return 0;}
			return stats.combatMusicWeight;
		}
	}

	protected virtual void UpdateCombatMusic()
	{
		if(playingCombatMusic)
		{
			// The enter and exit distances give hysteresis. For example, with enter 20 and exit
			// 30, an aggroed enemy at 25 keeps whatever music state it already has. Losing aggro
			// also ends its contribution.
			if(Vector3.Distance(transform.position, Player.singlePlayer.transform.position) > GlobalSettings.settings.combatMusicDistanceExit || !teltavex)
			{
				AudioManager.TryRemoveCombatObject(this);
				
				playingCombatMusic = false;
			}
		}
		else
		{
			if(Vector3.Distance(transform.position, Player.singlePlayer.transform.position) < GlobalSettings.settings.combatMusicDistanceEnter && teltavex)
			{
				AudioManager.TryAddCombatObject(this);
				
				playingCombatMusic = true;
			}
		}
	}
	
	/// <summary>
	/// IsTargetCrab compares exact runtime types against this list, so subclasses of these types
	/// are not matched.
	/// </summary>
	public static readonly System.Type[] NotCrabs = new System.Type[] {typeof(Lobster),typeof(Topoda),typeof(Pufferfish),typeof(PistolShrimp), typeof(Voltai), typeof(Roland), typeof(Inkerton), typeof(Consortium), typeof(Fish), typeof(Cuttlefish), typeof(FrogFish), typeof(PrayaDubia),typeof(Seahorse)};
	protected bool playingCombatMusic;

	protected bool dragInitialized = false;
	void InitDrag()
	{
		// Moves the rigidbody's drag into dragXZ and zeroes the built-in drag, so UpdateDrag can
		// damp horizontal speed by hand. The flag keeps a second call from capturing the zeroed
		// value.
		if(!dragInitialized && rb)
		{
			dragInitialized = true;
			
			dragXZ = rb.drag;
			rb.drag = 0;
		}
	}

	protected override void UpdateLunge()
	{
		if(lunging && currentLungeVector.magnitude > 0 && currentAttackBehavior)
		{
			// Stops a lunge that would carry the enemy off a ledge. The check uses the flattened
			// lunge direction and current ledge settings, and the ledge search extends to
			// minChaseDistance + 2.
			if(currentAttackBehavior.stopLungeIfFacingCliff)
			{
				if(FacingCliff(currentLungeVector.ZeroY(), currentLedgeAvoidanceDistance, currentLedgeAvoidanceHeight, true, minChaseDistance + 2))
				{
					StopLunge();
				}
			}

			// Stops a lunge once the enemy gets closer than the behaviour's distance. The distance
			// is measured in 3D to the target position.
			if(currentAttackBehavior.stopLungeAtDistance > 0)
			{
				if(vectorToTeltavexTarget.magnitude < currentAttackBehavior.stopLungeAtDistance)
				{
					StopLunge();
				}

			}
		}

		base.UpdateLunge();
	}

	protected override void PhysicsUpdate()
	{
		using var marker = TeltavexUtilities.ProfilerMarkers.EntityProfilers.EnemyPhysicsUpdate.Auto();

		// Movement and lunges run only while alive. Gravity, drag and landing still run on the
		// corpse.
		if(!dead)
		{
			UpdateMovement();

			UpdateLungeState();

			UpdateLunge();
		}

		UpdateGravity();

		UpdateDrag();

		UpdateLanding();

		base.PhysicsUpdate();
	}

	bool wasOnGround = true;
	float lastFellHeight;
	private void UpdateLanding()
	{
		bool currentlyOnGround = onGround;
		// Records the height at the moment of leaving the ground. On landing, a drop of at least
		// fallDeathDistance kills, unless a load is in progress or happened recently. For example,
		// leaving at y=30 and landing at y=5 with a threshold of 20 falls 25 and kills. Bosses
		// have an infinite threshold and never die this way.
		if(wasOnGround && !currentlyOnGround)
		{
			lastFellHeight = transform.position.y;
		}
		else if(!wasOnGround && currentlyOnGround && !(GUIManager.instance.loadingNowOrRecently) && lastFellHeight - transform.position.y >= fallDeathDistance)
		{
			TakeDamage(9999);
		}
		wasOnGround = currentlyOnGround;
		
	}

	protected override void UpdateDrag()
	{
		if(dead)
		{
			// A ragdolling corpse slower than sqrt(50), about 7.07 units per second, tumbles with
			// no linear drag. Faster corpses, and every corpse during hit pause, use dragXZ for
			// both linear and angular drag.
			if (ragdollDeath && !view.hitPauseActive) {
				Vector3 currentVelocity = rb.velocity;
				if (currentVelocity.sqrMagnitude < 50f) {
					rb.drag = 0f;
					rb.angularDrag = 1f;
					return;
				}
			}

			rb.drag = dragXZ;
			rb.angularDrag = dragXZ;
			
			return;
		}
		
		Vector3 v = rb.velocity;
		
		// Scales horizontal speed down each physics step. For example, with dragXZ 5 and a fixed
		// step of 0.02 the factor is 0.9. Vertical speed is untouched here.
		var newXZVelocity = v.ZeroY() * (1-Time.fixedDeltaTime * dragXZ);
		
		rb.velocity = new Vector3(newXZVelocity.x, v.y, newXZVelocity.z);
		
		// Vertical damping applies only in the air or for swimmers, so grounded walkers are not
		// slowed on slopes by it.
		if(!onGround || canSwim)
		{
			rb.AddForce(dragY * v.y * Vector3.down);
		}
	}

	protected virtual void UpdateGravity()
	{
		if(dead) {UpdateGravityDead(); return;}

		// Gravity turns off while the ground detector touches ground or forceNoGravity is set. The
		// property is written only when it changes.
		bool gravityActive = !forceNoGravity && (groundDetector == null || !groundDetector.touchingGround);
		
		if(rb.useGravity != gravityActive)
		{
			rb.useGravity = gravityActive;
		}
	}

	protected virtual void UpdateGravityDead()
	{
		rb.useGravity = stats.gravityOnDeath;
	}

	public virtual void Teltavex()
	{
		teltavex = true;
		preventVisualTeltavex = false;
	}

	public void ForceTeltavexTarget(Character target)
	{
		newTarget = target;
	}

	public virtual float spearYankDistance
	{
		get { return 3f; }
	}

	public override IEnumerator GetSpearYankedRoutine(Player yanker)
	{
		gettingSpearYanked = true;
		
		// The target point keeps the yanker's height and lies spearYankDistance away along the
		// flat direction from yanker to enemy. For example, a yanker at the origin and an enemy at
		// (10,2,0) give (3,0,0).
		Vector3 positionToYankTo = transform.position - yanker.transform.position;
		positionToYankTo = yanker.transform.position + positionToYankTo.ZeroY().normalized * spearYankDistance;

		// Kinematic for the tween, so physics does not fight the position writes.
		rb.isKinematic = true;

		Tweener tween = DOTween.To(()=> transform.position, x=> transform.position = x, positionToYankTo, .5f);
		tween.SetEase(Ease.OutCubic);

		// Fishing poise damage is applied up front. If it does not break poise, the enemy is
		// interrupted instead.
		if(!TryTakePoiseDamage(GlobalSettings.settings.defaultPoiseDamageFishing, true))
		{
			GetInterrupted();
		}

		while(tween.IsPlaying())
		{
			yield return null;
		}

		// If the yanker is airborne, the enemy stays kinematic for another 0.2s.
		if(yanker.visuallyGrounded)
		{
			rb.isKinematic = false;
		}
		else //Set Kinematic until she hits the ground
		{
			SetKinematic(0.2f);
		}
		gettingSpearYanked = false;
	}

	protected virtual void TriggerTeltavex()
	{
		// suppressTeltavexShout skips only the shout trigger, the brief forced aim and the audio
		// event. Awaken, focus and the global aggro event always happen.
		if(!suppressTeltavexShout)
		{
			view.anim.SetTrigger("Teltavex");
			ForceAimAtTarget(1);

			GameManager.events.TriggerAudioTeltavexEvent(new AudioTeltavexEvent(stats.teltavexVolume, this, transform.position, AudioTeltavexEvent.Type.EnemyShout, 1f));
		}

		view.anim.SetTrigger("Awaken");

		focusEnabled = true;

		GameManager.events.TriggerEnemyAggroed(this);
	}

	/// <summary>
	/// Only sends the AI state to idle. It does not clear the teltavex flag itself.
	/// </summary>
	public virtual void DropTeltavex()
	{
		if(currentAIState) {currentAIState.GoToIdle();}
	}

	public override Vector3 GetSpearPoint()
	{
		// Fallback chain: spearPoint, then focus position. GetDispatchPoint adds dispatchPoint in
		// front of the same chain.
		if(spearPoint)
		{
			return spearPoint.position;
		}

		return GetFocusPos();
	}

	public Vector3 GetDispatchPoint()
	{
		if(dispatchPoint)
		{
			return dispatchPoint.position;
		}

		return GetSpearPoint();
	}

	bool _forceAimAtTarget;
	[HideInInspector]
	public Vector3 teltavexTargetOffset;

	private Vector3 cachedTeltavexTargetPosition;
	private float lastCachedTeltavexTargetPosition;
	bool cachedTeltavexTargetPositionThisFrame => lastCachedTeltavexTargetPosition == Time.fixedTime;
	public bool forceAimAtTarget
	{
		get
		{
			return _forceAimAtTarget;
		}
		set
		{
			_forceAimAtTarget = value;
		}
	}
	
	public virtual Vector3 teltavexTargetPosition
	{
		get
		{
			if(cachedTeltavexTargetPositionThisFrame)
			{
				return cachedTeltavexTargetPosition;
			}

			// With no target, aims one player lookVector ahead of the enemy's own position.
			if(teltavexTarget is null || teltavexTarget == null)
			{
				cachedTeltavexTargetPosition = transform.position + Player.singlePlayer.lookVector;
				return cachedTeltavexTargetPosition;
			}

			// The offset is in the enemy's local space, so it turns and scales with the enemy. For
			// example, an offset of (0,0,2) on an unscaled enemy facing +X lands 2 units along +X
			// from the target.
			if(teltavexTargetOffset != Vector3.zero)
			{
				Vector3 offset = transform.TransformVector(teltavexTargetOffset);
				cachedTeltavexTargetPosition = teltavexTarget.transform.position + offset;
				return cachedTeltavexTargetPosition;
			}
			else
			{
				cachedTeltavexTargetPosition = teltavexTarget.transform.position;
				return cachedTeltavexTargetPosition;
			}
		}
	}

	public virtual Vector3 vectorToTeltavexTarget
	{
		get
		{
			return teltavexTargetPosition - cachedSelfTransform.position;
		}
	}

	public override Character teltavexTarget
	{
		get
		{
			// Allies return newTarget, or null when they have none.
			if(team == TEAM.Player)
			{
				if(newTarget is object) {return newTarget;}
			}
			else //team == TEAM.Enemy
			{
				if(hasTargetOverride)
				{
					// This uses Unity's == override, so a destroyed override target clears both
					// newTarget and the flag, and targeting falls back to the player.
					if(newTarget == null)
					{
						newTarget = null;
						hasTargetOverride = false;
					}
					else
					{
						return newTarget;
					}
				}
				if(Player.singlePlayer is object)
				{
					// A stealthed player is replaced by its decoy character as the target.
					if(Player.singlePlayer.statusEffects.stealth) { return Player.singlePlayer.statusEffects.stealthDecoyCharacter; }
					return Player.singlePlayer;
				}
			}
			return null;
		}
	}

	public override TEAM team
	{
		get
		{
			if(isAlly) {return TEAM.Player;}
			return TEAM.Enemy;
		}
	}

	public bool focusEnabled = true;

	public virtual bool canBeFocused
	{
		get
		{
			// Allies are never focus targets, and neither are inactive or dead enemies or those
			// with focusEnabled turned off.
			return gameObject.activeInHierarchy && !dead && focusEnabled && !isAlly;
		}
	}

	protected virtual void UpdateNavigation()
	{
	}

	protected override void UpdateMovement()
	{
	}

	protected virtual void UpdateView()
	{
		// Facing is frozen during attacks unless ForceAimAtTarget has set forceAimAtTarget.
		if(!attacking || forceAimAtTarget)
		{
			UpdateFacing();
		}
	}

	protected virtual void UpdateFacing()
	{
	}

	public override void InitLunge()
	{
		// The lunge distance is horizontal only, measured to the (possibly offset) target
		// position.
		currentLungeDistance = (cachedSelfTransform.position - teltavexTargetPosition).ZeroY().magnitude;
	}
	
	public bool ignoreLineOfSight {get{return stats.ignoreFocusLOS;}}

	protected override void OnCollisionStay(Collision coll)
	{
		// Only lunges push through characters. The first character found on the collider has its
		// velocity rewound, and the lunge stops only when the attack behaviour asks for it.
		if(!lunging) {return;}
		
		if(Entity.TryGetTypedEntityFromCollider(coll.collider, out List<Character> chars))
		{
			var chara = chars[0];
			chara.RewindVelocity();

			if(hasView && attacking && currentAttackBehavior && currentAttackBehavior.stopLungeOnCollision) {StopLunge(chara.isPlayer);}
		}
	}

	protected virtual void OnCollisionEnter(Collision coll)
	{
		// Every character on the collider is rewound while lunging, and touching the player raises
		// OnCollidedWithPlayer regardless of lunge.
		if(Entity.TryGetTypedEntityFromCollider(coll.collider, out List<Character> chars))
		{
			foreach(var chara in chars)
			{
				if(lunging)
				{
					chara.RewindVelocity();
				}

				if(chara.isPlayer)
				{
					TriggerCollidedWithPlayer();
				}
			}
		}

		// Touching an object tagged Electric electrocutes the enemy unless it is stunned. It also
		// registers a 20-damage true hit whose knockback points along the first contact normal
		// times 20.
		if(!stunned && coll.gameObject.CompareTag("Electric"))
		{
			Electrocute(1,true);
			HitEvent hit = new HitEvent(this, null, 20f, 20 * coll.contacts[0].normal, transform.position, HITWEIGHT.Heavy, HitEvent.DAMAGETYPE.TRUE);
			RegisterHitEvent(hit);
		}
	}
	public event EventManager.CrabDel OnCollidedWithPlayer;
	public void TriggerCollidedWithPlayer()
	{
		// Listener exceptions are logged rather than thrown, so one failing subscriber does not
		// abort collision handling.
		if(OnCollidedWithPlayer != null)
		{
			try
			{OnCollidedWithPlayer();}
			catch(System.Exception e)
			{PelbeLia.Teltavex.LogError(e);}
		}
	}

	protected bool focusCameraTargetOverridden = false;
	public bool dontAddToAllEnemiesOnAwake = false;
	
	
	protected Vector3 relativeFocusCameraTarget;
	
	[ContextMenu("Die")]
	public void DebugDie()
	{
		Die(null);
	}

	[ContextMenu("Mega Damage")]
	public void MegaDamage()
	{
		TakeDamage(9999999);
	}

	[ContextMenu("Set to 1 HP")]
	public void ReduceToOneHP()
	{
		health = 1;
	}

	bool grabbedToDeath;

	public bool ragdollDeath
	{
		get {return stats.ragdollDeath && !grabbedToDeath;}
	}

	public override bool isUmamiGhost
	{
		get { return p_isUmamiGhost; }
	}

	[ButtonAttribute()]
	public void ForceDeath()
	{
		Die(new HitEvent(this, this, 1000, Vector3.zero, Vector3.zero, HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE));
	}
	
	public UnityEvent<Enemy> DeathEvent;
	
	/// <summary>
	/// Repeated calls do nothing once dead is set. Allies ignore Die entirely, and a null kill
	/// event becomes a default HitEvent for this enemy.
	/// </summary>
	public override void Die(HitEvent killEvent)
	{
		if(isAlly) {return;}

		if(killEvent == null) {killEvent = new HitEvent(this);}

		if(!dead)
		{
			SaveData.instance.AddToInt($"{enemyTrackedPrefix}{stats.name}", 1);
			view.StopOneShots();

			// Bosses always pay out save-side rewards. Other enemies pay out only if their save
			// state says they were not killed before.
			if(isBoss || saveState && !saveState.killedPreviously)
			{
				SetSaveDataOnDeath();
			}

			rb.isKinematic = stats.kinematicDeath;
			state = CHARACTERSTATE.Dead;
			DisableDispatch();
			DisableLunge();
			ReleaseGrabbedEntity();
			// Decided before DieRoutine reads ragdollDeath, so grab-pummel kills skip the simple
			// ragdoll branch.
			grabbedToDeath = killEvent != null && killEvent.hitWeight == HITWEIGHT.GrabPummel;
			TryChumInTheWater(killEvent);
			PlayEnemyDeathSound();
			
			AudioManager.TryRemoveCombatObject(this);
			
			view.ResetAllAnimationParameters();
			
			BreakAI();
			// Runs on the GameManager, so the routine keeps going even if this enemy's GameObject
			// is deactivated.
			GameManager.instance.StartCoroutine(DieRoutine(killEvent));
		}
	}

	protected void SetSaveDataOnDeath()
	{
		CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.UmamiCrystals, umamiDrops);
		PlaceDropsIntoData();
	}

	public virtual void PlayEnemyDeathSound()
	{
		AudioManager.PlayOneShot("Enemy/Enemy_Die", GetCenter());
	}

    private void TryChumInTheWater(HitEvent killEvent)
    {
        if (CrabFile.current.unlocks[SkillTreeUnlocks.ChumInTheWater].unlocked && killEvent != null)
        {
            // Requires the unlock plus an umami-type kill or a shell ability hitbox. The impulse
            // adds a flat unit vector away from the killer to 20 upward, so the chum mostly pops
            // straight up.
            if (killEvent.damageType == HitEvent.DAMAGETYPE.UMAMI ||
                killEvent.hitboxTag.HasFlag(HitboxTag.ShellAbility))
            {
                GameObject newChum = GameObject.Instantiate(GlobalSettings.settings.statusEffects.chumInteractPrefab, transform.position, Quaternion.identity);
                ChumInteractable chumInteractable = newChum.GetComponent<ChumInteractable>();
                chumInteractable.Initialize();
                Rigidbody rb = newChum.GetComponent<Rigidbody>();
                rb.AddForce((transform.position - killEvent.source.transform.position).ZeroY().normalized + Vector3.up * 20, ForceMode.Impulse);
            }
        }
    }

	protected virtual IEnumerator DieRoutine(HitEvent killEvent)
	{
		if(view != null)
		{
			// Waits for any hit pause to finish, so death physics start after the freeze frame.
			while(view.hitPauseActive)
			{
				yield return null;
			}
		}

		if(stats.actualRagdollDeath)
		{
			ActivateRagdoll();
		}
		else if(ragdollDeath)
		{
			var asCrab = this as Crab;
			if(asCrab != null && asCrab.legController != null)
			{
				asCrab.legController.enabled = false;
			}
			// The simple ragdoll frees all constraints and adds an upward push of 100 times mass
			// at the contact point. The knockback is doubled and lifted by its own magnitude, then
			// clamped between 200 and 2000. For example, (50,0,0) becomes (100,50,0), about 111.8
			// long, and is raised to length 200.
			rb.constraints = RigidbodyConstraints.None;
			rb.AddForceAtPosition(Vector3.up * 100 * rb.mass, killEvent.contactPoint);
			Vector3 deathKnockback = killEvent.knockback*2f + Vector3.up * killEvent.knockback.magnitude * 1;
			deathKnockback = ClampMagnitude(deathKnockback, 200, 2000);
			rb.AddForce(deathKnockback, ForceMode.Impulse);
		}
		else
		{
			// Same as above with a lift of 0.33: (50,0,0) becomes (100,16.5,0), about 101.4, and
			// is also raised to 200.
			Vector3 deathKnockback = killEvent.knockback*2f + Vector3.up * killEvent.knockback.magnitude * .33f;
			deathKnockback = ClampMagnitude(deathKnockback, 200, 2000);
			rb.AddForce(deathKnockback, ForceMode.Impulse);
		}
		RemoveCollidersFromDictionary();

		rb.useGravity = stats.gravityOnDeath;
		
		GameManager.instance.StartCoroutine(view.DieRoutine());
		
		yield return new WaitForSeconds(0.02f);
		
		// Visual death and drops finish before DeathEvent fires. The object is destroyed one
		// second later unless something destroyed it already.
		yield return DieVisuallyRoutine();
		
		DeathEvent.Invoke(this);

		yield return new WaitForSeconds(1f);

		if(this != null)
		{
			Destroy(gameObject);
		}
	}

	public static Vector3 ClampMagnitude(Vector3 v, float min, float max) {
		// Compares squared lengths in double, so no square root is taken. A zero vector stays zero
		// because Unity normalizes it to zero.
		double sm = v.sqrMagnitude;
		if(sm > (double)max * (double)max)
		{
			return v.normalized * max;
		}
		else if (sm < (double)min * (double)min)
		{
			return v.normalized * min;
		}
		return v;
	}
	
	
	public virtual IEnumerator SpawnDropsRoutine(float delayOverride = -1)
	{
		DropUmami();
		
		yield return new WaitForSeconds(0.01f);
		
		int clipsDrop = CalculateClipsToDrop();

		if(clipsDrop != 0)
		{
			CrabFile.current.inventoryData.wallet.AddCurrency(InventoryData.CURRENCY.Clips, clipsDrop, updateCurrencyText: true);

			// One clip particle per five clips, rounded. For example, 23 clips show 5 particles.
			ParticleManager.instance.SpawnClips(GetFocusPos(),Mathf.RoundToInt(clipsDrop/5f));
		}

		DropHat();
		
		// -1 means "use the default": items appear after a delay of 1 for normal enemies and 8 for
		// bosses.
		if(delayOverride == -1)
		{
			AcquireItems(isBoss == false ? 1 : 8);
		}
		else
		{
			AcquireItems(delayOverride);
		}
		
		yield return new WaitForSeconds(0.25f);
		
		SpawnDrops();
	}

	public Vector2 clips
	{
		get {return stats.clipDrops;}
	}

	public int CalculateClipsToDrop()
	{
		int clipsDrop = 0;

		if(scaler && scaler.overrideMicroplastics)
		{
			clipsDrop = scaler.microplasticsOverrideValue;
		}
		else if(clips.y > 0)
		{
			// Float Random.Range includes its upper bound, so the +1 with floor gives whole
			// numbers from x to y. For example, clips (3,6) yields 3 to 6, and 7 only on an exact
			// upper-bound roll.
			clipsDrop = Mathf.FloorToInt(UnityEngine.Random.Range(clips.x, clips.y+1));
		}

		float stowawayMultiplier = 1;
		stowawayMultiplier += PassengerManager.instance.totalStowawayMods.GetStowawayModValue(
			StowawayModType.MicroPlasticPercent);
		
		// Stowaway mods add to a base of 1. For example, 5 clips with a mod value of 0.2 give 6.
		// The multiplier never drops below -1.
		clipsDrop = Mathf.RoundToInt(clipsDrop * Mathf.Max(stowawayMultiplier,-1));

		return clipsDrop;
	}

	public override bool avoidGunkInPathfinding => !stats.pathfindThroughGunk;
	
	protected IEnumerator DieVisuallyRoutine()
	{
		if(bossScript)
		{
			// Bosses save progress first, and a boss with its own death behaviour skips drops and
			// decay here entirely.
			yield return bossScript.SaveProgress();

			if(bossScript.overrideDeathBehavior)
			{
				yield return bossScript.DieVisuallyRoutine();
				yield break;
			}
		}
		
		view.StopAllVFX();

		// Stops if the enemy was destroyed while the boss step or VFX stop ran.
		if(!this)
		{
			yield break;
		}

		yield return SpawnDropsRoutine();
		
		if(view.anim)
		{
			// Only colliders on the enemy layer are disabled, and only when the view has an
			// animator, before the decay animation plays.
			for (int i = 0; i < physicalColliders.Length; i++)
			{
				if(physicalColliders[i] && physicalColliders[i].gameObject.layer == LAYER)
				{
					physicalColliders[i].enabled = false;
				}
			}
			
			GameManager.events.TriggerEntityDiedVisually(this);
			
			yield return view.DecayRoutine();
		}
	}
	
	[ButtonAttribute()]
	protected void SpawnDrops()
	{
		foreach(DropData _drop in dropData)
		{
			if(_drop == null)
			{
				continue;
			}
			// Entries with no spawn object are skipped. A successful roll moves the spawn into
			// this enemy's scene and places it within 1 unit horizontally, half a unit up.
			RollResult roll = _drop.Roll();
			if(roll.spawn == null)
			{
				continue;
			}

			if(roll.rollResult)
			{
				if(this.gameObject != null && roll.spawn != null)
				{
					// Set to enemy's scene
					SceneManager.MoveGameObjectToScene(roll.spawn, gameObject.scene);
					
					Vector3 spawnPosition = new Vector3(transform.position.x + UnityEngine.Random.Range(-1f, 1f), transform.position.y + .5f, transform.position.z + UnityEngine.Random.Range(-1f, 1f));
					roll.spawn.transform.SetPositionAndRotation(spawnPosition, Quaternion.identity);
				}	
			}
		}
	}

	/// <summary>
	/// A fishing game is needed only while some poise remains. At zero poise the ratio clamps to 0
	/// and the check fails.
	/// </summary>
	public override bool requireFishingGame { get { return stats.requireFishingGame && stats.fishingStats && Mathf.Clamp01(GetCurrentPoise()/GetMaxPoise()) != 0; } }

	/// <summary>
	/// Bosses have an infinite fall threshold, so UpdateLanding never kills them.
	/// </summary>
	virtual public float fallDeathDistance
	{
		get
		{
			if(isBoss) {return Mathf.Infinity;}
			return GlobalSettings.settings.enemyFallDeathDistance;
		}
	}
	/// <summary>
	/// Obtains each acquireOnDeath prefab at once, with no visuals. AcquireItems below does the
	/// same through PickupVisually with a delay.
	/// </summary>
	public void PlaceDropsIntoData()
	{
		for(int i = 0; i < acquireOnDeath.Length; i++)
		{
			if(acquireOnDeath[i] != null)
			{
				Instantiate(acquireOnDeath[i]).ObtainItem();
			}
		}
	}

	protected virtual void AcquireItems(float delay = 1f)
	{
		for(int i = 0; i < acquireOnDeath.Length; i++)
		{
			if(acquireOnDeath[i] != null)
			{
				Instantiate(acquireOnDeath[i]).PickupVisually(delay);
			}
		}
	}

	protected bool droppedHat;
	
	protected virtual void DropHat()
	{
		// Runs once. Later calls, including those after DisableHat, return at once.
		if(droppedHat) {return;}
		
		droppedHat = true;

		bool dropAHat = false;
		
		for(int i = 0; i < dropOnDeath.Length; i++)
		{
			if(dropOnDeath[i] != null)
			{
				dropAHat = true;
				
				// Each accessory is detached keeping its world pose. If it has a rigidbody, it is
				// thrown backward and up relative to the view and spun, with both scaled by its
				// mass.
				dropOnDeath[i].SetActive(true);

				dropOnDeath[i].transform.SetParent(null, true);
				
				Rigidbody rb = dropOnDeath[i].GetComponent<Rigidbody>();
				if(rb)
				{
					rb.isKinematic = false;
					rb.AddForce((-view.transform.forward + Vector3.up) * 6 * rb.mass, ForceMode.Impulse);
					rb.AddTorque(-view.transform.right * 10 * rb.mass, ForceMode.Impulse);
				}
			}
		}

		if(dropAHat)
		{
			// Collider registration is rebuilt because the hierarchy under this enemy has changed.
			RemoveCollidersFromDictionary();
			AddCollidersToDictionary();
		}
		
		HideOnDeath();
	}

	protected void HideOnDeath()
	{
		// Deactivated and scaled to zero. The array is assumed to hold no null entries.
		for(int i = 0; i < hideOnDeath.Length; i++)
		{
			hideOnDeath[i].SetActive(false);
			hideOnDeath[i].transform.localScale = Vector3.zero;
		}
	}

	public void DisableHat()
	{
		HideOnDeath();
		
		droppedHat = true;
	}
	
	[ButtonAttribute()]
	public override void GetDowned()
	{
		base.GetDowned();
		
		// PoiseBreak calls GetDowned, so a poise break also sheds accessories when this flag is
		// set.
		if(dropHatWhenDowned)
		{
			DropHat();
		}
	}

	public void SetLook(Vector3 forward)
	{
		// Keeps the transform, lookVector and viewForward in agreement, so the facing logic does
		// not turn the enemy back.
		transform.forward = forward;
		lookVector = forward;
		viewForward = forward;
	}

	[BoxGroup("etc"), ShowIf("isUmamiGhost"), ReadOnly, SerializeField]
	protected List<Material> oldMaterials = new List<Material>();
	
	[BoxGroup("etc"),LabelAttribute("Is Umami Ghost"),SerializeField]
	protected bool p_isUmamiGhost=false;
	public bool overrideUmamiDrop = false;
	[EnableIf("overrideUmamiDrop")]
	public int overrideUmamiValue;
	public bool skipUmamiEmission = false;
	
	public virtual void DropUmami()
	{
		// Runs only for a first kill of a saved enemy. N crystals are spaced evenly on a circle of
		// radius sqrt(N)+1 around the forward direction. For example, N=4 gives radius 3 at 0, 90,
		// 180 and 270 degrees. N=0 skips the loop, so the division never runs.
		if(saveState && !saveState.killedPreviously)
		{
			float offsetDistance = Mathf.Sqrt(umamiDrops) + 1;
			for(int i = 0; i < umamiDrops; i++)
			{
				GameManager.instance.StartCoroutine(SpawnUmamiCrystalRoutine(Quaternion.Euler(0, i * 360f / umamiDrops, 0) * transform.forward * offsetDistance, i == 0));
			}

			// Marks the entity killed and writes it out immediately, before the crystals appear.
			saveState.state = (int)SaveStateKillableEntity.KILLABLESTATE.Killed;
			saveState.SaveToFile();
		}
	}


	public int umamiDrops
	{
		get
		{
			if(overrideUmamiDrop) {return overrideUmamiValue;}

			return stats.umamiDrops;
		}
	}

	protected virtual IEnumerator SpawnUmamiCrystalRoutine(Vector3 offset, bool playSFX)
	{
		// The position is recomputed after two seconds only if the enemy still exists. Otherwise
		// the spot captured at the start is used. The whole routine runs on the GameManager.
		Vector3 position = GetCenter() + offset;
		
		yield return new WaitForSeconds(2);
		
		if(this)
		{
			position = GetCenter() + offset;
		}

		if(playSFX)
		{
			AudioManager.PlayOneShot("Environment/UmamiSpawn_WindUp", position);
		}
		
		ParticleManager.instance.SpawnUmamiCrystalSeep(position);
		
		yield return new WaitForSeconds(1);
		
		// The crystal appears 4 units above the seep point, three seconds after the routine
		// starts.
		Vector3 pos = position + Vector3.up * 4;
		
		var collectable = Instantiate(GlobalSettings.settings.enemyUmamiDropPrefab, pos, Quaternion.identity);
		
		collectable.gameObject.name = "Umami Crystal (Enemy Drop)";

		if(playSFX)
		{
			AudioManager.PlayOneShot("Environment/UmamiSpawn_Stinger", pos);
		}
	}

	/// <summary>
	/// A 2-unit ray forward from the centre, against environment layers only, ignoring triggers.
	/// </summary>
	public bool obstacleInFace { get { return Physics.Raycast(GetCenter(), transform.forward, 2, (int)GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore);}}
	
	public void GetParriedDebug()
	{
		GetParried(new HitEvent(this, Player.singlePlayer, 0, Vector3.zero, GetCenter(), HITWEIGHT.Phantom, HitEvent.DAMAGETYPE.MELEE));
	}

	public override void GetParried(HitEvent e)
	{
		// Requires an animator and a parryable enemy whose current attack does not resist parries.
		// lastParried lets TestStunEnd clear the Parried flag one second later.
		if(!view.anim) {return;}
		
		if(canBeParried)
		{
			if(currentAttackBehavior == null || !currentAttackBehavior.resistParry)
			{
				lastParried = Time.time;
				
				// A poise break takes priority over the parried reaction, and hitboxes marked
				// withstandParry skip the reaction.
				if(TryTakePoiseDamage(e))
				{
					return;
				}
				else
				{
					if(e.hitbox == null || !e.hitbox.withstandParry)
					{
						view.anim.SetBool("Parried", true);
						view.StopAllVFX();
					}
				}
			}
		}
	}

	protected virtual void PlayBlockEffect(HitEvent e)
	{
		ParticleManager.instance.SpawnBump(e.contactPoint);
		AudioManager.PlayOneShot("Bruiser_Michael/Bruiser_Michael_Impact_Shank", e.contactPoint);
	}
	
	public static float GetDamageShakeAmount(HitEvent e)
	{
		// Weights not listed here produce no shake.
		if(e.hitWeight == HITWEIGHT.Phantom) {return 0.5f;}
		if(e.hitWeight == HITWEIGHT.Default) {return 1;}
		if(e.hitWeight == HITWEIGHT.Heavy) {return 3;}
		if(e.hitWeight == HITWEIGHT.UltraHeavy) {return 4;}
		if(e.hitWeight == HITWEIGHT.FalconPunch) {return 5;}
		if(e.hitWeight == HITWEIGHT.GrabPummel) {return 1;}
		if(e.hitWeight == HITWEIGHT.MultiHit) {return 1;}
		
		return 0;
	}

	public override void TakeSelfKnockback(Entity otherEntity, float knockbackAmount, bool cancelLunge = false)
	{
		// A lunging enemy takes self-knockback only when the knockback cancels the lunge.
		if(lunging)
		{
			if(cancelLunge)
			{
				StopLunge(false);
				base.TakeSelfKnockback(otherEntity, knockbackAmount, cancelLunge);
			}
		}
		else
		{
			base.TakeSelfKnockback(otherEntity, knockbackAmount, cancelLunge);
		}
	}

	protected override bool ProcessHitEvent(HitEvent e)
	{
		// Every incoming hit is recorded first. Parry-type hits go only to GetParried and never
		// reach TakeDamage.
		damageCache.Add(e);
		
		bool didParry = false;
		
		if(e.damageType == HitEvent.DAMAGETYPE.PARRY)
		{
			GetParried(e);
			didParry = false;
		}
		else
		{
			if(e.blockedByShield)
			{
				// A shield block takes half poise damage. A melee attacker with a rigidbody
				// recoils with its hitbox's self-knockback plus 10.
				PlayBlockEffect(e);
				TryTakePoiseDamage(e, .5f);
				if(e.hitbox && !e.hitbox.entity.isRangedAttackEntity && e.source && e.source.rb)
				{
					const float selfKnockbackOnEnemyBlockBonus = 10f;
					e.source.TakeSelfKnockback(this, e.hitbox.selfKnockback + selfKnockbackOnEnemyBlockBonus, e.hitbox.selfKnockbackCancelsLunge);
				}
			}
			else
			{
				if(e.hitWeight != HITWEIGHT.Phantom)
				{
					// Hit pause goes to the enemy and, unless the hitbox opts out or names another
					// receiver, to the attacker. Ranged attacks never cause attacker recoil.
					if(!e.hurtbox || !e.hurtbox.skipHitPause)
					{
						view.AddHitPause(e.hitWeight);
						
						//also add hitPause to the source, but only if the weapon is melee
						if(e.source && e.source.hasView && e.hitbox)
						{
							//Do NOT TakeSelfKnockback from ranged attacks.
							if(!e.hitbox.entity.isRangedAttackEntity && e.hitbox.selfKnockback > 0 && e.source.rb)
							{
								e.source.TakeSelfKnockback(this, e.hitbox.selfKnockback, e.hitbox.selfKnockbackCancelsLunge);
							}
							
							if(e.hitbox.overrideHitPauseReceiver)
							{
								e.hitbox.overrideHitPauseReceiver.view.AddHitPause(e.hitWeight);
							}
							else if(!e.hitbox.skipHitPause)
							{
								e.source.view.AddHitPause(e.hitWeight);
							}
						}
					}
					PlayDamagedSound(e);
					var shake = GetDamageShakeAmount(e);
					CameraController.instance.ProximityShake(shake, transform.position, e.hitbox ? e.hitbox.knockbackDirection : Vector3.up);
					
					
					if(e.source && e.hurtbox)
					{
						
						Vector3 particlePoint = e.contactPoint;
						// Nudges the spark point one unit from the contact point toward the
						// hurtbox.
						if(e.hurtbox) {particlePoint = particlePoint + (e.hurtbox.transform.position - e.contactPoint).normalized;}
						
						ParticleManager.instance.SpawnHitEnemy(particlePoint, GetCenter() - e.source.GetCenter() + Vector3.up, shake * .5f + .5f);
					}
				}
				
				if(e.source) {e.source.OnSuccessfulHit(e);}
			}

			if(!e.blockedByShield)
			{
				if(TakeDamage(e))
				{
					// Raises knockback to at least the global death knockback while keeping its
					// direction. For example, a length of 5 against a default of 20 becomes 20. A
					// zero knockback stays zero.
					if(e.damageType != HitEvent.DAMAGETYPE.PARRY || e.knockback.magnitude != 0 || e.source == null)
					{
						e.knockback = e.knockback.normalized * Mathf.Max(e.knockback.magnitude, GlobalSettings.settings.defaultDeathKnockback);
					}
					if(e.hurtbox && !e.hurtbox.skipHitPause)
					{
						view.AddHitPause(0.20f);
						
						//also add hitPause to the source, but only if the weapon is melee
						if(e.source && e.source.hasView)
						{
							if(e.hitbox && e.hitbox.overrideHitPauseReceiver)
							{
								e.hitbox.overrideHitPauseReceiver.view.AddHitPause(0.20f);
							}
							else
							{
								e.source.view.AddHitPause(0.20f);
							}
						}
					}
					
					CameraController.instance.Shake(1);

					if(e.hitboxTag.HasFlag(HitboxTag.GunBullet) && e.target is Crab && IsTargetCrab(e))
					{
						AchievementThrower.SetValue("Misc_ShootCrab", 1);
					}
				}
				else
				{
					// When TakeDamage returns false, the hit may still stun or break poise through
					// ProcessStun.
					ProcessStun(e);
				}
				didParry = true;
			}
		}
		
		// Knockback is applied after every path, including parries and blocks, and cancels
		// existing velocity.
		GetKnocked(e, cancelExistingVelocity: true);
		
		return didParry;
	}

	public bool IsTargetCrab(HitEvent e)
	{
		for (int i = 0; i < NotCrabs.Length; i++)
		{
			if(e.target.GetType() == NotCrabs[i])
			{
				return false;
			}
		}
		return true;
	}

	public const string DEFAULT_MATERIAL_IMPACT_SFX = "Player/Impacts/Material_Impact_Normal";
	public const string BIG_MATERIAL_IMPACT_SFX = "Player/Impacts/Material_Impact_Big";

	public void PlayDamagedSound(HitEvent e, int comboIndex = 0)
	{
		// A relative hit weight of 300 or more picks the big impact sound. Umami ghosts always
		// report the Crystal material.
		EventInstance instance = AudioManager.PlayOneShotSource(e.GetRelativeHitWeight() >= 300 ? BIG_MATERIAL_IMPACT_SFX : DEFAULT_MATERIAL_IMPACT_SFX, transform.position);
		EnemyStats.ENEMYMATERIAL material = isUmamiGhost ? EnemyStats.ENEMYMATERIAL.Crystal : stats.impactMaterial;
		instance.setParameterByName("material", (float)material);
	}

	public Coroutine aimAtTargetRoutine;

	public void ForceAimAtTarget(float time)
	{
		// The old timer is stopped so it cannot clear the flag early. For example, a call with 1
		// at t=0 and then with 2 at t=0.5 keeps aiming until t=2.5.
		if(aimAtTargetRoutine != null) {StopCoroutine(aimAtTargetRoutine);}
		aimAtTargetRoutine = StartCoroutine(ForceAimAtTargetRoutine(time));
	}

	protected override void ApplyKnockback(Vector3 knockback)
	{
		//for enemies: knockback is relative to their mass--a heavier enemy gets knocked back less
		float knockbackMultiplier = rb.mass / 6;
		knockback *= knockbackMultiplier;
		
		knockback *= stats.GetKnockbackMultiplier();
		
		base.ApplyKnockback(knockback);
	}

	IEnumerator ForceAimAtTargetRoutine(float time)
	{
		forceAimAtTarget = true;

		yield return new WaitForSeconds(time);

		forceAimAtTarget = false;
	}

	protected override void TestStunEnd()
	{
		// Clears the Parried animator flag once a second has passed since the parry. lastParried
		// is reset to 0 so the check stops.
		if(lastParried != 0 && Time.time > lastParried + 1 && view && view.anim && view.anim.GetBool(parriedString))
		{
			view.anim.SetBool(parriedString, false);
			lastParried = 0;
		}
		base.TestStunEnd();
	}
	
	const string parriedString = "Parried";

	bool canTakePoiseDamage;
	float lastTookPoiseDamage;
	
	[ContextMenu("Poise Break")]
	void PoiseBreak()
	{
		PoiseBreak(null);
	}

	void PoiseBreak(HitEvent e)
	{
		if(ehb) {ehb.PoiseBreak();}
		
		// Refills poise and blocks further poise damage until the state setter re-enables it on
		// the next state change made while not stunned.
		currentPoise = maxPoise;
		
		canTakePoiseDamage = false;
		
		GetDowned();

		view.StopAllVFX();
		
		AudioManager.PlayOneShot("PlayerPoiseBreak"); //should eventually be enemy
		
		if(e!=null)
		{
			ParticleManager.instance.SpawnPoiseBreakSparks(e.contactPoint); //should eventually be enemy
		}
		
		GameManager.instance.SlowMo(.1f, 0.2f);
		
		if(e!=null)
		{
			// A weak hit is boosted to the global poise-break knockback while keeping its
			// direction.
			if(e.knockback.magnitude < GlobalSettings.settings.defaultPoiseBreakKnockback)
			{
				e.knockback = e.knockback.normalized * GlobalSettings.settings.defaultPoiseBreakKnockback;
			}
		}
		
		GetKnocked(e, cancelExistingVelocity: true);
	}

	/// <summary>
	/// Proned enemies lose no poise, but the timestamp still delays recovery. With canPoiseBreak
	/// false, poise can reach zero without breaking, which is what blocked hits in OnSuccessfulHit
	/// rely on.
	/// </summary>
	protected bool TryTakePoiseDamage(float poiseDamage, bool canPoiseBreak = true)
	{
		if(canTakePoiseDamage && poiseDamage > 0)
		{
			lastTookPoiseDamage = Time.time;
			if(!proned)
			{
				SetPoise(currentPoise - poiseDamage);
				
				if(currentPoise <= 0 && !stats.immuneToPoiseBreak && canPoiseBreak)
				{
					PoiseBreak();
					return true;
				}
			}
		}

		return false;
	}

	public void SetPoise(float poise)
	{
		// The health bar shows when the requested value is below max, even if no health has been
		// lost yet.
		currentPoise = Mathf.Clamp(poise, 0, maxPoise);
		if(poise < maxPoise && ehb != null)
		{
			ehb.gameObject.SetActive(true); //so it shows up when we deal armor chip, even if we haven't taken any damage
		}
	}

	protected bool TryTakePoiseDamage(HitEvent e, float multi = 1)
	{
		if(e == null) {return false;}

		if(!canTakePoiseDamage) { return false; }

		if(e.hitbox && e.hitbox.dontTakePoiseDamageIfParried) { return false; }
		
		// For example, base 10 plus extra 2, with poiseMulti 1 and a shield multi of 0.5, gives 6.
		float poiseDamage = (e.GetPoiseDamage() + e.extraPoise) * e.poiseMulti * multi;
		
		if(poiseDamage > 0)
		{
			lastTookPoiseDamage = Time.time;
			if(!proned)
			{
				SetPoise(currentPoise - poiseDamage);
				
				if(currentPoise <= 0 && !stats.immuneToPoiseBreak)
				{
					// The tutorial shows once for stats weight Medium or heavier whenever poise
					// hits zero, even if this hit then fails to break.
					if((int)this.stats.weight >= (int)CHARACTERWEIGHT.Medium)
					{
						if(!CrabFile.IsTutorialSeen(TutorialCollection.Tutorials.PoiseBreak.ToString(), false))
						{
							TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.PoiseBreak, 1f, true, false, false);
							CrabFile.TutorialSeen(TutorialCollection.Tutorials.PoiseBreak.ToString(), false);
						}
					}

					// Only heavy-class hits break poise. Lighter hits can drain it to zero, and
					// the next heavy hit then breaks it.
					if(e.hitWeight == HITWEIGHT.Heavy || e.hitWeight == HITWEIGHT.UltraHeavy || e.hitWeight == HITWEIGHT.FalconPunch)
					{
						if(e.hitbox == null || !e.hitbox.cannotPoiseBreak) //poiseBreakCancelled hitboxes do a stun instead, so you can still hit an enemy with a distal to gain advantage without poise break getting in the way
						{
							PoiseBreak(e);
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	public void Footstool(HitEvent e)
	{
		// Applies poise damage and health damage only, with none of ProcessHitEvent's hit pause,
		// sound or knockback.
		TryTakePoiseDamage(e);
		
		TakeDamage(e);
	}
	
	protected virtual void ProcessStun(HitEvent e)
	{
		// A poise break replaces the stun. Phantom hits never stun, and weights not listed below,
		// such as GrabPummel or MultiHit, do not stun either.
		if(TryTakePoiseDamage(e))
		{
			return;
		}
		if(e.hitWeight == HITWEIGHT.Phantom){return;}
		// Each step up in hit weight also stuns the next heavier character class, using the
		// scaler-aware weight.
		if(e.hitWeight == HITWEIGHT.Default)
		{
			if(weight == CHARACTERWEIGHT.Small)
			{
				GetStunned(e);
			}
		}
		else if(e.hitWeight == HITWEIGHT.Heavy)
		{
			if(weight == CHARACTERWEIGHT.Small || weight == CHARACTERWEIGHT.Medium)
			{
				GetStunned(e);
			}
		}
		else if(e.hitWeight == HITWEIGHT.UltraHeavy)
		{
			if(weight == CHARACTERWEIGHT.Small || weight == CHARACTERWEIGHT.Medium || weight == CHARACTERWEIGHT.Large)
			{
				GetStunned(e);
			}
		}
		else if(e.hitWeight == HITWEIGHT.FalconPunch)
		{
			if(weight == CHARACTERWEIGHT.Small || weight == CHARACTERWEIGHT.Medium || weight == CHARACTERWEIGHT.Large || weight == CHARACTERWEIGHT.Colossal)
			{
				GetStunned(e);
			}
		}
	}

	public override float poiseBreakTime
	{
		get
		{
			if (stats) {
				return stats.GetPoiseBreakTime();
			}
			return GlobalSettings.settings.defaultPoiseBreakTime;
		}
	}

	public override float GetFishingSuccessTime()
	{
		// Lerps from the low-poise time to the default by the poise fraction. For example, 1 and 3
		// at half poise give 2.
		return Mathf.Lerp(stats.fishingStats.lowPoiseSuccessTime, stats.fishingStats.defaultFishingSuccessTime, currentPoise/maxPoise);
	}

	public float GetCurrentPoise()
	{
		return currentPoise;
	}

	public float GetMaxPoise()
	{
		return maxPoise;
	}
	
	public override Vector3 GetCenter()
	{
		if(_hasFocusTransform)
		{
			return focusTransform.position;
		}
		
		// Without a focus transform, the centre is one unit above the pivot.
		return transform.position + Vector3.up;
	}

	public override Vector3 GetFocusPos(bool useOverride = false)
	{
		// Only the override path uses the view-relative point stored in Awake. Otherwise the focus
		// transform or centre is returned.
		if(useOverride && hasView && _hasFocusTransform && focusCameraTargetOverridden) {return view.transform.TransformPoint(relativeFocusCameraTarget);}
		
		if(_hasFocusTransform)
		{
			return focusTransform.position;
		}

		return GetCenter();
	}

	public Vector3 GetHealthBarPos()
	{
		if(healthbarTransform)
		{
			return healthbarTransform.position;
		}

		// Falls back to one unit above the focus position.
		return GetFocusPos() + Vector3.up;
	}

	protected override void OnSetHealth(float health)
	{
		// The bar appears on the first health drop below starting health. Bosses use their own
		// display.
		if(!isBoss && health < startingHealth && ehb)
		{
			ehb.gameObject.SetActive(true);
		}
		
		base.OnSetHealth(health);
	}

#region Ledge Avoidance

	public void ResetLedgeAvoidance()
	{
		currentLedgeAvoidanceHeight = defaultLedgeAvoidanceHeight;
		currentLedgeAvoidanceDistance = defaultLedgeAvoidanceDistance;
	}

	public float currentLedgeAvoidanceDistance
	{
		get
		{
			// Stored unscaled but read scaled. For example, set 2 with sizeScalar 1.5 reads 3, so
			// writing back a value read from here applies the scale twice.
			return _ledgeAvoidanceDistance * sizeScalar;
		}
		set
		{
			_ledgeAvoidanceDistance = value;
		}
	}

#endregion

	public virtual float visualTeltavexAngle
	{
		get {return stats.visualTeltavexAngle;}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The combat music entry is removed only while a GameManager exists. List removal always
		// happens.
		if(GameManager.instance)
		{
			AudioManager.TryRemoveCombatObject(this);
		}
		allEnemies.Remove(this);
		GameManager.ListOfCullablesDirty = true;
	}

	public void WarpToTeltavexTarget(float radius)
	{
		Vector3 targetVector = vectorToTeltavexTarget;
		// Moves along the target vector but stops radius short. For example, a target 10 away with
		// radius 3 moves 7 and leaves a gap of 3.
		targetVector = Vector3.ClampMagnitude(targetVector, targetVector.magnitude - radius);
		transform.position = transform.position + targetVector;
	}

	public void Freeze(float freezeMulti = 1, float hitPause = 0, float slowdownAmount = 0.5f)
	{
		if(!statusEffects.HasEffectOfType(typeof(Freeze)))
		{
			// Duration comes from a table indexed by stats weight times freezeMulti. An existing
			// freeze only has its decay timer reset.
			float freezeTime = GlobalSettings.settings.statusEffects.freezeStatusWeightDependentTime[(int)stats.weight] * freezeMulti;
			statusEffects.AddStatusEffect(new Freeze(freezeTime, hitPause, slowdownAmount));
		}
		else
		{
			statusEffects.GetFirstEffectOfType(typeof(Freeze)).ResetDecayTime();
		}
	}

	public override void OnSuccessfulHit(HitEvent e)
	{
		base.OnSuccessfulHit(e);
		
		// Hitting a blocking player knocks the enemy back, except for multi-hits. Non-ranged hits
		// also cost it poise that can never break it. Other successful hits play impact sounds.
		if(e.target is Player player && player.blocking)
		{
			if(e.hitWeight != HITWEIGHT.Phantom && e.hitWeight != HITWEIGHT.GrabPummel)
			{
				if(e.hitWeight != HITWEIGHT.MultiHit)
				{
					TakeSelfKnockback(player, GlobalSettings.settings.defaultEnemySelfKnockbackOnShellHit); //Player knocks enemy backward
				}
				
				if(e.damageType != HitEvent.DAMAGETYPE.RANGED)
				{
					TryTakePoiseDamage(e.hitWeight == HITWEIGHT.MultiHit ? GlobalSettings.settings.defaultPoiseDamageBlockMultihit : GlobalSettings.settings.defaultPoiseDamageBlock, canPoiseBreak: false);
				}
			}
		}
		else
		{
			TryPlayImpactSound(e);
		}
	}

	[ButtonAttribute("Teltavex")]
	protected void ForceTeltavex()
	{
		Teltavex();
	}

	protected override void TryPlayImpactSound(HitEvent e)
	{
		if(e.damage > 0)
		{
			// An override or attack-behaviour sound plays in addition to the default impact, and
			// only for hits with positive damage.
			if(e.hitbox && !string.IsNullOrEmpty(e.hitbox.impactSoundOverride))
			{
				AudioManager.PlayOneShot(e.hitbox.impactSoundOverride, transform.position);
			}
			else if(currentAttackBehavior && !string.IsNullOrEmpty(currentAttackBehavior.impactSound))
			{
				AudioManager.PlayOneShot(currentAttackBehavior.impactSound, transform.position);
			}
			AudioManager.PlayOneShot(DEFAULT_IMPACT_SOUND, transform.position);
		}
	}

	public const string DEFAULT_IMPACT_SOUND = "Enemy_Impact_Default";

	[BoxGroup("Drops On Death")]
	[LabelAttribute("Drop Accessories When Knocked Prone")]
	public bool dropHatWhenDowned = true;

	[BoxGroup("Drops On Death"), LabelAttribute("Accessories to Drop"), InfoBox("NO INSTANTIATING")]
	public GameObject[] dropOnDeath;

	[BoxGroup("Drops On Death"), InfoBox("Puts Items directly in your inventory. These should be prefabs")]
	public Item[] acquireOnDeath;
	[BoxGroup("Drops On Death")]
	public GameObject[] hideOnDeath;

	public bool CurrentlySpearable()
	{
		return currentlySpearable;
	}

	float lastParried;

	public void UpdateGhostMaterial()
	{
	}
#region IFocusTarget implementation
	public bool ShouldBeInCullableList
	{
		get 
		{ 
			// Bosses are kept out of distance culling.
			return canBeCulled && !isBoss; 
		}
	}

	public void SetCullByDistanceThresholdPassed(bool distanceThresholdPassed)
	{
		SetCulled(distanceThresholdPassed);
	}

	public Transform GetTransform()
	{
		return cachedSelfTransform;
	}

#endregion
}
