using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one global world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's part for a test: a fresh engine world, and every file the game writes (saves,
/// PlayerPrefs, the cloud folder) in a temporary folder of its own.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string Folder;

    protected EngineTest()
    {
        Engine.Reset();
        Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        HostSettings.UseFolder(Folder);
        HostSettings.DataPath = Path.Combine(Folder, "data");
        // the save code keeps profiles below the user's documents folder
        Environment.SetEnvironmentVariable("HOME", Folder);
        Directory.CreateDirectory(Path.Combine(Folder, "Documents"));
        Debug.WriteToConsole = false;
        Debug.Messages.Clear();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
