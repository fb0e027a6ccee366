using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A run from the main menu to its in-run screens; the run ends with a hit as the engine's physics
/// reports it. The game over screen's revive count and queued ad, and the gamepad mode, are static
/// as they are over a session of the game: each test starts them afresh.
/// </summary>
public abstract class RunScreenTest : MenuTest
{
    protected RunScreenTest()
    {
        SetStatic(typeof(GameOverScreen), "timesSinceLastRevive", 0);
        SetStatic(typeof(GameOverScreen), "reviveAdQueued", false);
        SetStatic(typeof(Gamepad), "usingGamepad", false);
    }

    protected static void SetStatic(System.Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    protected static Vehicle Car
    {
        get { return GameManager.instance.playerVehicle; }
    }

    protected static void Drive(float metres)
    {
        for (float z = 0f; z < metres; z += 5f)
        {
            Car.transform.position += Vector3.forward * Mathf.Min(5f, metres - z);
            Host.Step();
        }
    }

    /// <summary>Hits a wall; the rider rests after a second, and the end screen follows three later.</summary>
    protected static void EndRun()
    {
        Play.Hit(Car, 10f);
        Host.Run(4.5f);
    }

    /// <summary>Restart from the game over screen, turning down a trial offer on the way.</summary>
    protected static void Restart()
    {
        Tap("GameOverScreen/BottomRowButtons/RestartButton");
        if (Find("VehicleTrialScreen").activeSelf)
            Tap("VehicleTrialScreen/NoThanks");
        Host.Run(0.5f);
    }

    /// <summary>Runs of 20 m until a game over offers the revive (an even chance each); its distance.</summary>
    protected static float RunUntilReviveOffered()
    {
        for (int run = 0; run < 40; run++)
        {
            Drive(20f);
            EndRun();
            if (Find("GameOverScreen/ReviveDialog").activeSelf)
                return float.Parse(Text("GameOverScreen/Distances/Last"));
            Restart();
        }
        throw new Xunit.Sdk.XunitException("no revive offered in 40 runs");
    }

    protected static Button ButtonAt(string path)
    {
        return Find(path).GetComponent<Button>();
    }

    protected static string Slot(int slot)
    {
        Transform t = Find("GameScreen/Root/ItemSlot_0" + slot).transform;
        return t.childCount == 0 ? null : t.GetChild(0).name;
    }
}

public class GameScreenTests : RunScreenTest
{
    [Fact]
    public void AbilitiesShowInTheFirstFreeSlot_FillAsTheyRunDown_AndAStoredOneIsUsedOnce()
    {
        Launch();
        Car.abilityManager.SetAdDuration(Vehicle.Ability.LMG, 6);
        StartRun();
        Assert.True(Find("GameScreen/Root").activeSelf);
        Assert.Equal("LMG", Slot(1));

        Car.abilityManager.ActivateAbility(Vehicle.Ability.Shield);
        Assert.Equal("Shield", Slot(2));
        Assert.Equal("SHIELD!", Text("GameScreen/Root/PickupName/Text"));
        Host.Run(5f);
        Assert.Equal(0.5f, Find("GameScreen/Root/ItemSlot_02/Shield/Image").GetComponent<Image>().fillAmount, 2);

        var events = Play.RecordAbilityEvents();
        Tap("GameScreen/Root/ItemSlot_01/LMG/Icon");
        Assert.Equal(new[] { "Shield", "LMG" }, new[] { Slot(1), Slot(2) });
        Assert.Equal("MACHINE GUN!", Text("GameScreen/Root/PickupName/Text"));
        Assert.Equal("not enabled: HUD/GameScreen/Root/ItemSlot_02/LMG/Icon", Commands.Tap("HUD/GameScreen/Root/ItemSlot_02/LMG/Icon"));
        Assert.Equal(new[] { "stored LMG off", "LMG on" }, events);

        // The shield runs out first: the machine gun closes up to the first slot.
        Host.Run(5f);
        Assert.Equal(new[] { "LMG", null }, new[] { Slot(1), Slot(2) });
        Assert.False(Find("GameScreen/Root/Shield").activeSelf);
        Host.Run(1f);
        Assert.Null(Slot(1));

        Car.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        Car.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        Host.Run(0.3f);
        Assert.Null(Slot(1));
        Assert.Equal("ARMOR!", Text("GameScreen/Root/PickupName/Text"));
        Assert.Equal(new[] { true, true, false }, ArmourShown());
        Assert.Equal(1f, Find("GameScreen/Root/ArmorDisplay/1").GetComponent<Image>().color.a);
        // Two of three icons 40 apart: the row moves half a gap to stay centred.
        Assert.Equal(20f, ((RectTransform)Find("GameScreen/Root/ArmorDisplay").transform).anchoredPosition.x);
    }

    [Fact]
    public void TheCameraPauseAndScreenshotButtons_AndThePadsButtons_WhichHideTheOnScreenOnes()
    {
        Launch();
        StartRun();
        Tap("GameScreen/Root/Camera");
        Assert.Equal("CockpitView", Find("GameScreen/Root/Camera/Image").GetComponent<Image>().sprite.name);
        Assert.Equal(1, PlayerPrefs.GetInt("CockpitView"));
        Tap("GameScreen/Pause");
        Assert.Equal(new[] { "PauseScreen" }, Shown());
        GameManager.instance.Pause();
        Tap("GameScreen/Root/Screenshot");
        Assert.Equal(new[] { "ScreenshotScreen" }, Shown());
        GameManager.instance.ScreenshotMode();

        Press("CAMERA");
        Assert.Equal("ChaseView", Find("GameScreen/Root/Camera/Image").GetComponent<Image>().sprite.name);
        Assert.False(Find("GameScreen/Pause").activeSelf);
        Assert.False(Find("GameScreen/Root/Camera").activeSelf);
        Assert.False(Find("GameScreen/Root/Screenshot").activeSelf);
        // MENU and SCREENSHOT take the same lines in HudTests.
        Press("BACK");
        Assert.Equal(new[] { "PauseScreen" }, Shown());
        GameManager.instance.Pause();

        // A touch brings the buttons back.
        Ok(Commands.Click("100 100"));
        Assert.True(Find("GameScreen/Pause").activeSelf);
        Assert.True(Find("GameScreen/Root/Camera").activeSelf);
    }

    [Fact]
    public void ThePadsAction_UsesEveryStoredAbilityOnceTheRunIsUnderWay_AndPausesWhenNoneIsLeft()
    {
        Launch();
        Car.abilityManager.SetAdDuration(Vehicle.Ability.Missiles, 6);
        Car.abilityManager.SetAdDuration(Vehicle.Ability.Hourglass, 6);
        StartRun();
        Press("ACTION");
        Assert.True(Car.abilityManager.HasStoredAbility((int)Vehicle.Ability.Missiles));

        Drive(10f);
        Press("ACTION");
        Assert.False(Car.abilityManager.HasStoredAbility((int)Vehicle.Ability.Missiles));
        Assert.False(Car.abilityManager.HasStoredAbility((int)Vehicle.Ability.Hourglass));
        Assert.Equal(new[] { "Missile", "Hourglass" }, new[] { Slot(1), Slot(2) });
        Assert.Equal(new[] { "GameScreen" }, Shown());

        Press("ACTION");
        Assert.Equal(new[] { "PauseScreen" }, Shown());
    }

    [Fact]
    public void ArmourLostToAHit_FadesOutOfTheRow_AndTheLastIconStaysCentred()
    {
        Launch();
        StartRun();
        Car.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        Host.Run(0.5f);
        Assert.Equal(new[] { true, false, false }, ArmourShown());

        Play.Hit(Car, 10f);
        Assert.False(Car.crashed);
        Host.Step();
        Assert.Equal(new[] { true, false, false }, ArmourShown());
        Assert.True(Find("GameScreen/Root/ArmorDisplay/0").GetComponent<Image>().color.a < 1f);
        Host.Run(0.25f);
        Assert.Equal(new[] { false, false, false }, ArmourShown());
        Assert.Equal(40f, ((RectTransform)Find("GameScreen/Root/ArmorDisplay").transform).anchoredPosition.x);
    }

    static bool[] ArmourShown()
    {
        var shown = new bool[3];
        for (int i = 0; i < 3; i++)
            shown[i] = Find("GameScreen/Root/ArmorDisplay/" + i).activeSelf;
        return shown;
    }
}
