/*
 * Walks the HUD screens around a run through RunScreenTest's taps and presses: Settings opened
 * from the start screen or from game over, a due present at the end of a run, and the prize banner
 * that spends coins. Shown() lists the visible screens at each point. GameData.Load re-reads the
 * save file, so the coin and unlock checks see what the screens saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreensTests : RunScreenTest
{
    [Fact]
    public void SettingsBack_ReturnsToTheScreenThatOpenedIt_AlsoAfterTheCredits()
    {
        Launch();
        EnterMain();
        Tap("StartScreen/Main/SettingsButton");
        Tap("SettingsScreen/Credits");
        // Back from Credits returns to Settings, and a second Back returns to the start screen.
        // Neither starts an Android intent.
        Press("BACK");
        Assert.Equal(new[] { "SettingsScreen" }, Shown());
        Press("BACK");
        Assert.Equal(new[] { "StartScreen" }, Shown());
        Assert.Empty(AndroidBridge.startedIntents);

        Tap("StartScreen/Main/StartButton");
        // Half a second lets the start fade finish before the run ends.
        Host.Run(0.5f);
        EndRun();
        Tap("GameOverScreen/Settings");
        Tap("SettingsScreen/Back");
        Assert.Equal(new[] { "GameOverScreen" }, Shown());
    }

    [Theory]
    [InlineData(false, "PresentCollectScreen")]
    [InlineData(true, "GiftCollectScreen")]
    public void ADuePresent_EndsTheRun_CollectingGivesItsCoins_AndStartsTheCountdownAgain(bool season, string screen)
    {
        // usingPresents picks which collect screen shows. A nextPresentTicks of long ago makes the
        // present due when the run ends.
        Seasons.usingPresents = season;
        SaveLongAgo("nextPresentTicks");
        Launch();
        StartRun();
        EndRun();
        Assert.Equal(new[] { screen }, Shown());

        Tap(screen + "/Collect");
        Assert.Equal(new[] { "GameOverScreen" }, Shown());
        // Collecting restarts the countdown just under six hours, adds 25 coins to the save and
        // leaves the fader image disabled.
        Assert.Equal("Next present in 5h 59m", Text("GameOverScreen/Present/Text"));
        GameData.Load();
        Assert.Equal(25, GameData.GetTotalCoinCount());
        Assert.False(Host.FindByPath("Fader/Image").GetComponent<UnityEngine.UI.Image>().enabled);
    }

    [Fact]
    public void ThePrizeBannersClaim_SpendsAHundredCoinsOnALockedCarOrCostume_AndBackReturns()
    {
        // Exactly 100 coins, so the claim leaves 0. "locked" counts the cars and costumes still
        // eligible before the claim.
        GameData.AddCoinsByAd(100);
        int locked = GameData.GetEligiblePrizeCars().Length + GameData.GetEligiblePrizeCostumes().Length;
        Launch();
        StartRun();
        EndRun();
        Tap("GameOverScreen/BannerSlot_01/Root/PrizeBanner");
        Assert.Equal(new[] { "PrizeScreen" }, Shown());

        GameData.Load();
        Assert.Equal(0, GameData.GetTotalCoinCount());
        // One fewer prize stays eligible, and the name shown belongs to a car or costume that is
        // now available.
        Assert.Equal(locked - 1, GameData.GetEligiblePrizeCars().Length + GameData.GetEligiblePrizeCostumes().Length);
        string name = Text("PrizeScreen/Name");
        Assert.True(VehicleInfoSet.instance.data.Any(v => v.label == name && GameData.GetVehicleAvailable(v.index))
            || CostumeInfoSet.instance.data.Any(c => c.label == name && GameData.GetCostumeAvailable(c.index)));
        Tap("PrizeScreen/Back");
        Assert.Equal(new[] { "GameOverScreen" }, Shown());
        // After the claim the banner is still there but no longer takes taps.
        Assert.Equal("not interactable: HUD/GameOverScreen/BannerSlot_01/Root/PrizeBanner", Commands.Tap("HUD/GameOverScreen/BannerSlot_01/Root/PrizeBanner"));
    }
}
