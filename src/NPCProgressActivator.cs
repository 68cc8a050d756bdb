/*
 * Shows or hides its own GameObject from save progress. Any unlocked HideIf entry hides it;
 * otherwise the first unlocked ShowIf entry shows it, then showByDefault decides, and the fallback
 * is hidden. Null entries are skipped. Listening starts in Awake and ends in OnDestroy, with the
 * enable hooks emptied, so the handler stays registered while the object is inactive and can show
 * it again.
 */
using NaughtyAttributes;
using UnityEngine;

public class NPCProgressActivator : ProgressReaderBase
{
    public bool showByDefault;
    [InfoBox("If ANY values in the HideIf list are true, the NPC will be hidden regardless of the status of the ShowIf bools.", EInfoBoxType.Warning)]
    public ChoiceEnum[] ShowIf;
    public ChoiceEnum[] HideIf;
    /// <summary>
    /// When set, the state is computed once in Awake and progress events are never heard.
    /// </summary>
    public bool onlyCheckOnReload;

    public override bool showDefaultEvents
    {
        get
        {
            return false;
        }
    }
    protected override bool overrideChoiceValues
    {
        get
        {
            return true;
        }
    }
    protected virtual void OnUnlocked()
    {

    }
    protected virtual void OnNotUnlocked()
    {

    }
    /// <summary>
    /// These empty overrides replace the base enable and disable behaviour, so Show and Hide
    /// toggling the object have no side effects through them.
    /// </summary>
    protected override void OnEnable()
    {
    }
    protected override void OnDisable()
    {
    }
    protected void Awake()
    {
        if (!onlyCheckOnReload)
        {
            GameManager.events.OnProgressCheck += CheckProgressData;
        }
        CheckProgressData(CrabFile.current.progressData);
    }
    protected virtual void OnDestroy()
    {
        if (!onlyCheckOnReload)
        {
            GameManager.events.OnProgressCheck -= CheckProgressData;
        }
    }
    [ContextMenu("Test")]
    void Test()
    {
        UpdateState(CrabFile.current.progressData);
    }
    public override void UpdateState(ProgressData data)
    {
        // HideIf always wins; for example, with HideIf [A] and ShowIf [B] both unlocked, A hides
        // the object.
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
        Hide();
    }
    protected void Show()
    {
        gameObject.SetActive(true);
    }
    protected void Hide()
    {
        gameObject.SetActive(false);
    }
}
