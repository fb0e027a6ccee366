/*
 * Chooses which pickup appears at each spawn point and keeps the spawn state for each type. Static
 * PickupInfo entries, one per PickupType, are built on the first Start and reset on later ones.
 * RequestSpawn filters them with isEligible, makes a weighted roll among the eligible ones,
 * records the winner in lastSpawnType and its distance gate, and has PickupPool place it. Optional
 * static hooks can force a choice before the roll or observe it afterwards.
 */
using UnityEngine;

public class PickupManager : MonoBehaviour
{
    public class PickupInfo
    {
        public PickupType type;

        public float chance;
        public bool onField;

        /// <summary>
        /// rangeLimit is the distance gap enforced after a spawn; nextDistanceAllowed is the
        /// travelled distance before which this type is blocked.
        /// </summary>
        float rangeLimit;
        float nextDistanceAllowed;

        public PickupInfo(PickupType pickupType, float spawnChance, float limit)
        {
            type = pickupType;

            chance = spawnChance;
            rangeLimit = limit;

            // The first spawn is allowed somewhere between half and all of the range. Example:
            // Armor at 500 becomes eligible after 250 to 500 units.
            nextDistanceAllowed = Random.Range(rangeLimit / 2f, rangeLimit);
        }

        /// <summary>
        /// Clears the distance gate entirely, so after a reset a type is blocked only by being on
        /// the field or by being the last spawn.
        /// </summary>
        public void Reset()
        {
            nextDistanceAllowed = 0f;
            onField = false;
        }

        /// <summary>
        /// Coins are always eligible, which keeps the roll total above zero. Any other type is
        /// refused if it was the last spawn, is on the field or is before its gate. Crash effects
        /// also need the BrainsOut effect, armor needs fewer than 3 points, and ability types need
        /// that ability not already stored.
        /// </summary>
        public bool isEligible()
        {
            if (type == PickupType.CoinPickup)
                return true;

            if (lastSpawnType == type || onField || GameData.travelledDistance < nextDistanceAllowed)
                return false;

            switch (type)
            {
                case PickupType.CrashEffectPickup:

                    if (GameManager.instance.playerVehicle.myDriver.crashEffect != Driver.CrashEffect.BrainsOut)
                        return false;

                    break;

                case PickupType.ArmorPickup:

                    if (GameManager.instance.playerVehicle.abilityManager.GetCurrentArmorPoints() >= 3)
                        return false;

                    break;
            }

            //Check for ability already stored.
            Vehicle.Ability ability = PickupManager.vehicleAbilityByPickupType[(int)type];
            if (ability != Vehicle.Ability.None)
            {
                if (GameManager.instance.playerVehicle.abilityManager.HasStoredAbility((int) ability))
                    return false;

            }

            return true;
        }

        public void Spawn(Vector3 position)
        {
            PickupPool.instance.SpawnPickup(position, (int)type);

            onField = true;
        }

        /// <summary>
        /// Example: a Shield spawned at distance 1200 blocks Shields until 2200.
        /// </summary>
        public void SetNextSpawnDistance()
        {
            nextDistanceAllowed = GameData.travelledDistance + rangeLimit;
        }
    }

    /// <summary>
    /// Static, so it outlives a single PickupManager; indexed by PickupType.
    /// </summary>
    static PickupInfo[] pickups;


    /// <summary>
    /// Indexed by PickupType; None marks types that grant no vehicle ability.
    /// </summary>
    public static Vehicle.Ability[] vehicleAbilityByPickupType = new Vehicle.Ability[]
        {   Vehicle.Ability.None,Vehicle.Ability.None, Vehicle.Ability.Armor, Vehicle.Ability.Shield,
            Vehicle.Ability.LMG, Vehicle.Ability.Missiles, Vehicle.Ability.Hourglass,Vehicle.Ability.None};

    public static PickupType[] pickupTypebyVehicleAbility = new PickupType[]
        {   PickupType.LauncherPickup, PickupType.ShieldPickup, PickupType.ArmorPickup,
            PickupType.LMGPickup, PickupType.HourglassPickup };


    /// <summary>
    /// One relative weight per PickupType in enum order, and its length sets how many PickupInfo
    /// entries exist; a weight of 0 is never picked by the roll.
    /// </summary>
    static float[] spawnChances =
    {
        1f,             //Coin
        0.05f,          //Crash Effect (default for some drivers)
        0.1f,           //Armor
        0.1f,           //Shield
        0.1f,           //LMG
        0f,             //Missile
        0.1f           //Hourglass
    };

    /// <summary>
    /// Distance gaps in the same order; coin has 0 because it never checks the gate.
    /// </summary>
    static float[] rangeLimits =
    {
        0f,             //Coin - no need to use a range limit
        1000f,          //Crash effect - potentially sparse amount
        500f,          //Armor - potentially super common
        1000f,          //Shield
        750f,          //LMG - potentially super common
        750f,          //Missile - potentially super common
        500f,           //Hourglass - potentially super common
    };

    /// <summary>
    /// Blocks the same non-coin type from spawning twice in a row.
    /// </summary>
    static PickupType lastSpawnType = PickupType.CoinPickup;

    public enum PickupType
    {
        CoinPickup,
        CrashEffectPickup,
        ArmorPickup,
        ShieldPickup,
        LMGPickup,
        LauncherPickup,
        HourglassPickup,
    }

    /// <summary>
    /// The before hook returns a pickup index to force, or -1 to use the normal roll; the after
    /// hook receives the rolled index.
    /// </summary>
    public delegate int HandlePercentilesBefore();
    public delegate void HandlePercentilesAfter(int id);
    public static HandlePercentilesBefore onHandlePercentilesBefore;
    public static HandlePercentilesAfter onHandlePercentilesAfter;

    /// <summary>
    /// Called when a pooled pickup is released, so its type can pass isEligible again.
    /// </summary>
    public static void ReleasePickup(int index)
    {
        pickups[index].onField = false;
    }

    void Start()
    {
        if (pickups == null)
        {
            pickups = new PickupInfo[spawnChances.Length];

            for (int i = 0; i < pickups.Length; i++)
            {
                pickups[i] = new PickupInfo((PickupType)i, spawnChances[i], rangeLimits[i]);
            }
        }
        else
        {
            //Reset
            for (int i = 0; i < pickups.Length; i++)
            {
                pickups[i].Reset();
            }

            lastSpawnType = PickupType.CoinPickup;
        }      
    }

    /// <summary>
    /// Does nothing without a PickupPool. An index forced by the before hook spawns directly,
    /// without the eligibility check and without updating the distance gate or lastSpawnType.
    /// </summary>
    public static void RequestSpawn(Vector3 pos)
    {
        if (PickupPool.instance == null)
            return;

        if (onHandlePercentilesBefore != null)
        {
            int pickupIndex = onHandlePercentilesBefore();
            if (pickupIndex > -1)
            {
                pickups[pickupIndex].Spawn(pos);
                return;
            }
        }

        var eligibles = new bool[pickups.Length];
        for(int i = 0; i < pickups.Length; i++)
        {
            eligibles[i] = pickups[i].isEligible();
        }

        float totalChance = 0f;
        for(int i = 0; i < pickups.Length; i++)
        {
            if(eligibles[i])
            {
                totalChance += pickups[i].chance;
            }
        }

        // Walks the eligible types, subtracting each weight until the roll is used up. Example:
        // with only Coin (1) and Armor (0.1) eligible the total is 1.1; a roll of 1.05 leaves 0.05
        // after Coin and -0.05 after Armor, so Armor spawns, while any roll up to 1 gives Coin.
        int j = -1;
        float roll = Random.Range(0f, totalChance);
        for (j = 0; j < pickups.Length; j++)
        {
            if (!eligibles[j])
                continue;
            
            roll -= spawnChances[j];
            if (roll <= 0f)
                break;
        }
        
        lastSpawnType = pickups[j].type;

        pickups[j].SetNextSpawnDistance();

        pickups[j].Spawn(pos);

        if (onHandlePercentilesAfter != null)
        {
            onHandlePercentilesAfter(j);
        }
    }

    /// <summary>
    /// Starts at index 2, past the coin and crash-effect entries, and pushes back the gate of the
    /// first type whose ability matches.
    /// </summary>
    public static void SetNextPickupDistance(Vehicle.Ability type)
    {
        for(int i = 2; i < vehicleAbilityByPickupType.Length; i++)
        {
            if (type == vehicleAbilityByPickupType[i])
            {
                pickups[i].SetNextSpawnDistance();
                break;
            }
        }
    }

    /// <summary>
    /// Used by replay playback; types mapped to None do nothing.
    /// </summary>
    public static void ApplyPickup(int index, float duration = 0f)
    {
        Vehicle.Ability ability = PickupManager.vehicleAbilityByPickupType[index];
        if (ability != Vehicle.Ability.None)
        {
            GameManager.instance.playerVehicle.abilityManager.ActivateAbilityForReplay(ability, duration);
        }
    }
}
