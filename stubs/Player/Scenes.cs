// Part of the start (stands in for Unity's scene files): registers the scenes and prefabs with the host.
using System;
using UnityEngine;

public static partial class Scenes
{
    public const string Main = "Main";

    public static void Register()
    {
        Host.RegisterScene(1, Main, BuildMain);
    }

    static void BuildMain()
    {
    }
}
