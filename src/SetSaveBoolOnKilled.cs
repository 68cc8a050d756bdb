/*
 * Calls SetProgress when an OnEntityKilled hit event targets the Enemy on this object; it listens
 * only while enabled.
 */
using UnityEngine;

public class SetSaveBoolOnKilled : ProgressSetterBase
{
    Enemy enemy;
    void OnEnable()
    {
        enemy = GetComponent<Enemy>();
        GameManager.events.OnEntityKilled += TestEnemyKilled;
    }

    void OnDisable()
    {
        GameManager.events.OnEntityKilled -= TestEnemyKilled;
    }

    void TestEnemyKilled(HitEvent e)
    {
        // Checking enemy first means that, without an Enemy component, even a null target never
        // matches.
        if (enemy && e.target == enemy)
        {
            SetProgress();
        }
    }


}
