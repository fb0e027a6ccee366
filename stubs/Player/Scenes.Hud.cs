// Part of the start (stands in for Unity's scene files): the main scene's HUD canvas with its event
// system, HUDManager, the shared overlay, every screen HUDManager names (the in-run ones come from
// BuildRunScreens), the dialogs beside them and the easter egg's trigger.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The screens that have no script of their own; HUDManager shows and hides them.
    static readonly string[] blankScreens =
    {
        "PauseScreen", "DraranorScreen", "ScreenshotScreen", "PlayGamesScreen", "ReviveStartScreen"
    };

    // The credits as the scene's text holds them, in English; CreditsScreen translates the headings.
    const string credits = "Created By\n\nProducers\nLead Designer\nLead Programmer\nLead 3D Artist\n" +
        "Programming\n3D Art\nMarketing & Social Media\nAnimation\nAudio\n2D Art & Concept\nMusic";

    static partial void BuildRunScreens(GameObject hud);

    static partial void BuildHud()
    {
        SceneBuilder.Build(@"
            EventSystem : EventSystem
            EasterEggTrigger : BoxCollider
            HUD : RectTransform Canvas HUDManager
            HUD/CommonScreen : RectTransform CommonScreen
            HUD/CommonScreen/Distance : Text
            HUD/CommonScreen/EffectUI/Missiles : Image
            HUD/CommonScreen/EffectUI/Shield : Image
            HUD/CommonScreen/EffectUI/Armor : Image
            HUD/CommonScreen/EffectUI/LMG : Image
            HUD/CommonScreen/EffectUI/Hourglass : Image");
        GameObject hud = Host.FindByPath("HUD");
        foreach (string screen in blankScreens)
            SceneBuilder.Build(hud, "!" + screen + " : RectTransform");
        // The scene wires the pause screen's button to unpause and the screenshot screen's to leave it.
        var manager = Host.FindByPath("GameManager").GetComponent<GameManager>();
        SceneBuilder.Build(hud, "PauseScreen/Resume : Button\nScreenshotScreen/Exit : Button");
        hud.transform.Find("PauseScreen/Resume").GetComponent<Button>().onClick.AddListener(manager.Pause);
        hud.transform.Find("ScreenshotScreen/Exit").GetComponent<Button>().onClick.AddListener(manager.ScreenshotMode);
        BuildStartScreen(hud);
        // Built after the start screen, so that the start screen that the settings' BACK shows does
        // not read the same press in that frame (and send the app home).
        SceneBuilder.Build(hud, @"
            !SettingsScreen : RectTransform SettingsScreen
            SettingsScreen/Back : Button
            SettingsScreen/Credits : Button
            !PresentCollectScreen : RectTransform PresentCollectScreen
            PresentCollectScreen/Collect : Button
            !GiftCollectScreen : RectTransform PresentCollectScreen
            GiftCollectScreen/Collect : Button
            !PrizeScreen : RectTransform PrizeScreen
            PrizeScreen/Name : Text
            PrizeScreen/Back : Button
            !CreditsScreen : RectTransform CreditsScreen
            CreditsScreen/Back : Button
            CreditsScreen/Text (1)/RiderCredits : Text");
        hud.transform.Find("CreditsScreen/Text (1)/RiderCredits").GetComponent<Text>().text = credits;
        BuildRunScreens(hud);
        // The dialogs and pack screens lie over the screens. YesNoDialog is a timed dialog left
        // without a timeout: a plain yes/no for the start screen's cross-promotion and the game over
        // screen's questions.
        SceneBuilder.Build(hud, @"
            AllPacksScreen : AllPacksScreen
            !PackContentsScreen : RectTransform PackContentsScreen
            PackContentsScreen/Title : Text
            PackContentsScreen/Description : Text
            PackContentsScreen/Items : Text
            PackContentsScreen/Back : Button
            !YesNoDialog : RectTransform TimedPopupDialog
            YesNoDialog/Dialog/Text : Text
            YesNoDialog/Dialog/Confirm : Button
            YesNoDialog/Dialog/Confirm/Text : Text
            YesNoDialog/Dialog/Dismiss : Button
            YesNoDialog/Dialog/Dismiss/Text : Text");
    }

    /// <summary>
    /// The splash (tap icon, present countdown, cross-promotion button at the top right) and the main
    /// menu (its buttons, the theme name and menu with one slot a theme and the random slot last,
    /// the ad banners, the notices).
    /// </summary>
    static void BuildStartScreen(GameObject hud)
    {
        SceneBuilder.Build(hud, @"
            !StartScreen : RectTransform Animator StartScreen
            StartScreen/Splash/TapIcon/ControllerButton : Button
            StartScreen/Splash/Present/Text : Text
            StartScreen/Splash/XPromoButton : RectTransform Button Image
            StartScreen/Splash/XPromoButton/Text : Text
            StartScreen/Main/NotificationArea : NotificationArea
            StartScreen/Main/SettingsButton : Button
            StartScreen/Main/AutoRecordButton : Button
            StartScreen/Main/ThemeName : Animator
            StartScreen/Main/ThemeName/Text : Text
            !StartScreen/Main/ThemeMenu
            StartScreen/Main/ThemeMenu/Background : RectTransform Image
            StartScreen/Main/ThemeButton : Button
            StartScreen/Main/ThemeButton/Icon : SdfImage
            StartScreen/Main/VehicleButton : Button
            StartScreen/Main/StartButton : Button
            StartScreen/Main/CostumeButton : Button
            StartScreen/Main/CompassButton : Button
            StartScreen/Main/NotificationDialog : NotificationPopup
            StartScreen/Main/NotificationDialog/Dialog/Text : Text
            StartScreen/Main/NotificationDialog/Dialog/Confirm : Button
            StartScreen/Main/BannerSlot : Animator
            StartScreen/Main/BannerSlot/Root");
        Transform main = hud.transform.Find("StartScreen/Main");
        foreach (string slot in new[] { "Theme0", "Theme1", "Theme2", "Theme3", "Random" })
            SceneBuilder.Build(main.gameObject, "ThemeMenu/" + slot + " : Image\nThemeMenu/" + slot + "/Button : Button SdfImage");
        // A banner offers its video (Ready) until the reward is earned (Reward).
        foreach (string banner in new[] { "ShieldAdBanner", "MissileAdBanner", "LMGAdBanner" })
            SceneBuilder.Build(main.gameObject, "BannerSlot/Root/" + banner + " : Button\nBannerSlot/Root/" + banner + "/Ready\n!BannerSlot/Root/" + banner + "/Reward");
        main.Find("ThemeButton/Icon").GetComponent<SdfImage>().sprite = new Sprite { name = "RandomTheme" };

        Transform splash = hud.transform.Find("StartScreen/Splash");
        // The canvas's units are screen pixels (origin bottom left).
        var xPromo = (RectTransform)splash.Find("XPromoButton");
        xPromo.localPosition = new Vector3(900f, 1700f, 0f);
        xPromo.sizeDelta = new Vector2(240f, 240f);
        // The scene wires the splash's tap icon (the gamepad's first button) to the main menu.
        var startScreen = hud.transform.Find("StartScreen").GetComponent<StartScreen>();
        splash.Find("TapIcon/ControllerButton").GetComponent<Button>().onClick.AddListener(startScreen.EnterMain);
    }
}
