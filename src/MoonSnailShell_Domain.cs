/*
 * Gives a variant shell that counts as active once the base check passes or the TalkedToMoonsnail
 * progress flag is unlocked, and can only be interacted with while active. Interacting grants a
 * fallback collectable if missing and enters the shell directly. Activation uses a shorter fixed
 * sequence, and after entry a Shelleport tutorial appears once per collectable.
 */
using PelbeLia;
using FMODUnity;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class MoonSnailShell_Domain : MoonSnailShell {
    [FormerlySerializedAs("fallbackData")]
    public MSSCollectable fallbackCollectable = default;

    public override bool interactable { get { return active; } }

    protected override bool active {
        get {
            try {
                if (base.active) { return true; }

                if (CrabFile.current.progressData[ProgressData.ShallowsProgress.TalkedToMoonsnail].unlocked) { return true; }

                return false;
            }
            catch { return false; }
        }
    }
    /// <summary>
    /// Inventory errors are swallowed so entry always proceeds.
    /// </summary>
    public override void Interact() {
        try {
            if (!CrabFile.current.inventoryData.HasItem(fallbackCollectable)) {
                CrabFile.current.inventoryData.AdjustAmount(fallbackCollectable, 1);
            }
        }
        catch {
        }
        EnterShell();
    }
    private void SpawnFromScript() {
        Activate();
        TeleportPanel.QueueChatter("Shallows_MoonSnail_Adios");
    }

    /// <summary>
    /// Without skipAnimation it plays the activation animation and sound. Either way it waits a
    /// fixed 5 s, with no camera or message.
    /// </summary>
    protected override IEnumerator ActivateRoutine(bool skipAnimation = false) {
        if (!skipAnimation) {
            anim.Play("Activate");
            view.PlaySound("MoonSnail_Enter");
        }
        UpdateActive();
        yield return new WaitForSeconds(3f);
        yield return new WaitForSeconds(2f);
    }

    public override void OnShellEnterEnd() { StartCoroutine(ShelleportPopUp()); }
    /// <summary>
    /// After 2 s, a float value of 0 on the collectable means the tutorial has not shown yet; it
    /// then shows and is marked with 1.
    /// </summary>
    public IEnumerator ShelleportPopUp() {
        yield return new WaitForSeconds(2f);
        if (CrabFile.current.inventoryData[mssCollectable].floatValue == 0) {
            // display shelleport tutorial
            StartCoroutine(TutorialPopup.ActivatePopUpRoutine(TutorialCollection.Tutorials.Shelleport, 0, false, false, false));
            CrabFile.current.inventoryData[mssCollectable].floatValue = 1;
        }
        yield return null;
    }
}
