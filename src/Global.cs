using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Game-wide settings and helpers.
/// </summary>
public static class Global
{
    // A field, not a const, so that reading it runs the static constructor below.
    public static string ResourceRoot = "Game";

    // Raise this when the light bake changes, so older cached bakes are dropped.
    public static int LightbakeVersion = 1;

    static Runner runner;

    /// <summary>
    /// Joins the game's hooks. Every theme pick goes through ThemeInfoSet.instance, which reads
    /// ResourceRoot, so this runs before the first theme is chosen.
    /// </summary>
    static Global()
    {
        ThemeInfo.GetRandomThemeRange = BrakesThemeInfo.GetRandomThemeRange;
    }

    /// <summary>
    /// Runs action after the wait on an object that survives scene loads.
    /// </summary>
    public static void After(WaitForSeconds wait, Action action)
    {
        if (runner == null)
        {
            var obj = new GameObject("Global");
            GameObject.DontDestroyOnLoad(obj);
            runner = obj.AddComponent<Runner>();
        }
        runner.StartCoroutine(RunAfter(wait, action));
    }

    static IEnumerator RunAfter(WaitForSeconds wait, Action action)
    {
        yield return wait;
        action();
    }

    class Runner : MonoBehaviour
    {
    }
}
