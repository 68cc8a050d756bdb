/*
 * Checks that walking into a trigger zone that sets a shallows progress flag records the flag as
 * unlocked in the current save. It also checks that a reader watching the same flag then hides its
 * before objects and shows its after objects. Both the reader and the zone are configured while
 * inactive and only then enabled. The player is then pushed on the vertical axis toward the zone
 * placed at z 4.
 */
using UnityEngine;
using Xunit;
using Shallows = ProgressData.ShallowsProgress;

public class ProgressFlagTests : GameTest
{
    static Rewired.Player Pad => Rewired.ReInput.players.GetPlayer(0);

    [Fact]
    public void WalkingIntoASetterZoneOpensTheGateThatItsReaderWatches()
    {
        PlayerRig.Build();
        var closed = new GameObject("GateClosed");
        var open = new GameObject("GateOpen");
        var readerObject = new GameObject("GateReader");
        // The reader stays inactive until its choice and its before/after lists are set, so its
        // components first run with the configuration in place.
        readerObject.SetActive(false);
        var reader = readerObject.AddComponent<ProgressReaderEnabler>();
        Program.Fill(readerObject);
        Inspector.Set(reader, "choice", new ProgressReaderBase.ChoiceEnum { shallowsChoice = Shallows.FrontGateOpened });
        reader.before = new[] { closed };
        reader.after = new[] { open };
        readerObject.SetActive(true);

        var zone = new GameObject("GateZone");
        zone.SetActive(false);
        var area = zone.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(6, 4, 2);
        var setter = zone.AddComponent<SetSaveBoolZone>();
        Program.Fill(zone);
        setter.choice.shallowsChoice = Shallows.FrontGateOpened;
        setter.setUnlocked = true;
        zone.transform.position = new Vector3(0, 1, 4);
        zone.SetActive(true);
        EngineLoop.Frames(10, 0.02f);
        // Before any movement the flag is still locked, so the reader shows only the closed gate.
        Assert.True(closed.activeSelf);
        Assert.False(open.activeSelf);

        Pad.Press("Vertical");
        EngineLoop.Frames(60, 0.02f);

        Assert.True(CrabFile.current.progressData[Shallows.FrontGateOpened].unlocked);
        Assert.False(closed.activeSelf);
        Assert.True(open.activeSelf);
        Assert.Empty(PlayerRig.exceptions);
    }
}
