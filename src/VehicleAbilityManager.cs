using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The vehicle's abilities. A claimed pickup starts its ability at once (armour adds a point, up to
/// three); abilities earned by an ad, and a special vehicle's own ability, wait stored from the
/// start of the run until the player uses them. Each running ability has a timer.
/// </summary>
public class VehicleAbilityManager : MonoBehaviour
{
    const int abilityCount = 5;
    const int maxArmorPoints = 3;

    public static event Action<Vehicle.Ability, bool> onPickupStatusChanged;
    public static event Action<Vehicle.Ability, bool> onStoredPickupStatusChanged;

    /// <summary>
    /// Seconds each ability runs when claimed, indexed by Vehicle.Ability; armour has no timer.
    /// </summary>
    public float[] abilityDurations = { 8f, 10f, 0f, 8f, 6f };
    /// <summary>
    /// Time runs at this scale while the hourglass is on.
    /// </summary>
    public float hourglassTimeScale = 0.5f;
    /// <summary>
    /// While missiles or the machine gun run, each shot throws clear the nearest prop ahead within
    /// weaponRange (and weaponWidth to either side), every missileInterval or lmgInterval seconds.
    /// </summary>
    public float missileInterval = 1.5f;
    public float lmgInterval = 0.4f;
    public float weaponRange = 40f;
    public float weaponWidth = 4f;

    /// <summary>
    /// Seconds of each ability earned by an ad, kept for the next run.
    /// </summary>
    static float[] adDurations = new float[abilityCount];

    float[] timeRemaining = new float[abilityCount];
    float[] durations = new float[abilityCount];
    float[] nextShotTime = new float[abilityCount];
    bool[] stored = new bool[abilityCount];
    float[] storedDurations = new float[abilityCount];
    int armorPoints;
    HashSet<PropEjector> shotProps = new HashSet<PropEjector>();

    Vehicle vehicle;
    GameObject shieldFX;

    void Awake()
    {
        vehicle = GetComponent<Vehicle>();
        shieldFX = transform.Find("Body/FX/ShieldFX").gameObject;
        shieldFX.SetActive(false);
    }

    void Update()
    {
        for (int i = 0; i < abilityCount; i++)
        {
            if (timeRemaining[i] <= 0f)
                continue;

            var ability = (Vehicle.Ability)i;
            if ((ability == Vehicle.Ability.Missiles || ability == Vehicle.Ability.LMG) && Time.time >= nextShotTime[i])
            {
                nextShotTime[i] = Time.time + (ability == Vehicle.Ability.Missiles ? missileInterval : lmgInterval);
                Fire(ability);
            }

            timeRemaining[i] -= Time.deltaTime;
            if (timeRemaining[i] <= 0f)
                EndAbility(ability);
        }
    }

    /// <summary>
    /// A claimed pickup's ability, for its usual time.
    /// </summary>
    public void ActivateAbility(Vehicle.Ability ability)
    {
        ActivateAbility(ability, abilityDurations[(int)ability]);
    }

    /// <summary>
    /// A recording run keeps the activation as a claimed pickup, by its pickup type, for playback
    /// through PickupManager.ApplyPickup.
    /// </summary>
    void ActivateAbility(Vehicle.Ability ability, float duration)
    {
        if (BrakesReplayManager.RecordingReplay() || BrakesReplayManager.ChallengingReplay())
            BrakesReplayManager.currentReplay.AddClaimedPickup((int)PickupManager.pickupTypebyVehicleAbility[(int)ability], duration);
        ActivateAbilityForReplay(ability, duration);
    }

    /// <summary>
    /// Starts the ability for the given time without recording it (a replay's claimed pickup).
    /// Armour adds a point instead.
    /// </summary>
    public void ActivateAbilityForReplay(Vehicle.Ability ability, float duration)
    {
        int index = (int)ability;
        if (ability == Vehicle.Ability.Armor)
        {
            armorPoints = Mathf.Min(maxArmorPoints, armorPoints + 1);
        }
        else
        {
            timeRemaining[index] = duration;
            durations[index] = duration;
            nextShotTime[index] = Time.time;
            if (ability == Vehicle.Ability.Shield)
                shieldFX.SetActive(true);
            if (ability == Vehicle.Ability.Hourglass)
                Time.timeScale = hourglassTimeScale;
        }

        if (onPickupStatusChanged != null)
            onPickupStatusChanged(ability, true);
    }

    void EndAbility(Vehicle.Ability ability)
    {
        timeRemaining[(int)ability] = 0f;
        if (ability == Vehicle.Ability.Shield)
            shieldFX.SetActive(false);
        if (ability == Vehicle.Ability.Hourglass)
            Time.timeScale = 1f;

        if (onPickupStatusChanged != null)
            onPickupStatusChanged(ability, false);
    }

    /// <summary>
    /// Stops every running ability, as at a crash.
    /// </summary>
    public void EndAbilities()
    {
        for (int i = 0; i < abilityCount; i++)
        {
            if (timeRemaining[i] > 0f)
                EndAbility((Vehicle.Ability)i);
        }
    }

    /// <summary>
    /// Whether a hit is taken without a crash: the shield takes it, or else an armour point.
    /// </summary>
    public bool AbsorbHit()
    {
        if (timeRemaining[(int)Vehicle.Ability.Shield] > 0f)
            return true;
        if (armorPoints == 0)
            return false;

        armorPoints--;
        if (armorPoints == 0 && onPickupStatusChanged != null)
            onPickupStatusChanged(Vehicle.Ability.Armor, false);
        return true;
    }

    /// <summary>
    /// Throws clear the nearest prop ahead within the weapon's reach.
    /// </summary>
    void Fire(Vehicle.Ability weapon)
    {
        Vector3 origin = transform.position;
        PropEjector target = null;
        float nearest = weaponRange;
        WorldBuilder.instance.ForEachActiveSection(section =>
        {
            foreach (PropEjector prop in section.GetComponentsInChildren<PropEjector>())
            {
                Vector3 offset = prop.transform.position - origin;
                if (offset.z > 0f && offset.z < nearest && Mathf.Abs(offset.x) < weaponWidth && !shotProps.Contains(prop))
                {
                    target = prop;
                    nearest = offset.z;
                }
            }
        });
        if (target == null)
            return;

        shotProps.Add(target);
        target.Eject(transform.forward * 10f);
        FXManager.instance.CreateFX(FXManager.FXType.Explosion, target.transform.position, Quaternion.identity);
    }

    public int GetCurrentArmorPoints()
    {
        return armorPoints;
    }

    /// <summary>
    /// 1 as the ability starts, falling to 0 as it ends; 0 when it is not running.
    /// </summary>
    public float GetNormalizedTimeRemaining(Vehicle.Ability ability)
    {
        int index = (int)ability;
        return timeRemaining[index] > 0f ? timeRemaining[index] / durations[index] : 0f;
    }

    public bool HasStoredAbility(int ability)
    {
        return stored[ability];
    }

    void StoreAbility(Vehicle.Ability ability, float duration)
    {
        stored[(int)ability] = true;
        storedDurations[(int)ability] = duration;
        if (onStoredPickupStatusChanged != null)
            onStoredPickupStatusChanged(ability, true);
    }

    public void UseStoredAbility(int index)
    {
        stored[index] = false;
        if (onStoredPickupStatusChanged != null)
            onStoredPickupStatusChanged((Vehicle.Ability)index, false);
        ActivateAbility((Vehicle.Ability)index, storedDurations[index]);
    }

    /// <summary>
    /// Uses every stored ability; false when none was stored.
    /// </summary>
    public bool UseStoredAbilities()
    {
        bool used = false;
        for (int i = 0; i < abilityCount; i++)
        {
            if (stored[i])
            {
                UseStoredAbility(i);
                used = true;
            }
        }
        return used;
    }

    /// <summary>
    /// At the start of a run: the abilities earned by ads, and the vehicle's special ability, are
    /// stored for the player to use.
    /// </summary>
    public void StoreStartAbilities()
    {
        for (int i = 0; i < abilityCount; i++)
        {
            if (adDurations[i] > 0f)
            {
                StoreAbility((Vehicle.Ability)i, adDurations[i]);
                adDurations[i] = 0f;
            }
        }

        Vehicle.Ability special = vehicle.vehicleInfo.specialAbility;
        if (special != Vehicle.Ability.None && !stored[(int)special])
            StoreAbility(special, abilityDurations[(int)special]);
    }

    /// <summary>
    /// An ad earned this ability for the next run, for rewardAmount seconds.
    /// </summary>
    public void SetAdDuration(Vehicle.Ability ability, int rewardAmount)
    {
        adDurations[(int)ability] = rewardAmount;
    }

    public bool IsAdReady(Vehicle.Ability ability)
    {
        return adDurations[(int)ability] > 0f;
    }
}
