using RootMotion.FinalIK;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class ProceduralLeg : MonoBehaviour
{
    [ReadOnly]
    public ProceduralLegController controller;
    [HideInInspector]
    public GameObject legTarget;
    [HideInInspector]
    public LimbIK ik;
    bool lerping;
    public bool stayActiveWhenDead;
    [HideInInspector]
    public bool grounded;
    [HideInInspector]
    public Vector3 contactPoint; //precalculated point on the ground that the leg will try to move towards. Used for FinalIK calculations
    [HideInInspector]
    public Vector3 endPos; //precalculated point on the ground that the leg will try to move towards. Used for IK movements
    [ReadOnly]
    public int index; //index in leg array
    public string stepSound;
    RaycastHit hitInfo;
    /// <summary>
    /// Shared registry filled by OnEnable and OnDisable; UpdateAllLegs walks it each frame.
    /// </summary>
    public static List<ProceduralLeg> allLegs = new List<ProceduralLeg>(); bool active = true;
    void Awake()
    {
        ik = GetComponent<LimbIK>();
        legTarget = new GameObject(controller.character.gameObject.name + "_" + gameObject.name);
        legTarget.transform.position = transform.position;
        legTarget.transform.SetParent(controller.legTargetHolder.transform);

        ik.solver.target = legTarget.transform; //link leg target to LimbIK
        contactPoint = transform.position;
        endPos = contactPoint;

        // The object may still be inactive here, in which case LerpLeg does nothing and the first
        // step comes from the controller's ResetLegs.
        LerpLeg(this);
    }

    void OnEnable()
    {
        if (!allLegs.Contains(this))
        {
            allLegs.Add(this);
        }
    }

    void OnDisable()
    {
        if (allLegs.Contains(this))
        {
            allLegs.Remove(this);
        }
    }

    /// <summary>
    /// Called once per leg per frame through UpdateAllLegs; it decides whether to force a step and
    /// always writes the IK weight.
    /// </summary>
    public static void LegUpdate(ProceduralLeg leg)
    {
        ProceduralLegController c = leg.controller;
        if ((c.isActiveAndEnabled && c.isActive))
        {
            if(c.character.stunned && !c.moveWhileStunned)
            {
                // While stunned and not allowed to move, the foot target is dragged with the body
                // instead of stepping.
                leg.legTarget.transform.position += c.velocity * Time.deltaTime;
            }
            else if (!leg.lerping && c.isActive)
            {
                Vector3 targetPositionLocal = c.body.InverseTransformPoint(leg.legTarget.transform.position);
                Vector3 selfPositionLocal = c.body.InverseTransformPoint(leg.transform.position);
                // The distance is measured in body space, so side and forward limits stay tied to
                // the body's facing as it turns.
                if (Mathf.Abs(targetPositionLocal.x - selfPositionLocal.x) > c.GetForcedLegLerpDistanceSide() ||
                Mathf.Abs(targetPositionLocal.z - selfPositionLocal.z) > c.GetForcedLegLerpDistanceForward())
                {//if the leg is beyond a certain distance from a point between the body and its future position, lerp
                    LerpLeg(leg);
                }
            }
        }
        float IKweight = c.proceduralLegWeight;
        // A weight of 0 hands the limb back to the animation while the character is stunned
        // without updating, or dead unless stayActiveWhenDead.
        if ((c.character.stunned && !c.moveWhileStunned && !c.updateWhileStunned) || (c.character.dead && !leg.stayActiveWhenDead))
        {
            IKweight = 0;
        }
        leg.ik.solver.IKPositionWeight = IKweight;
    }

    public static void LerpLeg(ProceduralLeg leg)
    {
        //legs always turn off if character is stunned - this can be outwieghed by moveWhileStunned
        if (!leg.controller.character.stunned || leg.controller.moveWhileStunned)
        {
            //have to do this because legs get lerped on Awake() before gameObject is active, and StartCoroutine is not allowed on an inactive object. would cause duplicate immovable legs.
            if (leg.gameObject.activeInHierarchy)
            {
                // Stopping every coroutine first means a new step cancels a step already in
                // flight, so one leg never has two routines writing its target at once.
                leg.StopAllCoroutines();
                leg.StartCoroutine(leg.LerpLegRoutine()); //lerp leg target to end position in an artistic fashion
                // Set after the coroutine starts; LegUpdate reads this flag to hold off forced
                // steps until the current one lands.
                leg.lerping = true;
            }
        }
    }

    IEnumerator LerpLegRoutine()
    {
        // The target may not exist yet on the first frame, so the step waits rather than
        // dereferencing a missing object.
        while (!legTarget)
        {
            yield return null;
        }

        Vector3 startPos = legTarget.transform.position;
        // Offset radius follows the character's Y scale, so a character at scale 2 with
        // randomOffset 0.5 scatters feet within 1 unit.
        Vector2 insideCircle = Random.insideUnitCircle * controller.GetRandomOffsetScale();

        //find the end position of the leg
        Vector3 worldVelocity = startPos - controller.transform.position;
        Vector3 worldSelfPos = transform.position - controller.transform.position;

        //take body rotation into account
        Quaternion aheadByAngle = Quaternion.Euler(0, 1 * Vector3.SignedAngle(worldVelocity, worldSelfPos, Vector3.up) * controller.rotationFactor, 0);

        //overshoot and random offset
        endPos = transform.position + aheadByAngle * Vector3.ProjectOnPlane(controller.GetOvershoot(), controller.body.up) + new Vector3(insideCircle.x, 0, insideCircle.y);
        // Overshoot is clamped to 0..1 here, so at most one full step's worth of rigidbody travel
        // is added: with velocity 4 and moveTime 0.5 that is up to 2 units.
        endPos += controller.character.rb.velocity * controller.moveTime * Mathf.Clamp01(controller.overshoot);

        grounded = false;
        // The cast starts legRaycastHeight above the guess and reaches three times that far, so
        // ground up to twice that height below the guess can still be found.
        if (Physics.SphereCast(endPos + Vector3.up * controller.GetLegRaycastHeight(), controller.GetLegRaycastRadiusScale()
            , -Vector3.up, out hitInfo, controller.GetLegRaycastHeight() * 3, GlobalSettings.settings.groundLayers.value))
        {
            endPos = hitInfo.point;
            grounded = true;
        }
        else
        {
            // With no ground hit the foot keeps its current height instead of dropping, and
            // grounded stays false so the body ignores this contact.
            endPos.y = transform.position.y;
        }

        Vector3 endPosDrift = transform.position;
        float timer = 0;
        // timer runs 0 to 1 over moveTime seconds; at moveTime 0.5 and 60 fps each frame adds
        // about 0.033, so the step takes about 30 frames.
        while (timer < 1)
        {
            timer += Time.deltaTime / controller.moveTime;
            // The curve adds lift on top of the straight line; it should return 0 at both ends or
            // the foot jumps when it is snapped to endPos below.
            legTarget.transform.position = Vector3.Lerp(startPos, endPos, timer) + Vector3.up * controller.legMoveCurve.Evaluate(timer) * controller.GetLegHeight();
            yield return null;
        }
        // The timer overshoots 1 on its last frame, so the target is snapped exactly onto the
        // ground point.
        legTarget.transform.position = endPos;

        // Legs whose name contains "R" release one frame later than the rest, staggering the two
        // sides.
        if (name.Contains("R"))
        {
            yield return null;
        }
        lerping = false;
        contactPoint = endPos;

        if (controller.footSnowParticleRenderer)
        {
            // The particles are shifted by how far the leg moved during the step, so the puff
            // appears under the foot where it is now.
            controller.footSnowParticleRenderer.transform.position = endPos + (transform.position - endPosDrift);
            controller.footSnowParticleRenderer.Play();
        }
        if(controller.stepShake > 0)
        {
            CameraController.instance.ProximityShake(controller.stepShake, transform.position);
        }
        PlayStepSound();
    }

    void PlayStepSound()
    {
        // A sound set on the leg takes priority; the controller's sound is only the fallback.
        if(!string.IsNullOrEmpty(stepSound))
        {
            AudioManager.PlayOneShot(stepSound, transform.position);
        }
        else if(!string.IsNullOrEmpty(controller.stepSound))
        {
            AudioManager.PlayOneShot(controller.stepSound, transform.position);
        }

    }

    void OnDrawGizmosSelected()
    {
        if (controller && controller.isActiveAndEnabled)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position, controller.GetLegRaycastRadiusScale()); //show the radius of where the raycast will happen
            Gizmos.DrawLine(transform.position, transform.position + controller.transform.up * controller.GetLegRaycastHeight()); //show height of the raycast
            Gizmos.color = Color.white;
            Gizmos.DrawLine(transform.position, transform.position + Vector3.up * controller.GetLegHeight()); //shot the height of the leg lift
            Gizmos.DrawSphere(transform.position + Vector3.up * controller.GetLegHeight(), 0.1f); //sphere to represent it
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, controller.GetRandomOffsetScale());
            if (Application.isPlaying)
            {
                Gizmos.color = grounded ? Color.green : Color.red;
                Gizmos.DrawSphere(legTarget.transform.position, 0.4f);
                Gizmos.DrawWireSphere(legTarget.transform.position, controller.GetRandomOffsetScale());
            }
        }
    }

    public static void UpdateAllLegs()
    {
        for (int i = 0; i < allLegs.Count; i++)
        {
            LegUpdate(allLegs[i]);
        }
    }
}
