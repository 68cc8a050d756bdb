/*
 * A Crab whose animation event 0 breaks its bottle once, swapping hitboxes and models, and which
 * can show the crush tutorial a single time.
 */
using UnityEngine;

public class BottleBruiser : Crab
{

    public GameObject intactBottle;
    public GameObject brokenBottle;
    public GameObject[] oldHitboxes;
    public GameObject[] newHitboxes;

    public bool isBroken;

    public bool isTutorialBoss;

    /// <summary>
    /// Static, so once any tutorial boss has shown the popup, no instance shows it again.
    /// </summary>
    static bool playedGrabTutorial;

    public override void AnimationTrigger(int index)
    {
        if(index == 0)
        {
            BreakBottle();
        }
    }

    public void PlayCrushTutorial()
    {
        if (!playedGrabTutorial && isTutorialBoss)
        {
            TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.CrushPeril, 0f, false, false, false);
            playedGrabTutorial = true;
        }
        
    }

    private void BreakBottle()
    {
        if (!isBroken)
        {
            view.PlaySound("ShellSounds/Break_Glass");

            // newHitboxes is indexed by oldHitboxes' length, so it needs at least as many entries.
            for (int i = 0; i < oldHitboxes.Length; i++)
            {
                oldHitboxes[i].SetActive(false);
                newHitboxes[i].SetActive(true);
            }

            intactBottle.SetActive(false);
            brokenBottle.SetActive(true);

            isBroken = true;
        }
    }
}
