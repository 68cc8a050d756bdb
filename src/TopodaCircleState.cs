/*
 * Patrols Topoda through its patrol nodes. On entry it copies the nodes in forward or reversed
 * order at random, unparents them, drops each onto the ground below, and rotates the route so that
 * the node most nearly behind the enemy comes first. The coroutine then pathfinds to the head of
 * currentPatrolCycle for a random sneak time, moving each reached node into nextPatrolCycle and
 * swapping the lists when the current one empties. Entering turns off focus and starts a lurk
 * sound loop; OnBreak restores focus and the speed and aim multipliers and stops the loop.
 */
using System.Collections;
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class TopodaCircleState : EnemyState
{
    [BoxGroup("Patrol")] public PATROLTYPE patrolType;
    [BoxGroup("Patrol"), ShowIf("hasPatrol")] public float patrolAimMultiplier = 1;
    [BoxGroup("Patrol"), ShowIf("hasPatrol")] public float patrolSpeedMultiplier = 1;
    [BoxGroup("Patrol"), ShowIf("hasPatrol")] public Vector3 patrolLookRotationOffset;
    [BoxGroup("Patrol"), ShowIf("hasPingPongPatrol")] public bool reverseLookOnReturn;
    
    public Vector2 sneakTimeMinMax;
    public bool sandstormCircling;
    
    private List<Transform> currentPatrolCycle = new List<Transform>();
    private List<Transform> nextPatrolCycle = new List<Transform>();
    private bool pingPongReturnJourney;
    
    // Cached
    private Topoda topoda;
    
    private void InitPatrolRoute()
    {
        if (Application.isPlaying)
        {
            topoda = enemy as Topoda;
            
            // Only the list is copied: its Transforms are the same objects as in
            // topoda.patrolNodes, so the changes below move those nodes.
            currentPatrolCycle = new List<Transform>(topoda.patrolNodes);
            if (Util.Coinflip()) currentPatrolCycle.Reverse();
            nextPatrolCycle.Clear();

            for (int i = 0; i < currentPatrolCycle.Count; i++)
            {
                // Detaching keeps each node fixed in world space when its former parent moves.
                currentPatrolCycle[i].SetParent(null);

                RaycastHit hit = new RaycastHit();
                // The ray starts 5 units above the node and reaches 30 units down on the
                // environment layers, so a node can land on ground up to 5 units above it or 25
                // units below it. Nodes with no hit keep their position.
                if (Physics.Raycast(currentPatrolCycle[i].position + Vector3.up * 5, Vector3.down, out hit, 30, (int)GlobalSettings.settings.environmentLayers,QueryTriggerInteraction.Ignore))
                {
                    currentPatrolCycle[i].position = hit.point;
                }
            }

            // Finds the node whose direction from the enemy is closest to straight behind it.
            Vector3 entryDir = -character.cachedSelfTransform.forward;
            int closestNodeIndex = -1;
            float closestAngle = Mathf.Infinity;
            for (int i = 0; i < currentPatrolCycle.Count; i++)
            {
                float angle = Vector3.Angle(entryDir, currentPatrolCycle[i].position - character.cachedSelfTransform.position);
                if (angle < closestAngle)
                {
                    closestAngle = angle;
                    closestNodeIndex = i;
                }
            }

            // Advancing closestNodeIndex times makes that node the head. Example: with four nodes
            // and index 2, a LOOP route becomes [2, 3], with [0, 1] waiting in nextPatrolCycle. An
            // empty list leaves the index at -1, so no nodes are advanced.
            for (int i = 0; i < closestNodeIndex; i++)
            {
                AdvancePatrolNode();
            }
            
        }
    }

    public override void EnterState()
    {
        base.EnterState();

        InitPatrolRoute();
        enemy.pathfinding = true;
        enemy.focusEnabled = false;

        if (hasPatrol)
        {
            enemy.chaseSpeedMultiplier = patrolSpeedMultiplier;
            enemy.aimSpeedMultiplier = patrolAimMultiplier;
        }

        if (sandstormCircling)
        {
            enemy.MakeIntangible();
        }

        AudioManager.StartLoop("Topoda/Topoda_Lurk_Loop", this.transform, false);
    }

    protected override IEnumerator UpdateStateRoutine()
    {
        // The sneak time is drawn once per entry.
        float endTime = Time.time + Random.Range(sneakTimeMinMax.x, sneakTimeMinMax.y);
        while (Time.time < endTime)
        {
            if (currentPatrolCycle.Count > 0)
            {
                enemy.aimSpeedMultiplier = patrolAimMultiplier;
                
                character.pathfindingTarget = currentPatrolCycle[0].position;
                
                Vector3 lookRotationOffset = patrolLookRotationOffset;
                if (reverseLookOnReturn && pingPongReturnJourney)
                {
                    lookRotationOffset = -lookRotationOffset; 
                }
                // The look direction is the flat direction to the path target, turned by the
                // offset; the offset is negated on a ping-pong return when reverseLookOnReturn is
                // set.
                character.lookVector = Quaternion.Euler(lookRotationOffset) * Util.ZeroY(character.vectorToPathfindingTarget.normalized);
                
                // A node counts as reached within 7 units.
                if (character.vectorToPathfindingTarget.magnitude < 7)
                {
                    AdvancePatrolNode();
                }
            }
            else
            {
                // Stored nodes become the next pass. For PINGPONG they were inserted at the front,
                // so after visiting A, B and C the route runs C, B, A and the return flag flips.
                currentPatrolCycle = new List<Transform>(nextPatrolCycle);
                nextPatrolCycle.Clear();

                if (hasPingPongPatrol)
                {
                    pingPongReturnJourney = !pingPongReturnJourney;
                }
            }

            yield return null;
        }

        ExitState();
    }

    public bool hasPingPongPatrol => patrolType == PATROLTYPE.PINGPONG;
    /// <summary>
    /// NONE and DONOTHING count as no patrol; for them the patrol multipliers are not applied on
    /// entry.
    /// </summary>
    public bool hasPatrol => patrolType != PATROLTYPE.DONOTHING && patrolType != PATROLTYPE.NONE;

    /// <summary>
    /// Other patrol types leave both lists unchanged, so the enemy keeps heading for the first node
    /// until the sneak time ends.
    /// </summary>
    private void AdvancePatrolNode()
    {
        if (patrolType == PATROLTYPE.LOOP)
        {
            nextPatrolCycle.Add(currentPatrolCycle[0]);
            currentPatrolCycle.RemoveAt(0);
        }
        else if (patrolType == PATROLTYPE.PINGPONG)
        {
            nextPatrolCycle.Insert(0, currentPatrolCycle[0]);
            currentPatrolCycle.RemoveAt(0);
        }
    }

    protected override void OnBreak()
    {
        enemy.pathfinding = false;
        enemy.aimSpeedMultiplier = 1;
        enemy.chaseSpeedMultiplier = 1;
        enemy.focusEnabled = true;
        AudioManager.StopLoop("Topoda/Topoda_Lurk_Loop", this.transform);
    }
}
