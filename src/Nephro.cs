/*
 * A lobster that checks progress after dying and can play a one-time grab banter line and the
 * Peril grab tutorial.
 */
using UnityEngine;

public class Nephro : Lobster
{
    bool playedGrabBanter = false;
    /// <summary>
    /// Static, so once any Nephro shows the tutorial popup no other instance shows it again. The
    /// banter flag is per instance.
    /// </summary>
    static bool playedGrabTutorial = false;
    public override void Die(HitEvent killEvent) {
        base.Die(killEvent);
        GameManager.events.CheckProgress();
    }

    public void TryGrabBanter() {
        if (!playedGrabBanter) {
            playedGrabBanter = true;
            DialogueManager.instance.StartFightBanter("Nephro_BanterGrab", false);
        }
    }

    public void PlayGrabTutorial() {
        if (!playedGrabTutorial) {
            // The flag is set only when the popup is actually shown, so if the tutorial was
            // already seen, the check runs again on each call.
            if (!CrabFile.IsTutorialSeen(TutorialCollection.Tutorials.Peril.ToString(), false)) {
                TutorialPopup.ActivatePopUp(TutorialCollection.Tutorials.Peril, 0f, false, false, false);
                playedGrabTutorial = true;
            }
        }
    }
}
