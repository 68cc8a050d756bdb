/*
 * A liquid status that builds gunk affliction on the target each frame at gunkPerSecond and slows
 * movement and jumping according to depth. It does not decay and lasts until removed. Stack sets
 * the target's shared sludge depth so that any Deep sludge among its effects wins over Shallow
 * ones, for example one Shallow and one Deep gives Deep.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
[Serializable]
public class Sludge : StatusEffect {
    /// <summary>
    /// Stays Deep when the parameterless constructor is used.
    /// </summary>
    public SLUDGEDEPTH depth = SLUDGEDEPTH.Deep;
    private Player p;
    private Character c;
    public bool readyToRemove;
    public float gunkPerSecond;
    public enum SLUDGEDEPTH {
        Shallow,
        Deep
    }
    public Sludge() : base() {
    }
    public Sludge(float gunkPerSecond, SLUDGEDEPTH depth) : base() {
        this.gunkPerSecond = gunkPerSecond;
        this.depth = depth;
        decayOverTime = false;
        decayTime = -1f;
    }
    public override void OnApplied(Entity target) {
        target.statusEffects.sludged = true;
    }
    public override void OnRemoved(Entity target) {
        target.statusEffects.sludged = false;
    }
    /// <summary>
    /// Scans the target's current effects; the first Deep sludge found sets Deep and returns,
    /// otherwise this effect's own depth is used.
    /// </summary>
    public override void Stack(Entity target) {
        for (int i = 0; i < target.statusEffects.currentEffects.Count; i++) {
            Sludge s = target.statusEffects.currentEffects[i] as Sludge;
            if (s != null && s.depth == Sludge.SLUDGEDEPTH.Deep) {
                target.statusEffects.sludgeDepth = SLUDGEDEPTH.Deep;
                return;
            }
        }
        target.statusEffects.sludgeDepth = depth;
    }

    public virtual float speedMultiplier {
        get {
            if (depth == SLUDGEDEPTH.Shallow) {
                return GlobalSettings.settings.statusEffects.lightSludgeSpeedMultiplier;
            } else {
                return GlobalSettings.settings.statusEffects.heavySludgeSpeedMultiplier;
            }
        }
    }

    public virtual float jumpMultiplier {
        get {
            if (depth == SLUDGEDEPTH.Shallow) {
                return GlobalSettings.settings.statusEffects.lightSludgeJumpMultiplier;
            } else {
                return GlobalSettings.settings.statusEffects.heavySludgeJumpMultiplier;
            }
        }
    }

    public override void UpdateEffect(Entity target) {
        // Scaled by deltaTime so the gunk rate is per second.
        target.TakeAffliction(HitEvent.AFFLICTIONTYPE.GUNK, gunkPerSecond * Time.deltaTime);
    }
}
