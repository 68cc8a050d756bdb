/*
 * Runs two save-progress checks on a booted level. A popup shown for the Dodge tutorial marks it
 * seen for the popup, while a call with the second argument true still reports it unseen. A save
 * file whose current level is NoLevel ends up in the Shallows once it is made the active file.
 */
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void ShownTutorialIsSeenForItsPopupButNotItsSidePrompt()
    {
        InLevel.Boot();
        GUIManager.instance.tutorialPopup = InLevel.TutorialPopupPrefab();
        var dodge = ScriptableObject.CreateInstance<TutorialData>();
        dodge.tutorialType = TutorialCollection.Tutorials.Dodge;
        dodge.title = "Dodge";
        dodge.copy = "Press dodge to roll away.";

        TutorialPopup.ActivatePopUp(dodge);
        EngineLoop.Frames(3, 0.02f);

        Assert.IsType<TutorialPopup>(GUIManager.instance.windowOnTop);
        Assert.True(CrabFile.IsTutorialSeen("Dodge"));
        Assert.False(CrabFile.IsTutorialSeen("Dodge", true));
    }

    [Fact]
    public void FileThatNamesNoLevelStartsInTheShallows()
    {
        InLevel.Boot();
        var file = CrabFile.Replicate(Resources.Load<CrabFile>("Data/Starter Data/New Game(NO Touch!)"));
        file.locationData.currentLevel = Level.NoLevel;

        GameManager.instance.SetActiveCrabfile(file);

        Assert.Equal(Level.TheShallows, CrabFile.current.locationData.currentLevel);
    }
}
