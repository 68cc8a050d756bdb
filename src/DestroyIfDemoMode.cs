/*
 * Removes or hides one of two object lists each time this component is enabled, picking the list
 * from the demo-mode flag in DebugSettings. In demo mode the destroyIfDemoMode entries go, and
 * otherwise the destroyIfNotDemoMode entries go. When heyWhatIfInsteadOfDestroyWeJustDisable is
 * set, the chosen list is deactivated and the other list is reactivated, so the outcome follows
 * whatever the flag reads at the latest enable.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;

public class DestroyIfDemoMode : MonoBehaviour
{
    public List<GameObject> destroyIfDemoMode;
    public List<GameObject> destroyIfNotDemoMode;
    /// <summary>
    /// When true, entries are deactivated instead of destroyed, and the opposite list is switched
    /// back on.
    /// </summary>
    public bool heyWhatIfInsteadOfDestroyWeJustDisable;

    void OnEnable()
    {
        if (DebugSettings.settings.debugBuildSettings.demoModeActive)
        {
            for (int i = destroyIfDemoMode.Count - 1; i >= 0; i--)
            {
                GameObject target = destroyIfDemoMode[i];

                // Unassigned or already destroyed entries compare equal to null in Unity and are
                // skipped.
                if (target != null)
                {
                    if (heyWhatIfInsteadOfDestroyWeJustDisable)
                        target.SetActive(false);
                    else
                        Destroy(target);
                }
            }
            // Reactivation only happens in disable mode, because destroyed objects cannot be
            // brought back.
            if (heyWhatIfInsteadOfDestroyWeJustDisable)
            {
                for (int i = destroyIfNotDemoMode.Count - 1; i >= 0; i--)
                {
                    GameObject target = destroyIfNotDemoMode[i];

                    if (target != null)
                    {
                        target.SetActive(true);
                    }
                }
            }
        }
        else
        {
            for (int i = destroyIfNotDemoMode.Count - 1; i >= 0; i--)
            {
                GameObject target = destroyIfNotDemoMode[i];

                if (target != null)
                {
                    if (heyWhatIfInsteadOfDestroyWeJustDisable)
                        target.SetActive(false);
                    else
                        Destroy(target);
                }
            }
            if (heyWhatIfInsteadOfDestroyWeJustDisable)
            {
                for (int i = destroyIfDemoMode.Count - 1; i >= 0; i--)
                {
                    GameObject target = destroyIfDemoMode[i];

                    if (target != null)
                    {
                        target.SetActive(true);
                    }
                }
            }
        }
    }
}
