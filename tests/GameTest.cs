using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the player afresh, with its save folder in a temporary directory.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test gets its own folder, so no save carries over. Dispose deletes it with its contents
    /// after Host.Reset.
    /// </summary>
    protected readonly string data_path = Directory.CreateTempSubdirectory("ethereal").FullName;

    protected GameTest() { Scenes.Init(data_path); }

    protected string SaveFile { get { return data_path + "/EtherealSavedData.dat"; } }

    // A level whose "PuertaInicial" lets the player out at (0, 0), as the game starts a level (jobs.md R2); then the player is free.
    protected static void Level(Action pieces)
    {
        Host.AddScene(3, "Niveles/3 - Nivel", () =>
        {
            Scenes.Rig(Initializer.type.level);
            Scenes.Overlay();
            Scenes.Player(Vector3.zero);
            Scenes.Door("PuertaInicial", Vector3.zero);
            pieces();
        });
        Host.LoadScene(3);
        // The level fails the test unless the door frees the player within five seconds.
        Assert.True(Host.RunUntil(() => Personaje.instance.puede_moverse, 5f));
    }

    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(data_path, true);
    }
}
