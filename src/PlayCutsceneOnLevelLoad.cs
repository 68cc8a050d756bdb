/*
 * After each scene load completes, plays the cutscene if the progress entry picked by myChoice is
 * still locked, then unlocks that entry so it plays only once per save.
 */
using PelbeLia;
using UnityEngine;

public class PlayCutsceneOnLevelLoad : ProgressReaderBase
{
    public bool NICK_MODE_DEBUG;
    public CutsceneContent cutscene;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribed here and removed in OnDisable, so a disabled component ignores loads.
        GameManager.events.OnSceneLoadingComplete += CheckLevelLoaded;
        // The debug flag also runs the check at once, without waiting for a load event.
        if(NICK_MODE_DEBUG){CheckLevelLoaded();}
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameManager.events.OnSceneLoadingComplete -= CheckLevelLoaded;
    }

    private void CheckLevelLoaded()
    {
        Teltavex.LogError("CHECKING");
        if (!CrabFile.current.progressData[ParseChoice(myChoice)].unlocked)
        {
            cutscene.ForcePlay();
            CrabFile.current.progressData[ParseChoice(myChoice)].unlocked = true;
        }
    }



}
