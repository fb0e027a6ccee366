/*
 * Swaps the driver's body meshes for those of a costume prefab, matching mesh filters by their
 * order in the hierarchy.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerCostume : MonoBehaviour
{
    private MeshFilter[] dollMeshes;

    void Awake()
    {
        if (dollMeshes == null)
            SetDollMeshFilters();
    }

    /// <summary>
    /// Skips filters whose parent is named "Head" and any named "HeadShadow"; each filter must have
    /// a parent.
    /// </summary>
    void SetDollMeshFilters()
    {
        List<MeshFilter> dollMeshList = new List<MeshFilter>();
        dollMeshes = GetComponentsInChildren<MeshFilter>();

        for (int i = 0; i < dollMeshes.Length; i++)
        {
            if (dollMeshes[i].transform.parent.name != "Head" && dollMeshes[i].name != "HeadShadow")
                dollMeshList.Add(dollMeshes[i]);
        }

        dollMeshes = dollMeshList.ToArray();
    }

    public void SetCostume(int costumeIndex)
    {
        SetCostume(CostumeInfoSet.instance.GetCostume(costumeIndex));
    }

    public void SetCostume(CostumeItemInfo costumeData)
    {
        SetCostume(costumeData.LoadPrefab());
    }

    /// <summary>
    /// The costume's filters must come in the same order as the doll's and be no more numerous. The
    /// object passed in is destroyed afterwards, so callers must not keep using it.
    /// </summary>
    public void SetCostume(GameObject costumePrefab)
    {
        if (dollMeshes == null)
            SetDollMeshFilters();

        var costumeMeshes = costumePrefab.GetComponentsInChildren<MeshFilter>();
        for (int i = 0; i < costumeMeshes.Length; i++)
        {
            dollMeshes[i].sharedMesh = costumeMeshes[i].mesh;
        }

        Destroy(costumePrefab);
    }
}
