/*
 * Plays runs to the game over screen through the RunScreenTest helpers (Launch, StartRun, Drive,
 * EndRun, Restart) and checks its parts. These include the distances and the new-best mark, coins
 * picked up and saved, and the banner slots and their pop-in. The coin banner's reward, the
 * navigation buttons, the trial offer on restart, ghost races and replays, the revive offer and
 * the leaderboard sign-in are covered too. AdMediation.PutUpRewardedVideo makes a rewarded video
 * available; without it no video-based offer appears.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameOverScreenTests : RunScreenTest
{
    /// <summary>
    /// Banners in the rotation, one of which is expected in the third slot.
    /// </summary>
    static readonly string[] rotation = { "PlayFailyTumbler", "PlayFailyBrakes", "GhostBanner", "ReplayBanner" };

    [Fact]
    public void TheLastAndBestDistance_ANewBestMarkedOnce_AndRestartStartsTheNextRun()
    {
        GameData.travelledDistance = 100f;
        GameData.ApplySessionStats();
        // A saved best of 100 m, so the 123 m run counts as a new best.
        GameData.Save();
        Launch();
        StartRun();
        Drive(123f);
        EndRun();

        Assert.Equal(new[] { "GameOverScreen" }, Shown());
        Assert.Equal("123", Text("GameOverScreen/Distances/Last"));
        Assert.Equal("BEST: 123m", Text("GameOverScreen/Distances/Best"));
        Assert.True(Find("GameOverScreen/Distances/BestDistanceReward").activeSelf);
        Tap("GameOverScreen/Settings");
        Assert.Equal(new[] { "SettingsScreen" }, Shown());
        HUDManager.instance.GoToScreen(HUDManager.Screen.GameOver);
        // On the second showing the new-best mark is hidden, so it appears only once.
        Assert.False(Find("GameOverScreen/Distances/BestDistanceReward").activeSelf);
        // Exactly one analytics line for the game over, carrying the distance 123.
        Assert.Single(Host.Log, line => line == "Analytics: GameOver 123 False");

        Tap("GameOverScreen/BottomRowButtons/RestartButton");
        Host.Run(0.5f);
        Assert.Equal(new[] { "GameScreen" }, Shown());
        Assert.True(GameManager.gameStarted);
        // Restart zeroes the session distance but keeps the best of 123.
        Assert.Equal(0f, GameData.travelledDistance);
        Assert.Equal(123f, GameData.GetTravelledDistanceMax());
    }

    [Fact]
    public void ACoinPickedUpOnTheRoadCounts_AndTheGameOverSavesIt()
    {
        Launch();
        StartRun();
        // A coin is placed 2 m ahead, so the 5 m drive runs over it.
        PickupPool.instance.SpawnPickup(Car.transform.position + Vector3.forward * 2f, (int)PickupManager.PickupType.CoinPickup);
        Ok(Commands.Drive(5f));
        Assert.Equal(1, GameData.GetTotalCoinCount());
        EndRun();
        GameData.Load();
        // The count survives a Load, so the game over saved it.
        Assert.Equal(1, GameData.GetTotalCoinCount());
    }

    [Fact]
    public void ThePrizeAndCoinBannersTakeTheFirstSlots_TheRotationTheThird_PoppingInOneByOne()
    {
        GameData.AddCoinsByAd(100);
        AdMediation.PutUpRewardedVideo("Credits", 40);
        Launch();
        StartRun();
        EndRun();

        Assert.Equal("PrizeBanner", SlotBanner(1));
        Assert.True(Find("GameOverScreen/BannerSlot_01/Root/PrizeBanner/RewardReady").activeSelf);
        Assert.False(Find("GameOverScreen/BannerSlot_01/Root/PrizeBanner/NextReward").activeSelf);
        Assert.Equal("CoinBanner", SlotBanner(2));
        Assert.Equal("40", Text("GameOverScreen/BannerSlot_02/Root/CoinBanner/Ready/Coin/Text"));
        Assert.Contains(SlotBanner(3), rotation);
        // Every other rotation banner, and PlayFailyRider, stays inactive.
        foreach (string banner in rotation.Where(b => b != SlotBanner(3)).Append("PlayFailyRider"))
            Assert.False(Find("GameOverScreen/" + banner).activeSelf);

        // Shown again (back from the settings), the slots pop in one at a time.
        HUDManager.instance.GoToScreen(HUDManager.Screen.Settings);
        HUDManager.instance.GoToScreen(HUDManager.Screen.GameOver);
        Host.Step();
        // The first slot shows at once, and each of the others follows 0.15 s later.
        Assert.Equal(new[] { true, false, false }, SlotsShown());
        Host.Run(0.15f);
        Assert.Equal(new[] { true, true, false }, SlotsShown());
        Host.Run(0.15f);
        Assert.Equal(new[] { true, true, true }, SlotsShown());
    }

    [Fact]
    public void TheCoinBanner_PaysTheVideosRewardUpToAHundredCoins_SavesIt_AndSendsCoinsFlying()
    {
        AdMediation.PutUpRewardedVideo("Credits", 250);
        Launch();
        StartRun();
        EndRun();
        // The coin banner is in slot 1 or slot 2, depending on what SlotBanner(1) reports.
        string banner = "GameOverScreen/BannerSlot_0" + (SlotBanner(1) == "CoinBanner" ? 1 : 2) + "/Root/CoinBanner";

        Tap(banner);
        // The video offers 250 coins, but with none owned the total ends at 100, the cap.
        Assert.Equal(100, GameData.GetTotalCoinCount());
        GameData.Load();
        Assert.Equal(100, GameData.GetTotalCoinCount());
        Assert.False(Find(banner + "/Ready").activeSelf);
        Assert.True(Find(banner + "/Reward").activeSelf);
        // Commands.Tap reports the used banner as no longer interactable.
        Assert.Equal("not interactable: HUD/" + banner, Commands.Tap("HUD/" + banner));
        Assert.Equal(10, Play.Count("Coin(Clone)"));
        Host.Run(1.2f);
        // Ten flying coins are spawned, and all are gone after 1.2 s.
        Assert.Equal(0, Play.Count("Coin(Clone)"));
    }

    [Theory]
    [InlineData("Home", "Main", "StartScreen")]
    [InlineData("BottomRowButtons/VehicleButton", "VehicleSelection", null)]
    [InlineData("BottomRowButtons/CostumeButton", "CostumeSelection", null)]
    public void HomeVehiclesAndCostumes_GoWhereTheySay(string button, string scene, string screen)
    {
        Launch();
        StartRun();
        EndRun();
        Tap("GameOverScreen/" + button);
        Host.Run(0.5f);

        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        // The showroom scenes pass null and have no HUD screen to check.
        if (screen != null)
            Assert.Equal(new[] { screen }, Shown());
    }

    [Fact]
    public void WithAVideoUp_RestartOffersATrialOfALockedVehicle_AndNoThanksRestarts()
    {
        Launch();
        StartRun();
        EndRun();
        // The video is put up after the run ended, before the restart tap.
        AdMediation.PutUpRewardedVideo("Credits", 40);
        Tap("GameOverScreen/BottomRowButtons/RestartButton");
        Assert.Equal(new[] { "VehicleTrialScreen" }, Shown());
        // The named vehicle must match the label of some vehicle that is still locked.
        Assert.Contains(VehicleInfoSet.instance.data, v => v.label == Text("VehicleTrialScreen/Name") && !GameData.GetVehicleAvailable(v.index));

        Tap("VehicleTrialScreen/NoThanks");
        Host.Run(0.5f);
        Assert.Equal(new[] { "GameScreen" }, Shown());
    }

    [Theory]
    [InlineData("BottomRowButtons/GhostChallengeButton", true)]
    [InlineData("ReplayKit", false)]
    public void TheGhostRaceAndWatchReplay_RunTheLastRunAgain(string button, bool ghost)
    {
        Launch();
        StartRun();
        Drive(40f);
        EndRun();
        Tap("GameOverScreen/" + button);
        Host.Run(0.5f);

        Assert.Equal(new[] { "GameScreen" }, Shown());
        Assert.Equal(ghost, BrakesReplayManager.ChallengingReplay());
        Assert.Equal(!ghost, BrakesReplayManager.PlayingReplay());
        // 40 m is read from the ghost replay when there is one, otherwise from the current replay.
        Assert.Equal(40f, BrakesReplayManager.ghostReplay?.distance ?? BrakesReplayManager.currentReplay.distance);
        // Only the ghost race spawns a "Ghost" object.
        Assert.Equal(ghost ? 1 : 0, Play.Count("Ghost"));
    }

    [Fact]
    public void TheReviveOffer_NeedsAVideoAndThreeRunsSinceTheLast_AndCarriesTheRunOnFromItsDistance()
    {
        Launch();
        StartRun();
        // Four runs without a video never show the revive dialog.
        for (int run = 0; run < 4; run++)
        {
            Drive(20f);
            EndRun();
            Assert.False(Find("GameOverScreen/ReviveDialog").activeSelf);
            Restart();
        }

        AdMediation.PutUpRewardedVideo("Credits", 40);
        // With a video up, the offer comes by chance, so the helper repeats runs until it appears.
        float distance = RunUntilReviveOffered();
        Assert.Equal("Watch a video to carry on from where you crashed?", Text("GameOverScreen/ReviveDialog/Dialog/Text"));
        Assert.Equal("Sure!", Text("GameOverScreen/ReviveDialog/Dialog/Confirm/Text"));
        Assert.Equal("Cancel", Text("GameOverScreen/ReviveDialog/Dialog/Dismiss/Text"));
        // No banner slot shows while the revive dialog is open.
        Assert.Equal(new[] { false, false, false }, SlotsShown());

        Tap("GameOverScreen/ReviveDialog/Dialog/Confirm");
        Host.Run(0.5f);
        Assert.Equal(new[] { "GameScreen" }, Shown());
        Assert.Equal(distance, GameData.travelledDistance);
        // The revived run does not record a replay.
        Assert.False(BrakesReplayManager.RecordingReplay());

        // The revived run's end plays the queued video; it and the next run get no offer (the
        // next run tried ten times, as the offer is by chance).
        for (int run = 0; run < 11; run++)
        {
            // From the third pass on, the counter is set back to 1, so each later pass repeats the
            // state of the run just after the revived one.
            if (run > 1)
                SetStatic(typeof(GameOverScreen), "timesSinceLastRevive", 1);
            Drive(20f);
            EndRun();
            Assert.False(Find("GameOverScreen/ReviveDialog").activeSelf);
            // The revive video's analytics line appears only at the end of the revived run.
            Assert.Equal(run == 0 ? 1 : 0, Host.Log.Count(line => line == "Analytics: GameOverBanner ReviveBanner True"));
            // The log is cleared so that each pass is counted on its own.
            Host.Log.Clear();
            Restart();
        }
    }

    [Fact]
    public void TheLeaderboardButton_SignsInWhenNotSignedIn()
    {
        Launch();
        StartRun();
        EndRun();
        Assert.True(Find("GameOverScreen/Leaderboard/GPGSignIn").activeSelf);
        Assert.False(Find("GameOverScreen/Leaderboard/GPGLeaderboard").activeSelf);

        int signIns = 0;
        Action<bool> count = signedIn => signIns++;
        GameCenter_GPGSManager.SignedInEvent += count;
        Tap("GameOverScreen/Leaderboard");
        GameCenter_GPGSManager.SignedInEvent -= count;
        // One tap raises SignedInEvent once, and the sign-in button still shows afterwards.
        Assert.Equal(1, signIns);
        Assert.True(Find("GameOverScreen/Leaderboard/GPGSignIn").activeSelf);
    }

    static string SlotBanner(int slot)
    {
        Transform root = Find("GameOverScreen/BannerSlot_0" + slot + "/Root").transform;
        // The name of the banner placed under the slot's Root, or null when the slot is empty.
        return root.childCount == 0 ? null : root.GetChild(0).name;
    }

    static bool[] SlotsShown()
    {
        // Slots 1 to 3 map to BannerSlot_01 to BannerSlot_03.
        return Enumerable.Range(1, 3).Select(i => Find("GameOverScreen/BannerSlot_0" + i).activeSelf).ToArray();
    }
}
