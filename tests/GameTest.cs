using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the player afresh, with its save folder in a temporary directory.
public abstract class GameTest : IDisposable
{
    protected readonly string data_path = Directory.CreateTempSubdirectory("ethereal").FullName;

    protected GameTest() { Scenes.Init(data_path); }

    protected string SaveFile { get { return data_path + "/EtherealSavedData.dat"; } }

    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(data_path, true);
    }
}
