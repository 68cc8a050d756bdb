/*
 * Timed pill bomb. At Start, randomColor picks both the material and the explosion prefab, so it
 * must be a valid index into mats and pillExplosion. A coroutine ticks with shrinking gaps and
 * then breaks the pill. With initialWaitTime 3, the waits are 3, 1.5, 0.75, 0.375, 0.1875 and
 * 0.1875, giving five ticks and a break at 6 seconds, twice initialWaitTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PillProjectileEntity : ProjectileEntity
{
    public Explosion[] pillExplosion;
    public float initialWaitTime = 3f;
    [HideInInspector]
    public int randomColor;
    public Material[] mats;
    public MeshRenderer mr;
    bool stopped = false;

    protected override void Start()
    {
        base.Start();
        mr.sharedMaterial = mats[randomColor];
        StartCoroutine(ExplodeRoutine());
    }

    protected override void FixedUpdate()
    {
        // The first time speed drops under 3, drag is set to 0.2. The stopped flag keeps this from
        // being reapplied.
        if (rb.velocity.magnitude < 3f && !stopped)
        {
            rb.drag = 0.2f;
            stopped = true;
        }
        base.FixedUpdate();
    }

    IEnumerator ExplodeRoutine()
    {
        yield return new WaitForSeconds(initialWaitTime);

        Tick();

        yield return new WaitForSeconds(initialWaitTime / 2);

        Tick();

        yield return new WaitForSeconds(initialWaitTime / 4);

        Tick();

        yield return new WaitForSeconds(initialWaitTime / 8);

        Tick();

        yield return new WaitForSeconds(initialWaitTime / 16);

        Tick();

        yield return new WaitForSeconds(initialWaitTime / 16);

        BreakOnHit();
    }

    void Tick()
    {
        view.PlaySound("Seahorse/Seahorse_Tick");
        view.Flash();
    }

    protected override void Explode()
    {
        Explosion e = Explosion.Create(pillExplosion[randomColor].gameObject, source, transform.position);
        // Gives the explosion a random orientation and spin. The angular velocity cap of 1 keeps
        // that spin slow.
        e.transform.eulerAngles = Random.onUnitSphere * 360;
        e.rb.maxAngularVelocity = 1f;
        e.rb.AddForceAtPosition(Random.insideUnitSphere * 10f, Random.insideUnitSphere * 0.5f);
    }

    /// <summary>
    /// Empty, so contact runs no handler here and the timer ends the pill.
    /// </summary>
    protected override void OnCollisionEnter(Collision coll) { }
}
