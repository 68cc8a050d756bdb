/*
 * Subclass of TriggerOnDie whose Trigger override invokes the inspector-assigned UnityEvent when
 * it is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class InvokeOnDie : TriggerOnDie
{
    public UnityEvent eventOnDie;

    protected override void Trigger()
    {
        if (eventOnDie != null)
        {
            eventOnDie.Invoke();
        }
    }


}
