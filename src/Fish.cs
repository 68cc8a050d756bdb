/*
 * A Crab variant that blends a running animation from its forward speed and can play a bark. A
 * coroutine arms the bark after a random delay. The state-transition handler fires it when this
 * fish next leaves an AI state for anything but a melee attack.
 */
using System.Collections;
using NaughtyAttributes;
using UnityEngine;

public class Fish : Crab
{
    private const string runningParam = "Running";    
    float running;

    public float runParameter = 10;
    public bool bark;
     [ShowIf("bark")]
    public Vector2 barkTimeRange;
    bool barkReady;
    protected override void Awake() {
        base.Awake();
    }

    protected override void OnEnable() {
        base.OnEnable();

        if (bark) {
            GameManager.events.OnStateTransition += TryBark;
            StartCoroutine(BarkRoutine());
        }
    }

    protected override void OnDisable() {
        base.OnDisable();
        GameManager.events.OnStateTransition -= TryBark;
    }

    private void TryBark(AIState previous, AIState next) {
        if (previous.character != this) {
            return;
        }

        if (next is MeleeAttackState) {
            return;
        }
        
        // Firing clears the flag, which lets BarkRoutine start a new random wait.
        if (barkReady) {
            view.anim.Play("Bark");
            barkReady = false;
        }
    }

    /// <summary>
    /// Once the bark is ready it stays ready until the fish barks. The timer only
    /// counts while teltavex and free to act.
    /// </summary>
    private IEnumerator BarkRoutine() {
        while (true) {
            if (barkReady) {
                yield return null;
                continue;
            }
            yield return null;
            if (teltavex && !attacking && !dead && !stunned) {
                yield return new WaitForSeconds(Random.Range(barkTimeRange.x, barkTimeRange.y));
                barkReady = true;
            }
            
        }
    }

    protected override void UpdateEntity() {
        base.UpdateEntity();

        var forwardSpeed = transform.InverseTransformVector(rb.velocity).z;
        // Forward speeds up to 1 map to 0, and the target reaches 1 at 1 + runParameter. With
        // runParameter 10, a speed of 6 gives (6-1)/10 = 0.5. Lerping by deltaTime*5 eases toward
        // that value over several frames instead of snapping.
        running = Mathf.Lerp(running, Mathf.Clamp01((forwardSpeed-1) / runParameter), Time.deltaTime*5);
        
        view.anim.SetFloat(runningParam, running);
    }
}
