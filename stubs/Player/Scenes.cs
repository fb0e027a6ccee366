// Part of the start (stands in for Unity's scene files): registers the scenes and prefabs with the host.
// Each part of the game adds its objects in its own Scenes.*.cs file.
using System;
using UnityEngine;

public static partial class Scenes
{
    public const string Main = "Main";

    public static void Register()
    {
        Host.RegisterScene(1, Main, BuildMain);
        RegisterWorldPrefabs();
        RegisterRunPrefabs();
        RegisterShowrooms();
    }

    static void BuildMain()
    {
        BuildWorld();
        BuildRun();
        BuildHud();
    }

    static partial void RegisterWorldPrefabs();
    static partial void RegisterRunPrefabs();
    static partial void RegisterShowrooms();
    static partial void BuildWorld();
    static partial void BuildRun();
    static partial void BuildHud();
}
