/*
 * A Wizard that flies toward a point 5 units above its target. It steers a float direction along
 * the Pathfinder's route and thrusts only while outside attack range, facing the target directly.
 */
using NaughtyAttributes;
using UnityEngine;

public class FlyingWizard : Wizard {

    Pathfinder pathfinder;
    public float floatForce;
    public float rotateRate;
    protected Vector3 floatDirection;

    [ShowNativeProperty]
    protected override bool pathfinding {
        get {
            return _pathfinding;
        }
        set {
            _pathfinding = value;
            pathfinder.pathfinding = value;
        }
    }

    /// <summary>
    /// pathfinder must be assigned before pathfinding is set, because the setter passes the value
    /// on to it.
    /// </summary>
    protected override void Start() {
        pathfinder = GetComponent<Pathfinder>();
        pathfinding = true;
        floatDirection = transform.forward;
    }
    protected override void UpdateNavigation() {
        pathfinder.target = teltavexTarget.transform.position + Vector3.up * 5;
    }

    protected override void UpdateMovement() {
        // Turns at most rotateRate degrees per second of physics time; 90 at a 0.02 s step allows
        // 1.8 degrees per step.
        floatDirection = Vector3.RotateTowards(floatDirection, pathfinder.GetCurrentTarget() - transform.position, rotateRate * Mathf.Deg2Rad * Time.fixedDeltaTime, 0);
        
        if (Vector3.Distance(transform.position, teltavexTarget.transform.position) > attackDistance) {
            rb.AddForce(floatDirection.normalized * floatForce);
        }
    }

    protected override void UpdateFacing() {
        transform.LookAt(teltavexTarget.transform, Vector3.up);
    }
}
