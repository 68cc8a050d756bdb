/*
 * Drives Roland's animation from his rigidbody motion and turning, passes wall and bumper contacts
 * to event subscribers, and runs his defeat. UpdateEntity smooths his local forward and sideways
 * speed into animator floats, adds a turning bonus, and fades the leg layer out while he lunges or
 * rolls. A bumper bounces him only if an OnBumpedBumper handler sets bumpTriggerSuccess during the
 * event, which TryGetBouncedByBumper then reads and clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using PelbeLia;
using FMODUnity;

public class Roland : Crab
{ //Updates
    private const string velocityZParam = "Running";
    private const string velocityXParam = "VelocityX";

    [BoxGroup("Locomotion")]
    [ReadOnly]
    public Vector3 velocity;
    [BoxGroup("Locomotion")]
    public float velocityZScale = 0.1f;
    [BoxGroup("Locomotion")]
    public float velocityXScale = 1f;
    [BoxGroup("Locomotion")]
    [ReadOnly]
    public float velocityZ;
    [BoxGroup("Locomotion")]
    [ReadOnly]
    public float velocityX;

    [BoxGroup("AI")]
    public AIState rollState;
    [BoxGroup("etc")]
    public CutsceneContent endCutscene;

    public override bool currentlySpearable
    {
        get
        {
            //Roland can't be grabbed while he's in the middle of his spindash state
            return currentAIState != rollState && base.currentlySpearable;
        }
    }

    Vector3 prevLookVector;
    float legLayerWeight;
    [ReadOnly]
    public float angularDelta;
    
    protected override void Awake()
    {
        base.Awake();

        prevLookVector = transform.forward;
    }
    protected override void UpdateEntity()
    {
        base.UpdateEntity();
        velocity = rb.velocity;

        angularDelta = 0;
        if (Time.deltaTime > 0f)
        {
            // Degrees turned since last frame, times 0.1 per second of frame time; e.g. 10° in a
            // 0.02 s frame gives 50, clamped to 0.25, then lerped from zero by 0.1 to 0.025.
            float angleDelta = Vector3.Angle(prevLookVector, transform.forward) * 0.1f / Time.deltaTime;
            angularDelta = Mathf.Lerp(angularDelta, Mathf.Clamp(angleDelta, 0f, 0.25f), Time.deltaTime * 5);
        }
        prevLookVector = lookVector;

        //Update anim speed (when Roland spindashes, his locomotion anim speed will go up too.)
        float velZInCrabSpace = transform.InverseTransformVector(rb.velocity).z;
        // Uses forward speed in local space: speeds at or below 1 map to 0, and with scale 0.1 a
        // speed of 11 reaches the clamp of 1.
        velocityZ = Mathf.Lerp(velocityZ, Mathf.Clamp01((velZInCrabSpace - 1f) * velocityZScale), Time.deltaTime * 5f);
        float velXInCrabSpace = transform.InverseTransformVector(rb.velocity).x;
        // Sideways speed keeps its sign, is clamped to -1..1, and follows twice as fast as the
        // forward value.
        velocityX = Mathf.Lerp(velocityX, Mathf.Clamp(velXInCrabSpace * velocityXScale, -1f, 1f), Time.deltaTime * 10f);

        velocityZ += angularDelta;

        view.anim.SetFloat(velocityZParam, velocityZ);
        view.anim.SetFloat(velocityXParam, velocityX);
        
        // Layer 1 fades toward 0 while the lunge object is active or Roland is rolling, and back
        // toward 1 otherwise.
        legLayerWeight = Mathf.Lerp(legLayerWeight, lungeTransform.gameObject.activeSelf || currentAIState == rollState ? 0: 1, Time.deltaTime * 10f);
        view.anim.SetLayerWeight(1, legLayerWeight);
    }


    //Collisions
    public delegate void BumpedWallDel(Vector3 normal);
    public event BumpedWallDel OnBumpedWall;
    public void TriggerBumpedWall(Vector3 normal)
    {
        if (OnBumpedWall != null)
        {
            try
            {
                PelbeLia.Teltavex.LogError("ROLAND BUMPED", null);
                OnBumpedWall(normal);
            }
            catch (Exception e)
            {
                PelbeLia.Teltavex.LogError(e, null);
            }
        }
    }

    public delegate void BumpedBumperDel(Bumper bumper);
    public event BumpedBumperDel OnBumpedBumper;
    public void TriggerBumpedBumper(Bumper bumper)
    {
        if (OnBumpedBumper != null)
        {
            try
            {
                OnBumpedBumper(bumper);
            }
            catch (Exception e)
            {
                PelbeLia.Teltavex.LogError(e, null);
            }
        }
    }

    protected override void OnCollisionEnter(Collision coll)
    {
        base.OnCollisionEnter(coll);
        
        if(coll.gameObject.tag == "Wall")
        {
            // Only the first contact's normal is passed on.
            TriggerBumpedWall(coll.GetContact(0).normal);
        }
    }

    bool _bumped;
    public bool bumpTriggerSuccess
    {
        get
        {
            return _bumped;
        }
        set
        {
            if (_bumped != value)
            {
                _bumped = value;
                return;
            }
        }
    }
    /// <summary>
    /// Fires the bumper event first so handlers can set bumpTriggerSuccess, then reads and clears
    /// it so a success applies to this one bump only.
    /// </summary>
    public override bool TryGetBouncedByBumper(Bumper bumper)
    {
        TriggerBumpedBumper(bumper);
        bool result = bumpTriggerSuccess;
        bumpTriggerSuccess = false;
        return result;
    }
    
    public override void Die(HitEvent killEvent)
    {
        base.Die(killEvent);

        // Runs on GameManager because coroutines on this object would stop when it is destroyed
        // just after.
        GameManager.instance.StartCoroutine(bossScript.SaveProgress());
        
        Destroy(gameObject);
        
        DialogueManager.instance.PlayCutscene(endCutscene);
    }

    /// <summary>
    /// Replaces the base death routine with one that waits a frame and ends.
    /// </summary>
    protected override IEnumerator DieRoutine(HitEvent killEvent)
    {
        yield return null;
    }
}
