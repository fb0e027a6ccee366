using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rider: a doll dressed in a costume (through PlayerCostume) that rides the vehicle with its
/// bodies kinematic, and is thrown free as a ragdoll at a crash. The ragdoll is found by name: the
/// Rigidbody on "Pelvis", the other Rigidbodies as limbs, and the "Head" transform.
/// </summary>
public class Driver : MonoBehaviour
{
    public enum CrashEffect
    {
        None,
        BrainsOut
    }

    /// <summary>
    /// Invoked once the player's rider comes to rest after a crash (a played-back replay invokes it
    /// at its recorded time). A plain delegate field, so that the replay can invoke it.
    /// </summary>
    public static Action OnBecameRested;

    public const string dizzyStarsPath = "FX/DizzyStars";

    /// <summary>
    /// BrainsOut riders show it at a crash once a crash-effect pickup has been claimed.
    /// </summary>
    public CrashEffect crashEffect;
    public float bigHeadScale = 2.5f;
    /// <summary>
    /// Seconds the head takes to grow when big head mode comes on animated.
    /// </summary>
    public float bigHeadGrowTime = 0.5f;
    /// <summary>
    /// The rider is at rest once the pelvis has moved less than restSpeed per second for restTime
    /// seconds.
    /// </summary>
    public float restSpeed = 0.2f;
    public float restTime = 1f;

    [NonSerialized]
    public Rigidbody pelvis;
    [NonSerialized]
    public Rigidbody[] limbs;
    [NonSerialized]
    public int driverIndex;
    [NonSerialized]
    public bool bBigHead;
    [NonSerialized]
    public bool bGhost;
    [NonSerialized]
    public bool crashEffectArmed;

    Transform head;
    PlayerCostume costume;
    float headGrowth = 1f;
    bool freed;
    bool rested;
    float stillTime;
    float crashZ;
    Vector3 lastPelvisPosition;

    void Awake()
    {
        costume = GetComponent<PlayerCostume>();

        var limbList = new List<Rigidbody>();
        foreach (Rigidbody body in GetComponentsInChildren<Rigidbody>(true))
        {
            if (body.gameObject.name == "Pelvis")
                pelvis = body;
            else
                limbList.Add(body);
        }
        limbs = limbList.ToArray();

        foreach (Transform child in GetComponentsInChildren<Transform>(true))
        {
            if (child.name == "Head")
                head = child;
        }

        SetKinematic(true);
    }

    void OnEnable()
    {
        StartScreen.onEasterEggHatched += OnEasterEggHatched;
    }

    void OnDisable()
    {
        StartScreen.onEasterEggHatched -= OnEasterEggHatched;
    }

    void OnEasterEggHatched()
    {
        if (!bGhost)
            BigHeadMode(true);
    }

    void SetKinematic(bool kinematic)
    {
        pelvis.isKinematic = kinematic;
        for (int i = 0; i < limbs.Length; i++)
        {
            limbs[i].isKinematic = kinematic;
        }
    }

    /// <summary>
    /// Dresses the rider in the costume saved for it; a ghost wears the costume of the run it plays.
    /// </summary>
    public void ApplyCostume()
    {
        BrakesReplay ghostReplay = BrakesReplayManager.ghostReplay;
        ApplyCostume(bGhost && ghostReplay != null ? ghostReplay.costumeID : GameData.GetCostume(driverIndex));
    }

    public void ApplyCostume(int costumeIndex)
    {
        VehicleInfo info = GetComponentInParent<Vehicle>().vehicleInfo;
        // Costume 0 on a vehicle with its own rider dresses the doll as that rider.
        if (costumeIndex == 0 && info != null && info.HasLockedDriver())
            costume.SetCostume(Instantiate(info.LoadLockedDriverPrefab()));
        else
            costume.SetCostume(costumeIndex);
    }

    /// <summary>
    /// Makes the head big; animate grows it over bigHeadGrowTime, otherwise it is big at once.
    /// </summary>
    public void BigHeadMode(bool animate)
    {
        bBigHead = true;
        headGrowth = animate ? 0f : 1f;
        head.localScale = Vector3.one * Mathf.Lerp(1f, bigHeadScale, headGrowth);
    }

    /// <summary>
    /// Throws the rider off the vehicle as a ragdoll. In a replay the recording moves the bodies, so
    /// they stay kinematic.
    /// </summary>
    public void Free()
    {
        freed = true;
        transform.SetParent(null, true);
        SetKinematic(bGhost);

        crashZ = pelvis.transform.position.z;
        lastPelvisPosition = pelvis.transform.position;

        if (!bGhost && crashEffectArmed && crashEffect == CrashEffect.BrainsOut)
            FXManager.instance.CreateFX(FXManager.FXType.BrainsOut, head.position, head.rotation);
    }

    public void CreateDizzyStars()
    {
        GameObject stars = Instantiate(Resources.Load<GameObject>(dizzyStarsPath));
        stars.transform.SetParent(head, false);
        stars.transform.localPosition = Vector3.zero;
    }

    void Update()
    {
        if (bBigHead && headGrowth < 1f)
        {
            headGrowth = Mathf.MoveTowards(headGrowth, 1f, Time.unscaledDeltaTime / bigHeadGrowTime);
            head.localScale = Vector3.one * Mathf.Lerp(1f, bigHeadScale, headGrowth);
        }

        // Only the live rider's flight counts; a replay plays its own.
        if (!freed || rested || bGhost)
            return;

        Vector3 position = pelvis.transform.position;
        GameData.thrownDistance = Mathf.Max(GameData.thrownDistance, position.z - crashZ);

        if ((position - lastPelvisPosition).magnitude <= restSpeed * Time.deltaTime)
            stillTime += Time.deltaTime;
        else
            stillTime = 0f;
        lastPelvisPosition = position;

        if (stillTime >= restTime)
        {
            rested = true;
            CreateDizzyStars();
            if (OnBecameRested != null)
                OnBecameRested();
        }
    }
}
