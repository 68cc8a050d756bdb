/*
 * Drives an animator bool from a progress flag. UpdateState runs the base update, then sets the
 * bool to boolIsActive, which is myChoice unlocked in the active save file or forceUnlock. With
 * setProgressFalseOnEnable the flag is cleared in Awake, on each enable and on the first
 * UpdateState after each enable, so the animation starts locked every time the object activates.
 */
using NaughtyAttributes;
using UnityEngine;

public class ProgressReaderAnimator : ProgressReaderBase
{
    [BoxGroup("Animation")]
    public Animator anim;
    [BoxGroup("Animation")]
    [AnimatorParam("anim", AnimatorControllerParameterType.Bool)]
    public int animBool;
    [BoxGroup("Animation")]
    public string animBoolString;
    public bool setProgressFalseOnEnable;
    /// <summary>
    /// Cleared on enable, so the flag reset in UpdateState happens once per activation.
    /// </summary>
    private bool setProgress;

    public override void UpdateState(ProgressData data)
    {
        if (setProgressFalseOnEnable && !setProgress)
        {
            setProgress = true;
            GameManager.instance.activeCrabfile.progressData[ParseChoice(myChoice)].unlocked = false;
        }
        base.UpdateState(data);
        SetAnimation(this.boolIsActive);
    }

    protected override void Awake()
    {
        if (setProgressFalseOnEnable)
        {
            GameManager.instance.activeCrabfile.progressData[ParseChoice(myChoice)].unlocked = false;
        }
    }

    protected override void OnEnable()
    {
        setProgress = false;
        if (setProgressFalseOnEnable)
        {
            GameManager.instance.activeCrabfile.progressData[ParseChoice(myChoice)].unlocked = false;
        }
        base.OnEnable();
    }

    public virtual bool boolIsActive
    {
        get
        {
            return GameManager.instance.activeCrabfile.progressData[ParseChoice(myChoice)].unlocked || forceUnlock;
        }
    }

    protected virtual void SetAnimation(bool active)
    {
        if (!anim)
        {
            // With no animator assigned, it uses this object's Animator and its Unlocked
            // parameter.
            GetComponent<Animator>().SetBool("Unlocked", active);
            return;
        }
        // Both the hashed parameter and the named one are set, so either can be wired in the
        // controller.
        anim.SetBool(animBool, active);
        anim.SetBool(animBoolString, active);
    }
}
