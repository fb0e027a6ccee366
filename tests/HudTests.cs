/*
 * Drives the main scene's HUD through its screens by loading the scene, tapping or pressing named
 * controls, crashing the player's vehicle and stepping the host's clock. MenuTest clears the
 * static season, restart and splash state in its constructor and puts the season flags back in
 * Dispose, so each test starts as a fresh launch. Its helpers read the HUD manager's private
 * screen array to list which screens are showing. HudTests checks that only one screen is active
 * at each point, and which screen ends a run.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The main scene as a fresh start of the game finds it: the splash not yet left, the launch link
/// not yet looked at, no season on (unless a test says so).
/// </summary>
public abstract class MenuTest : TestHost, IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body clears these, so the values held are the
    /// ones from before the test, ready for Dispose to restore.
    /// </summary>
    readonly bool christmas = Seasons.Christmas.active, presents = Seasons.usingPresents;

    protected MenuTest()
    {
        Seasons.Christmas.active = Seasons.usingPresents = false;
        StartScreen.quickRestart = false;
        // showSplash is private and static, so it is set through reflection with null as the
        // target.
        typeof(StartScreen).GetField("showSplash", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        DeepLinks.ResumeApplication();
    }

    public virtual void Dispose()
    {
        Seasons.Christmas.active = christmas;
        Seasons.usingPresents = presents;
    }

    /// <summary>Loads the main scene and waits out the fade in.</summary>
    protected static void Launch()
    {
        SceneManager.LoadScene(GameManager.mainScene);
        Host.Run(0.5f);
    }

    protected static GameObject Find(string path)
    {
        return Host.FindByPath("HUD/" + path);
    }

    protected static void Tap(string path)
    {
        Ok(Commands.Tap("HUD/" + path));
    }

    protected static void Press(string button)
    {
        Ok(Commands.Press(button));
    }

    protected static bool Active(string path)
    {
        return Find(path).activeInHierarchy;
    }

    protected static string Text(string path)
    {
        return Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    /// <summary>A click off the cross-promotion button, which leaves the splash.</summary>
    protected static void EnterMain()
    {
        Ok(Commands.Click("100 100"));
    }

    protected static void StartRun()
    {
        EnterMain();
        Tap("StartScreen/Main/StartButton");
        // Half a second of host time lets the run get going before the caller checks the screens.
        Host.Run(0.5f);
    }

    /// <summary>The names of the HUD manager's screens that are showing.</summary>
    protected static string[] Shown()
    {
        var screens = (GameObject[])typeof(HUDManager).GetField("screens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(HUDManager.instance);
        // Empty slots are skipped, and a screen counts by its own active flag whatever its parents
        // are doing.
        return screens.Where(s => s != null && s.activeSelf).Select(s => s.name).ToArray();
    }

    protected static void Crash()
    {
        Vehicle car = GameManager.instance.playerVehicle;
        car.Crash(car.transform.position, Quaternion.identity, true, false);
    }
}

public class HudTests : MenuTest
{
    [Fact]
    public void OneScreenAtATime_FromTheMainMenuThroughPauseScreenshotsAndCrash_ToTheGameOverScreen()
    {
        Launch();
        Assert.Equal(new[] { "StartScreen" }, Shown());

        StartRun();
        Assert.Equal(new[] { "GameScreen" }, Shown());
        Press("MENU");
        Assert.Equal(new[] { "PauseScreen" }, Shown());
        // Resume returns to the game screen, so the screenshot press below starts from there.
        Tap("PauseScreen/Resume");
        Press("SCREENSHOT");
        Assert.Equal(new[] { "ScreenshotScreen" }, Shown());
        Tap("ScreenshotScreen/Exit");
        Assert.Equal(new[] { "GameScreen" }, Shown());

        Crash();
        Assert.Equal(new[] { "CrashScreen" }, Shown());
        // The rider comes to rest after a second; the end screen follows three seconds later.
        Host.Run(3.5f);
        // At 3.5 s the crash screen still shows, since the end screen is due at 1 s of rest plus 3
        // s; one more second, to 4.5 s, passes that 4 s mark.
        Assert.Equal(new[] { "CrashScreen" }, Shown());
        Host.Run(1f);
        Assert.Equal(new[] { "GameOverScreen" }, Shown());
        // The screen recorded as last is Crashed, the one the game-over screen replaced.
        Assert.Equal(HUDManager.Screen.Crashed, HUDManager.instance.GetLastScreen());
    }

    [Fact]
    public void ACrashInScreenshotMode_StaysThere_UntilTheEndOfTheRunLeavesIt()
    {
        Launch();
        StartRun();
        GameManager.instance.ScreenshotMode();

        Crash();
        Assert.Equal(new[] { "ScreenshotScreen" }, Shown());
        Host.Run(5f);

        // Five seconds takes the run to its end, and screenshot mode is switched off by then
        // without any call from the test.
        Assert.False(GameManager.instance.screenshotMode);
        Assert.Equal(new[] { "GameOverScreen" }, Shown());
    }

    [Theory]
    [InlineData(false, true, "PresentCollectScreen")]
    [InlineData(true, true, "GiftCollectScreen")]
    [InlineData(true, false, "GameOverScreen")]
    public void TheEndOfARun_GoesToTheGiftPresentOrGameOverScreen_AsTheSaveGameSays(bool christmas, bool presentDue, string screen)
    {
        Seasons.usingPresents = christmas;
        // A next-present time saved far in the past makes a present due when the run ends;
        // Christmas alone, without one due, still ends on game over.
        if (presentDue)
            SaveLongAgo("nextPresentTicks");
        Launch();
        StartRun();

        Crash();
        Host.Run(5f);

        Assert.Equal(new[] { screen }, Shown());
    }

    [Fact]
    public void AScreenLeftDuringTheDelay_KeepsTheEndScreenAway()
    {
        Launch();
        StartRun();
        Crash();
        // Moving to another screen inside the crash delay must keep the game-over screen from
        // appearing later.
        HUDManager.instance.GoToScreen(HUDManager.Screen.ReviveStart);

        Host.Run(5f);

        Assert.Equal(new[] { "ReviveStartScreen" }, Shown());
    }

    [Fact]
    public void TheOverlay_CountsTheDistanceOnlyOnTheRunsScreen_AndItsEffectsCloseAtTheEnd()
    {
        Launch();
        StartRun();
        Vehicle car = GameManager.instance.playerVehicle;
        car.abilityManager.ActivateAbility(Vehicle.Ability.Shield);
        car.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        Assert.True(Find("CommonScreen/EffectUI/Shield").activeSelf);

        car.transform.position += new Vector3(0f, 0f, 25f);
        Host.Step();
        Assert.Equal("25", Text("CommonScreen/Distance"));
        GameManager.instance.Pause();
        car.transform.position += new Vector3(0f, 0f, 25f);
        Host.Step();
        // While paused, the extra 25 units moved are not counted, so the text stays at 25.
        Assert.Equal("25", Text("CommonScreen/Distance"));
        GameManager.instance.Pause();

        // The crash ends the timed shield; the armour's effect stays until the end screen.
        Crash();
        Assert.False(Find("CommonScreen/EffectUI/Shield").activeSelf);
        Assert.True(Find("CommonScreen/EffectUI/Armor").activeSelf);
        Host.Run(5f);
        Assert.False(Find("CommonScreen/EffectUI/Armor").activeSelf);
        // The distance shown at the end of the run is still the 25 counted before the pause.
        Assert.Equal("25", Text("CommonScreen/Distance"));

        Launch();
        // A fresh launch leaves the distance text empty.
        Assert.Equal("", Text("CommonScreen/Distance"));
    }
}
