/*
 * Shows the chosen tutorial popup, either at once from a button or after the delay only when
 * CrabFile reports it unseen by name.
 */
using UnityEngine;
using NaughtyAttributes;

public class PlayTutorial : MonoBehaviour
{
    public TutorialCollection.Tutorials tutorial;
    public float delay;

    [Button()]
    public void PlayTutorialPopup()
    {
        TutorialPopup.ActivatePopUp(tutorial);
    }

    public void PlayTutorialPopupIfUnseen()
    {
        if (!CrabFile.IsTutorialSeen(tutorial.ToString()))
        {
            TutorialPopup.ActivatePopUp(tutorial, delay);
        }
    }
}
