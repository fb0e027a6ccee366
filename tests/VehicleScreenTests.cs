/*
 * Drives the vehicle showroom through taps and reads the screen as the car name plus its place in
 * the current row. The tests cover a coin purchase with its delay, and which car the screen opens
 * on for a saved car, a one-shot deep link or an ended trial. They also cover wrapping and per-row
 * positions, Use ending a trial, failed purchases and the trial ad. State is set up and checked
 * through GameData and static fields such as VehicleScreen.showThisVehicle.
 */
using UnityEngine;
using Xunit;

public class VehicleScreenTests : ShowroomTest
{
    public VehicleScreenTests() : base("VehicleSelection", "VehicleScreen") { }

    /// <summary>
    /// Gives strings such as "Hatchback 2/4": the car name, then its index and the row's count.
    /// </summary>
    string Shown()
    {
        return Text("CarName") + " " + Text("Order");
    }

    [Fact]
    public void BuyWithCoins_UnlocksAfterTheWait_ThenUseSavesTheCarAndGoesBack()
    {
        // 130 coins against the price of 100 shown below leaves 30 after the purchase.
        GameData.AddCoinsByAd(130);
        Open();

        Tap("Next");
        Assert.Equal("Hatchback 2/4", Shown());
        Assert.False(Active("Use"));
        Tap("Buy");
        Assert.Equal("100", Text("PurchaseDialog/Coins/Text"));
        Tap("PurchaseDialog/Coins");
        // At 2.8 seconds the purchase is still pending; it has finished by 3.1 seconds.
        Host.Run(2.8f);
        Assert.Equal("Purchasing...", Text("TransactionStatus/Text"));
        Assert.False(GameData.GetVehicleAvailable(1));
        Host.Run(0.3f);

        Assert.Equal("Purchase successful!", Text("TransactionStatus/Text"));
        Assert.Equal(30, GameData.GetTotalCoinCount());
        Assert.False(Active("Buy"));
        Tap("MycarsButton");
        // The owned row now holds two cars, the starting Sedan and the new Hatchback.
        Assert.Equal("Sedan 1/2", Shown());
        Tap("Next");
        Assert.Equal("Hatchback 2/2", Shown());
        Tap("Use");
        BackInMain();
        Assert.Equal(1, GameData.GetVehicle());
    }

    [Fact]
    public void Opens_OnTheSavedCar_ADeepLinksCarOnce_OrAnEndedTrialsCar_WhichBackForgets()
    {
        GameData.SetVehicleUnlocked(5);
        GameData.SetVehicle(5);
        Open();
        Assert.Equal("Limousine 2/2", Shown());

        VehicleScreen.showThisVehicle = 6;
        Open();
        // The deep-linked car is shown once; the following Open falls back to the saved Limousine,
        // so the static is used up.
        Assert.Equal("Tank 1/2", Shown());
        Assert.True(Active("SpecialWindow/Missiles"));
        Open();
        Assert.Equal("Limousine 2/2", Shown());

        GameData.ActivateTrial(7);
        // Backdates the trial start so the trial counts as ended; its car then wins over the deep
        // link.
        SaveLongAgo("trialStartTicks");
        VehicleScreen.showThisVehicle = 6;
        Open();
        Assert.Equal("Ice Cream Van 2/2", Shown());
        Assert.True(Active("TrialNote"));
        Assert.Equal("IceCreamMan(Clone)", Host.FindByPath("ForcedCostumePreview").transform.GetChild(0).name);
        Tap("Back");
        BackInMain();
        // Leaving clears the ended trial, but the saved car stays 5.
        Assert.Equal(-1, GameData.GetTrialVehicle());
        Assert.Equal(5, GameData.GetVehicle());
    }

    [Fact]
    public void NextAndPrevious_Wrap_AndEachRowKeepsItsPlace()
    {
        Open();
        Assert.Equal("Sedan 1/4", Shown());
        Tap("Previous");
        // Previous from the first car wraps to the last, 4/4.
        Assert.Equal("Scooter 4/4", Shown());
        Tap("Next");
        Tap("Next");
        Assert.Equal("Hatchback 2/4", Shown());

        Tap("PremiumButton");
        Assert.Equal("Sports Car 1/2", Shown());
        Tap("Next");
        Tap("StandardButton");
        // The standard row kept its place at 2/4 while Premium was visited.
        Assert.Equal("Hatchback 2/4", Shown());
        Tap("MycarsButton");
        Assert.Equal("Sedan 1/1", Shown());
        Tap("PremiumButton");
        // Premium reopens at 2/2 because of the Next tapped before switching away.
        Assert.Equal("Limousine 2/2", Shown());
    }

    [Fact]
    public void Use_OnAnOwnedCar_EndsTheRunningTrial()
    {
        GameData.SetVehicleUnlocked(5);
        GameData.ActivateTrial(4);
        Open();
        // Opens on the running trial's car, which has no Use because it isn't owned.
        Assert.Equal("Sports Car 1/2", Shown());
        Assert.False(Active("Use"));

        Tap("MycarsButton");
        Assert.Equal("Sedan 1/2", Shown());
        Tap("Next");
        Tap("Use");
        BackInMain();
        Assert.Equal(-1, GameData.GetTrialVehicle());
        Assert.Equal(5, GameData.GetVehicle());
    }

    [Fact]
    public void Buy_SaysWhenCoinsAreShort_TheStoreAnswersUnpaid_AndACarNotForSaleHasNoBuy()
    {
        // 50 coins is below the 100 price, so the coin purchase must fail.
        GameData.AddCoinsByAd(50);
        StoreManager.PutUpForSale("pickup", null);
        Open();
        Tap("Next");

        Tap("Buy");
        Tap("PurchaseDialog/Coins");
        Host.Run(3.1f);
        Assert.Equal("Not enough coins", Text("TransactionStatus/Text"));
        // The failure comes after the same delay, and the balance is untouched.
        Assert.Equal(50, GameData.GetTotalCoinCount());

        Tap("Buy");
        Tap("PurchaseDialog/Store");
        // The store's unpaid answer fails at once, with no wait, and Buy stays usable.
        Assert.Equal("Purchase failed.", Text("TransactionStatus/Text"));
        Assert.False(GameData.GetVehicleAvailable(1));
        Assert.True(Interactable("Buy"));

        Tap("Next");
        Assert.False(Active("Buy"));
        // The third standard car is not for sale: Buy is hidden and a note is shown.
        Assert.True(Active("AvailabilityNote"));
    }

    [Fact]
    public void TrialAd_StartsTheTrialAndGoesBack_ButAnEmptyRewardStartsNone()
    {
        Open();
        Tap("Next");
        // Without a rewarded video on offer, no trial banner appears.
        Assert.False(Active("TrialBanner"));

        // A reward of 0 plays the ad but must start no trial, leave sound unmuted and keep the
        // screen usable.
        AdMediation.PutUpRewardedVideo("Trial", 0);
        Open();
        Tap("Next");
        Tap("TrialBanner/Button");
        Assert.Equal(-1, GameData.GetTrialVehicle());
        Assert.False(GameManager.muted);
        Assert.True(Interactable("Next"));

        AdMediation.PutUpRewardedVideo("Trial", 1);
        Tap("TrialBanner/Button");
        BackInMain();
        Assert.Equal(1, GameData.GetVehicle());
    }
}
