/*
 * Drives a vehicle's ability manager through a run in the test host and checks when abilities
 * switch on and off. Each test starts a run with Play, advances simulated time with Host.Run, and
 * compares the ability events that Play records, in order, with an expected list. The tests cover
 * a timed shield with its effect, an ad-earned ability stored for the next run, armour points that
 * absorb hits after the shield has taken its share, and a crash that ends running abilities and
 * restores Time.timeScale.
 */
using UnityEngine;
using Xunit;

public class AbilityTests : TestHost
{
    [Fact]
    public void AbilitiesRunOutAndAnAdEarnedOneWaitsStoredForTheNextRun()
    {
        var events = Play.RecordAbilityEvents();
        VehicleAbilityManager abilities = Play.Start().abilityManager;
        GameObject shieldFX = abilities.transform.Find("Body/FX/ShieldFX").gameObject;

        abilities.ActivateAbility(Vehicle.Ability.Shield);
        Assert.True(shieldFX.activeSelf);
        Host.Run(5f);
        // Half the shield's time is left after 5 s, so it lasts about 10 s; precision 1 compares
        // to one decimal place.
        Assert.Equal(0.5f, abilities.GetNormalizedTimeRemaining(Vehicle.Ability.Shield), 1);
        // 5.1 s more takes the total past 10 s, so the shield has ended and its effect object is
        // hidden.
        Host.Run(5.1f);
        Assert.False(shieldFX.activeSelf);
        Assert.Equal(0f, abilities.GetNormalizedTimeRemaining(Vehicle.Ability.Shield));
        Assert.Equal(new[] { "Shield on", "Shield off" }, events);

        abilities.SetAdDuration(Vehicle.Ability.LMG, 5);
        Assert.True(abilities.IsAdReady(Vehicle.Ability.LMG));
        // The same list goes on recording after Clear, so from here it collects only the second
        // run's events.
        events.Clear();
        abilities = Play.Start().abilityManager;
        // The new run has turned the ad-earned LMG into a stored ability, and it no longer counts
        // as ad-ready.
        Assert.True(abilities.HasStoredAbility((int)Vehicle.Ability.LMG));
        Assert.False(abilities.IsAdReady(Vehicle.Ability.LMG));
        // The first call uses the stored LMG and returns true; a second call finds nothing stored
        // and returns false.
        Assert.True(abilities.UseStoredAbilities());
        Assert.False(abilities.HasStoredAbility((int)Vehicle.Ability.LMG));
        Assert.False(abilities.UseStoredAbilities());
        // LMG still runs at 4.9 s, and 0.2 s more passes the 5 set as its ad duration, so it has
        // switched off by the final check.
        Host.Run(4.9f);
        Assert.True(abilities.GetNormalizedTimeRemaining(Vehicle.Ability.LMG) > 0f);
        Host.Run(0.2f);
        Assert.Equal(new[] { "stored LMG on", "stored LMG off", "LMG on", "LMG off" }, events);
    }

    [Fact]
    public void ArmourCountsToThreePointsAndEachTakesOneHit()
    {
        var events = Play.RecordAbilityEvents();
        Vehicle car = Play.Start();
        // Four activations stop at three points, yet each of the four is still logged as Armor on.
        for (int i = 0; i < 4; i++)
            car.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        Assert.Equal(3, car.abilityManager.GetCurrentArmorPoints());

        // Each hit spends one point and spawns one Impact clone instead of crashing the car; the
        // third hit empties the armour and logs Armor off.
        for (int i = 0; i < 3; i++)
            Play.Hit(car, 20f);
        Assert.False(car.crashed);
        Assert.Equal(0, car.abilityManager.GetCurrentArmorPoints());
        Assert.Equal(new[] { "Armor on", "Armor on", "Armor on", "Armor on", "Armor off" }, events);
        Assert.Equal(3, Play.Count("Impact(Clone)"));
        Play.Hit(car, 20f);
        Assert.True(car.crashed);
    }

    [Fact]
    public void TheShieldTakesHitsBeforeArmour()
    {
        Vehicle car = Play.Start();
        car.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        car.abilityManager.ActivateAbility(Vehicle.Ability.Shield);
        // With the shield up, both hits leave the car whole and its single armour point unspent.
        Play.Hit(car, 20f);
        Play.Hit(car, 20f);
        Assert.False(car.crashed);
        Assert.Equal(1, car.abilityManager.GetCurrentArmorPoints());
    }

    [Fact]
    public void ACrashEndsTheRunningAbilitiesAndTheSlowMotion()
    {
        var events = Play.RecordAbilityEvents();
        Vehicle car = Play.Start();
        car.abilityManager.ActivateAbility(Vehicle.Ability.LMG);
        car.abilityManager.ActivateAbility(Vehicle.Ability.Hourglass);
        // Hourglass changes the global Time.timeScale, which the crash must set back to 1.
        Assert.Equal(car.abilityManager.hourglassTimeScale, Time.timeScale);
        Play.Hit(car, 20f);
        Assert.True(car.crashed);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new[] { "LMG on", "Hourglass on", "LMG off", "Hourglass off" }, events);
    }

    [Fact]
    public void ASpecialVehicleStoresItsOwnAbilityOnceBesideTheAdEarnedOne()
    {
        var events = Play.RecordAbilityEvents();
        Vehicle tank = Play.Load("tank");
        tank.abilityManager.SetAdDuration(Vehicle.Ability.Missiles, 3);
        GameManager.instance.StartGameIntro();
        Assert.Equal(new[] { "stored Missiles on" }, events);
        tank.abilityManager.UseStoredAbilities();
        // 3.1 s passes the duration of 3 set above, so Missiles has run out.
        Host.Run(3.1f);
        Assert.Equal(0f, tank.abilityManager.GetNormalizedTimeRemaining(Vehicle.Ability.Missiles));
    }
}
