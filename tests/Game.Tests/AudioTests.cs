/*
 * Checks that audio settings, area music, ambience, one-shot effects and moving-object loops reach
 * FMOD's state, reading that state straight from the mixer rather than through the game. The
 * constructor clears the stored user settings and boots the level before each test. The Vca and
 * Playing helpers read mixer volumes and playback states, and each test asserts on them after
 * driving AudioManager, the options menu or a scene object.
 */
using System.Collections.Generic;
using System.Reflection;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AudioTests : GameTest
{
    public AudioTests()
    {
        // Nulls the private static _current before booting, so a settings object left by an
        // earlier test is not seen here; the first test then expects the boot defaults, God at 1
        // and Music at 0.8.
        typeof(UserSettings).GetField("_current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        InLevel.Boot();
    }

    // The volume FMOD's mixer has for a VCA.
    static float Vca(string path)
    {
        // StudioState is looked up by name in the assembly that holds VCA; vcaVolumes is a private
        // static map from VCA path to volume, so a path that was never set throws
        // KeyNotFoundException.
        var state = typeof(VCA).Assembly.GetType("FMOD.Studio.StudioState");
        var volumes = (Dictionary<string, float>)state.GetField("vcaVolumes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return volumes[path];
    }

    static bool Playing(EventInstance instance)
    {
        // The result code of getPlaybackState is ignored; only PLAYING counts, so a stopping or
        // stopped instance reads as false.
        instance.getPlaybackState(out PLAYBACK_STATE state);
        return state == PLAYBACK_STATE.PLAYING;
    }

    [Fact]
    public void VolumeOptionsReachTheirVCAs()
    {
        Assert.Equal(1f, Vca("vca:/God"));
        Assert.Equal(0.8f, Vca("vca:/Music"));
        var menu = OptionsUI.Menu();
        var sfx = OptionsUI.Slider(menu, "sfxVolume", 10);
        var stereo = OptionsUI.Toggle(menu, "stereoEnabled", false);
        menu.Open();

        // Moving the sfx slider to 5 is expected to give 0.5 on both the SFX and UI VCAs while
        // Music stays at 0.8.
        sfx.GetComponent<Slider>().value = 5;
        // Stereo off is expected to start the mono snapshot instance.
        stereo.GetComponent<Toggle>().isOn = false;

        Assert.Equal(0.5f, Vca("vca:/SFX"));
        Assert.Equal(0.5f, Vca("vca:/UI"));
        Assert.Equal(0.8f, Vca("vca:/Music"));
        Assert.True(Playing(AudioManager.SNAPSHOT_MONO));
    }

    static AreaZone Zone(string music)
    {
        var zone = new GameObject("AreaZone").AddComponent<AreaZone>();
        zone.zoneName = music;
        zone.areaMusic = music;
        return zone;
    }

    [Fact]
    public void EnteringAnAreaSwapsItsMusicAndTheGameCanStopIt()
    {
        Zone("Music/Music_Shallows").EnterZone();
        var shallows = AudioManager.musicInstance;
        Assert.True(Playing(shallows));

        Zone("Music/Music_Grove").EnterZone();
        var grove = AudioManager.musicInstance;
        Assert.False(Playing(shallows));
        Assert.True(Playing(grove));
        // The swap is also expected to record the new music path in the current save file under
        // currentAreaZoneMusic.
        Assert.Equal("Music/Music_Grove", CrabFile.current.GetString("currentAreaZoneMusic"));

        AudioManager.StopAreaMusic();
        Assert.False(Playing(grove));
    }

    [Fact]
    public void AmbienceAskedForAgainKeepsPlayingTheSameSound()
    {
        AudioManager.StartAmbience("Ambience/Amb_Coastal");
        var coastal = AudioManager.ambienceInstance;

        AudioManager.StartAmbience("Ambience/Amb_Coastal");

        // Asking again for the path already playing must keep the same instance rather than create
        // a new one.
        Assert.Equal(coastal, AudioManager.ambienceInstance);
        Assert.True(Playing(coastal));
    }

    [Fact]
    public void HaltedEffectsRefuseOneShotsButAForcedOneStillPlays()
    {
        AudioManager.HaltEffects(true);
        var refused = AudioManager.PlayOneShotSource("Player/Land/PlayerLand", Vector3.one);
        // The third argument forces the one-shot; while halted, the unforced call is expected to
        // return an invalid instance.
        var forced = AudioManager.PlayOneShotSource("Player/Land/PlayerLand", Vector3.one, true);
        AudioManager.HaltEffects(false);

        Assert.False(refused.isValid());
        Assert.True(Playing(forced));
    }

    [Fact]
    public void MovingObjectSwapsItsIdleLoopForItsMoveLoopWhileMovingAndStopsBothWhenDisabled()
    {
        var go = new GameObject("Platform");
        // The object stays inactive while the loop paths are set, so its enable-time code sees
        // both fields filled; activating it is expected to start the idle loop on this transform.
        go.SetActive(false);
        var sounds = go.AddComponent<MovingObjectSounds>();
        sounds.idleLoop = "Environment/Platform_Idle";
        sounds.moveLoop = "Environment/Platform_Move";
        go.SetActive(true);
        Assert.True(AudioManager.LoopRunning("Environment/Platform_Idle", go.transform));

        // 12 frames of 0.02 s at rest, then three frames each moving 0.1 forward, about 5 units
        // per second, which is expected to swap idle for move.
        EngineLoop.Frames(12, 0.02f);
        for (int i = 0; i < 3; i++)
        {
            go.transform.position += Vector3.forward * 0.1f;
            EngineLoop.Frames(1, 0.02f);
        }
        Assert.True(AudioManager.LoopRunning("Environment/Platform_Move", go.transform));
        Assert.False(AudioManager.LoopRunning("Environment/Platform_Idle", null));

        go.SetActive(false);
        Assert.False(AudioManager.LoopRunning("Environment/Platform_Move", null));
        Assert.False(AudioManager.LoopRunning("Environment/Platform_Idle", null));
    }
}
