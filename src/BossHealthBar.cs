/*
 * Health bar for one entity that starts full at the entity's starting health, shows the boss name
 * when the entity is an Enemy with a boss script, and plays its End animation once the entity
 * dies.
 */
using UnityEngine.UI;
using UnityEngine;

public class BossHealthBar : EnemyHealthBar
{
    public RectTransform flashFillRect;
    public LocalizedText bossNameText;
    override public RectTransform rtf => flashFillRect;

    public override void Initialize(Entity e)
    {
        entity = e;
        maxAmount = (int)e.startingHealth;
        SetAmount((int)e.startingHealth, true);
        Enemy a = entity as Enemy;
        if (a != null)
        {
            enemy = a;
        }

        if (enemy && enemy.bossScript)
        {
            bossNameText.SetIndex(enemy.bossScript.bossName);
        }
    }

    bool dead;
    protected override void LateUpdate()
    {
        base.LateUpdate();

        // The local dead flag makes End play only once.
        if (entity && entity.dead && !dead)
        {
            dead = true;
            GetComponent<Animator>().Play("End");
        }
    }

    protected override bool SetRectPosition()
    {
        return true;
    }
}
