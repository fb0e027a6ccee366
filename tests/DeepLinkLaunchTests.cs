/*
 * Checks deep links that open the vehicle and costume showrooms. A link can come as launch intent
 * data before Launch, through Commands.Link while the game runs, or while a showroom is open; in
 * the last case it is followed once the player is back in the main menu. Unknown ids and indexes,
 * including a negative one, leave the game on the main scene's start screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class DeepLinkLaunchTests : MenuTest
{
    static string Shown(string path)
    {
        // The text of the UI Text component at a hierarchy path, such as a showroom's name label.
        return Host.FindByPath(path).GetComponent<Text>().text;
    }

    /// <summary>A fresh start of the game opened with the link, and the time it takes to follow it.</summary>
    static void LaunchWith(string link)
    {
        Host.LaunchIntentData = link;
        Launch();
        // Half a second of frames gives the game time to follow the link.
        Host.Run(0.5f);
    }

    [Fact]
    public void AVehicleLink_OpensTheVehicleShowroomOnThatVehicle()
    {
        LaunchWith("failyrider://vehicle/pickup");

        Assert.Equal("VehicleSelection", SceneManager.GetActiveScene().name);
        Assert.Equal("Pickup Truck", Shown("Canvas/VehicleScreen/CarName"));
    }

    [Theory]
    [InlineData("failyrider://costume/3")]
    [InlineData("failyrider://costume/pilot")]
    public void ACostumeLink_ByIndexOrId_OpensTheCostumeShowroomOnThatCostume(string link)
    {
        LaunchWith(link);

        Assert.Equal("CostumeSelection", SceneManager.GetActiveScene().name);
        Assert.Equal("Pilot", Shown("Canvas/CostumeScreen/CostumeName"));
    }

    [Theory]
    [InlineData("failyrider://vehicle/hovercraft")]
    [InlineData("failyrider://vehicle/8")]
    [InlineData("failyrider://costume/-1")]
    public void AnUnknownVehicleOrCostume_IsLeftAlone(string link)
    {
        LaunchWith(link);

        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(HUDManager.Screen.Start, HUDManager.instance.GetCurrentScreen());
    }

    [Fact]
    public void ALinkThatOpensTheRunningGame_IsHandledOnItsReturn()
    {
        Launch();
        Ok(Commands.Link("failyrider://vehicle/scooter"));
        Host.Run(0.5f);

        Assert.Equal("VehicleSelection", SceneManager.GetActiveScene().name);
        Assert.Equal("Scooter", Shown("Canvas/VehicleScreen/CarName"));
    }

    [Fact]
    public void ALinkThatComesWhileAShowroomIsOpen_IsHandledBackInTheMainMenu()
    {
        Launch();
        EnterMain();
        Tap("StartScreen/Main/CostumeButton");
        Host.Run(0.5f);
        // The link arrives while the costume showroom is open, and the Back tap then returns to
        // the main menu.
        Ok(Commands.Link("failyrider://vehicle/tank"));
        Ok(Commands.Tap("Canvas/CostumeScreen/Back"));
        // One second covers both the return to the main menu and the switch to the vehicle
        // showroom.
        Host.Run(1f);

        Assert.Equal("VehicleSelection", SceneManager.GetActiveScene().name);
        Assert.Equal("Tank", Shown("Canvas/VehicleScreen/CarName"));
    }
}
