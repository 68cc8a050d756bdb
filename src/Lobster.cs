/*
 * Adds a running blend value and a physics-driven sideways lean to a crab, plus a death that faces
 * the killer and falls under gravity. Per-frame update drives the run animation. A flag set in the
 * physics step makes the late update compute acceleration and lean once per physics step.
 */
using UnityEngine;

public class Lobster : Crab
{
    private const string runningParam = "Running";
    private float runnin;
    private float forwardVel;
    public float runParameter = 10;
    private Vector3 prevLookVector;
    public bool proceduralTilt;
    public float leanAmount = 10f;
    public float attackingLeanAmount = 10f;
    private Vector3 lerpedAcceleration;
    private Vector3 acceleration;
    public Transform fakePivotTransform;
    public Transform pivotTransform;
    private bool fixedUpdatePassed = false;
    private float actualLeanAmount;
    protected override void Awake() {
        base.Awake();

        prevLookVector = lookVector;
    }

    protected override void UpdateEntity() {
        base.UpdateEntity();

        forwardVel = transform.InverseTransformVector(rb.velocity).z;
        prevLookVector = lookVector;
        // The target is forward speed minus one unit, over runParameter, clamped to ±1. At
        // forwardVel 6 and runParameter 10 it is 0.5, and runnin eases toward it at 8 per second.
        // Values within 0.05 of zero are sent as 0.
        runnin = Mathf.Lerp(runnin, Mathf.Clamp((forwardVel - Mathf.Sign(forwardVel)) / runParameter, -1, 1), Time.deltaTime * 8);
        view.anim.SetFloat(runningParam, Mathf.Abs(runnin) <= 0.05f ? 0 : runnin);
    }

    protected override void PhysicsUpdate() {
        fixedUpdatePassed = true;
        base.PhysicsUpdate();
    }

    protected override void UpdateEntityLate() {
        base.UpdateEntityLate();
        // fixedUpdatePassed limits the lean math to late updates that follow a physics step, so
        // acceleration uses fixedDeltaTime once per step.
        if (fixedUpdatePassed && proceduralTilt) {
            fixedUpdatePassed = false;
            acceleration = ((rb.velocity - previousVelocity) / Time.fixedDeltaTime);
            lerpedAcceleration = Util.FollowLerpFixed(lerpedAcceleration, acceleration, 10);
            // Smoothed acceleration is scaled by 0.02 and capped at length 1 before going to view
            // space. Only its sideways x part drives the lean.
            Vector3 localAcceleration = view.transform.InverseTransformDirection(Vector3.ClampMagnitude(lerpedAcceleration * 0.02f, 1));
            actualLeanAmount = Util.FollowLerp(actualLeanAmount, attacking ? attackingLeanAmount : leanAmount, 5, false);
            // The lean is scaled by forward speed over 10, clamped to 0..1: none when still or
            // reversing, full at 10 units per second and above. actualLeanAmount eases toward the
            // attacking value while attacking.
            Vector3 leanRotAngle = Quaternion.LookRotation(Vector3.forward, Vector3.up) * new Vector3(0, 0, localAcceleration.x) * actualLeanAmount * Mathf.Clamp01((forwardVel * 0.1f));
            
            if (Util.CheckNaNVector3(leanRotAngle)) {
                leanRotAngle = Vector3.zero;
                PelbeLia.Teltavex.LogError("NaN detected and caught! - Robin");
            }
            // The fake pivot eases toward the lean and holds it. Its angles are then added to the
            // real pivot's current rotation in each late update that runs.
            fakePivotTransform.localRotation = Quaternion.Lerp(fakePivotTransform.localRotation, Quaternion.Euler(leanRotAngle), Time.fixedDeltaTime * 10);
            pivotTransform.Rotate(fakePivotTransform.localEulerAngles);
        }
    }

    public override void Die(HitEvent killEvent) {
        // The body faces the killer before base death handling runs.
        if (killEvent.source) {
            SetLook(VectorToEntity(killEvent.source));
        }
        base.Die(killEvent);
        view.anim.SetBool("Dead", true);
    }

    protected override void UpdateGravityDead() {
        if (!rb.useGravity) {
            rb.useGravity = true;
        }
    }
}
