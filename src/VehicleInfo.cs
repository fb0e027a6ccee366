using UnityEngine;

/// <summary>
/// One vehicle of the catalogue: its store id, name, row, price in coins, the coins it gives,
/// and the Resources paths of its prefab, its ghost prefab and its locked driver (empty if the
/// player's own rider drives it).
/// </summary>
public class VehicleInfo
{
    /// <summary>
    /// Position in VehicleInfoSet.data, set when the set loads.
    /// </summary>
    public int index;
    public string id;
    public string label;
    public bool premium;
    public bool special;
    public Vehicle.Ability specialAbility = Vehicle.Ability.None;
    /// <summary>
    /// 0 if coins cannot buy it.
    /// </summary>
    public int coinsCost;
    public int bonusCoins;
    public string prefab;
    public string ghostPrefab;
    public string lockedDriver;

    public bool GetCanPurchaseWithCoins()
        => coinsCost > 0;

    public int GetCoinsCost()
        => coinsCost;

    public string GetPrefabPath()
        => prefab;

    public string GetPrefabGhostPath()
        => ghostPrefab;

    public bool HasLockedDriver()
        => !string.IsNullOrEmpty(lockedDriver);

    /// <summary>
    /// The locked driver's prefab asset (callers instantiate it).
    /// </summary>
    public GameObject LoadLockedDriverPrefab()
        => Resources.Load<GameObject>(lockedDriver);
}
