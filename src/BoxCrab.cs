/*
 * A Crab that bonks when its rush hits a wall hard or lands a hit: rush particles stop, hit and
 * ducky effects play, and the Bonk animation, sound and a camera shake follow.
 */
using UnityEngine;

public class BoxCrab : Crab
{
    public AIState rushState;
    public Collider boxHatCollider;
    public Transform bonkSpot;
    public GameObject rushHitbox;
    public ParticleSystem rushFX;
    public ParticleSystem duckies;
    protected override void Start()
    {
        base.Start();
        // Keeps the box hat from colliding with the crab's own first physical collider.
        Physics.IgnoreCollision(boxHatCollider, physicalColliders[0]);
    }

    protected override void OnCollisionEnter(Collision coll)
    {
        base.OnCollisionEnter(coll);
        // Entity collisions never bonk here; a hit on an entity bonks through OnSuccessfulHit
        // instead.
        if (coll.collider.GetComponent<Entity>())
        { return; }
        if (currentAIState == rushState && rushHitbox.activeSelf && coll.contactCount > 0)
        {
            // Needs the contact normal within about 78° of the relative velocity (dot above 0.2)
            // and a speed above 4, e.g. a head-on 5 m/s impact bonks while a glancing scrape does
            // not.
            if (Vector3.Dot(coll.contacts[0].normal, coll.relativeVelocity.normalized) > 0.2f)
            {
                if (coll.relativeVelocity.magnitude > 4f)
                {
                    Bonk();
                }
            }
        }
    }

    public override void OnSuccessfulHit(HitEvent e)
    {
        base.OnSuccessfulHit(e);
        if (currentAIState == rushState) 
        {
            Bonk();
        }
    }

    void Bonk()
    {
        rushFX.Stop();
        ParticleManager.instance.SpawnHitEnemy(bonkSpot.position, transform.forward, 1f);
        duckies.Play();
        view.anim.SetTrigger("Bonk");
        view.PlaySound("BowmanBash_Impact");
        CameraController.instance.ProximityShake(5f, GetCenter(), 1f);
    }

    public override void BreakAI()
    {
        base.BreakAI();
        rushFX.Stop();
    }

    public override bool bouncePlayer => false;
}
