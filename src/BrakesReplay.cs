/*
 * Records one run of the player's vehicle, ragdoll driver, steering input, effects and pickups,
 * saves it with run metadata, and replays it on the player's own vehicle or on a separate ghost
 * vehicle. SetupPlayerVehicle either starts a recording with fresh streams or prepares playback.
 * For playback, LoadData first rebuilds the streams from a file, and then SetupPlayerVehicle or
 * SetupGhostVehicle binds them to a vehicle through SetRecorderTargets. SaveHeader, SaveData and
 * SaveFooter each have a load method that reads the same fields in the same order. Traffic seeds
 * and crash-effect pickups are ordered lists with cursors: they are appended while recording and
 * handed back in sequence during playback.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

public class BrakesReplay : BaseReplay
{
    /// <summary>
    /// target is the vehicle the recorders currently drive or sample; ghostVehicle is set only for
    /// a ghost replay and decides bGhost.
    /// </summary>
    public Vehicle ghostVehicle, target;

    public const string DefaultGhostName = "Ghost";

    public string name = DefaultGhostName;
    public int themeID = -1;
    public float distance;
    public int vehicleID, driverID, costumeID;
    public bool bBigHead;

    /// <summary>
    /// Seconds from the start of the run, with -1 meaning not set; crashTimestamp becomes 0 when a
    /// recording starts, and a torsoRestedTimestamp above 0 lets playback raise
    /// Driver.OnBecameRested.
    /// </summary>
    public float crashTimestamp = -1f, torsoRestedTimestamp = -1f;

    public WorldBuilderRecordingInfo worldBuilderInfo = new WorldBuilderRecordingInfo();
    /// <summary>
    /// Seeds in the order they were drawn while recording; trafficSeedCurrent is the read position
    /// during playback and equals the count while recording.
    /// </summary>
    public List<int> trafficSeeds = new List<int>(20);
    int trafficSeedCurrent;

    /// <summary>
    /// Same list-plus-cursor scheme as trafficSeeds, for crash-effect pickup values; they are saved
    /// as 16-bit values.
    /// </summary>
    public List<int> crashEffectReplayPickups = new List<int>(5);
    int crashEffectReplayPickupsCurrent;
    public int CrashEffectPickupStartIter;

    private RigidBodyRecordingStream vehicleRecorder;

    private RagdollRecordingStream ragdollRecorder;

    private GenericRecordingStream<float, Vehicle> steeringRecorder;

    //data for save format
    private const uint MAGIC_NONCE = 0xf017faff;
    const ushort VERSION_MAJOR = 1;
    const ushort VERSION_MINOR = 1;

    /// <summary>
    /// Makes the rested notification fire once per playback; Reset clears it.
    /// </summary>
    private bool bTorsoRested = false;

    public BrakesReplay()
    {
        Reset();

        // After each played frame, a replay on the player's own vehicle updates claimed pickups
        // and raises Driver.OnBecameRested a single time once elapsed time passes
        // torsoRestedTimestamp; ghosts skip both. Example: with 4.2 stored, it fires on the first
        // frame where Time.time - timestampAtStart exceeds 4.2.
        onAfterPlayFrame += () =>
        {
            if (!bGhost)
            {
                UpdateClaimedPickups();

                float time = Time.time - timestampAtStart;
                if (!bTorsoRested && torsoRestedTimestamp > 0 && time > torsoRestedTimestamp)
                {
                    bTorsoRested = true;
                    if (Driver.OnBecameRested != null)
                        Driver.OnBecameRested();
                }
            }
        };

        // Keeps distance equal to the game's travelled distance, so the header written at save
        // time holds the distance the recording reached.
        onAfterRecordFrame += () =>
        {
            if (!bGhost)
                distance = GameData.travelledDistance;
        };
    }

    /// <summary>
    /// Rewinds both list cursors without clearing the lists, so a loaded replay hands values back
    /// from the first one; also drops the ghost vehicle and the rested flag.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        trafficSeedCurrent = 0;
        crashEffectReplayPickupsCurrent = 0;
        ghostVehicle = null;
        bTorsoRested = false;
    }

    public bool bGhost
    {
        get { return ghostVehicle != null; }
    }

    /// <summary>
    /// Header layout: nonce, major and minor version, distance as a float, vehicle, driver and
    /// costume IDs as 16-bit values, theme ID as a signed 16-bit value, then save time as whole
    /// seconds since the Unix epoch.
    /// </summary>
    protected override void SaveHeader(Stream output)
    {
        BinaryWriter bin = new BinaryWriter(output);

        bin.Write(MAGIC_NONCE);
        bin.Write(VERSION_MAJOR);
        bin.Write(VERSION_MINOR);

        bin.Write(distance);
        bin.Write((ushort)vehicleID);
        bin.Write((ushort)driverID);
        bin.Write((ushort)costumeID);

        //theme ID is -1 for a random theme
        bin.Write((short)themeID);

        //date
        bin.Write((uint)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds);
    }

    protected override void SaveFooter(Stream output)
    {
        BinaryWriter bin = new BinaryWriter(output);

        bin.Write(MAGIC_NONCE);
    }

    /// <summary>
    /// Field order must match LoadData exactly; frameCount is written as 16 bits before the frame
    /// streams because the steering reader needs it to know how many values to read.
    /// </summary>
    protected override void SaveData(Stream output)
    {
        BinaryWriter bin = new BinaryWriter(output);

        bin.Write(bBigHead);
        bin.Write(crashTimestamp);
        bin.Write((ushort)frameCount);                      
        
        bin.Write(torsoRestedTimestamp);

        //world builder
        worldBuilderInfo.Write(bin);
        bin.Write((ushort)CrashEffectPickupStartIter);

        //traffic seeds
        ReplayFunctions.WriteInt32List(trafficSeeds, bin);

        //crash effect
        ReplayFunctions.WriteInt16List(crashEffectReplayPickups, bin);

        WriteTimeStamps(bin);

        vehicleRecorder.Write(bin);
        steeringRecorder.Write(bin);
        ragdollRecorder.Write(bin);

        WriteFxSystem(bin);

        WritePickupSystem(bin);
    }

    protected override bool LoadHeader(BinaryReader bin, out ushort versionMajor, out ushort versionMinor)
    {
        // The version pair is handed back through the out parameters; the date value is read only
        // to step past it.
        uint magicNonce = bin.ReadUInt32();
        versionMajor = bin.ReadUInt16();
        versionMinor = bin.ReadUInt16();

        distance = bin.ReadSingle();
        vehicleID = bin.ReadInt16();
        driverID = bin.ReadInt16();
        costumeID = bin.ReadInt16();

        //theme ID
        themeID = bin.ReadInt16();

        //date
        bin.ReadUInt32();

        return true;
    }

    /// <summary>
    /// Accepts the file only when the trailing value equals MAGIC_NONCE.
    /// </summary>
    protected override bool LoadFooter(BinaryReader bin, ushort versionMajor, ushort versionMinor)
    {
        uint magicNonce = bin.ReadUInt32();
        return (magicNonce == MAGIC_NONCE);
    }

    /// <summary>
    /// Rebuilds state in SaveData's order, with recorders created without a capacity; frameCount
    /// must already be read because the steering reader loops that many times, and a vehicle must
    /// still be bound afterwards by one of the setup methods.
    /// </summary>
    protected override bool LoadData(BinaryReader bin, ushort versionMajor, ushort versionMinor)
    {
        bBigHead = bin.ReadBoolean();
        crashTimestamp = bin.ReadSingle();
        frameCount = bin.ReadInt16();

        torsoRestedTimestamp = bin.ReadSingle();

        //world builder
        worldBuilderInfo.Read(bin);
        CrashEffectPickupStartIter = bin.ReadInt16();

        //traffic seeds
        ReplayFunctions.ReadInt32List(trafficSeeds, bin);

        //crash effect
        ReplayFunctions.ReadInt16List(crashEffectReplayPickups, bin);

        ReadTimeStamps(bin);

        // Each Create call also registers the new stream through AddRecorder.
        CreateVehicleRecorder();
        CreateRagdollRecorder();
        CreateSteeringRecorder();
        
        vehicleRecorder.Read(bin);
        steeringRecorder.Read(bin);
        ragdollRecorder.Read(bin);

        CreateFxRecorder();
        ReadFxSystem(bin);

        CreatePickupRecorder();
        ReadPickupSystem(bin);

        return true;
    }

    /// <summary>
    /// Playback side: returns seeds in recorded order and -1 once the list runs out. Example: seeds
    /// [12, 7] give 12, then 7, then -1.
    /// </summary>
    public int GetNextTrafficSeed()
    {
        if (trafficSeeds.Count > trafficSeedCurrent)
        {
            return trafficSeeds[trafficSeedCurrent++];
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Recording side: appending and advancing together keep cursor and count equal during a
    /// recording.
    /// </summary>
    public void AddTrafficSeed(int seed)
    {
        trafficSeeds.Add(seed);
        trafficSeedCurrent++;
    }

    /// <summary>
    /// Same scheme as GetNextTrafficSeed: recorded order, then -1 when exhausted.
    /// </summary>
    public int GetNextCrashEffectPickup()
    {
        if (crashEffectReplayPickups.Count > crashEffectReplayPickupsCurrent)
        {
            return crashEffectReplayPickups[crashEffectReplayPickupsCurrent++];
        }
        else
        {
            return -1;
        }
    }

    public void AddCrashEffectPickup(int pickup)
    {
        crashEffectReplayPickups.Add(pickup);
        crashEffectReplayPickupsCurrent++;
    }

    /// <summary>
    /// Reset runs first so the cursors start at zero. Recording captures metadata and creates
    /// streams holding 6000 vehicle and steering frames and 1200 ragdoll frames, while replay
    /// reuses the streams from LoadData. The body is kinematic and flagged ghost only for replay,
    /// so recorded frames move it instead of physics.
    /// </summary>
    public void SetupPlayerVehicle(bool isRecording, bool isPlaying = false)
    {
        Reset();

        Vehicle playerVehicle = GameManager.instance.playerVehicle;
        Driver kupperMan = GameManager.instance.playerVehicle.myDriver;

        playerVehicle.rBody.isKinematic = !isRecording;

        if (isRecording)
        {
            frameCount = 0;
            frameTimestamps.Clear();
            crashTimestamp = 0;

            vehicleID = GameData.GetVehicle();
            driverID = GameData.GetDriver();
            costumeID = GameData.GetCostume(driverID);
            // When recording while playing, the existing world builder info is kept rather than
            // overwritten from the current world.
            if (!isPlaying)
            {
                worldBuilderInfo.seed = WorldBuilder.rngSeed;
                worldBuilderInfo.rulesHash = WorldBuilder.GetRules().hash;
                worldBuilderInfo.propRulesHash = WorldBuilder.GetPropRules().hash;
            }

            themeID = ThemeInfo.currentIndex;

            bBigHead = playerVehicle.myDriver.bBigHead;
            // Clears any loaded sequences; Reset has already zeroed trafficSeedCurrent.
            trafficSeeds.Clear();
            crashEffectReplayPickups.Clear();
            crashEffectReplayPickupsCurrent = 0;

            state = State.RECORDING;

            CreateVehicleRecorder(6000);
            CreateRagdollRecorder(1200);
            CreateSteeringRecorder(6000);

            CreateFxRecorder();
            CreatePickupRecorder();
        }
        else
        {
            if (bBigHead)
                playerVehicle.myDriver.BigHeadMode(false);

            state = State.PLAYBACK;
        }

        playerVehicle.bGhost = !isRecording;
        playerVehicle.myDriver.bGhost = !isRecording;
        SetRecorderTargets(playerVehicle);
    }

    /// <summary>
    /// Spawns a separate vehicle for the loaded vehicleID and driverID at the start position and
    /// replays onto it. Its body collision and driver colliders are switched off, so it can overlap
    /// the player, and body collision returns only when vehicle playback ends. The recorders must
    /// already exist from LoadData.
    /// </summary>
    public void SetupGhostVehicle()
    {
        GameObject gVehPrefab = Resources.Load<GameObject>(VehicleInfoSet.instance.data[vehicleID].GetPrefabGhostPath());
        GameObject gVehicle = GameManager.instance.CreateGhost(gVehPrefab);
        ghostVehicle = gVehicle.GetComponent<Vehicle>();
        ghostVehicle.SetDriverIndex(driverID);
        if (ghostVehicle.isBike)
            ghostVehicle.vehicleInfo = VehicleInfoSet.instance.data[vehicleID];
        ghostVehicle.transform.position = GameManager.instance.startPos;
        ghostVehicle.MoveVehicle(GameManager.instance.startPos, GameManager.instance.startRot);
        ghostVehicle.rBody.isKinematic = true;
        // The prefab must contain Body/Collision and Body/FX/ShieldFX, or Find returns null and
        // the .gameObject access throws.
        GameObject newCol = ghostVehicle.transform.Find("Body/Collision").gameObject;
        newCol.SetActive(false);
        WheelCollider[] wheels = ghostVehicle.GetComponentsInChildren<WheelCollider>();
        Collider[] vehCols = GameManager.instance.playerVehicle.GetComponentsInChildren<Collider>();
        // Wheel colliders stay enabled but ignore each player collider pair by pair, so ghost and
        // player never touch through the wheels.
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].enabled = true;
            for (int j = 0; j < vehCols.Length; j++)
            {
                Physics.IgnoreCollision(wheels[i], vehCols[j]);
            }
        }
        GameObject shieldFX = ghostVehicle.transform.Find("Body/FX/ShieldFX").gameObject;
        shieldFX.SetActive(false);

        ghostVehicle.bGhost = true;
        ghostVehicle.myDriver.bGhost = true;
        ghostVehicle.myDriver.ApplyCostume();
        if (bBigHead)
            ghostVehicle.myDriver.BigHeadMode(false);
        Collider[] bodyCols = ghostVehicle.myDriver.pelvis.GetComponentsInChildren<Collider>();
        for (int i = 0; i < bodyCols.Length; i++)
        {
            bodyCols[i].enabled = false;
        }

        state = State.PLAYBACK;
        SetRecorderTargets(ghostVehicle);
    }

    public string GetVehicleName()
    {
        return VehicleInfoSet.instance.data[vehicleID].label;
    }

    /// <summary>
    /// -1 is the stored value for a random theme, and it is shown without indexing the theme table.
    /// </summary>
    public string GetThemeName()
    {
        return (themeID == -1)
            ? "Random"
            : Translation.Get(ThemeInfoSet.instance.data[themeID].themeUIname);
    }

    public string GetCostumeName()
    {
        return CostumeInfoSet.instance.data[costumeID].label;
    }

    public bool UsingDefaultName()
    {
        return name.CompareTo(DefaultGhostName) == 0;
    }

    public void ChallengeNext()
    {
        BrakesReplayManager.ChallengeThisReplayNext(this);
    }

    public void ViewNext()
    {
        BrakesReplayManager.ViewThisReplayNext(this);
    }

    public void ActivateRagdollRecorder()
    {
        ragdollRecorder.StartRecording();
    }

    public void DeactivateRagdollRecorder()
    {
        ragdollRecorder.EndRecording();
    }

    /// <summary>
    /// Vehicle and steering start and stop together so their frame sequences stay in step.
    /// </summary>
    public void ActivateVehicleRecorder()
    {
        vehicleRecorder.StartRecording();
        steeringRecorder.StartRecording();
    }

    public void DeactivateVehicleRecorder()
    {
        vehicleRecorder.EndRecording();
        steeringRecorder.EndRecording();
    }

    /// <summary>
    /// Steering is one float per frame: playback lerps between neighbouring frames into
    /// target.inputvalue, and recording samples it. Saved values pass through fixed point and load
    /// back rounded. Reading takes frameCount values rather than a stored length. The lambdas use
    /// steeringRecorder only when invoked, after the field is assigned.
    /// </summary>
    private void CreateSteeringRecorder(int numFrames = 0)
    {
        steeringRecorder = new GenericRecordingStream<float, Vehicle>(numFrames,
            (float d1, float d2, float interpolation, float frametime) =>
            {
                steeringRecorder.target.inputvalue = Mathf.Lerp(d1, d2, interpolation);
            },
            () => steeringRecorder.target.inputvalue,
            (BinaryReader bin) =>
            {
                for (int i = 0; i < frameCount; i++)
                {
                    var frame = new GenericRecordingStream<float, Vehicle>.GenericRecordingFrame();
                    frame.data = ReplayFunctions.ReadFixedPoint(bin);
                    steeringRecorder.frames.Add(frame);
                }
            },
            (BinaryWriter bin) =>
            {
                for (int i = 0; i < steeringRecorder.frames.Count; i++)
                {
                    var frame = steeringRecorder.frames[i] as GenericRecordingStream<float, Vehicle>.GenericRecordingFrame;
                    ReplayFunctions.WriteFixedPoint(frame.data, bin);
                }
            });
        AddRecorder(steeringRecorder);
    }

    /// <summary>
    /// A capacity of 0 selects the parameterless constructor, as on load; when ragdoll playback
    /// starts, Crash is called on the current target.
    /// </summary>
    private void CreateRagdollRecorder(int numFrames = 0)
    {
        ragdollRecorder = (numFrames == 0) ? new RagdollRecordingStream() : new RagdollRecordingStream(numFrames);
        ragdollRecorder.OnStartedPlayback = () => target.Crash(Vector3.zero, Quaternion.identity, true, false);
        AddRecorder(ragdollRecorder);
    }

    /// <summary>
    /// When vehicle playback finishes, a ghost gets its body collision back while still ignoring
    /// every player collider; a replay on the player's vehicle instead shows dizzy stars on the
    /// driver.
    /// </summary>
    private void CreateVehicleRecorder(int numFrames = 0)
    {
        vehicleRecorder = (numFrames == 0) ? new RigidBodyRecordingStream() : new RigidBodyRecordingStream(numFrames);
        vehicleRecorder.OnFinishedPlayback = () =>
        {
            if (bGhost)
            {
                GameObject col = ghostVehicle.transform.Find("Body/Collision").gameObject;
                col.SetActive(true);
                var cols = col.GetComponentsInChildren<Collider>();
                var vehicleCols = GameManager.instance.playerVehicle.GetComponentsInChildren<Collider>();

                for (int i = 0; i < cols.Length; i++)
                {
                    cols[i].enabled = true;
                    for (int j = 0; j < vehicleCols.Length; j++)
                    {
                        Physics.IgnoreCollision(cols[i], vehicleCols[j]);
                    }
                }
            }
            else
            {
                target.myDriver.CreateDizzyStars();
            }
        };
        AddRecorder(vehicleRecorder);
    }

    /// <summary>
    /// Binds all three streams to one vehicle: its rigid body, its driver's pelvis and limbs, and
    /// the vehicle itself for steering. The recorders must exist before this is called.
    /// </summary>
    private void SetRecorderTargets(Vehicle target)
    {
        this.target = target;
        vehicleRecorder.SetTargets(target.rBody);
        ragdollRecorder.SetTargets(target.myDriver.pelvis, target.myDriver.limbs);
        steeringRecorder.SetTargets(target);
    }

    /// <summary>
    /// Effects replay by type index through FXManager, cast to FXType.
    /// </summary>
    private void CreateFxRecorder()
    {
        // add FX system to be saved.
        AddFxRecordingSystem((int type, Vector3 position, Quaternion rotation) =>
        {
            FXManager.instance.CreateFX((FXManager.FXType)type, position, rotation);
        });
    }

    /// <summary>
    /// Pickups replay through PickupManager.ApplyPickup, which only activates abilities, so coin
    /// and crash-effect entries do nothing here.
    /// </summary>
    private void CreatePickupRecorder()
    {
        // add pickup system to be saved.
        AddPickupRecordingSystem((int pickupIndex, float duration) =>
        {
            PickupManager.ApplyPickup(pickupIndex, duration);
        });
    }
}
