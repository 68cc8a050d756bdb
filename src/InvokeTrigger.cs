/*
 * When any collider enters, calls methodToInvoke on script by name with no delay if a name is set,
 * fires eventToInvoke, then disables this object's colliders so it fires once.
 */
using UnityEngine;

public class InvokeTrigger : MonoBehaviour
{
    public MonoBehaviour script;
    public UnityEngine.Events.UnityEvent eventToInvoke;
    public string methodToInvoke;

    private void OnTriggerEnter(Collider coll)
    {
        if (!string.IsNullOrEmpty(methodToInvoke))
        {
            script.Invoke(methodToInvoke, 0);
        }
        if(eventToInvoke != null)
        {
            eventToInvoke.Invoke();
        }
        SetTriggersEnabled(false);
    }

    private void SetTriggersEnabled(bool enabled)
    {
        foreach (Collider c in GetComponents<Collider>())
        {
            c.enabled = enabled;
        }
    }
}
