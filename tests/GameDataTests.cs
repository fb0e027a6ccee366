/*
 * Exercises the static GameData store. One test saves coins, unlocks, the chosen vehicle, driver
 * and costume, and the best distance, then adds more coins, loads, and checks the saved values.
 * Another checks that only a better run raises the best distance. The last two cover the vehicle
 * trial: offered, driven, ended by backdating its start with SaveLongAgo, and not offered when
 * every vehicle is owned.
 */
using UnityEngine;
using Xunit;

public class GameDataTests : TestHost
{
    [Fact]
    public void WhatIsSavedIsThereAfterAFreshLoadAndCoinsChangeTheTotal()
    {
        GameData.AddCoinsByAd(50);
        GameData.AddCoinsByCoinsForCars(100);
        GameData.SpendCoinsOnProduct(30);
        // 50 + 100 − 30 = 120.
        Assert.Equal(120, GameData.GetTotalCoinCount());
        GameData.SetVehicleUnlocked(5);
        GameData.SetVehicle(5);
        GameData.SetCostumeUnlocked(3);
        GameData.SetDriver(1);
        GameData.SetCostume(1, 3);
        GameData.travelledDistance = 420f;
        GameData.ApplySessionStats();
        GameData.Save();
        // These coins come after the Save, so Load discards them and the total is back to 120.
        GameData.AddCoinsByAd(1000);

        GameData.Load();
        Assert.Equal(120, GameData.GetTotalCoinCount());
        Assert.True(GameData.GetVehicleAvailable(5));
        Assert.Equal(5, GameData.GetVehicle());
        Assert.True(GameData.GetCostumeAvailable(3));
        Assert.Equal(1, GameData.GetDriver());
        Assert.Equal(3, GameData.GetCostume(1));
        // ApplySessionStats made the 420 m run the best distance.
        Assert.Equal(420f, GameData.GetTravelledDistanceMax());
    }

    [Fact]
    public void OnlyABetterRunRaisesTheBestDistance()
    {
        GameData.travelledDistance = 300f;
        GameData.ApplySessionStats();
        GameData.ResetSessionStats();
        // The reset zeroes the session distance, and the later 200 m run does not beat 300.
        Assert.Equal(0f, GameData.travelledDistance);
        GameData.travelledDistance = 200f;
        GameData.ApplySessionStats();
        Assert.Equal(300f, GameData.GetTravelledDistanceMax());
    }

    /// <summary>
    /// The trial lasts fifteen minutes of real time, which no test may pass: this shows the offer,
    /// the trial vehicle driven while it runs (kept across a fresh load), and the trial ended.
    /// </summary>
    [Fact]
    public void ATrialIsOfferedDrivenWhileItRunsAndEndsWhenItsTimeIsUp()
    {
        int limo = VehicleInfoSet.instance.GetIndex("limo");
        Assert.True(GameData.IsTrialAvailable());
        GameData.ActivateTrial(limo);
        Assert.False(GameData.IsTrialAvailable());
        Assert.False(GameData.IsTrialComplete());
        Assert.Equal(limo, GameData.GetTrialVehicle());
        // While the trial runs, the primary vehicle stays 0.
        Assert.Equal(0, GameData.GetPrimaryVehicle());
        GameData.Save();
        GameData.Load();
        // After a reload, a new run still spawns the trial vehicle.
        Assert.Equal("limo", Play.Load().vehicleInfo.id);

        // Pushing the stored trial start far into the past ends the trial without waiting, and
        // GetVehicle falls back to 0.
        SaveLongAgo("trialStartTicks");
        Assert.True(GameData.IsTrialComplete());
        Assert.Equal(0, GameData.GetVehicle());
        GameData.ClearTrialVehicle();
        Assert.True(GameData.IsTrialAvailable());
    }

    [Fact]
    public void NoTrialIsOfferedWhenEveryVehicleIsOwned()
    {
        // With every index unlocked, no locked vehicle is left to offer.
        for (int i = 0; i < VehicleInfoSet.instance.data.Length; i++)
            GameData.SetVehicleUnlocked(i);
        Assert.False(GameData.IsTrialAvailable());
    }
}
