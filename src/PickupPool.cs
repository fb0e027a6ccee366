/*
 * Sets up a scene-wide ObjectPool of pickup prefabs and links pooled objects to PickupManager's
 * on-field state.
 */
using UnityEngine;

public class PickupPool : MonoBehaviour
{
    public GameObject[] objects;

    public static PickupPool instance;

    public const float pickupDespawnDistance = 25f;

    private ObjectPool pickupPool;

    void Awake()
    {
        instance = this;
        pickupPool = GetComponent<ObjectPool>();
        pickupPool.objects = objects;
        pickupPool.Init(objects, false);
    }

    public int FindPickupIndex(string name)
    {
        return pickupPool.GetObjectIndex(name);
    }

    public void ReleasePickup(GameObject pickup)
    {
        PickupManager.ReleasePickup(pickup.GetComponent<Pickup>().index);
        pickupPool.ReleaseObject(pickup);
    }

    /// <summary>
    /// The pool index is also the PickupType value; storing it on the Pickup lets ReleasePickup
    /// clear the right on-field flag.
    /// </summary>
    public void SpawnPickup(Vector3 position, int index)
    {
        GameObject pickup = pickupPool.GetObject(index);

        pickup.transform.position = position;
        pickup.GetComponent<Pickup>().index = index;

        pickup.SetActive(true);
    }
}
