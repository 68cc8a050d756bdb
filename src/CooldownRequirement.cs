/*
 * Makes its state invalid until cooldown seconds have passed since the state was last current; the
 * timer is held full while the state runs.
 */
using UnityEngine;

public class CooldownRequirement : AIStateValidityCheck
{
    public float cooldown;
    private float currentCooldown;

    private void Update()
    {
        if (state.enemy.currentAIState == state)
        {
            currentCooldown = cooldown;
            return;
        }

        currentCooldown = Mathf.Max(currentCooldown - Time.deltaTime, 0f);
    }

    public override bool MeetsRequirement()
    {
        var c = currentCooldown <= 0;
        return c;
    }
}
