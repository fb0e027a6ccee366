using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The costume catalogue, read from Resources/CostumeSet.json. data[i].index is i; driverSet[d]
/// lists the costume indices of rider d (0 male, 1 female).
/// </summary>
public class CostumeInfoSet
{
    public CostumeItemInfo[] data;
    public int[][] driverSet;

    private static CostumeInfoSet _instance;

    public static CostumeInfoSet instance
    {
        get
        {
            if (_instance == null)
            {
                var options = new JsonSerializerOptions { IncludeFields = true };
                options.Converters.Add(new JsonStringEnumConverter());
                _instance = JsonSerializer.Deserialize<CostumeInfoSet>(Resources.Load<TextAsset>("CostumeSet").bytes, options);
                for (int i = 0; i < _instance.data.Length; i++)
                    _instance.data[i].index = i;
            }
            return _instance;
        }
    }

    /// <summary>
    /// The index of the costume with this id, or -1 if there is none.
    /// </summary>
    public int GetIndex(string id)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].id == id)
                return i;
        }
        return -1;
    }

    public CostumeItemInfo GetCostume(int index)
        => data[index];
}
