/*
 * Applies Shallows progress at start and on every progress-check event. Once the pipe jump is
 * unlocked it sets the music hard-cut parameter to 1, and the pearl pickup flag decides whether
 * section 2 uses its alternate form; an error in the music step is logged, and the section flag is
 * still set.
 */
using UnityEngine;

public class ShallowsManager : MonoBehaviour
{
    void Start()
    {
        CheckProgress(CrabFile.current.progressData);
    }

    void OnEnable()
    {
        GameManager.events.OnProgressCheck += CheckProgress;
    }

    void OnDisable()
    {
        GameManager.events.OnProgressCheck -= CheckProgress;
    }

    void CheckProgress(ProgressData progressData)
    {
        try
        {
            var mus = progressData[ProgressData.ShallowsProgress.JumpedOnPipe].unlocked;
            if (mus) AudioManager.SetParameter("musicHardCut", 1);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
        LevelDirector.instance.worldData.shallows.sections[2].isAlt =
            CrabFile.current.progressData[ProgressData.ShallowsProgress.PearlPickedUp].unlocked;
    }
}
