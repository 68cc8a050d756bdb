/*
 * Check the camera against a player built by PlayerRig. One test moves the player and checks that
 * the camera's follow point tracks it in x and z. The other starts a cutscene on a spot, checks
 * that the camera, its follow target and the player's blocked controls switch, and checks that
 * stopping it switches them back.
 */
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
    [Fact]
    public void CameraFollowsThePlayerAcrossTheFloor()
    {
        var player = PlayerRig.Build();
        EngineLoop.Frames(5, 0.02f);

        // Both the rigidbody and the transform are moved, so the following frames begin from the
        // new spot.
        player.rb.position = player.transform.position = new Vector3(12, 1, -7);
        EngineLoop.Frames(10, 0.02f);

        var follow = CameraController.Transforms.FollowControlledHeading.position;
        // The follow point must match to two decimal places after the ten frames.
        Assert.Equal(12, follow.x, 2);
        Assert.Equal(-7, follow.z, 2);
        // Any exception collected by PlayerRig fails the test, and the exceptions are joined into
        // the failure message.
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }

    [Fact]
    public void CutsceneTakesTheCameraAndControlsUntilItStops()
    {
        var player = PlayerRig.Build();
        EngineLoop.Frames(5, 0.02f);
        var spot = new GameObject("CutsceneSpot").transform;
        spot.position = new Vector3(5, 4, 5);
        // The gameplay camera is kept so the test can show that the cutscene changes it and that
        // stopping the cutscene moves away from the cutscene camera.
        var gameplayCamera = CameraController.instance.activeCamera;

        CameraController.instance.StartCutscene(spot);
        EngineLoop.Frames(50, 0.02f);

        Assert.True(CameraController.instance.inCutscene);
        Assert.NotEqual(gameplayCamera, CameraController.instance.activeCamera);
        Assert.Equal(spot, CameraController.instance.activeCamera.Follow);
        Assert.True(player.blockControls);
        var cutsceneCamera = CameraController.instance.activeCamera;

        CameraController.instance.StopCutscene();
        EngineLoop.Frames(50, 0.02f);

        Assert.False(CameraController.instance.inCutscene);
        Assert.NotEqual(cutsceneCamera, CameraController.instance.activeCamera);
        Assert.False(player.blockControls);
        Assert.True(PlayerRig.exceptions.Count == 0, string.Join("\n", PlayerRig.exceptions));
    }
}
