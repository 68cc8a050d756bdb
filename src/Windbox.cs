/*
 * Pushes entities with a physics force when they enter its trigger, and on every physics step
 * while they stay inside if persistent is set.
 */
using System.Collections.Generic;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;

public class Windbox : Hitbox
{
    public enum WINDDIRECTION
    {
        FromCenter,
        Directed
    }

    public bool persistent;
    
    protected override void OnTriggerEnter(Collider coll)
    {
        if (!hitboxEnabled)
        {
            return;
        }
        // Needs an owner; a stunned owner blows nothing unless activateWhenStunned is set.
        if (entity)
        {
            if (entity.stunned && !activateWhenStunned)
                return;
            Hurtbox hurtbox = coll.GetComponent<Hurtbox>();
            if (!hurtbox)
            {
                return;
            }
            List<Entity> entities;
            if (Entity.TryGetEntityFromCollider(coll, out entities))
            {
                foreach (var victimEntity in entities)
                {
                    if (victimEntity.stunned)
                    {
                        continue;
                    }

                    // These checks return rather than continue, so one blocked entity stops the
                    // push for the rest of the list.
                    if (!CanHit(victimEntity) || victimEntity is Player && Player.singlePlayer.climbing)
                        return;
                    if (hurtbox && !hurtbox.HitAllowed(entity))
                        return;
                    Vector3 windVector = GetKnockbackVector(victimEntity.transform.position);
                    if (persistent)
                    {
                        // Persistent boxes push on every OnTriggerStay step, so each push is a
                        // sixtieth; sixty steps add up to one full push.
                        windVector *= (1/60f);
                    }

                    if (victimEntity.rb)
                    {
                        victimEntity.rb.AddForce(windVector);
                    }
                }
            }
        }
    }

    private void OnTriggerStay(Collider coll)
    {
        if (persistent)
        {
            OnTriggerEnter(coll);
        }
    }

    public override bool CanHit(Entity otherEntity)
    {
        // Hits anything except its own owner entity.
        return otherEntity != entity;
    }
}
