using UnityEngine;

/// <summary>
/// A pickup on the road. index is its PickupManager.PickupType, set by PickupPool when it spawns.
/// Once the player's vehicle has left it pickupDespawnDistance behind, it goes back to the pool.
/// </summary>
public class Pickup : MonoBehaviour
{
    public int index;

    void Update()
    {
        if (GameManager.instance.playerVehicle.transform.position.z - transform.position.z > PickupPool.pickupDespawnDistance)
            PickupPool.instance.ReleasePickup(gameObject);
    }
}
