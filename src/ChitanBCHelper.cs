/*
 * Raise switches the faucet animation on, plays its sound, unlocks the progress entry chosen by
 * setChoice in the active save file and requests a progress check.
 */
using UnityEngine;

public class ChitanBCHelper : MonoBehaviour
{
    public Animator faucetAnimator;
    public ProgressReaderBase.ChoiceEnum setChoice;

    public void Raise()
    {
        faucetAnimator.SetBool("On", true);
        AudioManager.PlayOneShot("Environment/FaucetTurn");
        GameManager.instance.activeCrabfile.progressData[ProgressReaderBase.ParseChoice(setChoice)].unlocked = true;
        GameManager.events.CheckProgress();
    }
}
