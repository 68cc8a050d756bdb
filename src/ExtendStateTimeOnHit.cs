/*
 * When the state's own enemy is hit while that state is current, moves endAttackTime to extendTime
 * from now, and never earlier than it already is.
 */
using UnityEngine;
using UnityEngine.AI;

public class ExtendStateTimeOnHit : MonoBehaviour
{
    public MeleeAttackState state;
    public float extendTime = 2f;

    public void TryExtendStateTime(HitEvent e)
    {
        if (e.target != state.enemy || state.enemy.currentAIState != state)
        {
            return;
        }

        if(Time.time + extendTime > state.endAttackTime)
        {
            state.endAttackTime = Time.time + extendTime;
        }
    }
}
