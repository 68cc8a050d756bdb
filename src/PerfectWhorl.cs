/*
 * Wearing this shell marks a progress flag as unlocked, runs the boss achievement check, and
 * forces the cutscene. If a firth is assigned, it is told about the pickup.
 */
using PelbeLia;
using UnityEngine;

public class PerfectWhorl : Shell
{
    //put the nautilus cutscene content component on the perfect whorl prefab
    public Firth firth;

    public GameObject wholeObject;
    public GameObject crackedObject;

    public override void OnWear(Transform wearSpot, bool wearAsHammer = false)
    {
        base.OnWear(wearSpot, wearAsHammer);

        //unlock firth achievement
        CrabFile.current.progressData[ProgressData.TrashIslandProgress.FirthDefeated].unlocked = true;

        // Any exception from the achievement check is logged, so the cutscene below still plays.
        try
        {
            AchievementThrower.CheckBossAchievements();
        }
        catch (System.Exception e)
        {
            Teltavex.LogError("SET BOSS Failed: " + e);
        }

        //play firth cutscene
        if (CutsceneSingleton.instance)
        {
            CutsceneSingleton.instance.ForcePlay();
            if(firth)
                firth.KrilPicksUpWhorl();
        }
    }

    public void Crack()
    {
        // Toggles the whole model and sets the cracked model to the opposite state: whole active
        // becomes whole hidden and cracked shown.
        wholeObject.SetActive(!wholeObject.activeSelf);
        crackedObject.SetActive(!wholeObject.activeSelf);
    }
}
