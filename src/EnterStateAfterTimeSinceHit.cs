/*
 * Starts a countdown on the first hit to the watched entity while it is alive and not raised. Once
 * the countdown has elapsed, Update breaks the character's AI and enters this helper's state.
 * Entering the state resets the countdown.
 */
using PelbeLia;
using UnityEngine;

public class EnterStateAfterTimeSinceHit : AIStateHelper
{
    public float countdownTime = 10f;

    public PrayaDubia prayaDubia;
    public float timeWhenHit;
    public bool countingDown;
    protected override void OnEnable()
    {
        base.OnEnable();

        GameManager.events.OnEntityHit += CheckPrayaDubiaHit;
    }

    protected void OnDisable()
    {
        GameManager.events.OnEntityHit -= CheckPrayaDubiaHit;
    }

    private void CheckPrayaDubiaHit(HitEvent e)
    {
        // The !countingDown check keeps later hits from restarting the timer, so the countdown
        // always runs from the first hit.
        if (e.target == prayaDubia && prayaDubia != null && !prayaDubia.dead && !prayaDubia.raised && !countingDown)
        {
            countingDown = true;
            timeWhenHit = Time.time;
        }
    }

    protected override void OnStateEntered()
    {
        countingDown = false;
        // Infinity keeps the elapsed-time test false until a new hit sets a real time.
        timeWhenHit = float.PositiveInfinity;

        base.OnStateEntered();
    }

    private void Update()
    {
        if (prayaDubia.dead || prayaDubia.raised)
        {
            countingDown = false;
        }
        else if (countingDown && Time.time > timeWhenHit + countdownTime)
        {
            character.BreakAI();
            state.EnterState();

            Teltavex.LogError("RAISING PRAYA DUBIA");
        }
    }
}
