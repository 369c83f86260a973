// Test support: every test starts from a fresh engine world (the stand-in is one process-wide world).
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected World()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "tests-prefs-" + Guid.NewGuid() + ".json"));
        Engine.Reset();
    }

    public virtual void Dispose()
    {
        File.Delete(PlayerPrefs.FilePath);
        Engine.Reset();
    }
}
