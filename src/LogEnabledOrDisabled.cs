/*
 * Writes an error-log line naming this object when it is enabled or disabled, each case gated by
 * its own flag.
 */
using PelbeLia;
using UnityEngine;

public class LogEnabledOrDisabled : MonoBehaviour
{
    public bool logOnEnable;
    public bool logOnDisable;

    void OnEnable()
    {
        if (logOnEnable)
        {
            Teltavex.LogError(("ENABLED: " + gameObject.name));
        }
    }
    void OnDisable()
    {
        if (logOnDisable)
        {
            Teltavex.LogError(("DISABLED: " + gameObject.name));
        }
    }
}
