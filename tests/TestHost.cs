using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine, data folder and the Player's scenes and prefabs.</summary>
public abstract class TestHost
{
    protected TestHost()
    {
        Host.Reset();
        Scenes.Register();
    }
}
