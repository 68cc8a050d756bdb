/*
 * Fires the anim trigger when it is not empty, waits a random time drawn from waitTimeRange, then
 * exits the state.
 */
using System.Collections;
using UnityEngine;

public class WaitState : AIState
{
    public Vector2 waitTimeRange;
    public string anim; 

    protected override IEnumerator UpdateStateRoutine()
    {
        if (!anim.Equals(""))
        {
            character.view.anim.SetTrigger(anim);
        }
        float waitTime = Random.Range(waitTimeRange.x, waitTimeRange.y);
        yield return new WaitForSeconds(waitTime);
        ExitState();
    }
}
