/*
 * Swaps Translation's private static table for a small French one by reflection, then opens the
 * credits screen. The test checks that each heading is translated, that reopening the screen
 * leaves the text unchanged, and that both the Back tap and the BACK key return to settings.
 * Dispose sets the table back to null so other tests start without it.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CreditsTests : MenuTest
{
    /// <summary>
    /// Reflection handle on Translation's private static table; a null value makes the next Get
    /// load it again.
    /// </summary>
    static readonly FieldInfo table = typeof(Translation).GetField("table", BindingFlags.NonPublic | BindingFlags.Static);

    public override void Dispose()
    {
        base.Dispose();
        // The next Get reads the system language's table again.
        table.SetValue(null, null);
    }

    [Fact]
    public void TheHeadingsAreTranslatedOnce_AndBackOrTheBackButtonReturnToSettings()
    {
        // A language whose "Lead 3D Artist" holds no "3D Art", so the order of the replacements shows.
        table.SetValue(null, new Dictionary<string, string>
        {
            { "credits.createdby", "Créé par" },
            { "credits.leadartist", "Artiste 3D principal" },
            { "credits.3dart", "Art 3D" },
            { "settings.music", "Musique" },
        });
        Launch();
        HUDManager.instance.GoToScreen(HUDManager.Screen.Credits);
        Host.Step();
        Text credits = Host.FindByPath("HUD/CreditsScreen/Text (1)/RiderCredits").GetComponent<Text>();
        string translated = credits.text;
        // The headings are matched as whole lines between "\n" characters, so "Art 3D" must sit on
        // a line of its own and not inside the lead artist line.
        Assert.StartsWith("Créé par\n", translated);
        Assert.Contains("\nArtiste 3D principal\n", translated);
        Assert.Contains("\nArt 3D\n", translated);
        Assert.EndsWith("\nMusique", translated);

        Tap("CreditsScreen/Back");
        Assert.Equal(HUDManager.Screen.Settings, HUDManager.instance.GetCurrentScreen());

        HUDManager.instance.GoToScreen(HUDManager.Screen.Credits);
        Host.Step();
        // Reopening gives the same string, so the replacements are not applied a second time to
        // text that is already translated.
        Assert.Equal(translated, credits.text);
        Press("BACK");
        Assert.Equal(HUDManager.Screen.Settings, HUDManager.instance.GetCurrentScreen());
        // Leaving by BACK records Credits as the last screen.
        Assert.Equal(HUDManager.Screen.Credits, HUDManager.instance.GetLastScreen());
    }
}
