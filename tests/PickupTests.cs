/*
 * Exercises how PickupManager chooses pickup types and how PickupPool places them. A spawn request
 * at a given z puts one pickup on the road, and PickupInfo.isEligible decides whether a type may
 * come. That decision depends on travelled distance, the type's spawn gap, the vehicle's
 * abilities, and whether one of its kind is already on the road. Fresh builds and resets a type's
 * info, SpawnAt finds the new pickup by its exact z, and the tests set GameData.travelledDistance
 * directly to move through the gaps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Type = PickupManager.PickupType;

public class PickupTests : TestHost
{
    static PickupManager.PickupInfo Fresh(Type type, float rangeLimit = 500f)
    {
        var info = new PickupManager.PickupInfo(type, 0.1f, rangeLimit);
        info.Reset();
        return info;
    }

    static IEnumerable<Pickup> OnRoad()
    {
        return PickupPool.instance.GetComponentsInChildren<Pickup>();
    }

    /// <summary>The type of the pickup that a spawn request put at z.</summary>
    static int SpawnAt(float z)
    {
        PickupManager.RequestSpawn(new Vector3(0f, 0f, z));
        // Single fails if no pickup, or more than one, sits at exactly z, so callers step z by one
        // between requests.
        return OnRoad().Single(p => p.transform.position.z == z).index;
    }

    [Fact]
    public void EachGeneratedSectionsSpawnPointPutsAPickupOnTheRoad()
    {
        Vehicle car = Play.Start();
        var spawns = Host.ActiveObjects().Where(go => go.activeInHierarchy && go.GetComponent<PickupSpawn>() != null)
            .Select(go => go.transform.position.z).OrderBy(z => z).ToList();
        Assert.NotEmpty(spawns);
        // Each active spawn point's z must match a pickup's z one for one, compared in sorted
        // order.
        Assert.Equal(spawns, OnRoad().Select(p => p.transform.position.z).OrderBy(z => z));

        for (int i = 0; i < 40; i++)
        {
            car.transform.position += Vector3.forward * 5f;
            Host.Step();
        }
        // After 40 steps of 5 units (200 in all), each remaining pickup lies no further behind the
        // car than the despawn distance.
        Assert.All(OnRoad(), p => Assert.True(p.transform.position.z >= car.transform.position.z - PickupPool.pickupDespawnDistance));
        // A pickup beyond the last starting spawn point must have come from sections generated
        // during the drive.
        Assert.Contains(OnRoad(), p => p.transform.position.z > spawns.Last());
    }

    [Fact]
    public void CoinsAreAlwaysEligibleOthersWaitForTheirGap()
    {
        Play.Load();
        GameData.travelledDistance = 0f;
        // A coin passes even with one already on the field and no distance travelled.
        Assert.True(new PickupManager.PickupInfo(Type.CoinPickup, 1f, 0f) { onField = true }.isEligible());

        var shield = Fresh(Type.ShieldPickup, 1000f);
        GameData.travelledDistance = 2000f;
        Assert.True(shield.isEligible());
        // With a 1000 gap set at distance 2000, the next spawn is due at 3000: 2999 is refused and
        // 3000 accepted, so the bound is inclusive.
        shield.SetNextSpawnDistance();
        GameData.travelledDistance = 2999f;
        Assert.False(shield.isEligible());
        GameData.travelledDistance = 3000f;
        Assert.True(shield.isEligible());
    }

    [Fact]
    public void NoPickupForAStoredAbilityOrForArmourAtThreePoints()
    {
        Vehicle van = Play.Load("icecream");
        van.abilityManager.StoreStartAbilities();
        var shield = Fresh(Type.ShieldPickup);
        var armor = Fresh(Type.ArmorPickup);
        // The shield is refused while the start abilities are stored, and becomes eligible once
        // they are used.
        Assert.False(shield.isEligible());
        van.abilityManager.UseStoredAbilities();
        Assert.True(shield.isEligible());

        van.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        van.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        // Two armour points still allow the armour pickup, and a third makes it ineligible.
        Assert.True(armor.isEligible());
        van.abilityManager.ActivateAbility(Vehicle.Ability.Armor);
        Assert.False(armor.isEligible());
    }

    [Fact]
    public void TheCrashEffectPickupComesOnlyForABrainsOutRiderAndArmsHim()
    {
        Play.Load();
        // The default vehicle's rider does not qualify; the scooter's rider, loaded next, does.
        Assert.False(Fresh(Type.CrashEffectPickup).isEligible());

        Vehicle scooter = Play.Load("scooter");
        Assert.True(Fresh(Type.CrashEffectPickup).isEligible());
        GameManager.instance.StartGameIntro();
        PickupPool.instance.SpawnPickup(new Vector3(0f, 0f, 30f), (int)Type.CrashEffectPickup);
        Pickup pickup = OnRoad().Single(p => p.transform.position.z == 30f);
        // The trigger message claims the pickup, which deactivates it.
        Commands.Message(scooter, "OnTriggerEnter", pickup.GetComponentInChildren<Collider>());
        Assert.False(pickup.gameObject.activeSelf);
        Play.Hit(scooter, 20f);
        // A hit after the claim must give exactly one BrainsOut effect.
        Assert.Equal(1, Play.Count("BrainsOut(Clone)"));
    }

    [Fact]
    public void NoTypeComesTwiceInARowAndAClaimedOneCanComeAgain()
    {
        Vehicle car = Play.Start();
        // Seeding Unity's Random fixes which types the requests below produce.
        Random.InitState(7);
        GameData.travelledDistance = 5000f;
        float z = 1000f;
        int first = 0;
        // Type 0 keeps coming until another type does, with at most 100 tries from z 1000.
        while (first == 0 && z < 1100f)
            first = SpawnAt(z++);
        Assert.NotEqual(0, first);
        Assert.False(Fresh((Type)first).isEligible());
        // A different type is checked so that the refusal is shown to apply to the first type
        // only.
        Assert.True(Fresh(first == (int)Type.ShieldPickup ? Type.LMGPickup : Type.ShieldPickup).isEligible());

        // Far past every gap, the type still waits while its pickup is on the road.
        GameData.travelledDistance = 10000f;
        for (int i = 0; i < 100; i++)
            Assert.NotEqual(first, SpawnAt(z++));
        Pickup onRoad = OnRoad().Single(p => p.index == first);
        Commands.Message(car, "OnTriggerEnter", onRoad.GetComponentInChildren<Collider>());
        Assert.False(onRoad.gameObject.activeSelf);
        int tries = 0;
        // Once claimed, the first type must come again within 200 spawns.
        while (SpawnAt(z++) != first)
            Assert.True(++tries < 200);
    }
}
