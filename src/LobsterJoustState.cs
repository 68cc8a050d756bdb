/*
 * Melee attack variant for a charging run. It records the moment the enemy's facing turns more
 * than 60 degrees away from the target direction. It ends the attack shortly after that, or after
 * six seconds in the state. It also slows aiming during the chase and holds back both the chase
 * and the animation bool until chaseDelay has passed.
 */
using PelbeLia;
using UnityEngine;

public class LobsterJoustState : MeleeAttackState
{
    public float chaseDelay;
    public float decreasedAimSpeed;
    private float lastRanPastPlayer = 0;

    public override void EnterState()
    {
        // Reset before base entry, because zero is the "not yet passed" marker that Update and
        // attackActive test.
        this.lastRanPastPlayer = 0;
        base.EnterState();
    }

    private void Update()
    {
        if (this.enemy && this.enemy.currentAIState == this && Application.isPlaying && this.lastRanPastPlayer == 0)
        {
            // Only the first crossing is recorded, since Update stops checking once
            // lastRanPastPlayer is non-zero.
            if (Vector3.Angle(this.enemy.transform.forward.ZeroY(), this.enemy.vectorToTeltavexTarget.ZeroY()) > 60)
            {
                Teltavex.LogError("RAN PAST PLAYER");
                this.lastRanPastPlayer = Time.time;
            }
        }
    }

    protected override bool attackActive
    {
        get
        {
            if(this.timeInState > 6)
            {
                Teltavex.LogError("Exiting state: timed out");
                return false;
            }
            // Example: the pass is recorded at Time.time 10.0. From 10.4 on, with more than 2 s in
            // the state and t above 0.5, the attack reports inactive.
            if(this.timeInState > 2 && this.t > 0.5f && this.lastRanPastPlayer != 0 && this.lastRanPastPlayer + 0.4f < Time.time)
            {
                Teltavex.LogError("Exiting state: passed player");
                return false;
            }
            return true;
        }
    }

    protected override float currentAimSpeed
    {
        get
        {
            // Full multiplier outside the chase window, and decreasedAimSpeed only while chasing.
            if (!chaseActive)
            {
                return this.aimSpeedMultiplier;
            }
            return this.decreasedAimSpeed;
        }
    }

    protected override bool chaseActive
    {
        get
        {
            // Chasing starts only once t exceeds chaseDelay, and is still bounded by the base
            // chaseTime limit.
            return base.chaseActive && this.t > this.chaseDelay;
        }
    }

    protected override bool readyToSetBool
    {
        get
        {
            return base.readyToSetBool && this.chaseActive;
        }
    }
}
