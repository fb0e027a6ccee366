/*
 * Checks how ThemeInfo settles on the current theme: from the saved preference, by a random draw
 * when the preference is -1 or out of range, and from themeOverride, which wins over both.
 * ForgetTheme destroys every theme asset and the set itself, so the next read of ThemeInfo.current
 * picks a theme again. Dispose clears the override and returns to theme 0, so later tests begin
 * alike.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ThemeTests : TestHost, IDisposable
{
    /// <summary>As at a new start: the theme set loads again and no theme is picked yet.</summary>
    static void ForgetTheme()
    {
        foreach (var theme in ThemeInfoSet.instance.data)
            UnityEngine.Object.DestroyImmediate(theme);
        UnityEngine.Object.DestroyImmediate(ThemeInfoSet.instance);
    }

    public void Dispose()
    {
        ThemeInfo.themeOverride = -1;
        ThemeInfo.SetTheme(0);
    }

    [Fact]
    public void TheSavedPreferencePicksTheThemeTheWorldTheLightAndTheStoredBakes()
    {
        // A start on theme 0 stored its bakes; the next starts afresh on the saved theme.
        ThemeInfo.SetTheme(0);
        // bakedSectionMeshes is cleared before each load so that the world is built again. The
        // first load on theme 0 stores its bakes. Then preference 2 applies with the theme
        // forgotten, and one step lets the world build.
        WorldBuilder.bakedSectionMeshes = null;
        SceneManager.LoadScene(GameManager.mainScene);
        ThemeInfo.SetThemePreference(2);
        ForgetTheme();
        WorldBuilder.bakedSectionMeshes = null;
        SceneManager.LoadScene(GameManager.mainScene);
        Host.Step();

        Assert.Equal(2, ThemeInfo.currentIndex);
        var theme = ThemeInfo.current;
        // State names are case sensitive: "snow" is set and "Snow" is not.
        Assert.True(theme.GetState("snow"));
        Assert.False(theme.GetState("Snow"));
        Assert.Equal("SnowTree(Clone)", Host.FindByPath("StartSection/Landmark").transform.GetChild(0).name);

        // Winter writes its bake to lightbake/Winter.vfm in the data folder. Its three ambient
        // colours go to RenderSettings and differ from theme 0's.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "lightbake", "Winter.vfm")));
        Assert.Equal(theme.ambientSkyColor, RenderSettings.ambientSkyColor);
        Assert.Equal(theme.ambientEquatorColor, RenderSettings.ambientEquatorColor);
        Assert.Equal(theme.ambientGroundColor, RenderSettings.ambientGroundColor);
        Assert.NotEqual(ThemeInfoSet.instance.data[0].ambientSkyColor, theme.ambientSkyColor);
    }

    [Theory]
    [InlineData(-1)]
    [InlineData(4)]
    public void ARandomOrUnknownPreferencePicksARandomThemeInRange(int preference)
    {
        ThemeInfo.SetThemePreference(preference);
        var picked = new HashSet<int>();
        // Forty seeds must between them draw every index from 0 to 3 and no other, so 4 counts as
        // unknown rather than a fifth theme.
        for (int seed = 0; seed < 40; seed++)
        {
            UnityEngine.Random.InitState(seed);
            ForgetTheme();
            Assert.NotNull(ThemeInfo.current);
            picked.Add(ThemeInfo.currentIndex);
        }
        Assert.Equal(new[] { 0, 1, 2, 3 }, picked.OrderBy(i => i));
    }

    [Fact]
    public void ThemeOverrideWinsOverThePreference()
    {
        ThemeInfo.SetThemePreference(1);
        // An override of 3 beats preference 1, and theme 3 carries the battle state.
        ThemeInfo.themeOverride = 3;
        ForgetTheme();
        Assert.True(ThemeInfo.current.GetState("battle"));
        Assert.Equal(3, ThemeInfo.currentIndex);
    }
}
