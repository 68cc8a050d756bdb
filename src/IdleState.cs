/*
 * Runs an enemy's idle behaviour as a coroutine that picks a Patrol, Search or Teltavex sub-state
 * each frame. Patrol walks a node route, wanders near a home point, holds a spot or follows the
 * player; Search stands still facing a heard sound or the target. Audio events, hits and player
 * collisions push it into Search. Sight, a constant radius or the enemy's teltavex flag push it
 * into Teltavex, which calls Teltavex after a delay and exits. Repelling states share a static
 * list that TestAllRepels walks.
 */
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IdleState : EnemyState
{
    public enum State
    {
        Patrol,
        Search,
        Teltavex
    }

    /// <summary>
    /// Shared by all instances: EnterState adds a state when repelFromOtherEnemies is on, and
    /// OnBreak or OnDisable removes it.
    /// </summary>
    public static List<IdleState> repellingIdleStates = new List<IdleState>();

    /// <summary>
    /// Seconds to wait before calling Teltavex; delayBeforeTransition is the further wait before
    /// the state exits.
    /// </summary>
    [BoxGroup("Behavior")]
    public float delayBeforeTeltavex = 0;
    [BoxGroup("Behavior")]
    public float delayBeforeTransition = 0;

    [BoxGroup("Behavior")]
    public bool requireLineOfSight = true;
    [BoxGroup("Behavior")]
    public bool teltavexOnExit = true;
    [BoxGroup("Behavior")]
    public bool aimDuringTeltavex = true;
    /// <summary>
    /// Blocks sight-triggered Teltavex and makes audio events ignored, but hits and player
    /// collisions still switch to Search.
    /// </summary>
    [BoxGroup("Behavior")]
    public bool preventAutomaticTeltavex;

    [BoxGroup("Patrol")]
    public PATROLTYPE patrolType;
    /// <summary>
    /// Consumed as the patrol runs: index 0 is the current target, reached nodes move to
    /// nextPatrolCycle, and an empty list is rebuilt from it.
    /// </summary>
    [ShowIf("hasNodePatrol")]
    [BoxGroup("Patrol")]
    public List<Transform> patrolRouteNodes;
    /// <summary>
    /// Number of AdvancePatrolNode calls at start. Example with LOOP over A, B, C and a value of 2:
    /// the route visits C, then A, B, C repeating.
    /// </summary>
    [ShowIf("hasNodePatrol"), BoxGroup("Patrol")]
    public int startAtNode = 0;
    [ShowIf("hasNodePatrol"), BoxGroup("Patrol")]
    public float patrolAimMultiplier = 1;
    [ShowIf("hasPatrol"), BoxGroup("Patrol")]
    public Vector3 patrolLookRotationOffset;
    [ShowIf("hasPatrol"), BoxGroup("Patrol")]
    public bool reverseLookOnReturn = false;
    [ShowIf("hasWanderPatrol"), BoxGroup("Patrol")]
    public float wanderRadius;
    [ShowIf("hasWanderPatrol"), BoxGroup("Patrol")]
    public float timeBetweenWanderNodes;
    /// <summary>
    /// Home position and facing, captured at start and at each node advance; SPOT returns here and
    /// wander samples around it.
    /// </summary>
    Vector3 returnToPatrolForward;
    Vector3 _returnToPatrolPoint;

    public bool repelFromOtherEnemies;
    [ShowIf("repelFromOtherEnemies")]
    public Vector2 repelRadiusMinMax;
    [ShowIf("repelFromOtherEnemies")]
    public Vector2 repelForceMinMax;

    [BoxGroup("Animation")]
    public string setAnimationTriggerOnEntry;

    [ReadOnly,SerializeField]
    protected State _currentState = State.Patrol;
    public State currentState
    {
        get { return _currentState; }
        set
        {
            if (_currentState != value)
                _currentState = value;
        }
    }

    [BoxGroup("Teltavex")]
    public bool skipTeltavexAnimation = false;

    [BoxGroup("Teltavex")]
    public float searchAimMultiplier = 1;
    [BoxGroup("Debug")] 
    public bool debugPatrol;

    /// <summary>
    /// Time.time of the last heard audio event that passed the gates. Search ends 4 s after it, and
    /// suspicion decay waits 1 s. Hits and collisions don't update it, so Search entered by a hit
    /// long after any sound returns to Patrol on its next update.
    /// </summary>
    float lastHeardEnemy;
    Vector3 lastHeardEnemyPosition;
    /// <summary>
    /// Sum of positive suspicion rates from heard sounds, where reaching 1 enters Search. Example:
    /// a rate of 0.4 reaches 1.2 on the third sound. It drains in Patrol and is zeroed when Search
    /// ends.
    /// </summary>
    [SerializeField]
    float suspicion;
    new Vector3 returnToPatrolPoint
    {
        get { return _returnToPatrolPoint;}
        set
        {
            _returnToPatrolPoint = value;
        }
    }

    bool skippedIdle;
    /// <summary>
    /// Inspector value of skipTeltavexAnimation, saved because shout and alert responses overwrite
    /// it; EnterState restores it.
    /// </summary>
    bool defaultSkipTeltavexAnimation;
    /// <summary>
    /// Subscriptions last while the component is enabled, not only while this state is active.
    /// </summary>
    protected override void OnEnable()
	{
		base.OnEnable();
        
		GameManager.events.OnAudioTeltavexEventTriggered += TestAudioEventTriggered;
		GameManager.events.OnEntityHit += TestEnemyHit;
		enemy.OnCollidedWithPlayer += TestCollidedWithPlayer;
	}
	protected override void OnDisable()
	{
		base.OnDisable();

		GameManager.events.OnAudioTeltavexEventTriggered -= TestAudioEventTriggered;
		GameManager.events.OnEntityHit -= TestEnemyHit;
		enemy.OnCollidedWithPlayer -= TestCollidedWithPlayer;
		if (repellingIdleStates.Contains(this))
			repellingIdleStates.Remove(this);
    }
    void TestEnemyHit(HitEvent hitEvent)
	{
        if (hitEvent.target == enemy && currentState != State.Teltavex)
        {
			// A zero position means search looks at the teltavex target, not at a heard sound.
			lastHeardEnemyPosition = Vector3.zero;
			currentState = State.Search;
            
        }
    }
	private void TestCollidedWithPlayer()
	{
        if (currentState != State.Teltavex)
        {
			lastHeardEnemyPosition = Vector3.zero;
			currentState = State.Search;
		}
    }
    /// <summary>
    /// Gates run in order: prevent flag, already in Teltavex, inactive state, follow-player patrol,
    /// then distance.
    /// </summary>
    protected virtual void TestAudioEventTriggered(AudioTeltavexEvent audioEvent)
    {
        if (preventAutomaticTeltavex)
            return;
        
        if (currentState == State.Teltavex)
            return;

        if (!IsActiveState())
            return;

        if (followLeader)
            return;

        if (WithinAudioRadius(audioEvent))
        {
			// Bosses and enemies whose stats opt out ignore shouts and alerts entirely, including
			// the record below.
			if (audioEvent.eventType == AudioTeltavexEvent.Type.EnemyShout)
			{
				if (!enemy.stats.respondToEnemyShout || enemy.isBoss)
					return;
			}
            if (audioEvent.eventType == AudioTeltavexEvent.Type.EnemyAlert)
            {
                if (!enemy.stats.respondToEnemyAlert || enemy.isBoss)
                    return;
            }

			// Negative rates never lower suspicion; a rate of exactly zero is handled by the check
			// below.
			if (audioEvent.suspicionRate > 0)
			{
				suspicion += audioEvent.suspicionRate;
			}

			// A rate of zero aggroes at once; shouts and alerts also skip the teltavex animation.
			if (audioEvent.suspicionRate == 0 || suspicion >= 1f)
            {
				if (audioEvent.eventType == AudioTeltavexEvent.Type.EnemyShout || audioEvent.eventType == AudioTeltavexEvent.Type.EnemyAlert)
				{
					skipTeltavexAnimation = true;
				}


				currentState = State.Search;
			}

			// Recorded for every heard event even below the threshold, so Search faces the latest
			// source and its 4 s timeout restarts.
			lastHeardEnemy = Time.time;
			lastHeardEnemyPosition = audioEvent.sourcePosition;
            
        }
    }

    bool WithinAudioRadius(AudioTeltavexEvent audioEvent)
    {
        return Vector3.Distance(character.transform.position, audioEvent.sourcePosition) < enemy.stats.GetListenableDistance(audioEvent);
    }

    void Awake()
    {
        defaultSkipTeltavexAnimation = skipTeltavexAnimation;
        InitPatrolRoute();
    }

    void InitPatrolRoute()
    {
        if (Application.isPlaying)
        {
            returnToPatrolPoint = character.transform.position;
            returnToPatrolForward = character.transform.forward;

            if (hasPatrol && patrolRouteNodes != null)
            {
                foreach (Transform t in patrolRouteNodes)
                {
                    t.SetParent(null, true);

                    //try snap to floor
                    RaycastHit hit = new RaycastHit();
                    // Casts from 5 units above the node and 30 units down against environment
                    // layers, so floors up to 25 below are found; with no hit the node stays put.
                    if (Physics.Raycast(t.position + Vector3.up * 5, Vector3.down, out hit, 30, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
                    {
                        t.position = hit.point;
                    }
                }


                for (int i = 0; i < startAtNode; i++)
                {
                    AdvancePatrolNode();
                }
            }
        }
    }

    public override string ToString()
    {
        return "Idle";
    }

    void SpawnQuestionMarks()
    {
        GameObject g = ParticleManager.instance.Spawn(ParticleManager.instance.questionMarks, enemy.GetHealthBarPos());
        g.transform.SetParent(enemy.transform);
    }

    public override void EnterState()
    {
        base.EnterState();

        skippedIdle = false;
        wanderTick = 0;
        skipTeltavexAnimation = defaultSkipTeltavexAnimation;

        if (repelFromOtherEnemies)
            if (!repellingIdleStates.Contains(this))
                repellingIdleStates.Add(this);


        if (!string.IsNullOrEmpty(setAnimationTriggerOnEntry))
            enemy.view.anim.SetTrigger(setAnimationTriggerOnEntry);

        currentState = State.Patrol;

        if (hasPatrol)
        {
            enemy.aimSpeedMultiplier = patrolAimMultiplier;
        }

        // Bosses that cannot de-teltavex keep their teltavex flag when returning to idle.
        if (!enemy.isBoss || enemy.bossScript.canDeTeltavex)
            enemy.teltavex = false;
    }

    /// <summary>
    /// Each frame it waits out loading, tests radius or sight, honours the teltavex flag, then runs
    /// the sub-state. The only way out is the Teltavex sub-state with preventVisualTeltavex off;
    /// with that flag on, the loop keeps running.
    /// </summary>
    protected override IEnumerator UpdateStateRoutine()
	{
		while (true)
		{
            if (GUIManager.instance.IsLoading())
            {
                yield return null;
            }
			else
			{

				if (enemy.teltavexTarget)
				{
					// Constant-radius enemies teltavex by distance alone, ignoring sight and
					// preventAutomaticTeltavex.
					if (enemy.stats.constantTeltavexRadius && Vector3.Distance(enemy.transform.position, enemy.teltavexTarget.transform.position) <= enemy.teltavexRadius)
					{
						currentState = State.Teltavex;
					}
					else
                    if (TestTargetVisible() && !preventAutomaticTeltavex)
                    {
                        currentState = State.Teltavex;
                    }
				}

				// An enemy already flagged teltavex overrides whatever sub-state was chosen above.
				if (enemy.teltavex)
				{
					currentState = IdleState.State.Teltavex;
				}

				if (currentState == State.Patrol)
				{
					UpdatePatrol();
				}
				else
				if (currentState == State.Search)
				{
					UpdateSearch();
				}
				else
				if (currentState == State.Teltavex && !enemy.preventVisualTeltavex)
				{
					// Unity runs the yielded IEnumerator as a nested coroutine, so the loop breaks
					// only after both delays.
					yield return StartTeltavexRoutine();
					break;
				}

				yield return null;
			}
		}

        enemy.forceAimAtTarget = false;
        ExitState();
    }

    /// <summary>
    /// True only when teltavex isn't prevented and the target is within radius, not stealthed, and
    /// within visualTeltavexAngle on the horizontal plane. It also must not be the single player
    /// blocking while standing still, and must be in line of sight unless that isn't required.
    /// Example: an angle of 60 with the target 70 degrees off forward gives false.
    /// </summary>
    bool TestTargetVisible()
    {
        if (!enemy.preventTeltavex && enemy.withinTeltavexRadius)
        {
			if (character.teltavexTarget.statusEffects.stealth) return false;
			
			if (Vector3.Angle(enemy.transform.forward.ZeroY(), enemy.vectorToTeltavexTarget.ZeroY()) > enemy.visualTeltavexAngle)
                return false;

            if (character.teltavexTarget == Player.singlePlayer && Player.singlePlayer.blocking && Player.singlePlayer.currentWalkVector.magnitude == 0)
                return false;

            if (character.LineOfSight(character.teltavexTarget.GetCenter() + Vector3.up * 2) || !requireLineOfSight)
                return true;
        }

        return false;
    }

    IEnumerator StartTeltavexRoutine()
    {
        yield return new WaitForSeconds(delayBeforeTeltavex);

        Teltavex();

        enemy.pathfinding = false;

        yield return new WaitForSeconds(delayBeforeTransition);
    }

    /// <summary>
    /// Looks along the flattened direction to the path target, rotated by patrolLookRotationOffset.
    /// On a ping-pong return with reverseLookOnReturn the Euler offset is negated, so (0, 90, 0)
    /// becomes (0, -90, 0). Otherwise reverseLookOnReturn keeps whichever of the rotated vector or
    /// its opposite lies within 90 degrees of the current look.
    /// </summary>
    void UpdatePatrolRotationOffset()
    {
        Vector3 look = patrolLookRotationOffset;

        if (hasPingPongPatrol && reverseLookOnReturn && pingPongReturnJourney)
        {
            look = -look;
            character.lookVector = Quaternion.Euler(look) * character.vectorToPathfindingTarget.normalized.ZeroY();
        }
        else
        {
            if (reverseLookOnReturn)
            {
                Quaternion rot = Quaternion.Euler(look);
				Vector3 vect = character.vectorToPathfindingTarget.normalized;
                look = rot * vect.ZeroY();
                if (Vector3.Angle(character.lookVector, look) > 90)
                    character.lookVector = -look;
                else
                    character.lookVector = look;
            }
            else
                character.lookVector = Quaternion.Euler(look) * character.vectorToPathfindingTarget.normalized.ZeroY();
        }
    }

    /// <summary>
    /// Does nothing for the first 2 s in the state, then dispatches on patrol type; early returns
    /// also skip the suspicion decay at the end.
    /// </summary>
    void UpdatePatrol() {

        if (timeInState < 2)
            return;

        if (hasNodePatrol)
        {
            if (!skippedIdle && character.hasView)
            {
                skippedIdle = true;
                character.view.anim.SetTrigger("SkipIdle");
            }

            enemy.pathfinding = true;
            if (patrolRouteNodes != null && patrolRouteNodes.Count > 0)
            {
                // A destroyed node is skipped by advancing, but its reference still moves into
                // nextPatrolCycle, so the next cycle skips it again.
                if (!patrolRouteNodes[0])
                {
                    AdvancePatrolNode();
                    return;
                }
                else
                {
                    enemy.aimSpeedMultiplier = patrolAimMultiplier;
                    character.pathfindingTarget = patrolRouteNodes[0].position;
                    UpdatePatrolRotationOffset();
                }

                // A node counts as reached within 3 units or within the enemy's minChaseDistance.
                if (character.vectorToPathfindingTarget.magnitude < 3 || enemy.vectorToPathfindingTarget.magnitude <= enemy.stats.minChaseDistance)
                {
                    AdvancePatrolNode();
                }
            }
            else
            {
                // Once all nodes are reached, the next cycle becomes the route. LOOP appended
                // nodes, so the order repeats; PINGPONG inserted each at the front, so A, B, C
                // becomes C, B, A.
                patrolRouteNodes = new List<Transform>(nextPatrolCycle);
                nextPatrolCycle.Clear();

                if (hasPingPongPatrol)
                {
                    pingPongReturnJourney = !pingPongReturnJourney;
                }
            }
        }
        else if (followLeader)
        {
            enemy.pathfinding = true;
            Vector3 lookVector = enemy.VectorToEntity(Player.singlePlayer);
            enemy.lookVector = lookVector;
            enemy.pathfindingTarget = Player.singlePlayer.transform.position;

        }
        else if (patrolType == PATROLTYPE.SPOT)
        {
            // SPOT paths back to the point captured at start once more than 10 units away;
            // otherwise it stops and faces the saved forward.
            character.pathfindingTarget = returnToPatrolPoint;
            bool result = Vector3.Distance(character.pathfindingTarget, character.transform.position) > 10;

            enemy.pathfinding = result;
            if (result)
            {
                character.lookVector = character.vectorToPathfindingTarget.normalized.ZeroY();
            }
            else
            {
                character.lookVector = returnToPatrolForward;
            }
        }
        else if (hasWanderPatrol)
        {
            wanderTick += Time.deltaTime;

            if (wanderTick > timeBetweenWanderNodes)
            {
                enemy.pathfindingTarget = GenerateWanderSpot();
                enemy.pathfinding = true;
                wanderTick = 0;
                UpdatePatrolRotationOffset();
            }
        }
        else
        {
            enemy.pathfinding = false;
        }

        // Suspicion drains 1 per second once 1 s has passed since the last sound, so 0.8 reaches 0
        // at 1.8 s.
        if (Time.time > lastHeardEnemy + 1)
        {
            suspicion = Mathf.Max(suspicion - Time.deltaTime, 0);
        }
    }

    float wanderTick;
    /// <summary>
    /// Picks a uniform point within wanderRadius of the home point at its height; non-swimmers are
    /// snapped down by a 10-unit ray cast from 3 above. Example: radius 5 around (10, 0, 10) gives
    /// x and z between 5 and 15.
    /// </summary>
    Vector3 GenerateWanderSpot()
    {
        Vector3 newPos = returnToPatrolPoint;

        Vector2 xz = Random.insideUnitCircle * wanderRadius;

        newPos = new Vector3(newPos.x + xz.x, newPos.y, newPos.z + xz.y);

        if (!enemy.canSwim && Physics.Raycast(newPos + Vector3.up * 3, Vector3.down, out wanderCastHit, 10, GlobalSettings.settings.environmentLayers, QueryTriggerInteraction.Ignore))
        {
            newPos = wanderCastHit.point;
        }

        return newPos;
    }
    RaycastHit wanderCastHit = new RaycastHit();

    /// <summary>
    /// Stands still with IK on, facing the recorded source; 4 s after the last sound it clears
    /// suspicion, shows question marks and returns to Patrol.
    /// </summary>
    void UpdateSearch()
    {
        enemy.forceIKActive = true;
        enemy.aimSpeedMultiplier = searchAimMultiplier;
        enemy.pathfinding = false;
        enemy.lookVector = lastHeardEnemyPosition == Vector3.zero ? enemy.vectorToTeltavexTarget : lastHeardEnemyPosition - base.transform.position;
        if (Time.time > lastHeardEnemy + 4)
        {
            suspicion = 0;

            SpawnQuestionMarks();

            currentState = State.Patrol;
        }
    }

    List<Transform> nextPatrolCycle = new List<Transform>();

    /// <summary>
    /// For node patrols this moves the head node into the next cycle, so the route must be
    /// non-empty; every type also resets the home point.
    /// </summary>
    void AdvancePatrolNode()
    {
        if (patrolType == PATROLTYPE.LOOP)
        {
            nextPatrolCycle.Add(patrolRouteNodes[0]);
            patrolRouteNodes.RemoveAt(0);
        }
        else if (patrolType == PATROLTYPE.PINGPONG)
        {
            nextPatrolCycle.Insert(0, patrolRouteNodes[0]);
            patrolRouteNodes.RemoveAt(0);

        }

        returnToPatrolPoint = character.transform.position;
        returnToPatrolForward = character.transform.forward;
    }

    /// <summary>
    /// True for every patrol type except DONOTHING and SPOT.
    /// </summary>
    public bool hasPatrol
    {
        get { return patrolType != PATROLTYPE.DONOTHING && patrolType != PATROLTYPE.SPOT; }
    }

    public bool hasPingPongPatrol
    {
        get { return patrolType == PATROLTYPE.PINGPONG; }
    }

    public bool hasNodePatrol
    {
        get
        {
            return patrolType == PATROLTYPE.PINGPONG || patrolType == PATROLTYPE.LOOP;
        }
    }
    public bool hasWanderPatrol
    {
        get
        {
            return patrolType == PATROLTYPE.WANDER;
        }
    }

    [ShowIf("followLeader")]
    public float followLeaderDistance;

    public bool followLeader { get { return patrolType == PATROLTYPE.FOLLOWPLAYER; } }

    /// <summary>
    /// Flipped on each ping-pong rebuild and not reset in EnterState, so the direction carries over
    /// between entries.
    /// </summary>
    bool pingPongReturnJourney;

    void Teltavex()
    {
        // With teltavexOnExit off, the routine still ends but the enemy is not aggroed.
        if (teltavexOnExit)
		{
			if (skipTeltavexAnimation)
			{
				enemy.suppressTeltavexShout = true;
			}

			enemy.Teltavex();
        }

    }

    protected override void OnBreak()
    {
        enemy.forceAimAtTarget = false;
        enemy.pathfinding = false;
        enemy.aimSpeedMultiplier = 1;
        enemy.forceIKActive = false;
        if (repellingIdleStates.Contains(this))
            repellingIdleStates.Remove(this);
    }

    /// <summary>
    /// Visits each registered state whose GameObject is active; TryRepelEnemies then acts only on
    /// its enemy's current state.
    /// </summary>
    public static void TestAllRepels()
    {
        int num = repellingIdleStates.Count;
        for (int i = 0; i < num; i++)
        {
            IdleState state = repellingIdleStates[i];
            if (state.gameObject.activeInHierarchy)
                state.TryRepelEnemies();
        }
    }

    public void TryRepelEnemies()
    {
        if (enemy.currentAIState == this)
        {
            TryRepelEnemies(enemy, repelRadiusMinMax, repelForceMinMax);
        }
    }
}
