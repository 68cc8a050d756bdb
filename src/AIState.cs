/*
 * Drives one state of a character's AI state machine: each state is a component under the
 * character, and the character's currentAIState marks which one runs. EnterState clears the
 * pending pick, may choose the next state at once, marks itself current and starts
 * MainStateRoutine. That routine waits out loading and stuns, may run a preState's routine, then
 * runs the overridable UpdateStateRoutine. ExitState calls Break, which stops the routine, clears
 * currentAIState and runs the OnBreak hook, then Transition enters the pending _next state. That
 * state comes from a direct link, a weighted random pick with optional smart weights and
 * repetition cooldowns, or the character's default state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using NaughtyAttributes;

[ExecuteAlways]
public class AIState : MonoBehaviour
{
    #region def
    /// <summary>
    /// Direct and RandomOnEntry pick the next state on entry, and RandomOnExit picks it at exit.
    /// Custom matches neither branch of PickNextState, so it falls back to the default state unless
    /// _next is set some other way.
    /// </summary>
    public enum TRANSITIONTYPE
    {
        Direct,
        RandomOnEntry,
        RandomOnExit,
        Custom = 99
    }

    /// <summary>
    /// Makes the parent lookup run only once; if it finds nothing, character stays null until it is
    /// assigned.
    /// </summary>
    private bool triedGetCharacter = false;
    private Character _c;
    private Enemy _e;
    [HideInInspector]
    public virtual Character character
    {
        get
        {
            if (_c == null && !triedGetCharacter)
            {
                triedGetCharacter = true;
                _c = GetComponentInParent<Character>();
                if (_c == null)
                {
                    _c = null;
                }
            }

            return _c;
        }
        set
        {
            _c = value;
        }
    }

    /// <summary>
    /// Tries the character first, then searches the parents again on every read while the result is
    /// still null.
    /// </summary>
    public Enemy enemy
    {
        get
        {
            if (_e == null && character != null)
            {
                _e = character as Enemy;
            }

            if (_e == null)
            {
                _e = GetComponentInParent<Enemy>();

                if (_e == null)
                {
                    _e = null;
                }
            }

            return _e;
        }
    }

    protected virtual bool pickNextStateBeforehand
    {
        get
        {
            return transitionType == TRANSITIONTYPE.Direct ||
                    transitionType == TRANSITIONTYPE.RandomOnEntry;

        }
    }

    /// <summary>
    /// Returns false when no Enemy is found, even if a plain Character runs this state.
    /// </summary>
    public bool IsActiveState()
    {
        if (enemy == null)
            return false;

        return enemy.currentAIState == this;
    }

    [SerializeField]
    [BoxGroup("Exit")]
    protected TRANSITIONTYPE transitionType;
    [BoxGroup("Exit")]
    [ShowIf("directTransition")]
    public AIState nextState;
    private bool directTransition
    {
        get
        {
            return transitionType == TRANSITIONTYPE.Direct;
        }
    }
    [BoxGroup("Exit")]
    [ShowIf("randomTransition")]
    public WeightedStateTransition[] possibleNextStates;
    [BoxGroup("Exit")]
    [ShowIf("randomTransition")]
    public bool smartWeights;
    /// <summary>
    /// The number of later picks a chosen option is excluded from; it is only applied when
    /// smartWeights is on.
    /// </summary>
    [BoxGroup("Exit")]
    [ShowIf("randomTransition")]
    public int preventRepetitions;
    private bool randomTransition
    {
        get
        {
            return transitionType == TRANSITIONTYPE.RandomOnEntry ||
                    transitionType == TRANSITIONTYPE.RandomOnExit;
        }
    }

    [BoxGroup("Exit")]
    [ShowIf("smartWeights")]
    public int weightAdjustOnPass;

    /// <summary>
    /// A one-shot flag: the next Transition call clears it and returns without entering any state.
    /// </summary>
    [HideInInspector]
    public bool doNotTransition;

    //debugging
    public string name;

    /// <summary>
    /// Runs inside this state's routine before its own update, while the character reports preState
    /// as current.
    /// </summary>
    public AIState preState;
    protected IEnumerator updateRoutine;
    [HideInInspector]
    public float timeEnteredState;

    [SerializeField]
    [ReadOnly]
    [BoxGroup("Debug")]
    protected AIState _next;

    [BoxGroup("Debug")]
    public bool debugNextState;

    [BoxGroup("Debug")]
    public bool breakOnEntry;

    public override string ToString()
    {
        if (!string.IsNullOrEmpty(name))
            return name;

        return "Default";
    }

    public event StateEnteredDel OnStateEntered;
    public delegate void StateEnteredDel();
    public int timesEntered { get; protected set; } = 0;
    /// <summary>
    /// Was this state ever entered?
    /// </summary>
    public bool playedState => timesEntered > 0;
    #endregion

    /// <summary>
    /// ExecuteAlways makes this run in edit mode too, so subscribing is limited to play mode;
    /// OnDisable mirrors it.
    /// </summary>
    protected virtual void OnEnable()
    {
        if (Application.isPlaying)
        {
            GameManager.events.OnDialogueStarted += OnDialogueStarted;
        }
    }
    protected virtual void OnDisable()
    {
        if (Application.isPlaying)
        {
            GameManager.events.OnDialogueStarted -= OnDialogueStarted;
        }
    }

    public virtual void EnterState()
    {
        // Stops a routine left from an earlier entry, so re-entering does not run two loops.
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
        }

        // Clears the previous visit's pick so Transition does not reuse it; this also discards any
        // OverrideNextState call made before entry.
        _next = null;

        // Captures each option's starting weight, but only on the first entry.
        InitSmartWeights();

        if (pickNextStateBeforehand)
        {
            PickNextState();
        }

        timeEnteredState = Time.time;

        updateRoutine = MainStateRoutine();
        // Set before the entered events fire, so handlers already see this state as current.
        character.currentAIState = this;

        GameManager.events.TriggerStateEntered(this);
        TriggerStateEntered();

        StartCoroutine(updateRoutine);

        if (breakOnEntry)
        {
            Debug.Break();
        }
    }

    /// <summary>
    /// Seconds since entry while this state is current, otherwise 0. For example, entered at 12.0
    /// and read at 15.5 gives 3.5. While a preState runs, the character points at the preState, so
    /// this reads 0.
    /// </summary>
    public float timeInState
    {
        get
        {
            if (character.currentAIState == this)
                return Time.time - timeEnteredState;

            return 0;
        }
    }

    private IEnumerator MainStateRoutine()
    {
        // Holds during loading, and for the first 2 seconds after a load when the player respawns
        // from a cliff.
        while (GUIManager.instance.IsLoading() || (LoadingScreen.playerRespawningFromCliff && LoadingScreen.timeSinceLoaded < 2))
        {
            yield return null;
        }

        yield return ProcessMiniStunRoutine();

        // doNotTransition makes preState's own ExitState stop after Break without entering
        // anything. PickNextState gives it a _next for routines that read one, as ChaseState's
        // does. Control then returns here and this state is marked current again.
        if (preState != null)
        {
            preState.doNotTransition = true;
            preState.PickNextState();
            character.currentAIState = preState;
            yield return preState.UpdateStateRoutine();
            character.currentAIState = this;
        }

        yield return UpdateStateRoutine();
    }

    protected virtual IEnumerator ProcessMiniStunRoutine()
    {
        while (AIProgressionBlocked)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Non-boss enemies are held during dialogue scenes and player cutscenes; every character is
    /// held while stunned or while loading.
    /// </summary>
    public bool AIProgressionBlocked
    {
        get
        {
            if (character && character.miniStunTime > 0)
                return true;
            if (enemy && !enemy.isBoss)
            {
                if (DialogueManager.instance.playingScene || Player.singlePlayer.inCutscene)
                    return true;
            }

            if (GUIManager.instance.IsLoading())
                return true;

            return false;
        }
    }

    /// <summary>
    /// Default body: waits one frame, then exits. Subclasses replace it with their own behaviour.
    /// </summary>
    protected virtual IEnumerator UpdateStateRoutine()
    {
        yield return null;
        ExitState();
    }

    #region exit
    public void ExitState()
    {
        // With no player, or a dead player, the default state overrides any pending pick.
        if (Player.singlePlayer == null || Player.singlePlayer.dead)
        {
            _next = character.p_defaultState;
        }
        Break();
        Transition();
    }

    /// <summary>
    /// Sends the character to p_startingState; with no character, the pending pick is kept.
    /// </summary>
    public void PauseAI()
    {
        if (character)
        {
            _next = character.p_startingState;
        }
        ExitState();
    }

    public void GoToIdle()
    {
        if (character)
        {
            _next = character.idleState;
        }
        ExitState();
    }

    /// <summary>
    /// Every enabled state of the enemy gets this event, so IsActiveState limits the pause to the
    /// running one. It applies only to an active, enabled, non-boss enemy that has teltavex set.
    /// </summary>
    public void OnDialogueStarted()
    {
        if (character is Enemy e)
        {
            if (e.gameObject.activeInHierarchy && e.enabled)
            {
                if (!e.isBoss && e.teltavex && IsActiveState())
                {
                    PauseAI();
                }
            }
        }
    }

    /// <summary>
    /// Unlike OnDialogueStarted, this checks neither teltavex nor which state is active.
    /// </summary>
    public void OnLoadStarted()
    {
        if (character is Enemy e)
        {
            if (e.gameObject.activeInHierarchy && e.enabled)
            {
                if (!e.isBoss)
                {
                    PauseAI();
                }
            }
        }
    }

    protected virtual void TryDebugState()
    {
        if (character.DEBUG_AI)
            if (character.debugState != null)
                _next = character.debugState;
    }

    /// <summary>
    /// Runs after Break has cleared currentAIState.
    /// </summary>
    private void Transition()
    {
        if (doNotTransition)
        {
            doNotTransition = false;
            return;
        }

        if (_next == null)
        {
            PickNextState();
            quadador.print(character.gameObject.name + " PICKED NEXT STATE: " + gameObject.name + " ===> " + _next.gameObject.name);
        }

        GameManager.events.TriggerStateTransition(this, _next);

        // Applied after the transition event, so that event reports the normal pick rather than
        // the debug state.
        TryDebugState();

        // Nothing is entered if another state became current meanwhile, or if _next is this state.
        if (character.currentAIState == null && _next != this)
            _next.EnterState();
    }

    /// <summary>
    /// _next is not cleared here. In random modes a failed pick keeps any earlier value, and the
    /// default applies only when _next is still null.
    /// </summary>
    protected virtual void PickNextState(bool fallBackToDefault = true)
    {
        if (directTransition)
        {
            _next = nextState;
        }

        if (randomTransition)
        {
            WeightedStateTransition chosenTransition = null;

            if (pickNextStateBeforehand)
            {
                // The entry-time pick checks validity and active objects, but not CanEnterState or
                // zero weights.
                chosenTransition = Util.RandomSelection(
                                        possibleNextStates.Where(t =>
                                        !t.recentlyRepeated &&
                                        t.state != null &&
                                        t.state.StateIsValid() &&
                                        t.state.gameObject.activeInHierarchy),
                                        t => t.weight);
            }
            else
            {
                if (debugNextState)
                {
                    // Calls CanEnterState on every option, including ones the filter below skips,
                    // and discards the results.
                    foreach (var t in possibleNextStates)
                        if (t.state != null)
                            t.state.CanEnterState();
                }

                // Exit-time pick requires CanEnterState and skips zero weights and entries with
                // null state.
                chosenTransition = Util.RandomSelection(
                        possibleNextStates.Where(s =>
                                                !s.recentlyRepeated &&
                                                s.state != null &&
                                                s.state.StateIsValid() &&
                                                s.state.CanEnterState() &&
                                                s.weight != 0),
                        t => t.weight);
            }

            if (chosenTransition != null)
            {
                AdjustSmartWeights(chosenTransition);
                _next = chosenTransition.state;
            }
        }

        // Falling back also clears every repetition cooldown, so the next pick sees all options
        // again.
        if (_next == null && fallBackToDefault)
        {
            ResetRepetitionCooldowns();
            _next = character.p_defaultState;
        }
    }

    protected void InitSmartWeights()
    {
        for (int i = 0; i < possibleNextStates.Length; i++)
        {
            if (possibleNextStates[i] != null)
                possibleNextStates[i].InitSmartWeight();
        }
    }

    private void ResetRepetitionCooldowns()
    {
        for (int i = 0; i < possibleNextStates.Length; i++)
        {
            if (possibleNextStates[i] != null)
                possibleNextStates[i].repetitionCooldown = 0;
        }
    }

    /// <summary>
    /// Example with weightAdjustOnPass 1 and preventRepetitions 2, and options A (weight 2) and B
    /// (weight 3). Picking A raises B to weight 4 and lowers B's cooldown toward 0. A returns to
    /// weight 2 with cooldown 2, so A is skipped on the next two picks.
    /// </summary>
    protected void AdjustSmartWeights(WeightedStateTransition chosenTransition)
    {
        if (chosenTransition == null)
            return;

        if (smartWeights)
        {
            for (int i = 0; i < possibleNextStates.Length; i++)
            {
                if (possibleNextStates[i] != null)
                {
                    if (possibleNextStates[i] != chosenTransition)
                    {
                        possibleNextStates[i].weight += weightAdjustOnPass;
                        possibleNextStates[i].repetitionCooldown = Mathf.Max(0, possibleNextStates[i].repetitionCooldown - 1);
                    }
                    else
                    {
                        possibleNextStates[i].ResetSmartWeight();
                        possibleNextStates[i].repetitionCooldown = preventRepetitions;
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Stops without transitioning: clears currentAIState, fires the exited event and runs OnBreak,
    /// which subclasses use to undo what they set.
    /// </summary>
    public void Break()
    {
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
        }

        character.currentAIState = null;

        GameManager.events.TriggerStateExited(this);

        OnBreak();
    }

    protected virtual void OnBreak()
    {

    }

    /// <summary>
    /// Pushes the enemy away from each other active, non-hostile enemy closer than
    /// repelRadiusMinMax.y. The vector runs from the other enemy to this one. The push applies only
    /// when that vector is more than 70 degrees from the pathfinding direction, that is, when the
    /// enemy is not already heading away. The force comes from Util.RangeLerp over the radius and
    /// force ranges, is scaled by moveForce, and acts along the flattened direction.
    /// </summary>
    public static void TryRepelEnemies(
                                        Enemy enemy,
                                        Vector2 repelRadiusMinMax,
                                        Vector2 repelForceMinMax)
    {
        Vector3 selfPos = enemy.cachedSelfTransform.position;

        for (int i = 0, count = Enemy.activeEnemies.Count; i < count; i++)
        {
            var otherEnemy = Enemy.activeEnemies[i];
            if (otherEnemy != null && otherEnemy != enemy)
            {
                if (enemy.IsHostile(otherEnemy))
                    continue;

                Vector3 vecToOther = selfPos - otherEnemy.cachedSelfTransform.position;

                if (vecToOther.magnitude < repelRadiusMinMax.y)
                {
                    //do it
                    if (Vector3.Angle(enemy.vectorToPathfindingTarget, vecToOther) > 70)
                    {
                        float force = Util.RangeLerp(repelForceMinMax.x, repelForceMinMax.y, repelRadiusMinMax.x, repelRadiusMinMax.y, vecToOther.magnitude);
                        enemy.rb.AddForce(Util.ZeroY(vecToOther.normalized) * force * enemy.moveForce);
                    }
                }
            }
        }
    }

    public virtual bool CanEnterState()
    {
        return gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Disabled checks are skipped, so a state with no checks is valid whenever its object is
    /// active.
    /// </summary>
    public virtual bool StateIsValid()
    {
        if (!gameObject.activeInHierarchy)
            return false;

        var checks = validityChecks;

        for (int i = 0; i < checks.Length; i++)
        {
            if (!checks[i].enabled)
                continue;

            if (!checks[i].MeetsRequirement())
                return false;
        }

        return true;
    }

    private AIStateValidityCheck[] _ers;
    /// <summary>
    /// Fetched once on first use, so check components added later are not seen.
    /// </summary>
    protected AIStateValidityCheck[] validityChecks
    {
        get
        {
            if (_ers == null)
            {
                _ers = GetComponents<AIStateValidityCheck>();
            }

            return _ers;
        }
    }

    /// <summary>
    /// Runs runWhile once per frame until accumulated deltaTime reaches time. For example, time 0.5
    /// at 60 fps runs it about 30 times; time 0 or less never runs it.
    /// </summary>
    public IEnumerator WaitFor(float time, System.Action runWhile)
    {
        float t = 0;
        while (t < time)
        {
            runWhile?.Invoke();
            t += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Transition uses this instead of picking, unless ExitState finds no living player or a debug
    /// state overrides it.
    /// </summary>
    public void OverrideNextState(AIState newNext)
    {
        _next = newNext;
    }

    /// <summary>
    /// Counts the entry even with no subscribers. A handler's exception is logged, so EnterState
    /// still goes on to start the routine.
    /// </summary>
    public void TriggerStateEntered()
    {
        timesEntered++;
        if (OnStateEntered != null)
        {
            try
            {
                OnStateEntered();
            }
            catch (System.Exception e)
            {
                PelbeLia.Teltavex.LogError(e);
            }
        }
    }

    /// <summary>
    /// ChaseState re-picks its next state while that state reports true.
    /// </summary>
    public virtual bool chaseInvalidated => false;
}

/// <summary>
/// Weights and cooldowns change at runtime. originalWeight is taken only once, from the weight at
/// the first InitSmartWeight call.
/// </summary>
[System.Serializable]
public class WeightedStateTransition
{
    public AIState state;
    public int weight = 1;

    public int repetitionCooldown;
    private int originalWeight;
    private bool smartWeightInitialized;

    public void InitSmartWeight()
    {
        if (!smartWeightInitialized)
        {
            originalWeight = weight;
            smartWeightInitialized = true;
        }
    }

    public void ResetSmartWeight()
    {
        weight = originalWeight;
    }

    public bool recentlyRepeated => repetitionCooldown > 0;
}
