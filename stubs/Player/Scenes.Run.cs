// Part of the start (stands in for Unity's scene and prefab files): the run's prefabs (vehicles, ghosts,
// riders, costumes, effects, pickups) and the main scene's GameManager, sound, effects, camera and pickups.
using System;
using UnityEngine;

public static partial class Scenes
{
    // The doll's body meshes, in the order a costume prefab lists them; the head's are left out.
    static readonly string[] bodyMeshes = { "Pelvis", "Torso", "Legs" };

    static partial void RegisterRunPrefabs()
    {
        foreach (VehicleInfo info in VehicleInfoSet.instance.data)
        {
            Host.RegisterPrefab(info.GetPrefabPath(), () => MakeVehicle(info.id));
            Host.RegisterPrefab(info.GetPrefabGhostPath(), () => MakeVehicle(info.id));
        }
        foreach (CostumeItemInfo info in CostumeInfoSet.instance.data)
            Host.RegisterPrefab(info.prefab, () => MakeCostume(info.id));
        Host.RegisterPrefab("Drivers/IceCreamMan", () => MakeCostume("IceCreamMan"));
        foreach (string fx in new[] { "Crash", "Impact", "Pickup", "Explosion", "BrainsOut", "DizzyStars" })
            Host.RegisterPrefab("FX/" + fx, () => new GameObject(fx));
        foreach (string type in Enum.GetNames(typeof(PickupManager.PickupType)))
        {
            Host.RegisterPrefab("Pickups/" + type, () =>
            {
                var pickup = new GameObject(type);
                pickup.AddComponent<Pickup>();
                pickup.AddComponent<BoxCollider>();
                return pickup;
            });
        }
    }

    /// <summary>
    /// A vehicle: Rigidbody, abilities and Vehicle on the root, a body collider, the shield effect,
    /// four wheels (two on the scooter) and its riders, male then female; the scooter and the ice
    /// cream van carry one rider that stands for either, and the scooter's rider loses his brains.
    /// </summary>
    static GameObject MakeVehicle(string id)
    {
        bool bike = id == "scooter";
        GameObject vehicle = SceneBuilder.Build(new GameObject(id), @"
            Body/Collision : BoxCollider
            Body/FX/ShieldFX");
        vehicle.AddComponent<Rigidbody>();
        vehicle.AddComponent<VehicleAbilityManager>();
        vehicle.AddComponent<Vehicle>().isBike = bike;
        foreach (string wheel in bike ? new[] { "Front", "Rear" } : new[] { "FrontLeft", "FrontRight", "RearLeft", "RearRight" })
        {
            float x = wheel.EndsWith("Left") ? -0.8f : wheel.EndsWith("Right") ? 0.8f : 0f;
            SceneBuilder.Make(vehicle, "Wheels/" + wheel).AddComponent<WheelCollider>().transform.localPosition =
                new Vector3(x, 0.3f, wheel.StartsWith("Front") ? 1.3f : -1.3f);
        }
        if (bike || id == "icecream")
        {
            MakeDoll(vehicle, "Driver", bike ? Driver.CrashEffect.BrainsOut : Driver.CrashEffect.None);
        }
        else
        {
            MakeDoll(vehicle, "DriverMale", Driver.CrashEffect.None);
            MakeDoll(vehicle, "DriverFemale", Driver.CrashEffect.None);
        }
        return vehicle;
    }

    static void MakeDoll(GameObject vehicle, string name, Driver.CrashEffect crashEffect)
    {
        SceneBuilder.Build(vehicle, @"
            $ : Driver PlayerCostume
            $/Pelvis : Rigidbody MeshFilter
            $/Pelvis/Torso : Rigidbody MeshFilter
            $/Pelvis/Torso/Head/Face : MeshFilter
            $/Pelvis/Legs : Rigidbody MeshFilter
            $/HeadShadow : MeshFilter".Replace("$", name));
        GameObject doll = vehicle.transform.Find(name).gameObject;
        doll.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        doll.GetComponent<Driver>().crashEffect = crashEffect;
        foreach (MeshFilter filter in doll.GetComponentsInChildren<MeshFilter>(true))
            filter.sharedMesh = new Mesh { name = "Doll " + filter.name };
    }

    /// <summary>A costume (or a locked rider): the body meshes only, in the doll's order.</summary>
    static GameObject MakeCostume(string id)
    {
        var costume = new GameObject(id);
        foreach (string part in bodyMeshes)
            SceneBuilder.Make(costume, part).AddComponent<MeshFilter>().sharedMesh = new Mesh { name = id + " " + part };
        return costume;
    }

    static partial void BuildRun()
    {
        // First of the run's objects: the HUD's start screen reads the vehicle it spawns. Its place is the start.
        var manager = new GameObject("GameManager");
        manager.transform.position = new Vector3(0f, 0.5f, 10f);
        manager.AddComponent<GameManager>();
        SceneBuilder.Build(@"
            AudioManager : AudioSource AudioManager
            FXManager : FXManager
            TimeScaleController : TimeScaleController
            Main Camera : Camera CameraManager
            PickupManager : PickupManager
            PickupPool : ObjectPool PickupPool");
        var audio = Host.FindByPath("AudioManager").GetComponent<AudioManager>();
        string[] sounds = Enum.GetNames(typeof(AudioManager.SoundType));
        audio.soundEffects = Array.ConvertAll(sounds, s => new AudioClip { name = s });
        audio.outro = new AudioClip { name = "Outro" };
        Host.FindByPath("Main Camera").tag = "MainCamera";
        Host.FindByPath("PickupPool").GetComponent<PickupPool>().objects =
            Array.ConvertAll(Enum.GetNames(typeof(PickupManager.PickupType)), p => Resources.Load<GameObject>("Pickups/" + p));
    }
}
