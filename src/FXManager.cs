using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the game's effects: the current theme's own prefab for a type when it has one (its
/// fxOverrides), otherwise the prefab at Resources "FX/" + the type's name. Each effect is removed
/// after lifetime seconds. A recording run keeps every effect for its replay.
/// </summary>
public class FXManager : MonoBehaviour
{
    /// <summary>
    /// Replays and theme data keep these as numbers, so the values must not change.
    /// </summary>
    public enum FXType
    {
        None,
        Crash,
        Impact,
        Pickup,
        Explosion,
        BrainsOut
    }

    public static FXManager instance;

    public float lifetime = 3f;

    List<GameObject> effects = new List<GameObject>();
    List<float> endTimes = new List<float>();

    void Awake()
    {
        instance = this;
    }

    public void CreateFX(FXType type, Vector3 position, Quaternion rotation)
    {
        if (BrakesReplayManager.RecordingReplay() || BrakesReplayManager.ChallengingReplay())
            BrakesReplayManager.currentReplay.AddFxItem((int)type, position, rotation);

        GameObject effect = Instantiate(GetPrefab(type));
        effect.transform.position = position;
        effect.transform.rotation = rotation;
        effect.SetActive(true);
        effects.Add(effect);
        endTimes.Add(Time.time + lifetime);
    }

    GameObject GetPrefab(FXType type)
    {
        FXOverride[] overrides = ThemeInfo.current.fxOverrides;
        if (overrides != null)
        {
            foreach (FXOverride fxOverride in overrides)
            {
                if (fxOverride.type == type)
                    return fxOverride.effect;
            }
        }
        return Resources.Load<GameObject>("FX/" + type);
    }

    void Update()
    {
        for (int i = effects.Count - 1; i >= 0; i--)
        {
            if (Time.time >= endTimes[i])
            {
                Destroy(effects[i]);
                effects.RemoveAt(i);
                endTimes.RemoveAt(i);
            }
        }
    }
}
