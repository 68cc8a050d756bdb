/*
 * Carries entities that stand on this object along with its movement and rotation from one update
 * to the next. Each update, run from FixedUpdate or LateUpdate as runInFixedUpdate selects, first
 * expires pending removals and then applies the position and rotation change since the previous
 * call to every tracked entity. Entities join through trigger events when useOnTriggerEnter is
 * set, or through the static TrySendPlatformEntryMessage and TrySendPlatformExitMessage. Those
 * find the platform through a static map from each child collider's GameObject, filled in OnEnable
 * and emptied in OnDisable. Removal is delayed by 0.1 seconds, and adding the entity again cancels
 * a pending removal.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PelbeLia;

public class MovingPlatform : MonoBehaviour
{
    public bool runInFixedUpdate = false;
    protected Rigidbody rb;
    Vector3 oldPos;
    Vector3 oldEuler;
    Vector3 deltaPosition;
    float deltaRotationX;
    float deltaRotationY;
    float deltaRotationZ;
    Transform testTransform;
    Entity[] parentEntities;
    public Entity[] ignoredEntities;
    [SerializeField] List<Entity> movingEntities = new List<Entity>();
    /// <summary>
    /// Maps each entity waiting to leave to the seconds it has left before it is dropped from
    /// movingEntities.
    /// </summary>
    Dictionary<Entity, float> entitiesToRemove = new Dictionary<Entity, float>();
    public bool useOnTriggerEnter = false;

    Vector3 parentObjectOffset;

    Collider[] colliders;

    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody>();
        // Entities on this object or its parents are kept here so the platform never carries
        // itself.
        parentEntities = GetComponentsInParent<Entity>();
    }
    private void OnDestroy()
    {
        if (testTransform)
        {
            DestroyImmediate(testTransform.gameObject);
        }
    }

    void UpdateRemoveEntities()
    {
        //UPDATE ENTITY REMOVAL
        if (entitiesToRemove.Keys.Count > 0)
        {
            // This local copy of the keys is not the public ignoredEntities field; copying lets
            // the loop write timer values back into the dictionary while it iterates.
            List<Entity> ignoredEntities = new List<Entity>(entitiesToRemove.Keys);

            List<Entity> removeEntities = new List<Entity>();

            foreach (Entity i in ignoredEntities)
            {
                // The timer counts down with the frame time of whichever loop is running, so 0.1
                // means 0.1 seconds in either mode.
                if (runInFixedUpdate)
                    entitiesToRemove[i] -= Time.fixedDeltaTime;
                else
                    entitiesToRemove[i] -= Time.deltaTime;

                if (entitiesToRemove[i] <= 0)
                {
                    if (movingEntities.Contains(i))
                    {
                        movingEntities.Remove(i);
                    }
                    removeEntities.Add(i);
                }
            }
            //UPDATE ENTITY REMOVAL
            for (int i = 0; i < removeEntities.Count; i++)
            {
                entitiesToRemove.Remove(removeEntities[i]);
            }
        }
    }

    /// <summary>
    /// Measures how far the platform moved and turned since the last call and adds the same change
    /// to every tracked entity. oldPos and oldEuler start at zero, so the first call measures from
    /// the origin.
    /// </summary>
    public void UpdateEntityPosition()
    {
        deltaPosition = transform.position - oldPos;
        deltaRotationX = transform.eulerAngles.x - oldEuler.x;
        deltaRotationY = transform.eulerAngles.y - oldEuler.y;
        deltaRotationZ = transform.eulerAngles.z - oldEuler.z;

        // Euler angles wrap at 360, so each delta is brought into -180..180. For example, an old y
        // of 350 and a new y of 10 give -340, which becomes 20.
        if (deltaRotationX > 180)
        {
            deltaRotationX -= 360;
        }
        else if (deltaRotationX < -180)
        {
            deltaRotationX += 360;
        }
        if (deltaRotationY > 180)
        {
            deltaRotationY -= 360;
        }
        else if (deltaRotationY < -180)
        {
            deltaRotationY += 360;
        }
        if (deltaRotationZ > 180)
        {
            deltaRotationZ -= 360;
        }
        else if (deltaRotationZ < -180)
        {
            deltaRotationZ += 360;
        }


        // The new pose is stored before the early return, so the next call always measures from
        // this frame.
        oldPos = transform.position;
        oldEuler = transform.eulerAngles;

        if (deltaPosition.magnitude == 0 && deltaRotationX == 0 && deltaRotationY == 0 && deltaRotationZ == 0)
        {
            return;
        }

        for (int i = 0; i < movingEntities.Count; i++)
        {
            Character character = movingEntities[i] as Character;
            Player player = movingEntities[i] as Player;

            if (player)
            {
                // A climbing or grappling player is queued for delayed removal and is not moved
                // this frame.
                if (player.climbing || player.grappling)
                {
                    RemoveStandingEntity(player);
                    continue;
                }
            }

            if (character && character.gettingSpearYanked)
                continue;

            //POSITION
            
            //JUST DELTA
            if (movingEntities[i] && movingEntities[i].rb)
                movingEntities[i].transform.position = movingEntities[i].rb.position + deltaPosition;

            // The look vector turns with the platform's yaw so the player keeps facing the same
            // way relative to the platform.
            if(character)
                character.lookVector = Quaternion.Euler(0, deltaRotationY, 0) * character.lookVector;

            //ROTATION
            if (movingEntities[i])
            {
                // The entity orbits the platform's pivot: yaw about world up, pitch about the
                // platform's right axis and roll about its forward axis.
                movingEntities[i].transform.RotateAround(transform.position, Vector3.up, deltaRotationY);
                movingEntities[i].transform.RotateAround(transform.position, transform.right, deltaRotationX);
                movingEntities[i].transform.RotateAround(transform.position, transform.forward, deltaRotationZ);
            }

            //MOVING PLAYER MODEL SEPARATELY TO OVERCOME ROTATIONS
            if (player)
            {
                // The player's body is set back to upright while the view keeps the facing it had
                // after the rotation, so only the look direction follows the platform.
                Vector3 dir = player.view.transform.forward;
                player.transform.rotation = Quaternion.identity;
                player.view.transform.forward = dir;
            }
        }
    }

    protected virtual void FixedUpdate()
    {
        if (!runInFixedUpdate)
            return;
        // Removals run before movement so entities whose timer just ran out are not moved again.
        UpdateRemoveEntities();
        UpdateEntityPosition();
    }

    private void LateUpdate()
    {
        if (runInFixedUpdate)
            return;
        UpdateRemoveEntities();
        UpdateEntityPosition();
    }

    /// <summary>
    /// The entity is refused if it is null, part of this platform's hierarchy, or listed in
    /// ignoredEntities, which must be assigned for the Linq Contains call.
    /// </summary>
    void AddStandingEntity(Entity e)
    {
        if (e && !parentEntities.Contains(e) && !ignoredEntities.Contains(e))
        {
            if (!movingEntities.Contains(e))
            {
                Teltavex.LogError($"Adding {e.gameObject.name} {Time.fixedTime}");
                movingEntities.Add(e);
            }

            // Landing again within the 0.1 s window cancels the pending removal, so short losses
            // of contact do not drop the entity.
            if (entitiesToRemove.ContainsKey(e))
            {
                entitiesToRemove.Remove(e);
            }

        }
    }
    
    /// <summary>
    /// Only entities already tracked are queued, and a repeated exit starts the 0.1 s timer again.
    /// </summary>
    void RemoveStandingEntity(Entity e)
    {
        if (e && movingEntities.Contains(e))
        {
            if (!entitiesToRemove.ContainsKey(e))
            {
                entitiesToRemove.Add(e, 0.1f);
            }
            else
            {
                entitiesToRemove[e] = 0.1f;
            }
        }
    }
    /// <summary>
    /// Shared by all platforms and keyed by collider GameObjects; the first platform to register a
    /// GameObject keeps it.
    /// </summary>
    static Dictionary<GameObject, MovingPlatform> ALLPLATFORMOBJECTS = new Dictionary<GameObject, MovingPlatform>();

    private void OnTriggerEnter(Collider coll)
    {
        if (!useOnTriggerEnter)
            return;

        if (Entity.TryGetEntityFromCollider(coll, out List<Entity> entities))
        {
            foreach (Entity e in entities)
            {
                // Only entities with a non-kinematic rigidbody are added through triggers.
                if (e.rb && !e.rb.isKinematic)
                    AddStandingEntity(e);
            }
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        if (!useOnTriggerEnter)
            return;

        if (Entity.TryGetEntityFromCollider(coll, out List<Entity> entities))
        {
            foreach (Entity e in entities)
            {
                // A player whose rigidbody is kinematic is not removed on trigger exit.
                if (!(e.isPlayer && e.rb.isKinematic))
                    RemoveStandingEntity(e);
            }
        }
    }

    private void OnEnable()
    {
        // The collider list is cached so OnDisable removes the same set of keys that was added
        // here.
        colliders = GetComponentsInChildren<Collider>();

        for (int i = 0; i < colliders.Length; i++)
        {
            if(!ALLPLATFORMOBJECTS.ContainsKey(colliders[i].gameObject))
                ALLPLATFORMOBJECTS.Add(colliders[i].gameObject, this); 
        }
    }
    private void OnDisable()
    {
        if (colliders != null)
        {
            for (int i = 0; i < colliders.Length; i++)
            {
                // Colliders that have already been destroyed are skipped.
                if (colliders[i] && ALLPLATFORMOBJECTS.ContainsKey(colliders[i].gameObject))
                {
                    ALLPLATFORMOBJECTS.Remove(colliders[i].gameObject);
                }
            }
        }
    }

    public static bool ObjectIsPlatform(GameObject g)
    {
        return ALLPLATFORMOBJECTS.ContainsKey(g);
    }
    public static MovingPlatform TryGetPlatformFromObject(GameObject g)
    {
        if(ALLPLATFORMOBJECTS.TryGetValue(g, out MovingPlatform plat))
        {
            return plat;
        }
        return null;
    }

    /// <summary>
    /// Returns true whenever the object belongs to a platform, even if AddStandingEntity then
    /// refuses the entity.
    /// </summary>
    public static bool TrySendPlatformEntryMessage(GameObject platformObject, Entity landedEntity)
    {
        MovingPlatform p = TryGetPlatformFromObject(platformObject);
        if(p)
        {
            p.AddStandingEntity(landedEntity);
            return true;
        }
        return false;
    }
    public static bool TrySendPlatformExitMessage(GameObject platformObject, Entity removedEntity)
    {
        MovingPlatform p = TryGetPlatformFromObject(platformObject);
        if (p)
        {
            p.RemoveStandingEntity(removedEntity);
            return true;
        }
        return false;
    }
}
