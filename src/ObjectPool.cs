using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Keeps instances of a list of prefabs. Free instances wait inactive as children of the pool;
/// GetObject hands one out still inactive, so the caller places it and then activates it.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public GameObject[] objects;

    Dictionary<string, int> prefabIndices = new Dictionary<string, int>();
    Dictionary<GameObject, int> instanceIndices = new Dictionary<GameObject, int>();
    List<GameObject>[] freeObjects;
    int[] createdCounts;

    /// <summary>
    /// With preload, one instance of each prefab is made at once. When two prefabs share a name,
    /// the first is the one taken by name.
    /// </summary>
    public void Init(GameObject[] objects, bool preload)
    {
        this.objects = objects;
        freeObjects = new List<GameObject>[objects.Length];
        createdCounts = new int[objects.Length];
        for (int i = 0; i < objects.Length; i++)
        {
            freeObjects[i] = new List<GameObject>();
            if (!prefabIndices.ContainsKey(objects[i].name))
                prefabIndices.Add(objects[i].name, i);
        }
        if (preload)
        {
            for (int i = 0; i < objects.Length; i++)
                freeObjects[i].Add(CreateObject(i));
        }
    }

    public void Init(GameObject[][] objectArrays, bool preload)
    {
        var all = new List<GameObject>();
        foreach (var array in objectArrays)
            all.AddRange(array);
        Init(all.ToArray(), preload);
    }

    GameObject CreateObject(int index)
    {
        var obj = Instantiate(objects[index]);
        obj.SetActive(false);
        obj.transform.SetParent(transform, false);
        instanceIndices.Add(obj, index);
        createdCounts[index]++;
        return obj;
    }

    public int GetObjectIndex(string name)
    {
        int index;
        return prefabIndices.TryGetValue(name, out index) ? index : -1;
    }

    public GameObject GetObject(int index)
    {
        var free = freeObjects[index];
        if (free.Count == 0)
            return CreateObject(index);
        var obj = free[free.Count - 1];
        free.RemoveAt(free.Count - 1);
        return obj;
    }

    /// <summary>
    /// Returns null when the pool has no prefab of that name.
    /// </summary>
    public GameObject GetObject(string name)
    {
        int index = GetObjectIndex(name);
        return index < 0 ? null : GetObject(index);
    }

    public void ReleaseObject(GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.SetParent(transform, false);
        freeObjects[instanceIndices[obj]].Add(obj);
    }

    /// <summary>
    /// Writes each prefab's instances in use and made, e.g. "Straight 3/4".
    /// </summary>
    public void LogCounts(string label)
    {
        var text = new StringBuilder(label);
        for (int i = 0; i < objects.Length; i++)
            text.Append(' ').Append(objects[i].name).Append(' ')
                .Append(createdCounts[i] - freeObjects[i].Count).Append('/').Append(createdCounts[i]);
        Debug.Log(text.ToString());
    }
}
