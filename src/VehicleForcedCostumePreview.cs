using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows, in the vehicle showroom, the driver that a vehicle forces on the player: it holds the
/// live costume instances it is given, one for each driver slot, under its own transform.
/// </summary>
public class VehicleForcedCostumePreview : MonoBehaviour
{
    private readonly Dictionary<int, GameObject> costumes = new Dictionary<int, GameObject>();

    /// <summary>
    /// Takes ownership of costumeInstance, replacing the costume shown in that slot.
    /// </summary>
    public void SetCostume(int index, GameObject costumeInstance)
    {
        GameObject previous;
        if (costumes.TryGetValue(index, out previous))
        {
            Destroy(previous);
        }

        costumeInstance.transform.SetParent(transform, false);
        costumes[index] = costumeInstance;
    }

    public void Clear()
    {
        foreach (GameObject costume in costumes.Values)
        {
            Destroy(costume);
        }
        costumes.Clear();
    }
}
