using UnityEngine;

public class EnemyState : AIState
{
    /// <summary>
    /// Points the enemy straight at its teltavex target by copying the vector to it.
    /// </summary>
    protected void LookAtTeltavexTarget()
	{
		enemy.lookVector = enemy.vectorToTeltavexTarget;
	}
}
