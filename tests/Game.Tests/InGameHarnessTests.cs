/*
 * Tests of the in-game focus-target harness. Each test builds a crab target and a
 * FocusTargetTestCase wired to a shared camera, player and camera settings, then lets an
 * EvaluateAllTests runner evaluate it. Error logs are collected through
 * Application.logMessageReceived, so the runner's failure summary can be checked. The handler is
 * removed on dispose before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using PelbeLia.Tests;
using UnityEngine;
using Xunit;

/// <summary>
/// Listing IDisposable again makes the explicit Dispose below the one called through the interface.
/// That Dispose still calls base.Dispose so the per-test folder is deleted.
/// </summary>
public class InGameHarnessTests : GameTest, IDisposable
{
    readonly List<string> errors = new List<string>();
    readonly Camera camera;
    readonly Transform player;
    readonly CameraSettings settings;

    public InGameHarnessTests()
    {
        Application.logMessageReceived += OnLog;
        camera = new GameObject("TestCamera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 2, -6);
        player = new GameObject("Player").transform;
        settings = ScriptableObject.CreateInstance<CameraSettings>();
        settings.maxFocusDistanceInitial = 30;
        // ~0 sets every layer bit. The initial distance of 30 lies well beyond a target 5 units in
        // front of the camera.
        settings.focusTargetLayers = ~0;
    }

    void OnLog(string message, string stack, LogType type)
    {
        if (type == LogType.Error) errors.Add(message);
    }

    void IDisposable.Dispose()
    {
        Application.logMessageReceived -= OnLog;
        base.Dispose();
    }

    FocusTargetStub Target(Vector3 position)
    {
        var go = new GameObject("Crab");
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        return go.AddComponent<FocusTargetStub>();
    }

    /// <summary>
    /// The case is built inactive while its serialized fields are set by name, so its start-up sees
    /// them. blockingMask selects the layers that a wall must be on to hide the target.
    /// </summary>
    FocusTargetTestCase Case(string name, FocusTargetStub expected, int blockingMask)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var test = go.AddComponent<FocusTargetTestCase>();
        Inspector.Set(test, "testCamera", camera);
        Inspector.Set(test, "player", player);
        Inspector.Set(test, "expectedTarget", expected);
        Inspector.Set(test, "settings", settings);
        Inspector.Set(test, "blockingMask", (LayerMask)blockingMask);
        go.SetActive(true);
        return test;
    }

    void EvaluateAll()
    {
        var runner = new GameObject("Tests").AddComponent<EvaluateAllTests>();
        // The runner is capped at 10 frames. One frame starts it before EvaluateAll, and three
        // more let the cases report.
        Inspector.Set(runner, "maxTestingFrames", 10);
        EngineLoop.Frame(0.02f);
        runner.EvaluateAll();
        EngineLoop.Frames(3, 0.02f);
    }

    [Fact]
    public void TargetInViewPassesAndNoFailureIsReported()
    {
        var target = Target(new Vector3(0, 0, 5));
        var test = Case("FindsCrab", target, 0);

        EvaluateAll();

        Assert.Null(test.failureMessage);
        Assert.DoesNotContain(errors, e => e.Contains("tests failed"));
    }

    [Fact]
    public void TargetBehindAWallIsReportedAsFailed()
    {
        var target = Target(new Vector3(0, 0, 5));
        var wall = new GameObject("Wall");
        wall.layer = 8;
        wall.transform.position = new Vector3(0, 1, 2);
        wall.transform.localScale = new Vector3(4, 4, 0.5f);
        wall.AddComponent<BoxCollider>();
        // The wall on layer 8 stands between the camera at z -6 and the crab at z 5. A mask of 1
        // << 8 (256) makes that layer block, so the case should fail and the runner should log one
        // failure.
        var test = Case("FindsCrabThroughWall", target, 1 << 8);

        EvaluateAll();

        Assert.Contains("Expected to detect Crab but detected no target", test.failureMessage);
        Assert.Contains(errors, e => e.Contains("1 tests failed."));
    }
}
