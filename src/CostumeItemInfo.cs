using UnityEngine;

/// <summary>
/// One rider costume: its store id, name, rider, price in coins, the coins it gives, its crash
/// effect and trail, the Resources path of its prefab (the body meshes in the doll's order) and the
/// name of its animation controller under Resources/Animations.
/// </summary>
public class CostumeItemInfo
{
    /// <summary>
    /// Position in CostumeInfoSet.data, set when the set loads.
    /// </summary>
    public int index;
    public string id;
    public string label;
    public int driver;
    public CrashEffect.Effect specialAbility;
    public ObjectTrail.Trail objectTrail;
    /// <summary>
    /// 0 if coins cannot buy it.
    /// </summary>
    public int coinsCost;
    public int bonusCoins;
    public string prefab;
    public string animName;

    public int GetCoinsCost()
        => coinsCost;

    public string GetAnimationPath()
        => "Animations/" + animName;

    /// <summary>
    /// A live copy of the costume prefab, already marked to be destroyed at the end of the frame:
    /// callers read its meshes at once (PlayerCostume then destroys it, CostumeScreen copies it),
    /// and none is left in the scene.
    /// </summary>
    public GameObject LoadPrefab()
    {
        GameObject instance = Object.Instantiate(Resources.Load<GameObject>(prefab));
        Object.Destroy(instance);
        return instance;
    }
}
