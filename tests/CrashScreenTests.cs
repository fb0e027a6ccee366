/*
 * Runs a game to a crash through the RunScreenTest helpers and checks the crash screen. One test
 * covers the screenshot button and the way back from it, then the end button going straight to the
 * game over screen. The other covers gamepad focus on the time buttons and the Time.timeScale that
 * held buttons set. Both tests read the shared GameManager, HUDManager and EventSystem instances.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CrashScreenTests : RunScreenTest
{
    [Fact]
    public void AHit_ShowsTheCrashScreen_WhoseScreenshotButtonWorks_AndEndGoesStraightToTheGameOverScreen()
    {
        Launch();
        StartRun();
        // 30 m driven, so the game over screen later reads "30" as the last distance.
        Drive(30f);
        Ok(Commands.Crash());
        Assert.Equal(new[] { "CrashScreen" }, Shown());

        Tap("CrashScreen/Screenshot");
        Assert.Equal(new[] { "ScreenshotScreen" }, Shown());
        // Calling ScreenshotMode again leaves screenshot mode, which returns to the crash screen.
        GameManager.instance.ScreenshotMode();
        Assert.Equal(new[] { "CrashScreen" }, Shown());

        Tap("CrashScreen/EndButton");
        Assert.Equal(new[] { "GameOverScreen" }, Shown());
        Assert.Equal("30", Text("GameOverScreen/Distances/Last"));
        // After one use, the end button is expected to be no longer interactable.
        Assert.False(ButtonAt("CrashScreen/EndButton").interactable);
        // The rider's rest, later, leaves the game over screen alone.
        Host.Run(5f);
        Assert.Equal(new[] { "GameOverScreen" }, Shown());
        // A last screen of Crashed shows that game over came straight from the crash screen.
        Assert.Equal(HUDManager.Screen.Crashed, HUDManager.instance.GetLastScreen());
    }

    [Fact]
    public void ThePad_FocusesEnd_HoldsTheFocusedTimeButtonWithAction_AndNeverHoldsBoth()
    {
        Launch();
        StartRun();
        Press("CAMERA");
        // CAMERA was pressed first, which puts the game in pad mode, so after the hit the pad's
        // focus lands on the end button.
        Play.Hit(Car, 10f);
        Assert.Same(Find("CrashScreen/EndButton"), EventSystem.current.currentSelectedGameObject);
        Press("SCREENSHOT");
        Assert.Equal(new[] { "ScreenshotScreen" }, Shown());
        GameManager.instance.ScreenshotMode();

        ButtonAt("CrashScreen/Slow").Select();
        Host.SetKey(KeyCode.JoystickButton0, true);
        Host.Step();
        // Holding the pad's action button on Slow gives a time scale of 0.25, and letting go
        // returns it to 1.
        Assert.Equal(0.25f, Time.timeScale);
        Host.SetKey(KeyCode.JoystickButton0, false);
        Host.Step();
        Assert.Equal(1f, Time.timeScale);

        // Fast held by a finger is let go while the pad's focus is on slow.
        ExecuteEvents.Execute(Find("CrashScreen/Fast"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
        // A pointer down on Fast sets 2 at once; on the next frame the pad's focus on Slow makes
        // the time scale drop back to 1.
        Assert.Equal(2f, Time.timeScale);
        Host.Step();
        Assert.Equal(1f, Time.timeScale);

        ButtonAt("CrashScreen/Fast").Select();
        Host.SetKey(KeyCode.JoystickButton0, true);
        Host.Step();
        // With the pad's focus moved to Fast, the same held button now gives 2.
        Assert.Equal(2f, Time.timeScale);
        // Focus leaving the time buttons lets both go, the pad's button still down.
        ButtonAt("CrashScreen/EndButton").Select();
        Host.Step();
        Assert.Equal(1f, Time.timeScale);
        Host.SetKey(KeyCode.JoystickButton0, false);
    }
}
