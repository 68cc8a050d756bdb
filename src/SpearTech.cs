/*
 * Picks the player's spear target on each call. The public entry wraps the implementation in a
 * profiler marker. The implementation walks the global spear-targetable list and filters by
 * spearability, fishing unlock for enemies, focus lock, camera region and line of sight. It lists
 * visible in-range candidates and keeps the best by score. spearCastHit is shared state: the
 * line-of-sight raycast writes it and the loop reads it straight after, so the two calls must stay
 * in that order. The same result object is reused and returned each time.
 */
using System.Collections.Generic;
using Unity.Profiling;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SpearTech
{
    /// <summary>
    /// A single instance is reused, so references held by callers change on every update.
    /// </summary>
    public SpearTargetingResult currentSpearTargetResult = new();

    public List<Entity> potentialSpearTargetables = new List<Entity>();
    private Player player;
    private bool printDebugs;

    public enum SPEARHITTYPE
    {
        NONE,
        ENEMY,
        SHELL,
        GRAPPLEPOINT,
        ITEM,
    }

    public SPEARHITTYPE currentSpearHitType;
    private RaycastHit spearCastHit;
    private string debugPrint = "";
    /// <summary>
    /// The direction score can reach 220, or 240 for grapple points, while distance reaches only
    /// 40, so facing outweighs closeness.
    /// </summary>
    private const int distanceWeight = 40;
    private const int angleWeight = 220;

    public SpearTech(Player p)
    {
        player = p;
    }

    public class SpearTargetingResult
    {
        public bool success;
        public Entity target;
        public RaycastHit hit;

        public bool valid => target != null;
    }

    public Entity currentSpearTarget => currentSpearTargetResult == null ? null : currentSpearTargetResult.target;

    /// <summary>
    /// Requires a target, a hit within max range, and no forced out-of-range flag.
    /// </summary>
    public bool throwRaycastWithinDistance => currentSpearTargetResult.valid && currentSpearTargetResult.hit.distance <= player.stats.maxSpearRange && !currentSpearTarget.forceOutOfSpearRange;

    /// <summary>
    /// Zero within range, rising to 1 beyond it. For example, max 20 and distance 30 give 0.5, and
    /// 40 or more gives 1.
    /// </summary>
    public float throwRaycastDistanceRatio => Mathf.Clamp((currentSpearTargetResult.hit.distance - player.stats.maxSpearRange) / player.stats.maxSpearRange, 0f, 1f);

    public SpearTargetingResult UpdatePotentialSpearTargetable()
    {
        using var _ = TeltavexUtilities.ProfilerMarkers.SpearTechProfiler.UpdateSpearTargetables.Auto();
        return UpdatePotentialSpearTargetable_impl();
    }

    private SpearTargetingResult UpdatePotentialSpearTargetable_impl()
    {
        Entity primaryTargetable = null;
        Vector3 primarySpearPoint = Vector3.zero;
        currentSpearHitType = SPEARHITTYPE.NONE;
        // Cleared so a hit from an earlier call can't leak into this one.
        spearCastHit = new RaycastHit();
        if (printDebugs) debugPrint = "STARTING SPEAR TARGETABLE DEBUG.";
        potentialSpearTargetables.Clear();
        var playerCenter = Player.singlePlayer.GetCenter();
        var fishingUnlocked = CrabFile.current.unlocks[SkillTreeUnlocks.Fishing].unlocked;
        var playerPosition = Player.singlePlayer.cachedSelfTransform.position;
        var currentCameraPosition = CameraController.instance.cam.transform.position;
        var currentCameraForward = CameraController.instance.cam.transform.forward;
        for (var i = Entity.ALL_SPEAR_TARGETABLES.Count - 1; i >= 0; i--)
        {
            var addToList = true;
            var changePrimaryTarget = true;
            var currentTarget = Entity.ALL_SPEAR_TARGETABLES[i];
            // Null or currently unspearable entries are skipped entirely.
            if (currentTarget == null || !currentTarget.currentlySpearable) continue;
            // Enemies are skippable until the Fishing unlock is owned.
            if(currentTarget is Enemy && !fishingUnlocked) continue;
            
            if (printDebugs) debugPrint += "\nCHECKING SPEAR TARGETABLE: " + currentTarget.gameObject.name;
            // While focusing a target, every other candidate is ignored.
            if (player.focusing && player.focusedEnemy && currentTarget != player.focusedEnemy) continue;

            var currentSpearPoint = currentTarget.GetSpearPoint();
            
            if (!IsWithinTargetableRegion(currentTarget, currentSpearPoint, playerPosition, currentCameraPosition, currentCameraForward))
            {
                if (printDebugs)
                {
                    debugPrint += "\nSpear targetable: " + currentTarget.gameObject.name +
                                  " isn't within proper camera angle.";
                }

                // Outside the camera region a candidate can still be listed, but it can't become
                // primary.
                changePrimaryTarget = false;
            }

            // If we don't have line of sight, we don't want to add to list, and we don't want to target the object.
            if (!TestTargetableHasLineOfSight(currentTarget, playerCenter))
            {
                changePrimaryTarget = false;
                addToList = false;
            }

            // spearCastHit here is this candidate's own line-of-sight hit. An out-of-range grapple
            // point is not listed but can still become primary.
            if (addToList && spearCastHit.distance <= player.stats.maxSpearRange)
            {
                potentialSpearTargetables.Add(currentTarget);
            }
            else if (currentTarget.spearableType != SPEARHITTYPE.GRAPPLEPOINT)
            {
                //If it's outside the max range and it's not a grapple point.
                changePrimaryTarget = false;
            }

            if (!changePrimaryTarget) continue;

            // For the first eligible candidate the primary is null, which is invalid, so the
            // candidate wins.
            if (CompareTargetables(currentTarget, primaryTargetable, currentSpearPoint, primarySpearPoint, playerCenter, currentCameraForward))
            {
                if (printDebugs)
                {
                    debugPrint += "\nSpear targetable: " + currentTarget.gameObject.name + " is new primary.";
                }

                primaryTargetable = currentTarget;
                primarySpearPoint = currentSpearPoint;
                currentSpearHitType = primaryTargetable.spearableType;
                // RaycastHit is a struct, so this copy keeps the primary's hit after later
                // raycasts overwrite spearCastHit.
                currentSpearTargetResult.hit = spearCastHit;
                continue;
            }

            if (printDebugs)
            {
                debugPrint += currentTarget.gameObject.name + " isn't a better target.";
            }
        }

        currentSpearTargetResult.success = primaryTargetable != null;
        currentSpearTargetResult.target = primaryTargetable;

        if(!currentSpearTargetResult.success) {
            currentSpearTargetResult.hit = default;
            // With no target, the aim point falls back to camera forward at max spear range.
            currentSpearTargetResult.hit.point = CameraController.instance.cam.transform.position + CameraController.instance.cam.transform.forward * player.stats.maxSpearRange;
            currentSpearHitType = SPEARHITTYPE.NONE;
        }
        
        if (printDebugs)
        {
            if (currentSpearTargetResult.valid)
            {
                debugPrint += "\nFinal result: " + currentSpearTargetResult.target.gameObject.name +
                              ". Distance: " + currentSpearTargetResult.hit.distance;
            }
            else
            {
                debugPrint += "\nFinal result: No valid target!";
            }
        }

        return currentSpearTargetResult;
    }
    
    // Determine whether an object has Line of Sight TO the player.
    public bool TestTargetableHasLineOfSight(Entity targetable, Vector3 playerCenter)
    {
        // Casts up to twice max range, ignoring triggers. It succeeds only if the first collider
        // hit belongs to the targetable.
        return Physics.Raycast(playerCenter,
                   targetable.GetCenter() - playerCenter,
                   out spearCastHit,
                   player.stats.maxSpearRange * 2,
                   (int) player.stats.spearHitMask,
                   QueryTriggerInteraction.Ignore) &&
               spearCastHit.collider && Entity.DoesColliderMapToEntity(spearCastHit.collider, targetable);
    }

    // Checks whether the given targetable is within the orientation that is allowed to be targeted.
    public bool IsWithinTargetableRegion(Entity targetable, Vector3 targetableSpearPoint, Vector3 playerPosition,
        Vector3 cameraPosition, Vector3 cameraForward)
    {
        // The spear point must lie within maxSpearAngle of the camera's forward direction.
        var angle = Vector3.Angle(cameraForward, targetableSpearPoint - cameraPosition);
        var playerToTarget = (targetableSpearPoint - playerPosition);
        // Also requires player-to-target to pass AreSameHemisphere against the camera's forward
        // direction with Y zeroed.
        var withinRegion = TeltavexUtilities.VectorMath.AreSameHemisphere(cameraForward.ZeroY(), playerToTarget);
        return angle <= player.stats.maxSpearAngle && withinRegion;
    }

    // A universal scorer to determine which is the better choice for targeting. The player's current facing direction and the distance
    // from the player are both weighted values. Called when comparing two or more targetables for selection.
    // targetable: the targetable being scored.
    // spearPoint: the point on the targetable that is being targeted.
    // playerCenter: the player's center position.
    // cameraForward: the camera's current forward vector.
    public float GetPriorityScore(Entity targetable, Vector3 targetableSpearPoint, Vector3 playerCenter,
        Vector3 cameraForward)
    {
        var distance = Vector3.Distance(targetableSpearPoint, playerCenter);
        var maxDistance = player.stats.spearTargetingRadius;
        // For example, radius 30 and distance 15 give (1 − 0.5) × 40 = 20. Beyond the radius the
        // score goes negative.
        var distanceScore = (1 - distance / maxDistance) * distanceWeight;

        // Measured from the default camera position, not the live camera position used in the
        // region test.
        var angleToPlayerCamera = Vector3.Angle(cameraForward, targetableSpearPoint - CameraController.instance.defaultCameraPosition);
        // At 45°, a normal target scores 0.75 × 220 = 165 and a grapple point 0.75 × 240 = 180.
        var directionScore = (1 - angleToPlayerCamera / 180) * (angleWeight + GetBonusAngleWeight(targetable.spearableType));

        return directionScore + distanceScore;
    }

    public float GetBonusAngleWeight(SPEARHITTYPE type)
    {
        if (type == SPEARHITTYPE.GRAPPLEPOINT)
        {
            return 20;
        }

        return 0;
    }

    public bool TargetableIsValid(Entity targetable)
    {
        if (targetable == null) return false;
        if (!targetable.isSpearTargetable) return false;
        return targetable.currentlySpearable;
    }

    //This method will return whether the FIRST target is IS A BETTER TARGET THAN THE SECOND, rule-wise.
    public bool CompareTargetables(Entity first, Entity second, Vector3 firstSpearPoint, Vector3 secondSpearPoint,
        Vector3 playerCenter,
        Vector3 cameraForward)
    {
        //If you are "not" valid, you are not a better target.
        if (!TargetableIsValid(first)) return false;

        //If you are valid and the other is not, you're automatically marked as a better target.
        if (TargetableIsValid(first) && !TargetableIsValid(second)) return true;

        // Ties return false, so the candidate already held as primary keeps it.
        return GetPriorityScore(first, firstSpearPoint, playerCenter, cameraForward) >
               GetPriorityScore(second, secondSpearPoint, playerCenter, cameraForward);
    }

    public void DebugSpearableList()
    {
        // Enables debug text for one pass only. debugPrint is built but not output here.
        printDebugs = true;
        UpdatePotentialSpearTargetable();
        printDebugs = false;
    }
}
