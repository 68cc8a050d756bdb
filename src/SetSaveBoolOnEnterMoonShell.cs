/*
 * Calls SetProgress when OnEnteredMoonShell reports the MoonSnailShell on this object; it listens
 * only while enabled.
 */
using UnityEngine;

public class SetSaveBoolOnEnterMoonShell : ProgressSetterBase
{
    MoonSnailShell shell;
    void OnEnable()
    {
        shell = GetComponent<MoonSnailShell>();
        GameManager.events.OnEnteredMoonShell += TestEnterShell;
    }

    void OnDisable()
    {
        GameManager.events.OnEnteredMoonShell -= TestEnterShell;
    }

    void TestEnterShell(MoonSnailShell s)
    {
        if (s == shell)
        {
            SetProgress();
        }
    }


}
