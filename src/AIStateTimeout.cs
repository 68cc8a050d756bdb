/*
 * Forces its state to exit into timeoutState once the state has been current longer than
 * timeoutTime.
 */
using UnityEngine;

public class AIStateTimeout : AIStateHelper
{
    public float timeoutTime;
    public AIState timeoutState;

    void Update()
    {
        if (state.timeInState > timeoutTime)
        {
            state.OverrideNextState(timeoutState);
            state.ExitState();
        }
    }
}
