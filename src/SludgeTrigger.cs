/*
 * Applies one shared Sludge effect to entities inside a liquid volume. Non-player entities lose it
 * as soon as they exit, but for the player removal is deferred by RemoveFromPlayerCo until the
 * player is no longer jumping from sludge or one second has passed, and re-entering meanwhile
 * cancels the pending removal. Destroying the trigger marks the effect destroyed.
 */
#pragma warning disable
using System.Collections;
using UnityEngine;
public class SludgeTrigger : MonoBehaviour, ILiquidCollider {
    Sludge effect;
    public Sludge.SLUDGEDEPTH depth;
    public float gunkPerSecond;
    bool willRemoveFromPlayer;
    Coroutine activeCoroutine;
    IEnumerator RemoveFromPlayerCo() {
        float timeout = 0;
        while (willRemoveFromPlayer || this == null) {
            yield return null;
            timeout += Time.deltaTime;
            // Checked once per frame after yielding, so removal waits at least one frame.
            if (timeout >= 1 || !Player.singlePlayer.jumpingFromSludge) {
                Player.singlePlayer.statusEffects.RemoveStatusEffect(effect);
                if (this) {
                    willRemoveFromPlayer = false;
                }
            }
        }
        if (this) {
            activeCoroutine = null;
        }
    }
    public void OnEntityEnter(Entity e) {
        if (e) {
            if (effect == null) {
                // Created once and reused, so every entity in this trigger shares one Sludge
                // instance.
                effect = new Sludge(gunkPerSecond, depth);
            }
            if (e == Player.singlePlayer) {
                willRemoveFromPlayer = false;
            }
            e.statusEffects.AddStatusEffect(effect);
        }
    }

    public void OnEntityExit(Entity e) {
        if (e) {
            if (this && e == Player.singlePlayer) {
                willRemoveFromPlayer = true;
                // Only one removal coroutine runs at a time; a repeated exit just sets the flag
                // again.
                if (activeCoroutine == null) {
                    activeCoroutine = StartCoroutine(RemoveFromPlayerCo());
                }
            } else {
                e.statusEffects.RemoveStatusEffect(effect);
            }
        }
    }

    void OnDestroy() {
        if (effect != null) {
            effect.Destroy();
        }
    }
}
