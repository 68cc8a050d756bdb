/*
 * This entity acts for a source entity and is usually taken from the ParticleManager pool through
 * Create. Create marks it pooled, sets its source and scales it by size. While trackSource is on,
 * it follows the source's position and eases its facing toward the player's chest pivot or the
 * character's lookVector. Team and sourceEntity come from the source, falling back to Player and
 * to itself. With dieOverTime it sets the Finished animator bool after standDuration. Die disables
 * pooled instances and destroys the rest.
 */
using NaughtyAttributes;
using UnityEngine;

public class StandEntity : Entity
{

    public Entity source;
    private bool activated;
    public bool pooled;
    Vector3 defaultSize;
    Collider col;
    public float size;

    protected override void Awake()
    {
        // Records the starting scale as the base that Create multiplies; e.g. default (2, 2, 2)
        // and size 1.5 give (3, 3, 3).
        if (defaultSize == Vector3.zero)
        {
            defaultSize = transform.localScale;
        }
    }

    public override Entity sourceEntity
    {
        get
        {
            return source ? source : this;
        }
    }

    public override Entity.TEAM team
    {
        get
        {
            if (source)
            {
                return source.team;
            }
            return TEAM.Player;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!col)
        {
            col = GetComponentInChildren<Collider>();
        }
        // Tracking is switched back on at each enable, so a reused pooled stand follows its source
        // again.
        StartTracking();
        if(dieOverTime)
        {
            // Invoked by name after standDuration seconds; FinishAnimation only sets the animator
            // flag, and removal still goes through Die.
            Invoke("FinishAnimation", standDuration);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void UpdateEntity()
    {
        if (source && trackSource)
        {
            if (source is Player)
            {
                // Facing eases toward the target at rate deltaTime * 5 each frame, while position
                // snaps straight to the source.
                transform.forward = Vector3.Slerp(transform.forward, Player.singlePlayer.chestPivotVFXTransform.forward, Time.deltaTime * 5);
            }
            else
            {
                // Non-Player sources must be Character, as they are cast directly.
                transform.forward = Vector3.Slerp(transform.forward, ((Character)source).lookVector, Time.deltaTime * 5);
            }
            transform.position = source.transform.position;
        }
    }

    bool finished;
    public bool dieOverTime;
    [ShowIf("dieOverTime")] public float standDuration = 10f;
    public bool trackSource = true;

    void StartTracking()
    {
        trackSource = true;
    }

    void StopTracking()
    {
        trackSource = false;
    }

    public void Finish()
    {
        Die(null);
    }

    public void FinishAnimation()
    {
        view.anim.SetBool("Finished", true);
        finished = true;
    }

    public override void Die(HitEvent killEvent)
    {
        // killEvent is ignored; pooled stands return to the pool by deactivating instead of being
        // destroyed.
        if (pooled)
        {
            gameObject.SetActive(false);
            return;
        }
        Destroy(gameObject);
    }

    public static StandEntity Create(GameObject prefab, Entity source, Vector3 position, float size = 1)
    {
        // Spawns from the pool at position and sets pooled, source and size before returning;
        // scale uses defaultSize recorded in Awake.
        StandEntity o = ParticleManager.instance.SpawnFromPool(prefab, position).GetComponent<StandEntity>();
        o.pooled = true;
        o.source = source;
        o.size = size;
        o.transform.localScale = o.defaultSize * size;
        return o;
    }

    public static StandEntity CreateDisabled(GameObject prefab)
    {
        // Takes a pooled instance at the origin and deactivates it at once, setting neither source
        // nor size.
        StandEntity o = ParticleManager.instance.SpawnFromPool(prefab, Vector3.zero).GetComponent<StandEntity>();
        o.pooled = true;
        o.gameObject.SetActive(false);
        return o;
    }
}
