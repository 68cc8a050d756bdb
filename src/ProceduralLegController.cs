/*
 * Drives the stepping and body pose of a multi-legged character. A coroutine started in OnEnable
 * tells pairs of legs to step in turn through ProceduralLeg.LerpLeg, and it averages the ground
 * plane under grounded pairs into adjustedBodyNormal. The static FixedUpdateAllControllers and
 * LateUpdateAllControllers methods walk the shared LegControllers list. The late pass measures
 * velocity and undulation every frame, but it moves and tilts the body only after a fixed step has
 * set fixedUpdatePassed. Legs read their spacing through getters scaled by the character's Y
 * scale, and SetUp is an edit-mode button that rebuilds the leg IK objects from bone names.
 */
using System.Collections.Generic;
using UnityEngine;
using RootMotion.FinalIK;
using System.Collections;
using NaughtyAttributes;
using UnityEngine.SceneManagement;

public class ProceduralLegController : MonoBehaviour
{
    [BoxGroup("Controls")]
    public bool active;
    [BoxGroup("Controls")]
    public bool debugActive;
    [BoxGroup("Controls")]
    public bool debugInActive;
    [BoxGroup("Controls")]
    public float proceduralLegWeight = 1;
    [BoxGroup("Controls")]
    public float bodyWeight = 1;
    [BoxGroup("Controls")] 
    public bool moveWhileStunned;
    [BoxGroup("Controls")]
    public bool updateWhileStunned;
    [HideInInspector]
    public float deadLegWeight = 1;
    /// <summary>
    /// debugInActive overrides both other flags. For example, active false, debugActive true and
    /// debugInActive false gives true, but setting debugInActive makes it false whatever the others
    /// are.
    /// </summary>
    public bool isActive
    {
        get
        {
            return (active || debugActive) && !debugInActive;
        }
    }
    [BoxGroup("References")]
    public Character character;
    [BoxGroup("References")]
    public Transform body;
    [BoxGroup("References")]
    public Transform bodyVFX;
    [BoxGroup("References")]
    public Transform[] legParents;
    [BoxGroup("References")]
    public ProceduralLeg[] legsLeft;
    [BoxGroup("References")]
    public ProceduralLeg[] legsRight;
    [LabelAttribute("Leg Move Time"), BoxGroup("Leg Timings")]
    public float moveTime = 0.5f;
    [LabelAttribute("Time between movements based on velocity"), BoxGroup("Leg Timings")]
    public float moveTimeOffset = 0.5f;
    [BoxGroup("Leg Spacings")]
    public float randomOffset = 0.5f;
    [BoxGroup("Leg Spacings")]
    public AnimationCurve legMoveCurve;
    [BoxGroup("Leg Spacings")]
    public float overshoot = 0.8f;
    [BoxGroup("Leg Spacings")]
    public float maxOvershoot = 2f;
    [BoxGroup("Leg Spacings")]
    public float legHeight = 1f;
    [BoxGroup("Leg Spacings")]
    public float angularVelocityPower = 10f;
    [BoxGroup("Leg Spacings")]
    public float maxLegDistanceSide = 2f;
    [BoxGroup("Leg Spacings")]
    public float maxLegDistanceForward = 1f;
    [BoxGroup("Leg Spacings")]
    public float rotationFactor = 10;
    [BoxGroup("Raycast")]
    public float legRaycastRadius = 0.5f;
    [BoxGroup("Raycast")]
    public float legRaycastHeight = 2f;
    [BoxGroup("Body Movement")]
    public bool useGetCenterForLook;
    [BoxGroup("Body Movement")]
    public float undulationHeight = 1;
    [BoxGroup("Body Movement")]
    public float undulationSpeed = 1;
    [BoxGroup("Body Movement")]
    public float undulationTilt = 1;
    [BoxGroup("Body Movement")]
    public float restingBodyHeight;
    [BoxGroup("Body Movement")]
    public float bodyTiltLerpSpeed = 5;
    [BoxGroup("Body Movement")]
    public float lookTiltLerpSpeed = 5;
    [BoxGroup("Body Movement")]
    public float lookTiltWeight = 1;
    [BoxGroup("Body Movement")]
    public float puntRollStr = 2;
    [BoxGroup("Body Movement")]
    public float puntMoveStr = 1;
    [BoxGroup("Body Movement")]
    public float flipLook = 1;
    /// <summary>
    /// World-space velocity of this transform, taken from position deltas in LegLateUpdate.
    /// ProceduralLeg uses it to drift stunned leg targets and, through GetOvershoot, to place steps
    /// ahead of the body.
    /// </summary>
    [HideInInspector]
    public Vector3 velocity;
    float velocityMagnitude;
    float angularVelocityMagnitude;
    Vector3 oldPosition;
    /// <summary>
    /// World-space ground normal written by UpdateLegRoutine. LegLateUpdate converts it into local
    /// space before smoothing it into bodyTiltNormal.
    /// </summary>
    Vector3 adjustedBodyNormal = Vector3.up;
    Vector3 bodyTiltNormal = Vector3.up;
    Vector3 oldForward;
    [BoxGroup("References")]
    public ParticleSystem footSnowParticleRenderer;
    /// <summary>
    /// Rest-pose local position of the body, captured in Start, so height changes are offsets from
    /// the authored pose.
    /// </summary>
    Vector3 startingBodyPosLocal;
    Quaternion bodyTiltRotation;
    [BoxGroup("References"), ReadOnly]
    public GameObject legTargetHolder;
    [BoxGroup("Juice")]
    public float stepShake;

    [BoxGroup("Juice")]
    public string stepSound;
    Transform cachedSelfTransform { get; set; }
    /// <summary>
    /// Every enabled controller registers here once; the static update methods iterate this list.
    /// </summary>
    public static List<ProceduralLegController> LegControllers = new List<ProceduralLegController>();
    void Awake()
    {
        cachedSelfTransform = transform;
        string characterName = "";
        if (character)
        {
            characterName = character.gameObject.name;
        }
        // The holder is unparented and moved into this object's scene. ProceduralLeg.Awake parents
        // its target under it, so this object must exist before those legs wake, and the targets
        // stay put in world space while the body moves.
        legTargetHolder = new GameObject(characterName  + "_LegIKHolder");
        legTargetHolder.transform.position = cachedSelfTransform.position;
        SceneManager.MoveGameObjectToScene(legTargetHolder, gameObject.scene);

        if(bodyVFX == null)
        {
            bodyVFX = null;
        }
    }

    void Start()
    {
        // Start runs after OnEnable, so this repeats the OnEnable reset and also caches the body
        // pose, which needs body to be assigned.
        oldPosition = cachedSelfTransform.position;
        bodyTiltRotation = body.rotation;

        startingBodyPosLocal = body.localPosition;
    }

    void OnEnable()
    {
        if (!LegControllers.Contains(this))
        {
            LegControllers.Add(this);
        }
        if (legsLeft.Length > 0 || legsRight.Length > 0)
        {
            // Stopping first keeps a re-enable from running two UpdateLegRoutine loops at once.
            // ResetLegs then makes every leg step once so the legs re-plant.
            StopAllCoroutines();
            StartCoroutine(UpdateLegRoutine()); //find leg position continuously until disabled
            ResetLegs(this); //reset all legs
        }
        undulationTime = 0;
        // Without this, the first velocity after re-enabling would include all the movement made
        // while the controller was disabled.
        oldPosition = cachedSelfTransform.position;
    }

    void OnDisable()
    {
        if (LegControllers.Contains(this))
        {
            LegControllers.Remove(this);
        }
    }
    public static void FixedUpdateAllControllers()
    {
        for (int i = 0; i < LegControllers.Count; i++)
        {
            ControllerFixedUpdate(LegControllers[i]);
        }
    }

    public static void LateUpdateAllControllers()
    {
        for (int i = 0; i < LegControllers.Count; i++)
        {
            LegLateUpdate(LegControllers[i]);
        }
    }

    public static void ControllerFixedUpdate(ProceduralLegController legController)
    {
        // The flag limits UpdateBodyTransform to at most one run per fixed step, even when several
        // frames render between fixed steps.
        legController.fixedUpdatePassed = true;
    }

    public static void LegLateUpdate(ProceduralLegController c)
    {

        // deltaTime is zero while time is paused, so the division is skipped and the previous
        // velocity is kept.
        if (Time.deltaTime > 0)
        {
            c.velocity = (c.cachedSelfTransform.position - c.oldPosition) / Time.deltaTime;
        }
        c.oldPosition = c.cachedSelfTransform.position;
        c.velocityMagnitude = c.velocity.magnitude;
        if (Time.deltaTime > 0)
        {
            // Degrees turned this frame, converted to a per-second rate and scaled. For example,
            // turning 90 degrees per second with angularVelocityPower 10 gives 9.
            c.angularVelocityMagnitude = Vector3.Angle(c.cachedSelfTransform.forward, c.oldForward) * (0.01f * c.angularVelocityPower) / Time.deltaTime;
        }
        c.oldForward = c.cachedSelfTransform.forward;
        // Advances the bob phase, in cycles, by distance travelled. At undulationSpeed 1, one full
        // bob happens per unit moved, and turning counts at a quarter of its rate.
        float undulationWeight = Time.deltaTime * Mathf.Max(c.velocityMagnitude, c.angularVelocityMagnitude * 0.25f) * c.undulationSpeed;
        c.undulationTime += undulationWeight;
        float timeScaled = c.undulationTime * Mathf.PI * 2;
        // Sine in the range -0.5 to 0.5 drives body height, and the cosine, a quarter cycle apart,
        // drives the sideways tilt.
        c.undulationAmount = Mathf.Sin(timeScaled) * 0.5f;
        float otherUndulation = Mathf.Cos(timeScaled) * 0.5f;
        // The sideways share of rigidbody velocity relative to the view's right axis, faded in
        // linearly up to a speed of 2.
        float directionDotUndulation = Vector3.Dot(c.character.view.transform.right, c.character.rb.velocity.normalized) * Mathf.Clamp01(c.velocityMagnitude * 0.5f);
        // Tilt is only smoothed while the phase advances, so a character standing still keeps its
        // last bodyTiltNormal.
        if (undulationWeight != 0)
        {
            undulationWeight = 1;
            Vector3 bodyTilt = Vector3.right * directionDotUndulation * otherUndulation * c.undulationTilt * c.proceduralLegWeight * c.bodyWeight;
            if (!c.hitPauseActive)
            {
                c.bodyTiltNormal = Vector3.Lerp(c.bodyTiltNormal, c.cachedSelfTransform.InverseTransformDirection(c.adjustedBodyNormal) + bodyTilt, Time.deltaTime * c.bodyTiltLerpSpeed);
            }
        }

        // While this character is the fished entity, the punt decays and fishingMoveVec updates in
        // place of UpdateBodyTransform. delta is the time since the flag was last consumed here.
        if (GUIManager.instance.fishingUI.fishingInProgress && c.character == GUIManager.instance.fishingUI.fishedEntity)
        {
            if (c.fixedUpdatePassed)
            {
                float delta = Time.time - c.prevTime;
                c.prevTime = Time.time; 
                c.puntVector = Vector3.Lerp(c.puntVector, Vector3.zero, delta * 20);
                c.fixedUpdatePassed = false;
                if (Player.singlePlayer.pulling)
                {
                    c.fishingMoveVec = Vector3.Lerp(c.fishingMoveVec, -c.character.cachedSelfTransform.InverseTransformPoint(Player.singlePlayer.cachedSelfTransform.position).normalized, delta * 5); //look toward player when reeling in
                }
                else
                {
                    // This branch casts the character to Enemy, so a fished entity that is not an
                    // Enemy would throw here.
                    c.fishingMoveVec = Vector3.Lerp(c.fishingMoveVec, c.character.cachedSelfTransform.InverseTransformPoint(((Enemy)c.character).pathfindingTarget.ZeroY()).normalized, delta * 5); //look where they're going when they're trying to escape
                }
            }
        }

        else if (!c.character.dead)
        {
            // Dead characters skip the body update, so the body keeps its last pose.
            if (c.fixedUpdatePassed)
            {
                UpdateBodyTransform(c);
            }
        }
    }

    bool hitPauseActive
    {
        //character can be null if killed during hitPause 
        get
        {
            return (object)character != null && character.hasView && character.view.hitPauseActive;
        }
    }
    int passedHitPause;
    public static void UpdateBodyTransform(ProceduralLegController c)
    {
        // Uses the fixed timestep because this runs at most once per fixed step, or directly from
        // Punt.
        float dt = Time.fixedDeltaTime;
        Vector3 posPunt = Vector3.zero;
        bool hitPause = c.hitPauseActive;
        if (!hitPause)
        {
            // The punt decays toward zero, and 10 percent of it, scaled by puntMoveStr, shifts the
            // body position.
            c.puntVector = Vector3.Lerp(c.puntVector, Vector3.zero, dt * 15);
            posPunt = c.puntVector * c.puntMoveStr * 0.1f;
        }

        c.fixedUpdatePassed = false;
        if (c.legsLeft.Length > 0 || c.legsRight.Length > 0)
        {
            // Target height is the average leg Y plus the weighted bob plus restingBodyHeight,
            // with x and z left unchanged. For example, a leg average of 0, bob 0.5,
            // undulationHeight 1, both weights 1 and resting 0.8 give a world Y of 1.3. The lerp
            // factor at 50 Hz is about 0.1.
            c.body.localPosition = Vector3.Lerp(c.body.localPosition, c.startingBodyPosLocal + c.body.transform.InverseTransformPoint(new Vector3(c.body.position.x, c.GetAverageLegYWorldPos() + (c.undulationAmount * c.undulationHeight) * c.proceduralLegWeight * c.bodyWeight + c.restingBodyHeight, c.body.position.z)), dt * 5);
            c.body.position += posPunt;

        }
        bool deadish = false;
        if (c.character.dead || c.character.stunned)
        {
            deadish = true;
        }
        // Rotates the body from its current orientation so that its up follows the smoothed local
        // tilt normal.
        c.body.rotation *= Quaternion.FromToRotation(Vector3.up, c.bodyTiltNormal);
        // The roll axis lies at right angles to the punt direction. For example, a punt of
        // (0,0,10) with puntRollStr 2 gives (20,0,0), a 20-degree turn about x.
        Vector3 rollTilt = Vector3.Cross(c.puntVector.normalized, -Vector3.up) * c.puntVector.magnitude * c.puntRollStr;

        Quaternion lookRotation;

        if (c.character.teltavexTarget && !deadish)
        {
            // Direction to the target, taken either between the two GetCenter points or between
            // the two root transforms.
            Vector3 teltavexTargetDirection = c.useGetCenterForLook ? c.character.teltavexTarget.GetCenter() - c.character.GetCenter() : (c.character.teltavexTarget.cachedSelfTransform.position - c.character.cachedSelfTransform.position);

            if (!hitPause)
            {
                // Pitch is the angle between the direction and its flattened copy, with its sign
                // from the negated height. A target one unit up and one forward gives -45 degrees
                // before flipLook is applied.
                c.lookTilt = Vector3.Lerp(c.lookTilt, Vector3.Angle(teltavexTargetDirection, teltavexTargetDirection.ZeroY()) * Vector3.right * Mathf.Sign(-teltavexTargetDirection.y) * c.flipLook, dt * c.lookTiltLerpSpeed);
            }
            // Clamps pitch to plus or minus 60 degrees, then applies the weights. This runs even
            // during hit pause.
            c.lookTilt.x = Mathf.Clamp(c.lookTilt.x, -60, 60) * c.bodyWeight * c.lookTiltWeight;
        }
        else if(!hitPause)
        {
            c.lookTilt = Vector3.Lerp(c.lookTilt, Vector3.zero, dt * c.lookTiltLerpSpeed);
        }
        lookRotation = Quaternion.Euler(c.lookTilt);
        // Pre-multiplying applies the look pitch in the parent's frame, before the body's existing
        // local rotation.
        c.body.localRotation = lookRotation * c.body.localRotation;

        if (!hitPause)
        {
            // The punt roll is skipped during hit pause, so the body does not roll while the pause
            // holds.
            c.body.rotation = Quaternion.Euler(rollTilt) * c.body.rotation;
        }
        if ((object)c.bodyVFX != null)
        {
            // The VFX transform receives only the look pitch, not the tilt or roll.
            c.bodyVFX.localRotation = lookRotation;
        }
    }

    public static void Punt(float puntMagnitude, Vector3 dir, ProceduralLegController leg)
    {
        // Flattens the direction, clamps the vector to a length of 20, and applies it at once
        // instead of waiting for a fixed step.
        leg.puntVector = dir.ZeroY() * puntMagnitude;
        Debug.DrawLine(leg.character.GetCenter(), leg.character.GetCenter() + leg.puntVector * puntMagnitude, new Color(1, 0.5f, 0), 1);
        leg.puntVector = Vector3.ClampMagnitude(leg.puntVector, 20);
        UpdateBodyTransform(leg);
    }

    Vector3 lookTilt;
    bool fixedUpdatePassed;
    Vector3 puntVector;
    Vector3 fishingMoveVec;
    /// <summary>
    /// A leg that is not grounded counts as the character root's Y. For example, grounded legs at
    /// 0.2 and 0.4 plus one airborne leg with root Y 1.0 average to about 0.53. With no legs the
    /// result is 0.
    /// </summary>
    float GetAverageLegYWorldPos()
    {
        int count = 0;

        float yPos = 0;
        for (int i = 0; i < legsLeft.Length; i++)
        {
            count++;
            if (legsLeft[i].grounded)
            {
                yPos += legsLeft[i].contactPoint.y;
            }
            else
            {
                yPos += character.cachedSelfTransform.position.y;
            }
        }

        for (int i = 0; i < legsRight.Length; i++)
        {
            count++;
            if (legsRight[i].grounded)
            {
                yPos += legsRight[i].contactPoint.y;
            }
            else
            {
                yPos += character.cachedSelfTransform.position.y;
            }
        }

        if (count <= 0)
        {
            return 0;
        }
        return yPos / count;
    }

    void OnDrawGizmos()
    {
        if (isActive)
        {
            if (!character)
            {
                PelbeLia.Teltavex.LogError("DANA SAYS HI", gameObject);
                return;
            }
            Gizmos.DrawSphere(character.cachedSelfTransform.position + Vector3.up * GetAverageLegYWorldPos(), 1);
        }
    }
    /// <summary>
    /// Scales the velocity, caps its length, then scales by Y scale. For example, a speed of 5 with
    /// overshoot 0.8 gives 4, capped to 2, and at scale 1.5 this becomes 3.
    /// </summary>
    public Vector3 GetOvershoot()
    {
        return Vector3.ClampMagnitude(velocity * overshoot, maxOvershoot) * character.cachedSelfTransform.localScale.y;
    }

    /// <summary>
    /// This and the following getters multiply inspector values by the character's Y scale, so a
    /// scaled-up character steps and raycasts proportionally.
    /// </summary>
    public float GetLegHeight()
    {
        return legHeight * character.cachedSelfTransform.localScale.y;
    }

    public float GetRandomOffsetScale()
    {
        return randomOffset * character.cachedSelfTransform.localScale.y;
    }

    public float GetLegRaycastRadiusScale()
    {
        return legRaycastRadius * character.cachedSelfTransform.localScale.y;
    }
    public float GetLegRaycastHeight()
    {
        return legRaycastHeight * character.cachedSelfTransform.localScale.y;
    }

    public float GetForcedLegLerpDistanceForward()
    {
        return maxLegDistanceForward * character.cachedSelfTransform.localScale.y;
    }

    public float GetForcedLegLerpDistanceSide()
    {
        return maxLegDistanceSide * character.cachedSelfTransform.localScale.y;
    }

    public Vector3 GetAngularOvershoot(Vector3 dir)
    {
        return Vector3.zero;
    }

    public float GetMoveTime()
    {
        // Shortens with speed. For example, moveTime 0.5 at speed 4 and no turning gives 0.1, and
        // the +1 keeps the divisor above zero.
        return moveTime / (velocityMagnitude + angularVelocityMagnitude + 1);
    }

    [Button]
    public void SetUp()
    {//for a 4 legged structure with thighs > lower legs > Feet
        // Edit mode only. SetUp destroys every child of this object, then builds one leg for each
        // "Thigh.R.n" or "Thigh.L.n" bone found, with n from 1 to 10, under each leg parent.
        if (Application.isPlaying)
        {
            PelbeLia.Teltavex.LogError("Don't use this in play mode!");
            return;
        }
        character = GetComponentInParent<Character>();
        if (!character)
        {
            PelbeLia.Teltavex.LogError("This is not a character! Add a character");
        }
        if (legParents == null || legParents.Length == 0)
        {
            PelbeLia.Teltavex.LogError("Can't find any legParents! Add Legs parent transforms to the array");
            return;
        }

        Transform[] legs = transform.GetComponentsInChildren<Transform>();
        // Index 0 is this transform itself, because GetComponentsInChildren includes the caller.
        for (int i = 1; i < legs.Length; i++)
        {
            DestroyImmediate(legs[i].gameObject);
        }
        legsRight = new ProceduralLeg[0];
        legsLeft = new ProceduralLeg[0];

        for (int i = 0; i < legParents.Length; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                bool right = j == 0;
                string rightText = right ? ".R." : ".L.";
                // Starts from the legs already built for earlier parents, so legs from all parents
                // collect into one array per side.
                List<ProceduralLeg> newLegs = new List<ProceduralLeg>(right ? legsRight : legsLeft);
                for (int k = 0; k < 10; k++)
                {
                    string findName = "Thigh" + rightText + (k + 1).ToString();
                    if (legParents[i].Find(findName))
                    {
                        GameObject newLegObj = new GameObject("LegIK" + rightText + (k + 1).ToString());
                        ProceduralLeg newLeg = newLegObj.AddComponent<ProceduralLeg>();
                        newLeg.transform.parent = transform;
                        newLegs.Add(newLeg);
                        SetUpLeg(legParents[i], newLeg, right, k);
                    }
                }
                if (right)
                {
                    legsRight = newLegs.ToArray();
                }
                else
                {
                    legsLeft = newLegs.ToArray();
                }
            }
        }
    }
    void SetUpLeg(Transform parent, ProceduralLeg newLeg, bool right, int index)
    {
        newLeg.controller = this;
        newLeg.index = index;
        string rightText = right ? ".R." : ".L.";
        LimbIK ik = newLeg.GetComponent<LimbIK>();
        if (!ik)
        {
            ik = newLeg.gameObject.AddComponent<LimbIK>();
        }
        string findLegName = "Thigh" + rightText + (index + 1).ToString();
        Transform found = parent.Find(findLegName);
        if (found)
        {
            // Assumes a chain of thigh, then its first child, then that child's first child. The
            // leg object sits at the foot, where ProceduralLeg.Awake places its target.
            ik.solver.bone1.transform = found;
            ik.solver.bone2.transform = found.GetChild(0);
            ik.solver.bone3.transform = found.GetChild(0).GetChild(0);
            newLeg.transform.position = found.GetChild(0).GetChild(0).position;
        }
        else
        {
            PelbeLia.Teltavex.LogError("Can't find" + findLegName);
        }
    }

    IEnumerator UpdateLegRoutine()
    {
        //wait for legs to become enabled in case active isn't set to true
        while (true)
        {
            // Steps pairs in turn, waiting moveTimeOffset / (speed + 1 + angular speed) after each
            // left leg. For example, 0.5 at speed 4 waits 0.1 seconds.
            if (isActive)
            {
                Vector3 averageNormal = Vector3.zero;
                for (int i = 0; i < legsLeft.Length; i++)
                {
                    // Each left leg is paired with the right leg at the mirrored index; pairs whose
                    // rightIndex is out of range are not stepped or used for tilt by this loop.
                    int rightIndex = legsRight.Length - i - 1;
                    if (velocityMagnitude > 0.1f || angularVelocityMagnitude > 0.1f)
                    {
                        ProceduralLeg.LerpLeg(legsLeft[i]);
                        if (rightIndex >= 0 && rightIndex < legsRight.Length)
                        {
                            ProceduralLeg.LerpLeg(legsRight[rightIndex]);
                        }
                    }
                    if (rightIndex >= 0 && rightIndex < legsRight.Length)
                    {
                        if (legsLeft[i].grounded && legsRight[legsRight.Length - i - 1].grounded)
                        {
                            // The cross of the left-to-right foot vector with forward gives the
                            // normal of the plane across the feet, flipped to point up.
                            Vector3 planeNormal = Vector3.Cross((legsLeft[i].endPos - legsRight[legsRight.Length - i - 1].endPos).normalized, character.cachedSelfTransform.forward);
                            if (Vector3.Dot(planeNormal, Vector3.up) < 0)
                            {
                                planeNormal *= -1;
                            }
                            averageNormal += planeNormal;
                        }
                        else
                        {
                            averageNormal += Vector3.up;
                        }
                    }
                    // Renormalizes the running sum after each pair, so the body normal updates
                    // gradually through one cycle.
                    adjustedBodyNormal = averageNormal.normalized;
                    Debug.DrawLine(cachedSelfTransform.position, cachedSelfTransform.position + adjustedBodyNormal * 4, Color.yellow, 3);
                    yield return new WaitForSeconds(moveTimeOffset / (velocityMagnitude + 1 /* so it doesn't devide by 0 */ + angularVelocityMagnitude));
                }
                // With no left legs the for loop never yields, so this yield keeps the endless
                // loop from freezing the frame.
                if (legsLeft.Length == 0)
                {
                    yield return null;
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    public static void ResetLegs(ProceduralLegController legController)
    {
        // Unity's overloaded bool check also rejects a destroyed controller.
        if (!legController)
        {
            return;
        }
        for (int i = 0; i < legController.legsLeft.Length; i++)
        {
            ProceduralLeg.LerpLeg(legController.legsLeft[i]);
        }
        for (int i = 0; i < legController.legsRight.Length; i++)
        {
            ProceduralLeg.LerpLeg(legController.legsRight[i]);
        }
    }
    /// <summary>
    /// The bob phase and offset are written in LegLateUpdate and read by UpdateBodyTransform.
    /// prevTime stamps the last fishing update.
    /// </summary>
    float undulationAmount;
    float undulationTime;
    float prevTime;
}
