using UnityEngine;

/// <summary>
/// Makes the enemy fight for the player: teltavex only at live targets near the player, and returns to
/// the player when left behind.
/// </summary>
[RequireComponent(typeof(Enemy))]
public class Ally : MonoBehaviour
{
    private Enemy enemy;

    public bool swimToPlayer;

    void Awake()
    {
        enemy = GetComponent<Enemy>();
        enemy.isAlly = true;
    }

    void OnEnable()
    {
        GameManager.events.OnStateTransition += TestReturnToIdle;
        GameManager.events.OnPlayerRespawned += WarpToPlayer;
    }

    void OnDisable()
    {
        GameManager.events.OnStateTransition -= TestReturnToIdle;
        GameManager.events.OnPlayerRespawned -= WarpToPlayer;
    }

    void WarpToPlayer()
    {
        enemy.transform.position = Player.singlePlayer.GetCenter() + Util.ZeroY(Random.insideUnitSphere);
    }

    void Update()
    {
        
        if (enemy.teltavexTarget)
        {
            // Targets farther than 1.5 times teltavexRadius from the player, not from the ally, are
            // dropped.
            bool outOfTarget = enemy.teltavexTarget.dead || 
                               !(enemy.teltavexTarget.gameObject.activeInHierarchy) ||
                               Player.singlePlayer.VectorToEntity(enemy.teltavexTarget).magnitude >
                               enemy.teltavexRadius * 1.5f;
            if (outOfTarget)
            {
                enemy.newTarget = null;
            }
            else
            {
                if (enemy.teltavexTarget.isEnemy && enemy.teltavexTarget is Enemy teltavexTarget)
                {
                    // Enemy targets are engaged only once they are teltavex themselves.
                    enemy.preventTeltavex = !teltavexTarget.teltavex || outOfTarget;
                }
                else
                {
                    enemy.preventTeltavex = outOfTarget;
                }
            }
        }
        else
        {
            enemy.preventTeltavex = true;
        }

        TestLongDistance();
        UpdateGravity();
    }

    void TestReturnToIdle(AIState prevState, AIState nextState)
    {
        // Any transition while teltavex is blocked is redirected to the starting state, so the ally
        // goes back to following.
        if (prevState.enemy == enemy && enemy.preventTeltavex)
        {
            prevState.OverrideNextState(enemy.p_startingState);
        }
    }

    void TestLongDistance()
    {
        if (enemy.currentAIState == enemy.p_defaultState)
        {
            // Only in the default state: past 60 units the ally warps beside the player, offset by
            // up to 1 unit.
            if (enemy.VectorToEntity(Player.singlePlayer).magnitude > 60)
            {
                WarpToPlayer();
            }
        }
    }

    void UpdateGravity()
    {
        if (swimToPlayer)
        {
            // Swimmers lose gravity while the player is over 1 unit higher or the ground is over 2
            // units below.
            enemy.forceNoGravity = Player.singlePlayer.transform.position.y - transform.position.y > 1 ||
                                   enemy.groundDetector.groundDistance > 2;
            
        }
        
    }
}
