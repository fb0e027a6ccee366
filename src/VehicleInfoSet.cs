using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The vehicle catalogue, read from Resources/VehicleSet.json. data[i].index is i; the three sets
/// list the vehicle indices of the showroom's standard, premium and special rows.
/// </summary>
public class VehicleInfoSet
{
    public VehicleInfo[] data;
    public int[] standardSet;
    public int[] premiumSet;
    public int[] specialSet;

    private static VehicleInfoSet _instance;

    public static VehicleInfoSet instance
    {
        get
        {
            if (_instance == null)
            {
                var options = new JsonSerializerOptions { IncludeFields = true };
                options.Converters.Add(new JsonStringEnumConverter());
                _instance = JsonSerializer.Deserialize<VehicleInfoSet>(Resources.Load<TextAsset>("VehicleSet").bytes, options);
                for (int i = 0; i < _instance.data.Length; i++)
                    _instance.data[i].index = i;
            }
            return _instance;
        }
    }

    /// <summary>
    /// The index of the vehicle with this id, or -1 if there is none.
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
}
