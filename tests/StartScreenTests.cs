/*
 * Exercises the start screen through MenuTest's Launch, EnterMain, Tap and Press: the splash, the
 * theme menu, the showrooms, the ad-earned ability banners, the present countdown, the Back key
 * and the cross-promotion dialog. Main is the path prefix shared by the main menu's controls. A
 * theme change reloads the scene, and the tests detect this by GameManager.instance being
 * replaced. Dispose installs a fresh XPromo, so a promotion set in one test does not reach the
 * next.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class StartScreenTests : MenuTest
{
    const string Main = "StartScreen/Main/";

    public override void Dispose()
    {
        base.Dispose();
        XPromo.instance = new XPromo();
    }

    [Fact]
    public void AClickOffTheCrossPromotion_LeavesTheSplash_ThenAnotherThemeRestartsWithIt_AndStartFadesIntoTheRun()
    {
        ThemeInfo.SetTheme(0);
        Launch();
        // A click at a point away from the cross promotion answers "ok", but the splash stays up
        // until EnterMain.
        Ok(Commands.Click("900 1700"));
        Assert.True(Active("StartScreen/Splash"));
        EnterMain();
        Assert.False(Active("StartScreen/Splash"));
        Assert.Equal("Countryside", Text(Main + "ThemeName/Text"));

        Tap(Main + "ThemeButton");
        Button[] themes = Find(Main + "ThemeMenu").GetComponentsInChildren<Button>();
        // The menu holds five buttons and a background sized 600 by 128. Each theme button's
        // parent takes that theme's icon background colour, and themes 0 and 3 differ.
        Assert.Equal(5, themes.Length);
        Assert.Equal(new Vector2(600f, 128f), ((RectTransform)Find(Main + "ThemeMenu/Background").transform).sizeDelta);
        Assert.Equal(ThemeInfoSet.instance.data[3].themeIconBGColor, themes[3].transform.parent.GetComponent<Image>().color);
        Assert.NotEqual(themes[0].transform.parent.GetComponent<Image>().color, themes[3].transform.parent.GetComponent<Image>().color);
        Tap(Main + "ThemeMenu/Theme2/Button");
        // One second covers the reload into theme 2, which is saved as ThemeIndex 2.
        Host.Run(1f);

        Assert.Equal(2, PlayerPrefs.GetInt("ThemeIndex"));
        Assert.Same(ThemeInfoSet.instance.data[2], ThemeInfo.current);
        Assert.True(Active(Main + "StartButton"));
        Assert.Equal("Winter", Text(Main + "ThemeName/Text"));

        Tap(Main + "StartButton");
        // The Start screen stays up during the fade. Half a second later the Game screen shows and
        // the run has started.
        Assert.Equal(HUDManager.Screen.Start, HUDManager.instance.GetCurrentScreen());
        Host.Run(0.5f);
        Assert.Equal(HUDManager.Screen.Game, HUDManager.instance.GetCurrentScreen());
        Assert.True(GameManager.gameStarted);
    }

    [Fact]
    public void TheChosenTheme_OrTheRandomOne_DoesNotRestart_AndTheRandomOneShowsItsOwnIcon()
    {
        ThemeInfo.SetTheme(1);
        PlayerPrefs.SetInt("ThemeIndex", 1);
        Launch();
        EnterMain();
        GameManager manager = GameManager.instance;

        // Picking the theme that is both current and saved keeps the same GameManager, so no
        // reload happens, and the menu closes.
        Tap(Main + "ThemeButton");
        Tap(Main + "ThemeMenu/Theme1/Button");
        Host.Run(1f);
        Assert.Same(manager, GameManager.instance);
        Assert.False(Active(Main + "ThemeMenu"));

        // Random, chosen over a theme: a restart that draws one of the themes.
        Tap(Main + "ThemeButton");
        Tap(Main + "ThemeMenu/Random/Button");
        Host.Run(1f);
        Assert.NotSame(manager, GameManager.instance);
        // ThemeIndex -1 stores Random. The drawn index lies in 0 to 3, and the button shows the
        // random icon instead of that theme's.
        Assert.Equal(-1, PlayerPrefs.GetInt("ThemeIndex"));
        Assert.InRange(ThemeInfo.currentIndex, 0, 3);
        Assert.Equal("RandomTheme", Find(Main + "ThemeButton/Icon").GetComponent<SdfImage>().sprite.name);
    }

    [Theory]
    [InlineData("VehicleButton", "VehicleSelection")]
    [InlineData("CostumeButton", "CostumeSelection")]
    public void VehiclesAndCostumes_LoadTheirShowroomAfterTheFade(string button, string scene)
    {
        Launch();
        EnterMain();

        Tap(Main + button);
        // While the fade runs, Start cannot be tapped. Half a second later the showroom scene is
        // active.
        Assert.Equal("not interactable: HUD/" + Main + "StartButton", Commands.Tap("HUD/" + Main + "StartButton"));
        Host.Run(0.5f);

        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }

    static string[] Banners()
    {
        // Lists the active ability ad banners in this fixed order.
        return new[] { "ShieldAdBanner", "MissileAdBanner", "LMGAdBanner" }.Where(b => Active(Main + "BannerSlot/Root/" + b)).ToArray();
    }

    [Fact]
    public void AbilityBanners_ShowOnlyForAnAdEarnedAbility_OrWhenAVideoIsAvailable()
    {
        Launch();
        EnterMain();
        // With nothing earned and no rewarded video, no banner shows. Once a video is put up,
        // exactly one does.
        Assert.Empty(Banners());

        AdMediation.PutUpRewardedVideo("Boost", 20);
        Launch();
        string banner = Assert.Single(Banners());
        // The LMG banner is checked against LMG, and either other banner against Shield.
        Vehicle.Ability ability = banner == "LMGAdBanner" ? Vehicle.Ability.LMG : Vehicle.Ability.Shield;
        Assert.True(Active(Main + "BannerSlot/Root/" + banner + "/Ready"));
        Tap(Main + "BannerSlot/Root/" + banner);

        // The tap makes the ability ad-ready. The banner switches to Reward and stops taking taps,
        // and sound stays unmuted.
        Assert.True(GameManager.instance.playerVehicle.abilityManager.IsAdReady(ability));
        Assert.True(Active(Main + "BannerSlot/Root/" + banner + "/Reward"));
        Assert.False(Find(Main + "BannerSlot/Root/" + banner).GetComponent<Button>().IsInteractable());
        Assert.False(GameManager.muted);

        // The earned ability keeps its banner, as a reward, until the next run takes it.
        Launch();
        Assert.Equal(new[] { banner }, Banners());
        Assert.False(Active(Main + "BannerSlot/Root/" + banner + "/Ready"));
        GameManager.instance.playerVehicle.abilityManager.StoreStartAbilities();
    }

    [Fact]
    public void TheGiftCountdown_ShowsTheTimeToTheNextPresent_OrReady()
    {
        Launch();
        // A fresh save counts down from six hours, shown as 5h 59m. A nextPresentTicks of long ago
        // shows READY! instead.
        Assert.Equal("Next present in 5h 59m", Text("StartScreen/Splash/Present/Text"));

        SaveLongAgo("nextPresentTicks");
        Launch();
        Assert.Equal("READY!", Text("StartScreen/Splash/Present/Text"));
    }

    [Fact]
    public void BackOnTheMainMenu_SendsTheAppHome_ButFirstClosesAnOpenNotice()
    {
        Launch();
        EnterMain();
        var notice = Find(Main + "NotificationDialog").GetComponent<NotificationPopup>();
        notice.Show("Hello");
        Assert.Equal("Hello", Text(Main + "NotificationDialog/Dialog/Text"));

        // The first Back only closes the notice. The second starts exactly one intent, MAIN with
        // the HOME category.
        Press("BACK");
        Assert.False(notice.gameObject.activeSelf);
        Assert.Empty(AndroidBridge.startedIntents);

        Press("BACK");
        AndroidBridge.Intent home = Assert.Single(AndroidBridge.startedIntents);
        Assert.Equal("android.intent.action.MAIN", home.action);
        Assert.Equal(new[] { "android.intent.category.HOME" }, home.categories);
    }

    [Fact]
    public void ACrossPromotion_AsksFirst_AndOpensItsPageOnlyOnYes()
    {
        XPromo.instance.xPromotionURL = "http://127.0.0.1/other";
        XPromo.instance.xPromoGame = "Other Game";
        XPromo.instance.xPromoStudio = "Studio";
        Launch();
        Assert.Equal("Other Game", Text("StartScreen/Splash/XPromoButton/Text"));

        // The dialog combines the game and studio names. Dismiss opens nothing and hides the
        // dialog, while Confirm opens the set URL and keeps the splash showing.
        Tap("StartScreen/Splash/XPromoButton");
        Assert.Equal("Check out Other Game by Studio!", Text("YesNoDialog/Dialog/Text"));
        Tap("YesNoDialog/Dialog/Dismiss");
        Assert.Null(Host.LastOpenedUrl);
        Assert.False(Active("YesNoDialog"));

        Tap("StartScreen/Splash/XPromoButton");
        Tap("YesNoDialog/Dialog/Confirm");
        Assert.Equal("http://127.0.0.1/other", Host.LastOpenedUrl);
        Assert.True(Active("StartScreen/Splash"));
    }
}
