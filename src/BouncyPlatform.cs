/*
 * Launches entities that stay in its trigger, once per cooldown each. Each Entity found on a
 * collider's attached Rigidbody passes through CanBounce, which keeps a per-entity time in
 * bounceCache. BounceCharacter sets the player's velocity, or an enemy's Rigidbody velocity, along
 * the pad's up axis or toward target when target is set and active. While a target is active and
 * playerBouncing is set, Update compares the player's distance from playerStartBouncePosition with
 * targetDistance and calls FinishAimedBounce once it is reached, which clears the flags and gives
 * gravity and controls back to the player.
 */
using NaughtyAttributes;
using System.Collections.Generic;
using UnityEngine;

public class BouncyPlatform : MonoBehaviour
{
    /// <summary>
    /// Launch speed. It multiplies a unit aim vector, so an aimed launch with 20 leaves at speed
    /// 20.
    /// </summary>
    [Range(0, 100)] public float bounceForce;
    Rigidbody rb;
    public Animator anim;
    public bool forwardBoost;
    public List<Entity> charsOnPad;

    [ReadOnly]
    public bool playerBouncing;

    [ReadOnly]
    public Transform target;

    [ReadOnly]
    public float targetDistance;

    [ReadOnly]
    public float playerTraveledDist;

    [ReadOnly]
    public Transform sponge;

    [ReadOnly]
    public Vector3 playerStartBouncePosition;

    public float tuning;
    public float max;

    private void OnTriggerStay(Collider other)
    {
        // Only colliders with an attached Rigidbody are considered, and the Entity is looked up on
        // the Rigidbody's object, so a character's child colliders still resolve to it.
        if (other.attachedRigidbody)
        {
            Entity ent = other.attachedRigidbody.GetComponent<Entity>();

            if(ent == null)
            {
                return;
            }

            // Passing true stamps an allowed entity with the current fixed time, so OnTriggerStay
            // firing every physics step does not relaunch it until the cooldown has passed.
            if (!CanBounce(ent, true))
            {
                return;
            }

            BounceCharacter(ent);
        }
    }

    /// <summary>
    /// Seconds an entity must wait between launches; subclasses may override it.
    /// </summary>
    protected virtual float bounceCooldown => 1f;

    /// <summary>
    /// Maps each entity to the Time.fixedTime of its last recorded bounce; CanBounce and
    /// EnterInBounceCache add or refresh entries.
    /// </summary>
    protected Dictionary<Entity, float> bounceCache = new Dictionary<Entity, float>();

    protected virtual bool CanBounce(Entity e, bool addEntryIfValid = false)
    {
        // With a 1 second cooldown and a last bounce at 4.0: at 5.2 the test is 4.0 < 4.2, so the
        // bounce is allowed; at 4.9 it is 4.0 < 3.9, so it is refused. The comparison is strict,
        // so a bounce exactly one cooldown later is still refused.
        if(bounceCache.TryGetValue(e, out float lastBounceTime))
        {
            if(lastBounceTime < Time.fixedTime - bounceCooldown)
            {
                if (addEntryIfValid) bounceCache[e] = Time.fixedTime;
                return true;
            }
            return false;
        }
        // An entity seen for the first time is always allowed, and its time is stored whether or
        // not addEntryIfValid is set.
        bounceCache.Add(e, Time.fixedTime);
        return true;
    }

    /// <summary>
    /// Starts a fresh cooldown for the entity without checking whether one is already running.
    /// </summary>
    protected void EnterInBounceCache(Entity e)
    {
        if (bounceCache.ContainsKey(e))
        {
            bounceCache[e] = Time.fixedTime;
            return;
        }

        bounceCache.Add(e, Time.fixedTime);
    }

    private void OnDrawGizmos()
    {
        if(target != null && target.gameObject.activeInHierarchy)
        {
            Gizmos.color = Color.gray;
            Gizmos.DrawLine(transform.position, target.position);

        }
    }

    private void OnDrawGizmosSelected()
    {
        if(target != null && target.gameObject.activeInHierarchy)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, target.position);
            Gizmos.DrawSphere(target.position, 2);
        }
    }

    private void Update()
    {
        if(target != null && target.gameObject.activeInHierarchy)
        {
            if (playerBouncing)
            {
                playerTraveledDist = DistanceTraveled();

                // Straight-line distance from the start point is compared, not the length of the
                // path flown.
                if (playerTraveledDist >= targetDistance)
                {
                    FinishAimedBounce();
                }
            }
        }
    }

    public virtual void BounceCharacter(Entity entity)
    {
        if(entity == null)
        {
            return;
        }
        
        if(entity.isPlayer)
        {
            // With forwardBoost, the camera-relative walk direction, scaled to a third of a unit,
            // is added to the up axis. Without it, the launch is along the pad's up axis alone.
            Vector3 forwardVector = forwardBoost ? Player.singlePlayer.GetCameraRelativeWalkVector().normalized / 3f : Vector3.zero;
            playerBouncing = true;
            
            if (!Player.singlePlayer.rolling)
            {
                Player.singlePlayer.BounceLaunch();
            }

            if (target != null && target.gameObject.activeInHierarchy)
            {
                Vector3 v;
                v = 
                    GetAimVector(Player.singlePlayer.rb.transform) * bounceForce;
                // Aimed launches ignore forwardBoost. The direction runs from the player's
                // Rigidbody transform to the target.
                Player.singlePlayer.velocity = v;
            }
            else
            {
                // The sum is not normalized, so walking adds speed. On a flat pad with a
                // horizontal walk direction the vector is about 1.05 long, which gives 1.05 times
                // bounceForce.
                Player.singlePlayer.velocity = (transform.up + forwardVector) * bounceForce;
            }

            AudioManager.PlayOneShot("Environment/BouncePadSpa", this.transform.position);
            anim.Play("SpongeBounce");
        }
        else if(entity.isEnemy)
        {
            // Enemies without a Rigidbody are skipped entirely, with no sound or animation.
            if(entity.rb != null)
            {
                if (target != null && target.gameObject.activeInHierarchy)
                {
                    entity.rb.velocity = GetAimVector(entity.rb.transform) * bounceForce;
                }
                else
                {
                    // Unlike the player case, up and the enemy's forward are added at full weight
                    // and then normalized. The speed is therefore exactly bounceForce, at 45
                    // degrees between the two when they are perpendicular.
                    entity.rb.velocity = (transform.up + entity.rb.transform.forward).normalized * bounceForce;
                }
                if(entity is Enemy enemy_)
                {
                    enemy_.SetMiniStun(1);
                }
                AudioManager.PlayOneShot("Environment/BouncePadSpa", this.transform.position);

                anim.Play("SpongeBounce");
            }
        }
    }
    
    public void FaceTarget()
    {
        // Looks from sponge toward target, then adds 90 degrees of pitch so that the pad's up
        // axis, rather than its forward axis, points along that line. Both sponge and target must
        // be set.
        Quaternion rot = Quaternion.LookRotation((target.position - sponge.position).normalized, Vector3.up);
        transform.rotation = Quaternion.Euler(rot.eulerAngles.x + 90f, rot.eulerAngles.y, rot.eulerAngles.z);
    }


    /// <summary>
    /// Gets a Vector3 that represents a direction towards the aim target
    /// </summary>
    /// <param name="source">The transform that the shot came from</param>
    /// <returns>A unit vector representing the Direction towards the aim target from the source transform</returns>
    public Vector3 GetAimVector(Transform source)
    {
        // If source is exactly at the target, Normalize leaves a zero vector, so the launch has no
        // speed.
        Vector3 v =(target.position - source.position);
        v.Normalize();
        return v;
    }

    public void FinishAimedBounce()
    {
        playerBouncing = false;
        playerTraveledDist = 0f;
        Player.singlePlayer.bouncePadIgnoreGravity = false;
        Player.singlePlayer.blockControls = false;
    }

    public float DistanceTraveled()
    {
        return (playerStartBouncePosition - Player.singlePlayer.rb.position).magnitude;
    }

    /// <summary>
    /// Measured from the pad's own position, not from the player or the sponge.
    /// </summary>
    public float TargetDistance()
    {
        return (transform.position - target.position).magnitude;
    }
}
