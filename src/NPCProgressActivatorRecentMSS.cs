/*
 * Works like NPCProgressActivator but also shows the object when its linked moon snail shell is
 * the last one activated; that check runs only after the HideIf, ShowIf and showByDefault rules
 * fail to show it.
 */
using UnityEngine;

public class NPCProgressActivatorRecentMSS : NPCProgressActivator
{
    public MoonSnailShell moonSnailShell;

    protected override void OnEnable()
    {
        // Detaches from the parent but keeps the world position, so the object no longer follows
        // the parent.
        this.transform.SetParent(null, true);
        // NPCProgressActivator.OnEnable is empty, so only the detaching takes effect.
        base.OnEnable();
    }

    public override void UpdateState(ProgressData data)
    {
        for (int i = 0; i < HideIf.Length; i++)
        {
            ChoiceEnum hide = HideIf[i];
            if (hide == null)
            {
                continue;
            }
            if (data[ParseChoice(hide)].unlocked)
            {
                Hide();
                return;
            }
        }
        for (int i = 0; i < ShowIf.Length; i++)
        {
            ChoiceEnum show = ShowIf[i];
            if (show == null)
            {
                continue;
            }
            if (data[ParseChoice(show)].unlocked)
            {
                Show();
                return;
            }
        }
        if (showByDefault)
        {
            Show();
            return;
        }
        // A missing shell reference falls through to Hide.
        if(moonSnailShell && moonSnailShell.IsLastActivatedMSS())
        {
            Show();
            return;
        }
        Hide();
    }
}
