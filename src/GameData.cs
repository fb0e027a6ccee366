using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The save game: coins, unlocked vehicles and costumes, the player's choices, the trial vehicle,
/// presents and the best distance, kept as JSON in the data folder. The first access loads it.
/// Also holds the stats of the run in progress.
/// </summary>
public static class GameData
{
    private const string FILE_NAME = "savegame.json";

    private static readonly TimeSpan TRIAL_DURATION = TimeSpan.FromMinutes(15);
    private static readonly TimeSpan PRESENT_INTERVAL = TimeSpan.FromHours(6);
    private const int PRESENT_COINS = 25;

    /// <summary>
    /// Best distances that earn an achievement, in metres.
    /// </summary>
    private static readonly int[] DISTANCE_ACHIEVEMENTS = { 100, 500, 1000, 2500, 5000 };

    private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { IncludeFields = true };

    /// <summary>
    /// Distance of the current run.
    /// </summary>
    public static float travelledDistance;
    /// <summary>
    /// Distance the rider was thrown in the current run.
    /// </summary>
    public static float thrownDistance;

    private class SaveData
    {
        public int coinsSpent;
        public int coinsByAd;
        public int coinsForCars;
        public int coinsPickedUp;
        public int coinsByPresent;
        public List<int> unlockedVehicles = new List<int> { 0 };
        // Costume 0 and 1 are the two riders' default costumes.
        public List<int> unlockedCostumes = new List<int> { 0, 1 };
        public int vehicle;
        public int driver;
        public int[] costumes = { 0, 1 };
        public int trialVehicle = -1;
        public long trialStartTicks;
        public long nextPresentTicks;
        public bool inAppPurchased;
        public float travelledDistanceMax;
        public List<int> achievements = new List<int>();
    }

    private static SaveData save;

    private static SaveData Data
    {
        get
        {
            if (save == null)
                Load();
            return save;
        }
    }

    private static string FilePath
        => Path.Combine(Application.persistentDataPath, FILE_NAME);

    /// <summary>
    /// Reads the save game from the data folder, or starts a new one when there is none.
    /// </summary>
    public static void Load()
    {
        string path = FilePath;
        if (File.Exists(path))
        {
            save = JsonSerializer.Deserialize<SaveData>(File.ReadAllText(path), jsonOptions);
        }
        else
        {
            save = new SaveData();
            save.nextPresentTicks = (DateTime.UtcNow + PRESENT_INTERVAL).Ticks;
        }
    }

    public static void Save()
    {
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, jsonOptions));
    }

    #region Coins
    public static int GetTotalCoinCount()
        => Data.coinsByAd + Data.coinsForCars + Data.coinsPickedUp + Data.coinsByPresent - Data.coinsSpent;

    public static void SpendCoinsOnProduct(int coins)
    {
        Data.coinsSpent += coins;
    }

    public static void AddCoinsByAd(int coins)
    {
        Data.coinsByAd += coins;
    }

    public static void AddCoinsByCoinsForCars(int coins)
    {
        Data.coinsForCars += coins;
    }

    /// <summary>
    /// Coins picked up on the road; the run's end saves them.
    /// </summary>
    public static void AddCoinsPickedUp(int coins)
    {
        Data.coinsPickedUp += coins;
    }

    public static bool HasInAppPurchasedAnything()
        => Data.inAppPurchased;
    #endregion

    #region Vehicles, drivers and costumes
    /// <summary>
    /// The vehicle to drive: the trial vehicle while its trial runs, otherwise the primary vehicle.
    /// </summary>
    public static int GetVehicle()
        => Data.trialVehicle >= 0 && !IsTrialComplete() ? Data.trialVehicle : Data.vehicle;

    public static void SetVehicle(int vehicle)
    {
        Data.vehicle = vehicle;
    }

    /// <summary>
    /// The vehicle the player chose of those they own.
    /// </summary>
    public static int GetPrimaryVehicle()
        => Data.vehicle;

    public static bool GetVehicleAvailable(int vehicle)
        => Data.unlockedVehicles.Contains(vehicle);

    public static void SetVehicleUnlocked(int vehicle)
    {
        if (!Data.unlockedVehicles.Contains(vehicle))
            Data.unlockedVehicles.Add(vehicle);
    }

    public static int GetDriver()
        => Data.driver;

    public static void SetDriver(int driver)
    {
        Data.driver = driver;
    }

    public static int GetCostume(int driver)
        => Data.costumes[driver];

    public static void SetCostume(int driver, int costume)
    {
        Data.costumes[driver] = costume;
    }

    public static bool GetCostumeAvailable(int costume)
        => Data.unlockedCostumes.Contains(costume);

    public static void SetCostumeUnlocked(int costume)
    {
        if (!Data.unlockedCostumes.Contains(costume))
            Data.unlockedCostumes.Add(costume);
    }
    #endregion

    #region Trial
    /// <summary>
    /// A trial can be offered when none is on and some vehicle is still locked.
    /// </summary>
    public static bool IsTrialAvailable()
    {
        if (Data.trialVehicle >= 0)
            return false;
        for (int i = 0; i < VehicleInfoSet.instance.data.Length; i++)
        {
            if (!GetVehicleAvailable(i))
                return true;
        }
        return false;
    }

    public static void ActivateTrial(int vehicle)
    {
        Data.trialVehicle = vehicle;
        Data.trialStartTicks = DateTime.UtcNow.Ticks;
    }

    public static bool IsTrialComplete()
        => Data.trialVehicle >= 0 && DateTime.UtcNow >= new DateTime(Data.trialStartTicks, DateTimeKind.Utc) + TRIAL_DURATION;

    public static int GetTrialVehicle()
        => Data.trialVehicle;

    /// <summary>
    /// Ends a running trial, e.g. when the player chooses another vehicle.
    /// </summary>
    public static void CancelTrial()
    {
        Data.trialVehicle = -1;
    }

    /// <summary>
    /// Forgets the vehicle of a finished trial.
    /// </summary>
    public static void ClearTrialVehicle()
    {
        Data.trialVehicle = -1;
    }
    #endregion

    #region Presents
    /// <summary>
    /// Zero or less when a present is due.
    /// </summary>
    public static TimeSpan TimeToNextPresent()
        => new DateTime(Data.nextPresentTicks, DateTimeKind.Utc) - DateTime.UtcNow;

    /// <summary>
    /// In the present season a due present is the season's gift.
    /// </summary>
    public static bool EligibleForPresentForSeason()
        => Seasons.usingPresents && TimeToNextPresent() <= TimeSpan.Zero;

    /// <summary>
    /// Gives the present's coins and starts the countdown to the next one.
    /// </summary>
    public static void CollectPresent()
    {
        Data.coinsByPresent += PRESENT_COINS;
        Data.nextPresentTicks = (DateTime.UtcNow + PRESENT_INTERVAL).Ticks;
    }
    #endregion

    #region Prizes
    /// <summary>
    /// Locked vehicles that coins can buy, so a prize can give them.
    /// </summary>
    public static int[] GetEligiblePrizeCars()
    {
        List<int> result = new List<int>();
        foreach (VehicleInfo info in VehicleInfoSet.instance.data)
        {
            if (!GetVehicleAvailable(info.index) && info.GetCanPurchaseWithCoins())
                result.Add(info.index);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Locked costumes that coins can buy, so a prize can give them.
    /// </summary>
    public static int[] GetEligiblePrizeCostumes()
    {
        List<int> result = new List<int>();
        foreach (CostumeItemInfo info in CostumeInfoSet.instance.data)
        {
            if (!GetCostumeAvailable(info.index) && info.GetCoinsCost() > 0)
                result.Add(info.index);
        }
        return result.ToArray();
    }
    #endregion

    #region Session stats
    /// <summary>
    /// The revived run goes on from the given distance.
    /// </summary>
    public static void Revive(float distance)
    {
        travelledDistance = distance;
        thrownDistance = 0f;
    }

    /// <summary>
    /// Keeps the run's distance as the best one if it is.
    /// </summary>
    public static void ApplySessionStats()
    {
        Data.travelledDistanceMax = Mathf.Max(Data.travelledDistanceMax, travelledDistance);
    }

    public static void ResetSessionStats()
    {
        travelledDistance = 0f;
        thrownDistance = 0f;
    }

    public static float GetTravelledDistanceMax()
        => Data.travelledDistanceMax;

    /// <summary>
    /// Records the distance achievements that the best distance has reached, and saves them.
    /// </summary>
    public static void ApplyAchievements()
    {
        foreach (int distance in DISTANCE_ACHIEVEMENTS)
        {
            if (Data.travelledDistanceMax >= distance && !Data.achievements.Contains(distance))
                Data.achievements.Add(distance);
        }
        Save();
    }
    #endregion
}
