/*
 * Tests the revive offer's countdown and a TimedYesNoDialog driven by hand. The first test brings
 * a run to the revive offer, then checks that the timer's text and fill fall with simulated time.
 * It also checks that running out hides the dialog, logs a declined banner and shows a banner slot
 * instead. The second test activates the dialog without a timeout and checks that it waits. It
 * then checks that one tap or back press answers once and closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TimedDialogTests : RunScreenTest
{
    [Fact]
    public void TheReviveOffersCountdown_ShowsTheSecondsLeft_AndRunningOutAnswersNo()
    {
        // Seeded before Launch so the value is in place when the run starts.
        SetStatic(typeof(GameOverScreen), "timesSinceLastRevive", 3);
        AdMediation.PutUpRewardedVideo("Credits", 40);
        Launch();
        StartRun();
        RunUntilReviveOffered();

        // Offered for ten seconds, about half a second ago.
        Assert.Equal("10", Text("GameOverScreen/ReviveDialog/Dialog/Timer/Text"));
        // About half a second of ten has passed, so the fill is near 0.95.
        Assert.InRange(Find("GameOverScreen/ReviveDialog/Dialog/Timer").GetComponent<Image>().fillAmount, 0.9f, 1f);
        Host.Run(3f);
        // 3.5 of 10 seconds are gone: 6.5 left shows as "7", and the fill is about 0.65.
        Assert.Equal("7", Text("GameOverScreen/ReviveDialog/Dialog/Timer/Text"));
        Assert.InRange(Find("GameOverScreen/ReviveDialog/Dialog/Timer").GetComponent<Image>().fillAmount, 0.6f, 0.7f);

        // Another 6.6 seconds brings the total to about 10.1, past the ten-second offer.
        Host.Run(6.6f);
        Assert.False(Find("GameOverScreen/ReviveDialog").activeSelf);
        Assert.Contains("Analytics: GameOverBanner ReviveBanner False", Host.Log);
        Assert.True(Find("GameOverScreen/BannerSlot_01").activeSelf);
        Assert.Equal(new[] { "GameOverScreen" }, Shown());
    }

    [Theory]
    [InlineData("Confirm", "yes")]
    [InlineData("Dismiss", "no")]
    [InlineData(null, "no")]
    public void TheButtonsAnswerYesOrNo_TheBackKeyNo_AndWithoutATimeoutTheDialogWaits(string button, string answer)
    {
        Launch();
        StartRun();
        EndRun();
        var dialog = new TimedYesNoDialog(Find("GameOverScreen/ReviveDialog").transform);
        string answers = "";
        dialog.Activate("Go on?", "Yes", "No", () => answers += "yes", () => answers += "no");
        Assert.Equal("No", Text("GameOverScreen/ReviveDialog/Dialog/Dismiss/Text"));
        Host.Run(20f);
        Assert.True(Find("GameOverScreen/ReviveDialog").activeSelf);

        // A null button stands for the device back key; the other cases tap the named button by
        // its HUD path.
        Ok(button == null ? Commands.Press("BACK") : Commands.Tap("HUD/GameOverScreen/ReviveDialog/Dialog/" + button));
        Assert.Equal(answer, answers);
        Assert.False(Find("GameOverScreen/ReviveDialog").activeSelf);
        // A back press after the dialog has closed must not add a second answer.
        Commands.Press("BACK");
        Assert.Equal(answer, answers);
    }
}
