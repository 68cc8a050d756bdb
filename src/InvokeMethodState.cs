/*
 * On entry, asks the character to invoke the named method after delay seconds.
 */
using UnityEngine;

public class InvokeMethodState : AIState
{
    public string method;
    public float delay;

    public override void EnterState()
    {
        base.EnterState();
        this.character.Invoke(this.method, this.delay);
    }
}
