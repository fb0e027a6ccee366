using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine, data folder, save game and the Player's scenes and prefabs.</summary>
public abstract class TestHost
{
    protected TestHost()
    {
        Host.Reset();
        // The save game is static: read it again from the fresh data folder.
        GameData.Load();
        Scenes.Register();
    }
}
