using System;
using UnityEngine;

/// <summary>
/// The player's vehicle, or a ghost's. During the run it steers and drives its wheels, takes the
/// pickups it meets, and crashes when it hits something unprotected or falls off the road.
/// </summary>
public class Vehicle : MonoBehaviour
{
    /// <summary>
    /// GameScreen and PickupManager index arrays by these values, so the order is fixed; None lies
    /// outside 0..4.
    /// </summary>
    public enum Ability
    {
        Missiles,
        Shield,
        Armor,
        LMG,
        Hourglass,
        None
    }

    public static event Action onVehicleCrashed;
    public static event Action onVehicleCliffed;

    public bool isBike;
    public float motorTorque = 300f;
    public float maxSteerAngle = 25f;
    /// <summary>
    /// Steering moves toward the player's input by this much per second.
    /// </summary>
    public float steerRate = 4f;
    /// <summary>
    /// A hit at this relative speed or more crashes the vehicle.
    /// </summary>
    public float crashSpeed = 4f;
    /// <summary>
    /// Falling this far below the road counts as going off a cliff.
    /// </summary>
    public float cliffDepth = 15f;

    [NonSerialized]
    public Rigidbody rBody;
    [NonSerialized]
    public Driver myDriver;
    [NonSerialized]
    public VehicleAbilityManager abilityManager;
    [NonSerialized]
    public VehicleInfo vehicleInfo;
    [NonSerialized]
    public bool crashed;
    [NonSerialized]
    public bool bGhost;
    /// <summary>
    /// Steering, -1 (left) to 1 (right); replays record and play it back.
    /// </summary>
    [NonSerialized]
    public float inputvalue;

    Driver[] drivers;
    WheelCollider[] wheels;
    bool[] frontWheels;
    float startHeight;

    void Awake()
    {
        rBody = GetComponent<Rigidbody>();
        abilityManager = GetComponent<VehicleAbilityManager>();
        drivers = GetComponentsInChildren<Driver>(true);
        myDriver = drivers[0];

        wheels = GetComponentsInChildren<WheelCollider>(true);
        frontWheels = new bool[wheels.Length];
        for (int i = 0; i < wheels.Length; i++)
        {
            // The wheels ahead of the vehicle's centre steer.
            frontWheels[i] = transform.InverseTransformPoint(wheels[i].transform.position).z > 0f;
        }
        startHeight = transform.position.y;
    }

    /// <summary>
    /// Puts rider 0 (male) or 1 (female) on the vehicle. A vehicle with one rider model lets that
    /// model stand for either.
    /// </summary>
    public void SetDriverIndex(int index)
    {
        int model = Mathf.Min(index, drivers.Length - 1);
        for (int i = 0; i < drivers.Length; i++)
        {
            drivers[i].gameObject.SetActive(i == model);
        }
        myDriver = drivers[model];
        myDriver.driverIndex = index;
    }

    public void MoveVehicle(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        rBody.velocity = Vector3.zero;
        startHeight = position.y;
    }

    void FixedUpdate()
    {
        if (crashed || !GameManager.gameStarted)
            return;

        // A ghost, or the player's vehicle in a replay, steers as the recording says.
        if (!bGhost)
            inputvalue = Mathf.MoveTowards(inputvalue, ReadSteering(), steerRate * Time.deltaTime);

        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].motorTorque = bGhost ? 0f : motorTorque;
            if (frontWheels[i])
                wheels[i].steerAngle = inputvalue * maxSteerAngle;
        }

        if (!bGhost && transform.position.y < RoadHeight() - cliffDepth)
            Crash(transform.position, transform.rotation, false, true);
    }

    /// <summary>
    /// The height of the road under the vehicle: the lower end of the section it is over, or the
    /// start height before the first built section.
    /// </summary>
    float RoadHeight()
    {
        float z = transform.position.z;
        for (WorldSection section = WorldBuilder.instance.GetFirstSection(); section != null; section = section.next)
        {
            Vector3 start = section.GetStartPoint().position;
            Vector3 end = section.GetEndPoint().position;
            if (z >= start.z && z <= end.z)
                return Mathf.Min(start.y, end.y);
        }
        return startHeight;
    }

    /// <summary>
    /// Touches on the left half of the screen steer left, on the right half right; so do the arrow
    /// keys.
    /// </summary>
    static float ReadSteering()
    {
        float steer = 0f;
        for (int i = 0; i < Input.touchCount; i++)
        {
            steer += Input.GetTouch(i).position.x < Screen.width * 0.5f ? -1f : 1f;
        }
        if (Input.GetKey(KeyCode.LeftArrow))
            steer -= 1f;
        if (Input.GetKey(KeyCode.RightArrow))
            steer += 1f;
        return Mathf.Clamp(steer, -1f, 1f);
    }

    /// <summary>
    /// Ends the drive: the abilities stop, the crash effect shows at the hit, the rider is thrown
    /// free (freeDriver) and the player's vehicle raises onVehicleCrashed, or onVehicleCliffed when
    /// it went off the road.
    /// </summary>
    public void Crash(Vector3 hitPoint, Quaternion hitRotation, bool freeDriver, bool cliffed)
    {
        if (crashed)
            return;
        crashed = true;

        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].motorTorque = 0f;
        }
        abilityManager.EndAbilities();

        // A replay brings back the effects of the run it plays.
        if (!bGhost)
            FXManager.instance.CreateFX(FXManager.FXType.Crash, hitPoint, hitRotation);

        if (freeDriver)
            myDriver.Free();

        if (this == GameManager.instance.playerVehicle)
        {
            if (cliffed)
            {
                if (onVehicleCliffed != null)
                    onVehicleCliffed();
            }
            else if (onVehicleCrashed != null)
            {
                onVehicleCrashed();
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (crashed || bGhost || !GameManager.gameStarted)
            return;
        if (collision.relativeVelocity.magnitude < crashSpeed)
            return;

        if (abilityManager.AbsorbHit())
        {
            // A protected vehicle drives through: a prop it hits is thrown clear.
            PropEjector prop = collision.collider.GetComponentInParent<PropEjector>();
            if (prop != null)
                prop.Eject(transform.forward * collision.relativeVelocity.magnitude);
            FXManager.instance.CreateFX(FXManager.FXType.Impact, transform.position, transform.rotation);
            return;
        }

        Crash(transform.position, transform.rotation, true, false);
    }

    void OnTriggerEnter(Collider other)
    {
        Pickup pickup = other.GetComponentInParent<Pickup>();
        if (pickup == null || crashed || this != GameManager.instance.playerVehicle)
            return;

        int type = pickup.index;
        PickupPool.instance.ReleasePickup(pickup.gameObject);

        // In a replay the recorded pickups take effect at their recorded times.
        if (bGhost)
            return;

        FXManager.instance.CreateFX(FXManager.FXType.Pickup, pickup.transform.position, Quaternion.identity);

        if (type == (int)PickupManager.PickupType.CoinPickup)
            GameData.AddCoinsPickedUp(1);
        if (type == (int)PickupManager.PickupType.CrashEffectPickup)
            myDriver.crashEffectArmed = true;

        Ability ability = PickupManager.vehicleAbilityByPickupType[type];
        if (ability != Ability.None)
            abilityManager.ActivateAbility(ability);
    }
}
