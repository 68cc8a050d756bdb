/*
 * Base class for status effects held by an entity's status effect collection. Apply and Remove
 * wrap the virtual OnApplied and OnRemoved hooks, subscribing to events on the first Apply and
 * unsubscribing on Remove, and Remove also drops the particle registered under the effect's name.
 * UpdateTime counts decay down; Destroy only sets a flag, so ending the effect is left to whatever
 * reads destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StatusEffect {
    /// <summary>
    /// Read by VulnerableEffect to decide which hits to amplify.
    /// </summary>
    public List<Entity> affectedEntities = new List<Entity>();

    /// <summary>
    /// Guards so repeated Apply calls subscribe only once and Remove unsubscribes only after an
    /// Apply.
    /// </summary>
    bool applied;

    public bool destroyed;

    public bool decayOverTime;
    public float totalDecayTime;
    public float decayTime;

    protected ParticleSystem particleSystem;

    public virtual bool stackable {
        get {
            return false;
        }
    }

    protected string nameValue;

    /// <summary>
    /// The cached type name is the key under which InstantiateParticle registers the particle and
    /// Remove removes it.
    /// </summary>
    public override string ToString() {
        if (string.IsNullOrEmpty(nameValue)) {
            nameValue = GetType().ToString();
        }
        return nameValue;
    }

    /// <summary>
    /// -1 means no decay: decayOverTime is false and decayTime stays -1. Any other value, e.g. 5,
    /// counts down from 5 seconds.
    /// </summary>
    public StatusEffect(float totalDecayTime = -1f) {
        this.decayOverTime = (totalDecayTime != -1f);
        this.totalDecayTime = totalDecayTime;
        this.decayTime = totalDecayTime;
    }

    public void Apply(Entity target) {
        if (!applied) {
            applied = true;
            SubscribeToEvents();
        }
        OnApplied(target);
    }

    public virtual void Stack(Entity target) {
    }

    public virtual void Unstack(Entity target) {
    }

    public void Remove(Entity target) {
        if (applied) {
            applied = false;
            UnsubscribeFromEvents();
        }
        target.statusEffects.RemoveParticle(ToString());
        OnRemoved(target);
    }

    protected virtual void SubscribeToEvents() {

    }

    protected virtual void UnsubscribeFromEvents() {

    }

    public virtual void OnApplied(Entity target) {

    }

    public virtual void OnRemoved(Entity target) {

    }

    public virtual void UpdateEffect(Entity target) {

    }

    /// <summary>
    /// Spawns the prefab as a child of the target at its position and registers its particle under
    /// this effect's name.
    /// </summary>
    protected void InstantiateParticle(Entity target, GameObject particleSystemGO) {
        GameObject p = GameObject.Instantiate(particleSystemGO, target.transform.position, Quaternion.identity, target.transform);
        if (p) {
            particleSystem = p.GetComponent<ParticleSystem>();
            target.statusEffects.AddParticle(ToString(), particleSystem);
        }
    }

    public virtual void UpdateTime(Entity target) {
        if (decayOverTime) {
            decayTime -= Time.deltaTime;
            if (decayTime <= 0) {
                Destroy();
            }
        }
    }

    public virtual void ResetDecayTime() {
        decayTime = totalDecayTime;
    }

    public void Destroy() {
        destroyed = true;
    }

    /// <summary>
    /// Fraction of decay time left, e.g. 2 of 8 seconds gives 0.25; a non-decaying effect with -1
    /// over -1 reads 1.
    /// </summary>
    public float percentageRemaining {
        get {
            return (decayTime / totalDecayTime);
        }
    }
}
