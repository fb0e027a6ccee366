using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the main scene: puts the player's vehicle at the start when the scene loads, starts the
/// run, follows its distance, and pauses, mutes, restarts and changes scenes.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Scene 1 is always the main scene in build order; the showrooms are loaded by name.
    /// </summary>
    public const int mainScene = 1;
    public const string vehicleSelectionScene = "VehicleSelection";
    public const string costumeSelectionScene = "CostumeSelection";

    /// <summary>
    /// Seconds by which DelayInterstitialAd puts the next interstitial back.
    /// </summary>
    public const float interstitialDelay = 180f;
    const float fadeDuration = 0.25f;

    public static GameManager instance;

    public static event Action onPaused;
    public static event Action onUnPaused;
    public static event Action onScreenShotToggled;
    public static event Action onGameStarted;

    public static bool gameStarted;
    public static bool gameOver;
    public static bool reviving;
    public static bool muted;
    /// <summary>
    /// No interstitial ad is due before this time (UTC).
    /// </summary>
    public static DateTime nextInterstitialTime = DateTime.MinValue;

    public Vehicle playerVehicle;
    public bool screenshotMode;
    public bool paused;
    public Vector3 startPos;
    public Quaternion startRot;
    public float bestDistanceAtStart;

    float distanceAtStart;
    float timeScaleBeforePause = 1f;

    void Awake()
    {
        instance = this;
        gameStarted = false;
        gameOver = false;
        Time.timeScale = 1f;

        // The manager's own transform marks the start of the road.
        startPos = transform.position;
        startRot = transform.rotation;
        bestDistanceAtStart = GameData.GetTravelledDistanceMax();

        SpawnPlayerVehicle();
    }

    void OnEnable()
    {
        Driver.OnBecameRested += OnDriverRested;
        Vehicle.onVehicleCliffed += OnVehicleCliffed;
    }

    void OnDisable()
    {
        Driver.OnBecameRested -= OnDriverRested;
        Vehicle.onVehicleCliffed -= OnVehicleCliffed;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// The saved vehicle (or the trial vehicle), with the saved rider in the rider's saved costume.
    /// </summary>
    void SpawnPlayerVehicle()
    {
        int vehicleIndex = GameData.GetVehicle();
        int driver = GameData.GetDriver();
        VehicleInfo info = VehicleInfoSet.instance.data[vehicleIndex];

        GameObject vehicleObj = Instantiate(Resources.Load<GameObject>(info.GetPrefabPath()));
        playerVehicle = vehicleObj.GetComponent<Vehicle>();
        playerVehicle.vehicleInfo = info;
        playerVehicle.SetDriverIndex(driver);
        playerVehicle.MoveVehicle(startPos, startRot);
        playerVehicle.myDriver.ApplyCostume(GameData.GetCostume(driver));
    }

    public void StartGameIntro()
    {
        gameStarted = true;
        // A revived run goes on from the distance GameData.Revive set; any other starts at 0.
        distanceAtStart = reviving ? GameData.travelledDistance : 0f;
        GameData.travelledDistance = distanceAtStart;
        reviving = false;

        BrakesReplayManager.NotifyOnGameStart();
        // A played-back run gets its abilities from the replay.
        if (!BrakesReplayManager.PlayingReplay())
            playerVehicle.abilityManager.StoreStartAbilities();

        if (onGameStarted != null)
            onGameStarted();

        WorldBuilder.instance.StartBuild(playerVehicle.transform);
    }

    void Update()
    {
        // The distance follows the vehicle along the road until it crashes.
        if (gameStarted && !playerVehicle.crashed)
            GameData.travelledDistance = distanceAtStart + playerVehicle.transform.position.z - startPos.z;
    }

    void OnDriverRested()
    {
        HUDManager.instance.ShowDelayedGameOverScreen();
    }

    /// <summary>
    /// A vehicle off a cliff keeps its rider, so no rest comes: the run ends from here.
    /// </summary>
    void OnVehicleCliffed()
    {
        HUDManager.instance.ShowDelayedGameOverScreen();
    }

    public void Pause()
    {
        paused = !paused;
        if (paused)
        {
            // The scale in force (slow motion, say) comes back on unpause.
            timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0f;
            if (onPaused != null)
                onPaused();
        }
        else
        {
            Time.timeScale = timeScaleBeforePause;
            if (onUnPaused != null)
                onUnPaused();
        }
    }

    public void ScreenshotMode()
    {
        screenshotMode = !screenshotMode;
        if (onScreenShotToggled != null)
            onScreenShotToggled();
    }

    public static void MuteGame()
    {
        muted = true;
    }

    public static void UnmuteGame()
    {
        muted = false;
    }

    public static void DelayInterstitialAd()
    {
        nextInterstitialTime = DateTime.UtcNow.AddSeconds(interstitialDelay);
    }

    /// <summary>
    /// Sets how the main scene starts next time it loads: straight into a run, or at the start
    /// screen.
    /// </summary>
    public static void ConfigureNextScene(bool quickRestart)
    {
        StartScreen.quickRestart = quickRestart;
    }

    /// <summary>
    /// Reloads the main scene. After a theme change the pooled sections drop the old theme, and a
    /// random theme preference draws the new run's theme.
    /// </summary>
    public void Restart(bool themeChanged, bool fade)
    {
        if (themeChanged)
        {
            if (ThemeInfo.GetThemePreference() < 0)
                ThemeInfo.SetRandomTheme();
            WorldBuilder.ThemeTearDown();
        }
        LeaveScene(fade, () => SceneManager.LoadScene(mainScene));
    }

    /// <summary>
    /// Opens the vehicle showroom, from the game over screen or from the start screen (the showroom
    /// is the same for both). When the screen is already faded out (a finished trial found at the
    /// start), it loads at once.
    /// </summary>
    public void LoadVehicleSelectionScene(bool fromGameOver = false, bool alreadyFaded = false)
    {
        LeaveScene(!alreadyFaded, () => SceneManager.LoadScene(vehicleSelectionScene));
    }

    /// <summary>
    /// Opens the costume showroom, from the game over screen or from the start screen.
    /// </summary>
    public void LoadCostumeSelectionScene(bool fromGameOver)
    {
        LeaveScene(true, () => SceneManager.LoadScene(costumeSelectionScene));
    }

    void LeaveScene(bool fade, Action load)
    {
        if (fade)
            Fader.instance.FadeOut(fadeDuration, true, load);
        else
            load();
    }

    public GameObject CreateGhost(GameObject prefab)
    {
        GameObject ghost = Instantiate(prefab);
        ghost.name = "Ghost";
        return ghost;
    }
}
