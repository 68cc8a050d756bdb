using System;
using System.IO;
using UnityEngine;

// Each test starts from a fresh engine and its own persistentDataPath.
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(Application.persistentDataPath, true);
    }
}
