/*
 * Laser crab whose beam aim trails its target instead of locking on. StartLaser seeds a lagging
 * aim point at the target. Each LateUpdate then steers that point toward the target's centre with
 * a turn-rate limit, clamps the beam direction to a cone around beamAimForwardTransform and
 * smooths it. It then sphere-casts against the environment to place beamAimTransform at the hit
 * point or at maxLaserDistance. Explode detonates at the left laser line's second point.
 */
using FMODUnity;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using PelbeLia;

public class SilenceBrandCrab : Crab
{
    public Transform beamL, beamR;
    public Transform beamAimTransform;
    public Transform beamAimForwardTransform;
    public Transform armAimTransform;
    public Transform laserRaycastTransform;
    public Transform leftEye, rightEye;
    public LineRenderer leftLaserLineRenderer, rightLaserLineRenderer;
    public TwoBoneIKConstraint armConstraint;
    public MultiAimConstraint torsoConstraint;
    public Transform spearableTransform;
    public GameObject explosion;
    public CapsuleCollider beamHitbox;
    public float beamAimMaxAngle = 45;
    public float maxLaserDistance = 60f;
    public float maxDistanceDelta = 2;
    public float beamDistanceMultiplier = 0.01f;
    private Vector3 imperfectTargetPosition;
    Vector3 moveTowardPlayerVelocity = new Vector3(0, 0, 1);
    public float targetFollowPlayerMagnitude = 0.1f;
    public float homingRotationSpeed = 1f;
    public float raycastOffset = 1f;

    /// <summary>
    /// Spearable only while spearableTransform's object is active, on top of the base rule.
    /// </summary>
    public override bool currentlySpearable => base.currentlySpearable && spearableTransform.gameObject.activeSelf;

    protected override void Start()
    {
        base.Start();

        beamAimTransform.SetParent(legController.legTargetHolder.transform);
        // World-space line renderers, so positions written to them are world coordinates.
        leftLaserLineRenderer.useWorldSpace = true;
        rightLaserLineRenderer.useWorldSpace = true;
    }

    void StartLaser()
    {
        if(teltavexTarget)
        {
            imperfectTargetPosition = teltavexTarget.transform.position;
            beamAimTransform.position = imperfectTargetPosition;
            lerpedRaycastDir = (imperfectTargetPosition - laserRaycastTransform.transform.position).normalized;
        }
    }

    protected override void PhysicsUpdate()
    {
        base.PhysicsUpdate();
    }
    RaycastHit hitInfo;
    Vector3 lerpedRaycastDir;

    void LateUpdate()
    {
        if(teltavexTarget)
        {
            //Imperfect targeting code
            Vector3 delta = (teltavexTarget.GetCenter() - imperfectTargetPosition) * 3f;
            // Heading turns at most homingRotationSpeed degrees per second, so fast sidesteps leave
            // the beam behind.
            moveTowardPlayerVelocity = Vector3.RotateTowards(moveTowardPlayerVelocity, delta, Mathf.Deg2Rad * homingRotationSpeed * Time.deltaTime, 0);
            // Speed factor from 0.1 to 1.1: e.g. a scaled gap of 0.6 gives 0.7, so the aim point
            // slows as it nears the target.
            float forwardDistant = Mathf.Clamp01(delta.magnitude) + 0.1f;
            // The deltaTime/fixedDeltaTime ratio ties the step rate to physics ticks; with
            // magnitude 0.1, factor 1.1 and a 0.01 s frame at 0.02 s ticks, it moves 0.055 units
            // per frame, since the heading keeps length 1.
            imperfectTargetPosition += moveTowardPlayerVelocity * targetFollowPlayerMagnitude * forwardDistant * (Time.deltaTime / Time.fixedDeltaTime);

            if(grabbedEntity != teltavexTarget)
            {
                // The arm stops following while the target is held, and its speed scales with the
                // constraint's hint weight.
                armAimTransform.position = Vector3.Lerp(armAimTransform.position, teltavexTarget.GetCenter(), 10f * Time.deltaTime * armConstraint.data.hintWeight);
            }

            Vector3 rayDir = (imperfectTargetPosition - laserRaycastTransform.transform.position).normalized;
            if (Vector3.Angle(beamAimForwardTransform.forward, rayDir) > beamAimMaxAngle)
            {
                // A direction 60° off forward with a 45° limit is rotated exactly 45° from
                // forward.
                rayDir = Vector3.RotateTowards(beamAimForwardTransform.forward, rayDir, Mathf.Deg2Rad * beamAimMaxAngle, 0);
            }

            lerpedRaycastDir = Vector3.Lerp(lerpedRaycastDir, rayDir, Time.deltaTime * 5);
            // Sphere of radius 1, so the beam stops at geometry near its centreline, not only on
            // it.
            bool sphereCast = Physics.SphereCast(laserRaycastTransform.transform.position, 1, lerpedRaycastDir, out hitInfo, maxLaserDistance, GlobalSettings.settings.environmentLayers.value);
            
            beamHitbox.transform.position = laserRaycastTransform.position;
            beamHitbox.transform.forward = laserRaycastTransform.forward;

            beamAimTransform.forward = laserRaycastTransform.transform.forward;
            if (sphereCast)
            {
                beamAimTransform.position = hitInfo.point;
            }
            else
            {
                beamAimTransform.position = laserRaycastTransform.position + lerpedRaycastDir * maxLaserDistance;
            }
        }
    }

    public void Explode()
    {
        Explosion.Create(explosion, this, leftLaserLineRenderer.GetPosition(1), 1);
    }

    public void PointAtPlayer()
    {


    }

    public override bool FacingWall(Vector3 dir, float distance)
    {
        // Always reports no wall, whatever direction or distance.
        return false;
    }
}
