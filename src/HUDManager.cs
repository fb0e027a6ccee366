/*
 * Switches the HUD between full-screen panels. Each Screen value above None indexes screenNames,
 * and Awake finds the child of that name. GoToScreen deactivates the current panel, activates the
 * new one and remembers the previous screen. Vehicle and GameManager events drive the switches.
 * After a crash, ShowDelayedGameOverScreen waits three seconds before GoToEndScreen picks between
 * the present screens and game over.
 */
using System.Collections;
using UnityEngine;

public class HUDManager : MonoBehaviour
{
    public static HUDManager instance;

    public enum Screen
    {
        /// <summary>
        /// None is -1 so that VehicleTrial is 0 and every other value lines up with its entry in
        /// screenNames. A new screen needs a name at the same position.
        /// </summary>
        None = -1,
        VehicleTrial,
        PresentCollect,
        GiftCollect,
        Start,
        Game,
        Pause,
        Crashed,
        GameOver,
        Prize,
        Settings,
        Credits,
        Draranor,
        Screenshot,
        PlayGames,
        ReviveStart
    }

    private static readonly string[] screenNames = new[]
    {
        "VehicleTrialScreen",
        "PresentCollectScreen",
        "GiftCollectScreen",
        "StartScreen",
        "GameScreen",
        "PauseScreen",
        "CrashScreen",
        "GameOverScreen",
        "PrizeScreen",
        "SettingsScreen",
        "CreditsScreen",
        "DraranorScreen",
        "ScreenshotScreen",
        "PlayGamesScreen",
        "ReviveStartScreen"
    };

    private const float endScreenDelay = 3f;
    private GameObject[] screens;
    /// <summary>
    /// Set while a fade toward a present screen runs, so repeated GoToEndScreen calls are ignored
    /// until the fade callback clears it.
    /// </summary>
    private bool fadingToEndScreen;
    private Screen currentScreen = Screen.None;
    private Screen lastScreen = Screen.None;

    public Screen GetCurrentScreen()
        => currentScreen;

    public Screen GetLastScreen()
        => lastScreen;

    private void Awake()
    {
        instance = this;

        screens = new GameObject[screenNames.Length];

        for (int i = 0; i < screenNames.Length; i++)
        {
            var t = transform.Find(screenNames[i]);
            if (t)
            {
                screens[i] = t.gameObject;
            }
        }
    }

    private void Start()
    {
        GoToScreen(Screen.Start);
    }

    private void OnEnable()
    {
        Vehicle.onVehicleCrashed += ShowCrashedScreen;
        Vehicle.onVehicleCliffed += ShowCrashedScreen;
        GameManager.onPaused += Paused;
        // Both pause events go to Paused, which reads GameManager.paused to choose the target
        // screen.
        GameManager.onUnPaused += Paused;
        GameManager.onScreenShotToggled += Screenshot;
    }

    private void OnDisable()
    {
        Vehicle.onVehicleCrashed -= ShowCrashedScreen;
        Vehicle.onVehicleCliffed -= ShowCrashedScreen;
        GameManager.onPaused -= Paused;
        GameManager.onUnPaused -= Paused;
        GameManager.onScreenShotToggled -= Screenshot;
    }

    private void ShowCrashedScreen()
    {
        // Only leaves the Game screen, so a crash during screenshot mode or under another panel
        // does not switch screens.
        if (!GameManager.instance.screenshotMode && currentScreen == Screen.Game)
        {
            GoToScreen(Screen.Crashed);
        }
    }

    public void ShowDelayedGameOverScreen()
    {
        StartCoroutine(DelayEndScreen());
    }

    private IEnumerator DelayEndScreen()
    {
        // WaitForSeconds uses scaled time, so the delay stretches if the game is slowed.
        yield return new WaitForSeconds(endScreenDelay);

        if (GameManager.instance.screenshotMode)
        {
            GameManager.instance.ScreenshotMode();
        }

        // Continues only if the crash screen is still showing; reaching any other screen meanwhile
        // cancels the end screen.
        if (instance.GetCurrentScreen() == Screen.Crashed)
            GoToEndScreen();
    }

    public void GoToEndScreen()
    {
        if (fadingToEndScreen)
        {
            return;
        }

        CommonScreen.instance.CloseEffectUI();

        // Order of choice: a seasonal present first, then a present once TimeToNextPresent is zero
        // or negative. Otherwise it goes to game over at once with no fade.
        if (Seasons.usingPresents && GameData.EligibleForPresentForSeason())
        {
            fadingToEndScreen = true;
            Fader.instance.FadeOut(0.2f, false, () =>
            {
                fadingToEndScreen = false;
                instance.GoToScreen(Screen.GiftCollect);
            });
        }
        else if (GameData.TimeToNextPresent() <= System.TimeSpan.Zero)
        {
            fadingToEndScreen = true;
            Fader.instance.FadeOut(0.2f, false, () =>
            {
                fadingToEndScreen = false;
                instance.GoToScreen(Screen.PresentCollect);
            });
        }
        else
        {
            GoToScreen(Screen.GameOver);
        }
    }

    private void Paused()
    {
        GoToScreen(GameManager.instance.paused? Screen.Pause : Screen.Game);
    }

    private void Screenshot()
    {
        // Leaving screenshot mode returns to Game while driving, or to Crashed after a crash or
        // during a replay.
        if (!GameManager.instance.playerVehicle.crashed && !BrakesReplayManager.PlayingReplay())
        {
            GoToScreen(GameManager.instance.screenshotMode ? Screen.Screenshot : Screen.Game);
        }
        else
        {
            GoToScreen(GameManager.instance.screenshotMode ? Screen.Screenshot : Screen.Crashed);
        }
    }

    /// <summary>
    /// Example: Game to Pause hides Game, sets lastScreen to Game and shows Pause. Requesting the
    /// current screen does nothing, and None only hides the current panel.
    /// </summary>
    public void GoToScreen(Screen screenId)
    {
        if (screenId == currentScreen)
        {
            return;
        }

        if (currentScreen >= 0)
        {
            screens[(int)currentScreen].SetActive(false);
        }

        lastScreen = currentScreen;
        currentScreen = screenId;

        if (screenId >= 0)
        {
            screens[(int)screenId].SetActive(true);
        }
    }
}
