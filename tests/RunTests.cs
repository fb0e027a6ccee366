/*
 * Drives whole runs in the main scene and checks what the Player would see: the saved vehicle and
 * driver, the distance counter, world sections added ahead and dropped behind, crashes, falls,
 * pause and slow motion. The static Play helpers hold the calls that tests repeat. Load steps one
 * frame after loading the scene so that playerVehicle can be read, and Start also begins the
 * intro. Tests fake movement by shifting the vehicle's transform and calling Host.Step, so each
 * distance check follows from the metres added between steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The run as the Player joins it: the main scene, its vehicle, and what physics would deliver.</summary>
static class Play
{
    public static Vehicle Load(string vehicleId = null)
    {
        // A null id keeps whatever vehicle the save game already holds.
        if (vehicleId != null)
            GameData.SetVehicle(VehicleInfoSet.instance.GetIndex(vehicleId));
        SceneManager.LoadScene(GameManager.mainScene);
        // One step lets the loaded scene set up GameManager.instance before its playerVehicle is
        // read.
        Host.Step();
        return GameManager.instance.playerVehicle;
    }

    public static Vehicle Start(string vehicleId = null)
    {
        Vehicle vehicle = Load(vehicleId);
        GameManager.instance.StartGameIntro();
        return vehicle;
    }

    public static void Hit(Vehicle vehicle, float speed)
    {
        Commands.Hit(vehicle, speed);
    }

    /// <summary>Records the abilities' status events, e.g. "Shield on", "stored LMG off".</summary>
    public static List<string> RecordAbilityEvents()
    {
        // Each event becomes one string: the ability, then on or off, with "stored" in front for
        // the stored slot. The returned list keeps filling as later events fire.
        var events = new List<string>();
        VehicleAbilityManager.onPickupStatusChanged += (a, on) => events.Add(a + (on ? " on" : " off"));
        VehicleAbilityManager.onStoredPickupStatusChanged += (a, on) => events.Add("stored " + a + (on ? " on" : " off"));
        return events;
    }

    public static int Count(string objectName)
    {
        // Names must match exactly, so instantiated prefabs are counted with their (Clone) suffix,
        // as in Pickup(Clone).
        return Host.ActiveObjects().FindAll(go => go.name == objectName).Count;
    }
}

public class RunTests : TestHost
{
    [Fact]
    public void TheSavedVehicleRunsTheRoadAndPausesAndShowsScreenshots()
    {
        // The choices go through Save and Load, so Play.Load meets them as read back from the save
        // file.
        GameData.SetVehicle(VehicleInfoSet.instance.GetIndex("hatchback"));
        GameData.SetDriver(1);
        GameData.SetCostume(1, CostumeInfoSet.instance.GetIndex("pilot"));
        GameData.Save();
        GameData.Load();

        Vehicle car = Play.Load();
        Assert.Equal("hatchback", car.vehicleInfo.id);
        Assert.Equal(new Vector3(0f, 0.5f, 10f), car.transform.position);
        // Driver 1 is the female rider, and the male rider in the same vehicle is switched off.
        Assert.Equal("DriverFemale", car.myDriver.name);
        Assert.False(car.transform.Find("DriverMale").gameObject.activeSelf);
        Assert.StartsWith("pilot Torso", car.myDriver.transform.Find("Pelvis/Torso").GetComponent<MeshFilter>().sharedMesh.name);

        int started = 0, paused = 0, unpaused = 0, shots = 0;
        GameManager.onGameStarted += () => started++;
        GameManager.instance.StartGameIntro();
        Assert.True(GameManager.gameStarted);
        Assert.Equal(1, started);
        WorldBuilder world = WorldBuilder.instance;
        float end = world.GetLastSection().GetEndPoint().position.z;
        WorldSection first = world.GetFirstSection();
        // Before the vehicle moves, the world must already reach at least minDistanceFromEnd
        // beyond it.
        Assert.True(end - car.transform.position.z >= world.minDistanceFromEnd);

        // Fifty steps of 6 m give 300 m. The world must then end further on than before and must
        // have replaced its first section.
        for (int i = 0; i < 50; i++)
        {
            car.transform.position += Vector3.forward * 6f;
            Host.Step();
        }
        Assert.Equal(300f, GameData.travelledDistance, 3);
        Assert.True(world.GetLastSection().GetEndPoint().position.z > end);
        Assert.NotSame(first, world.GetFirstSection());

        GameManager.onPaused += () => paused++;
        GameManager.onUnPaused += () => unpaused++;
        GameManager.onScreenShotToggled += () => shots++;
        // Pause toggles: the first call stops time at scale 0 and the second restores 1.
        // ScreenshotMode toggles the same way and raises its event on both calls, hence (1, 1, 2).
        GameManager.instance.Pause();
        Assert.True(GameManager.instance.paused);
        Assert.Equal(0f, Time.timeScale);
        GameManager.instance.Pause();
        Assert.False(GameManager.instance.paused);
        Assert.Equal(1f, Time.timeScale);
        GameManager.instance.ScreenshotMode();
        Assert.True(GameManager.instance.screenshotMode);
        GameManager.instance.ScreenshotMode();
        Assert.False(GameManager.instance.screenshotMode);
        Assert.Equal((1, 1, 2), (paused, unpaused, shots));
    }

    [Fact]
    public void TheDriveCommandMovesTheVehicleAlongTheRoadAndTakesThePickupsItMeets()
    {
        Play.Load();
        // Before the start and while paused, Drive answers with a reason instead of "ok". The
        // paused refusal leaves the 300 m untouched.
        Assert.StartsWith("the run has not started", Commands.Drive(10f));
        GameManager.instance.StartGameIntro();
        Ok(Commands.Drive(300f));
        Assert.Equal(300f, GameData.travelledDistance, 3);
        // Driving 300 m must leave at least one Pickup(Clone) active along the road.
        Assert.True(Play.Count("Pickup(Clone)") > 0);
        GameManager.instance.Pause();
        Assert.StartsWith("the game is paused", Commands.Drive(10f));
        Assert.Equal(300f, GameData.travelledDistance, 3);
    }

    [Fact]
    public void ARevivedRunGoesOnFromItsDistanceAndTheNextStartsAtNought()
    {
        // With reviving set, the revived 150 m carries into the start, so 20 m more reads 170. The
        // second Start has no revive before it, so it counts from 0 and the same 20 m reads 20.
        GameManager.reviving = true;
        GameData.Revive(150f);
        Vehicle car = Play.Start();
        car.transform.position += Vector3.forward * 20f;
        Host.Step();
        Assert.Equal(170f, GameData.travelledDistance, 3);

        car = Play.Start();
        car.transform.position += Vector3.forward * 20f;
        Host.Step();
        Assert.Equal(20f, GameData.travelledDistance, 3);
    }

    [Fact]
    public void AHardHitOnTheRunCrashesTheVehicleAndThrowsTheRider()
    {
        int crashes = 0;
        Vehicle.onVehicleCrashed += () => crashes++;
        Vehicle car = Play.Load();
        // Before the run starts, even a hit at 20 does not crash the vehicle.
        Play.Hit(car, 20f);
        Assert.False(car.crashed);

        GameManager.instance.StartGameIntro();
        // crashSpeed is inclusive: 0.1 below it does nothing, while exactly crashSpeed crashes
        // once.
        Play.Hit(car, car.crashSpeed - 0.1f);
        Assert.False(car.crashed);
        Play.Hit(car, car.crashSpeed);
        Assert.True(car.crashed);
        Assert.Equal(1, crashes);
        // The crash unparents the driver and makes its pelvis non-kinematic, so physics throws it.
        // One Crash(Clone) effect appears.
        Assert.Null(car.myDriver.transform.parent);
        Assert.False(car.myDriver.pelvis.isKinematic);
        Assert.Equal(1, Play.Count("Crash(Clone)"));

        // The distance stays where the crash left it.
        float distance = GameData.travelledDistance;
        car.transform.position += Vector3.forward * 20f;
        Host.Step();
        Assert.Equal(distance, GameData.travelledDistance);
    }

    [Fact]
    public void FallingOffTheRoadEndsTheRunWithTheRiderAboard()
    {
        int cliffs = 0, crashes = 0;
        Vehicle.onVehicleCliffed += () => cliffs++;
        Vehicle.onVehicleCrashed += () => crashes++;
        Vehicle car = Play.Start();
        // Sinking to 1 m short of cliffDepth is not yet a fall. Two more metres put it 1 m past,
        // which crashes the vehicle through the cliff event alone, and the driver stays parented
        // to the vehicle.
        car.transform.position += Vector3.down * (car.cliffDepth - 1f);
        Host.Step();
        Assert.False(car.crashed);
        car.transform.position += Vector3.down * 2f;
        Host.Step();
        Assert.True(car.crashed);
        Assert.Equal((1, 0), (cliffs, crashes));
        Assert.Same(car.transform, car.myDriver.transform.parent);
    }

    [Fact]
    public void UnpausingBringsBackTheSlowMotionInForce()
    {
        Vehicle car = Play.Start();
        // Unpausing with the Hourglass active must restore its slowed time scale, not 1.
        car.abilityManager.ActivateAbility(Vehicle.Ability.Hourglass);
        GameManager.instance.Pause();
        GameManager.instance.Pause();
        Assert.Equal(car.abilityManager.hourglassTimeScale, Time.timeScale);
    }
}
