/*
 * Pulls the player along a spear tether to where a spear hit. Depending on the target, the player
 * then clings to a climbable surface, launches off a grapple point, or bounces off an enemy. It
 * first works out the surface normal at the hit. For a readable mesh collider it takes the nearest
 * vertex's normal, and otherwise the raycast normal. That normal is kept in the collider's local
 * space and turned back into world space each physics step, so a moving collider is followed.
 * Movement then runs in one of two WaitForFixedUpdate loops: a curved chase of a flying grapple
 * point's launch target, or a timed lerp to a spot one unit off the surface. The grappling and
 * retractingSpear flags and ForceKinematic(true) stay on for the whole pull and are released at
 * the end, when the hit marker object is destroyed.
 */
using PelbeLia;
using System.Collections;
using UnityEngine;

public partial class Player : Character {
    /// <summary>
    /// waveBreakerEnemy and grapplePointEntity may each be null. hitPointGO is the hit marker; this
    /// coroutine moves it and destroys it at the end. hit is a struct copy that may be replaced for
    /// climbable grapple points.
    /// </summary>
    public IEnumerator FishingSpear(Enemy waveBreakerEnemy, GrapplePointEntity grapplePointEntity, GameObject hitPointGO, RaycastHit hit) {
        GlideReset();
        airActioned = false;
        spearDestination = null;
        yield return null;
        retractingSpear = true;
        grappling = true;
        ForceKinematic(true);
        spearTether.enabled = true;
        lastJumped = Time.time;
        if (waveBreakerEnemy) {
            // The enemy's brain stays off for the whole pull and is switched back on just before
            // the bounce at the end.
            waveBreakerEnemy.hasBrain = false;
            anim.SetTrigger("WaveBreaker");
            SetFocus(waveBreakerEnemy);
            yield return new WaitForSeconds(0.25f);
        } else {
            anim.Play("Grappling");
        }
        if (grapplePointEntity) {
            // A non-climbable point flies off and is chased. A climbable one casts back 3 units
            // from its spear point to find the real surface behind it, then moves the marker and
            // replaces hit so the climb uses that surface.
            if (!grapplePointEntity.climbableParentObject) {
                grapplePointEntity.Fly();
            } else if (Physics.Raycast(grapplePointEntity.GetSpearPoint(), -grapplePointEntity.transform.forward, out grapplePointHit, 3, stats.spearHitMask, QueryTriggerInteraction.Ignore)) {
                hitPointGO.transform.position = grapplePointHit.point;
                hitPointGO.transform.up = grapplePointHit.normal;
                hit = grapplePointHit;
            }
        }
        Vector3 normal = hitPointGO.transform.up;
        Vector3 closestNormal = Vector3.forward;
        Collider collider = hit.collider;
        int closestVertexIndex = -1;
        // Sentinel so the first real vertex distance always wins.
        float closestDistance = 999999;

        if (collider is MeshCollider meshCollider) {
            if (meshCollider.sharedMesh.isReadable) {
                Vector3[] allVertices = meshCollider.sharedMesh.vertices;
                Vector3[] normals = meshCollider.sharedMesh.normals;

                for (int i = 0; i < allVertices.Length; i++) {
                    // Vertices are in mesh-local space, so the marker is moved into the collider's
                    // local space before measuring.
                    float thisDistance = Vector3.Distance(collider.transform.InverseTransformPoint(hitPointGO.transform.position), allVertices[i]);
                    if (thisDistance < closestDistance) {
                        closestDistance = thisDistance;
                        closestVertexIndex = i;
                    }
                    if (i < normals.Length)
                        Debug.DrawLine(allVertices[i], allVertices[i] + normals[i] * 3, Color.blue, 3);
                    // Yields every tenth of the array. For 1000 vertices that means indices 0, 100
                    // … 900, giving ten 0.025 s waits, about 0.25 s. Below 10 vertices Max(1, …)
                    // makes the step 1, so every vertex waits.
                    if (i % Mathf.Max(1, allVertices.Length / 10) == 0) { //slow things down
                        yield return new WaitForSeconds(0.025f);
                    }
                }

                // If the normals array is shorter than the vertex array, or empty, the default
                // Vector3.forward is kept.
                if (closestVertexIndex >= 0 && closestVertexIndex < normals.Length) {
                    closestNormal = normals[closestVertexIndex];
                }
                allVertices = null;
                normals = null;
            } else {
                Teltavex.LogError("THE MESH ON " + collider.gameObject.name + "IS NOT READABLE - Sam");
                // Converted to local space so it matches the form of a mesh normal and can be
                // turned back into world space the same way later.
                closestNormal = collider.transform.InverseTransformDirection(hit.normal).normalized;
                yield return new WaitForSeconds(.25f);
            }
        } else {
            closestNormal = collider.transform.InverseTransformDirection(hit.normal).normalized;
            yield return new WaitForSeconds(.25f);
        }

        // Flattened so the player only turns horizontally toward the hit.
        lookVector = Util.ZeroY(hitPointGO.transform.position - transform.position);
        SnapLook(lookVector);

        float grappleTravelValue = 0;
        Vector3 startPos = transform.position;
        Vector3 startLookDir = lookVector;

        if (grapplePointEntity && !grapplePointEntity.climbableParentObject) {
            CameraController.SetAimAngleY(aimAngleY);
            // Horizontal distance to the original hit, measured before the marker jumps to the
            // launch point; used below as the divisor for swing progress.
            Vector3 startingOffset = Util.ZeroY(hitPointGO.transform.position - transform.position);
            hitPointGO.transform.position = grapplePointEntity.pointToLaunchTo.position;
            Vector3 distanceOffset = Util.ZeroY(transform.position - hitPointGO.transform.position);
            // Lowest point of the swing: the start height, or minDescent below the target if that
            // is lower. Start y 10, target y 12, minDescent 5 gives 7.
            Vector3 bottomStartWorldPos = new Vector3(startPos.x, Mathf.Min(startPos.y, hitPointGO.transform.position.y - grapplePointEntity.minDescent), startPos.z);
            float curvePos = transform.position.y;
            float curveTargetPos = transform.position.y;

            // Keeps going while more than 1 unit away or while the point is still flying, so a
            // moving target is tracked.
            while (Vector3.Distance(transform.position, hitPointGO.transform.position) > 1f || grapplePointEntity.IsFlying()) {
                hitPointGO.transform.position = grapplePointEntity.pointToLaunchTo.position;

                Vector3 nextPos = Vector3.MoveTowards(transform.position, hitPointGO.transform.position, grapplePointEntity.launchSpeed * Time.fixedDeltaTime);
                distanceOffset = Util.ZeroY(transform.position - hitPointGO.transform.position);
                if (distanceOffset.magnitude > 1f) {
                    // Progress is 1 minus remaining over starting horizontal distance. With 20 at
                    // the start and 5 left, swingCurve is evaluated at 0.75, and the result lerps
                    // between the bottom height and the target height.
                    curvePos = Mathf.Lerp(bottomStartWorldPos.y, hitPointGO.transform.position.y, grapplePointEntity.swingCurve.Evaluate(1 - distanceOffset.magnitude / startingOffset.magnitude));
                } else {
                    // Within 1 unit horizontally, height heads straight for the target at launch
                    // speed.
                    curvePos = Mathf.MoveTowards(curveTargetPos, hitPointGO.transform.position.y, grapplePointEntity.launchSpeed * Time.fixedDeltaTime);
                }

                // Height chases the curve value at no more than 30 units per second, which smooths
                // sudden jumps in the curve.
                curveTargetPos = Mathf.MoveTowards(curveTargetPos, curvePos, 30 * Time.fixedDeltaTime);
                // x and z come from MoveTowards; y comes only from the smoothed curve.
                rb.position = new Vector3(nextPos.x, curveTargetPos, nextPos.z);

                // The tether is hidden once within 3 units.
                if (Vector3.Distance(transform.position, hitPointGO.transform.position) < 3)
                    spearTether.enabled = false;
                yield return new WaitForFixedUpdate();
            }
        } else {
            // Timed pull. With grappleTime 0.5 and fixedDeltaTime 0.02 the loop takes 25 steps,
            // each shaped by grappleTravelCurve.
            while (grappleTravelValue < 1) {
                grappleTravelValue += Time.fixedDeltaTime / stats.grappleTime;
                float travelValue = stats.grappleTravelCurve.Evaluate(grappleTravelValue);
                normal = collider.transform.TransformDirection(closestNormal).normalized;
                // The destination is one unit out from the surface along its normal.
                rb.position = Vector3.Lerp(startPos, hitPointGO.transform.position + normal * 1, travelValue);

                if (waveBreakerEnemy) {
                    // The marker follows the enemy only when a ray from the player's center toward
                    // the enemy's center first hits the collider that was originally speared.
                    if (Physics.Raycast(GetCenter(), waveBreakerEnemy.GetCenter() - GetCenter(), out RaycastHit raycastHit, 99, GlobalSettings.settings.enemyLayers, QueryTriggerInteraction.Ignore)
                        && raycastHit.collider == hit.collider) {
                        hitPointGO.transform.position = raycastHit.point;
                    }
                } else {
                    Vector3 destinationRotation = collider.transform.TransformDirection(closestNormal);
                    destinationRotation = destinationRotation.normalized;
                    // Turns from the starting look toward facing into the surface, which is the
                    // negated, flattened normal.
                    SnapLook(Vector3.Lerp(startLookDir, -Util.ZeroY(destinationRotation), travelValue));
                }
                if (Vector3.Distance(transform.position, hitPointGO.transform.position) < 3)
                    spearTether.enabled = false;
                // Enemy pulls stop early within 2 units instead of waiting for the timer.
                if (waveBreakerEnemy && Vector3.Distance(transform.position, hitPointGO.transform.position) < 2f) {
                    break;
                }
                yield return new WaitForFixedUpdate();
            }
        }

        normal = collider.transform.TransformDirection(closestNormal).normalized;

        CancelThrow(false);
        DeleteSpear();

        // A plain surface hit attaches the player one unit off the surface and enters climbing.
        if (!waveBreakerEnemy && !grapplePointEntity) {
            transform.position = hitPointGO.transform.position + normal * 1;
            EnterClimb(normal, hit.rigidbody, hitPointGO.transform.position);
        } else if (grapplePointEntity) {
            if (grapplePointEntity.climbableParentObject) {
                transform.position = hitPointGO.transform.position + normal * 1;
                EnterClimb(normal, hit.rigidbody, hitPointGO.transform.position);
            } else {
                // Approximates the swing curve's slope at its end: with Evaluate(1)=1 and
                // Evaluate(0.9)=0.95 the offset is 0.5. The exit direction is then (0, 0.5, 1)
                // normalized in view space, scaled by launchSpeed.
                float offset = (grapplePointEntity.swingCurve.Evaluate(1) - grapplePointEntity.swingCurve.Evaluate(.9f)) * 10;
                velocity = view.transform.TransformVector(new Vector3(0, offset, 1).normalized) * grapplePointEntity.launchSpeed;
            }
        }

        if (!grapplePointEntity)
            CameraController.instance.Shake(2);

        // Waits one physics step before ForceKinematic(false) and the flags are released.
        yield return new WaitForFixedUpdate();

        ForceKinematic(false);
        lastFinishedGrapple = Time.time;
        retractingSpear = false;
        grappling = false;
        GlideReset();

        Destroy(hitPointGO);
        if (waveBreakerEnemy) {
            waveBreakerEnemy.hasBrain = true;
            anim.Play("WaveBreakerHit");
            CameraController.instance.AddImpactZoom(.5f);
            yield return new WaitForSeconds(.35f);
            // After a 0.35 s hit pause, the player is sent upward at 1.5 times
            // enemyLandBumpForce.y before bouncing off the enemy.
            velocity = new Vector3(0, stats.enemyLandBumpForce.y * 1.5f, 0);
            Bounce(waveBreakerEnemy);
        }
        yield break;
    }
}
