/*
 * Damaging blast entity. On the first Update after being enabled it plays its sound, shakes the
 * camera, spawns particles and turns its collider on. The collider stays on for timeToDestroy
 * seconds. The object then lingers timeToDisable more seconds before it is deactivated if pooled
 * or destroyed if not. Create and CreateDisabled take instances from the particle pool, and Create
 * sets the source entity and scale.
 */
using UnityEngine;

public class Explosion : Entity
{
    private Entity source;
    private Hitbox _hitbox;
    /// <summary>
    /// Found once, searching inactive children too, then cached.
    /// </summary>
    public Hitbox hitbox => _hitbox ? _hitbox : _hitbox = GetComponentInChildren<Hitbox>(true);
    public override bool isRangedAttackEntity => true;

    float currentTimeToDestroy;
    public GameObject particleToSpawn;
    public string sound;
    public float timeToDestroy = 0.2f, timeToDisable = 3f;
    public float shake = 6f;
    private bool activated = false;
    public bool pooled;
    private Vector3 defaultSize = Vector3.zero;
    Collider col;
    public float size = 1f;
    protected override void Awake()
    {
        base.Awake();
        // The prefab scale is captured once, so pooled reuse does not compound. With size 2 on a
        // (1,1,1) prefab the result is (2,2,2) every time, never (4,4,4).
        if (defaultSize == Vector3.zero)
        {
            defaultSize = transform.localScale;
        }
    }

    public override Entity sourceEntity => source ? source : this;
    /// <summary>
    /// With no source the explosion is its own source and is Neutral; otherwise it takes its
    /// source's team.
    /// </summary>
    public override TEAM team => (sourceEntity == this) ? TEAM.Neutral : sourceEntity.team;

    protected override void OnEnable()
    {
        base.OnEnable();

        // The effects are deferred to the next Update through this flag. That way, fields set
        // right after enabling, as Create does, are in place before Activate runs.
        activated = true;
        if(!col)
            col = GetComponentInChildren<Collider>();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        activated = false;
    }
    private void Activate()
    {
        AudioManager.PlayOneShot(sound, transform.position);
        CameraController.instance.ProximityShake(shake, transform.position);
        currentTimeToDestroy = timeToDestroy;
        col.enabled = true;

        if (particleToSpawn)
            ParticleManager.instance.SpawnFromPool(particleToSpawn, transform.position);
    }

    private void Update()
    {
        if (activated)
        {
            activated = false;
            Activate();
        }

        // Worked example with defaults 0.2 and 3: the collider turns off once the counter reaches
        // 0 at 0.2 s. The object is removed once the counter drops below -3, about 3.2 s after
        // activation.
        currentTimeToDestroy -= Time.deltaTime;

        if (currentTimeToDestroy <= 0f)
            col.enabled = false;

        if (currentTimeToDestroy < -timeToDisable)
        {
            if (pooled)
                gameObject.SetActive(false);
            else
                Destroy(gameObject);
        }
    }

    public static Explosion Create(GameObject prefab, Entity source, Vector3 position, float size = 1)
    {
        Explosion e = ParticleManager.instance.SpawnFromPool(prefab, position).GetComponent<Explosion>();
        e.pooled = true;
        e.source = source;

        e.size = size;
        e.transform.localScale = e.defaultSize * size;
        // Hits dealt by this hitbox use the explosion itself as the hit-pause receiver.
        e.hitbox.overrideHitPauseReceiver = e;
        return e;
    }

    public static Explosion CreateDisabled(GameObject prefab)
    {
        Explosion e = ParticleManager.instance.SpawnFromPool(prefab, Vector3.zero).GetComponent<Explosion>();
        e.pooled = true;
        e.gameObject.SetActive(false);
        return e;
    }
}
