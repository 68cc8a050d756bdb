/*
 * Base validity check that always passes; it caches the sibling AIState when enabled.
 */
using UnityEngine;

public class AIStateValidityCheck : MonoBehaviour
{
    protected AIState state;

    public virtual bool MeetsRequirement()
    {
        return true;
    }

    void OnEnable()
    {
        state = GetComponent<AIState>();
    }
}
