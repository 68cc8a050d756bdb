/*
 * Crab whose blocking flag is raised and lowered by RaiseShield and LowerShield, forced off on
 * each view update while attacking or stunned, and mirrored to the animator's Blocking bool.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class UmbrellaRangoon : Crab
{
    bool _blocking;
    public bool blocking
    {
        get => _blocking;
        set
        {
            _blocking = value;
        }
    }

    protected override void UpdateView()
    {
        base.UpdateView();
        UpdateBlocking();
    }

    void RaiseShield()
    {
        blocking = true;
    }

    void LowerShield()
    {
        view.PlaySound("RangoonBlock_Close");
        blocking = false;
    }

    void UpdateBlocking()
    {
        if (attacking || stunned)
        {
            blocking = false;
        }

        view.anim.SetBool("Blocking", blocking);
    }
}
