/*
 * Invisible marker that asks PickupManager for a pickup at its position when its parent
 * WorldSection generates.
 */
using UnityEngine;

public class PickupSpawn : MonoBehaviour
{
    public Vehicle.Ability[] allowedSpawns;

    private WorldSection section;

    public bool spawnAny = true;

    void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    void OnEnable()
    {
        if (section != null)
            return;

        section = GetComponentInParent<WorldSection>();
        section.OnGenerate(Spawn);
    }

    /// <summary>
    /// Clearing section lets the next OnEnable register again for the next generation.
    /// </summary>
    void Spawn(System.Random rng)
    {
        section = null;

        PickupManager.RequestSpawn(transform.position);
    }
}
