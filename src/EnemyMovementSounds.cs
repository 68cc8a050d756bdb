/*
 * Specializes the inherited moving-object sounds for enemies: movement counts only while speed is
 * above minStartSpeed, the enemy is pathfinding, and it is neither lunging nor stunned.
 */
using UnityEngine;

[RequireComponent(typeof(Enemy))]
public class EnemyMovementSounds : MovingObjectSounds
{
    Enemy _e;
    /// <summary>
    /// Looked up on first use and cached afterwards.
    /// </summary>
    Enemy enemy
    {
        get
        {
            if(_e == null)
                _e = GetComponent<Enemy>();
            return _e;
        }
    }

    protected bool enemyIsMoving { get { return speed > minStartSpeed && enemy.pathfinding &&
                                                                          !enemy.lunging &&
                                                                          !enemy.stunned; } }

    /// <summary>
    /// Replaces the speed test alone with enemyIsMoving for both the start and the stop decisions.
    /// </summary>
    protected override void UpdateMoving()
    {
        speed = Vector3.Distance(previousPosition, transform.position) / Time.deltaTime;

        if (state == STATE.Stopped)
        {
            if (enemyIsMoving)
                StartMoving();
        }
        else if (state == STATE.Moving)
        {
            if (!enemyIsMoving)
                StopMoving();
        }
    }
}
