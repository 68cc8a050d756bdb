/*
 * After the base load reads the saved state, plays the animation whose index matches that state in
 * animationNames.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveStateAnimator : SaveStateObject
{
    Animator anim;
    public List<string> animationNames;

    protected void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public override void LoadFromFile()
    {
        base.LoadFromFile();

        SetAnimation();
    }
    protected virtual void SetAnimation()
    {
        // The state is clamped to a valid index: 5 with three names gives 2, and a negative state
        // gives 0. With no names the result is -1, which the guard on the next line never uses.
        int index = Mathf.Clamp(state, 0, animationNames.Count - 1);
        if(animationNames.Count > 0)
            anim.Play(animationNames[index]);
    }
}
