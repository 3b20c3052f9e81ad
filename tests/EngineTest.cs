using System;
using System.IO;
using UnityEngine;

// Base of every test: a fresh engine and its own PlayerPrefs folder; Frames advances the engine.
public abstract class EngineTest : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "arena-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Engine.Reset();
        Engine.PersistentDataPath = Folder;
    }

    protected static void Frames(int count, float seconds = 1f / 30)
    {
        for (int i = 0; i < count; i++) Engine.Step(seconds);
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
    }
}
