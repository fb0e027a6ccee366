// Part of the start (stands in for Unity's scene files): the main scene's in-run screens under the HUD
// (GameScreen, CrashScreen, GameOverScreen with its revive dialog, VehicleTrialScreen) and the coins
// that fly to the counter (CoinBlinger).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the in-run screens under the HUD object from SceneBuilder text specs, in a fixed
    /// order: BuildRunScreens makes the game screen first, then the crash screen, the vehicle trial
    /// screen and the coin blinger, and the game over screen last. Paths marked with '!' are
    /// switched off once their spec is built. Each ability slot gets a hidden group whose Icon
    /// button starts disabled. The three armour icons sit at x = 40 * (i - 1), which gives -40, 0
    /// and 40. The revive dialog's timer image and text fields are set through @ paths to objects
    /// listed earlier in the same spec.
    /// </summary>
    static readonly string[] abilitySlots = { "Missile", "Shield", "Armor", "LMG", "Hourglass" };

    static partial void BuildRunScreens(GameObject hud)
    {
        BuildGameScreen(hud);
        SceneBuilder.Build(hud, @"
            !CrashScreen : RectTransform CrashScreen
            CrashScreen/EndButton : Button
            CrashScreen/EndButton/Text : Text
            CrashScreen/Screenshot : Button
            CrashScreen/Slow : Button TimeControlButton
            CrashScreen/Fast : Button TimeControlButton
            CrashScreen/Slow.TimeControlButton.direction = Slow
            CrashScreen/Fast.TimeControlButton.direction = Fast
            !VehicleTrialScreen : RectTransform VehicleTrialScreen
            VehicleTrialScreen/Name : Text
            VehicleTrialScreen/Try : Button
            VehicleTrialScreen/NoThanks : Button
            CoinBlinger : RectTransform CoinBlinger
            CoinBlinger/Coin : RectTransform Image
            CoinBlinger/Target : RectTransform");
        hud.transform.Find("CoinBlinger/Target").localPosition = new Vector3(440f, 880f, 0f);
        BuildGameOverScreen(hud);
    }

    /// <summary>
    /// The in-run HUD: the ability icons (parked under Root until a slot takes them), three item
    /// slots, the armour row of three icons 40 apart, the camera, screenshot and pause buttons and
    /// the pickup name. Root shows when the run starts.
    /// </summary>
    static void BuildGameScreen(GameObject hud)
    {
        GameObject screen = SceneBuilder.Build(hud, @"
            !GameScreen : RectTransform GameScreen
            !GameScreen/Root : RectTransform
            GameScreen/Root/ItemSlot_01 : RectTransform
            GameScreen/Root/ItemSlot_02 : RectTransform
            GameScreen/Root/ItemSlot_03 : RectTransform
            GameScreen/Root/ArmorDisplay : RectTransform
            GameScreen/Root/ArmorDisplay/0 : RectTransform Image
            GameScreen/Root/ArmorDisplay/1 : RectTransform Image
            GameScreen/Root/ArmorDisplay/2 : RectTransform Image
            GameScreen/Root/PowerupHint : RectTransform
            GameScreen/Root/Camera : RectTransform Image Button
            GameScreen/Root/Camera/Image : RectTransform Image
            GameScreen/Root/Screenshot : RectTransform Image Button
            GameScreen/Root/PickupName : RectTransform Animator
            GameScreen/Root/PickupName/Text : RectTransform Text
            GameScreen/Pause : RectTransform Image Button").transform.Find("GameScreen").gameObject;
        foreach (string ability in abilitySlots)
        {
            SceneBuilder.Build(screen, @"
                !Root/$ : RectTransform OscillatingMover
                Root/$/Image : RectTransform Image
                Root/$/Icon : RectTransform Image Button".Replace("$", ability));
            // The icon's button is off until its pickup is stored.
            screen.transform.Find("Root/" + ability + "/Icon").GetComponent<Button>().enabled = false;
        }
        for (int i = 0; i < 3; i++)
            ((RectTransform)screen.transform.Find("Root/ArmorDisplay/" + i)).anchoredPosition = new Vector2(40f * (i - 1), 0f);
        var gameScreen = screen.GetComponent<GameScreen>();
        // Index 0 is the cockpit view's icon, index 1 the chase view's.
        gameScreen.cameraPerspectiveBikes = new[] { new Sprite { name = "CockpitView" }, new Sprite { name = "ChaseView" } };
        gameScreen.cameraPerspectiveBrakes = gameScreen.cameraPerspectiveBikes;
    }

    /// <summary>
    /// The game over screen: distances, the top row (settings, compass, leaderboard, replay, home),
    /// the bottom row, three banner slots, the banners parked under the screen, the share popup, the
    /// present timer and the timed revive dialog.
    /// </summary>
    static void BuildGameOverScreen(GameObject hud)
    {
        SceneBuilder.Build(hud, @"
            !GameOverScreen : RectTransform Animator GameOverScreen
            GameOverScreen/Distances/Last : Text
            GameOverScreen/Distances/Best : Text
            GameOverScreen/Distances/BestDistanceReward
            GameOverScreen/Settings : Button
            GameOverScreen/Compass : Button
            GameOverScreen/Leaderboard : Button
            GameOverScreen/Leaderboard/GPGLeaderboard
            GameOverScreen/Leaderboard/GPGSignIn
            GameOverScreen/Leaderboard/Image
            GameOverScreen/ReplayKit : Button
            GameOverScreen/Home : Button
            GameOverScreen/BottomRowButtons/VehicleButton : Button
            GameOverScreen/BottomRowButtons/CostumeButton : Button
            GameOverScreen/BottomRowButtons/GhostChallengeButton : Button
            GameOverScreen/BottomRowButtons/RestartButton : Button
            GameOverScreen/BannerSlot_01/Root : RectTransform
            GameOverScreen/BannerSlot_02/Root : RectTransform
            GameOverScreen/BannerSlot_03/Root : RectTransform
            GameOverScreen/PrizeBanner : RectTransform Button
            GameOverScreen/PrizeBanner/NextReward/Text : Text
            GameOverScreen/PrizeBanner/RewardReady
            GameOverScreen/CoinBanner : RectTransform Button
            !GameOverScreen/CoinBanner/Reward
            GameOverScreen/CoinBanner/Reward/Text : Text
            GameOverScreen/CoinBanner/Ready/Coin/Text : Text
            GameOverScreen/PlayFailyTumbler : RectTransform Button
            GameOverScreen/PlayFailyTumbler/Share/Text : Text
            GameOverScreen/PlayFailyBrakes : RectTransform Button
            GameOverScreen/PlayFailyBrakes/Share/Text : Text
            GameOverScreen/PlayFailyRider : RectTransform Button
            GameOverScreen/PlayFailyRider/Share/Text : Text
            GameOverScreen/GhostBanner : RectTransform Button
            GameOverScreen/GhostBanner/RaceGhost
            GameOverScreen/ReplayBanner : RectTransform Button
            GameOverScreen/ReplayBanner/Share
            !GameOverScreen/SharePopup : RectTransform
            GameOverScreen/SharePopup/Root/Header/Exit : Button
            GameOverScreen/SharePopup/Root/InfoFields/TopItemRow/ReplayKit : Button
            GameOverScreen/SharePopup/Root/InfoFields/TopItemRow/WatchReplay : Button
            GameOverScreen/SharePopup/Root/InfoFields/BottomItemRow/ShareReplay : Button
            GameOverScreen/SharePopup/Root/InfoFields/BottomItemRow/ToLeaderboards : Button
            GameOverScreen/Present/Text : Text
            !GameOverScreen/ReviveDialog : RectTransform TimedPopupDialog
            GameOverScreen/ReviveDialog/Dialog/Text : Text
            GameOverScreen/ReviveDialog/Dialog/Timer : Image
            GameOverScreen/ReviveDialog/Dialog/Timer/Text : Text
            GameOverScreen/ReviveDialog/Dialog/Confirm : Button
            GameOverScreen/ReviveDialog/Dialog/Confirm/Text : Text
            GameOverScreen/ReviveDialog/Dialog/Dismiss : Button
            GameOverScreen/ReviveDialog/Dialog/Dismiss/Text : Text
            GameOverScreen/ReviveDialog.TimedPopupDialog.timerImage = @GameOverScreen/ReviveDialog/Dialog/Timer
            GameOverScreen/ReviveDialog.TimedPopupDialog.timerText = @GameOverScreen/ReviveDialog/Dialog/Timer/Text");
    }
}
