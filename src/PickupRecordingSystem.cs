using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// The pickups of a replay: the types of the pickups spawned, in order, and the pickups claimed,
/// each with its time from the start of the replay and its duration.
/// </summary>
public class PickupRecordingSystem
{
    private class ClaimedPickup
    {
        public float timestamp;
        public int type;
        public float duration;
    }

    private Action<int, float> applyClaimedPickup;
    private List<int> spawnedPickups = new List<int>();
    private int nextSpawnedPickup;
    private List<ClaimedPickup> claimedPickups = new List<ClaimedPickup>();
    private int nextClaimedPickup;

    public PickupRecordingSystem(Action<int, float> applyClaimedPickup)
    {
        this.applyClaimedPickup = applyClaimedPickup;
    }

    public void AddPickup(int type)
    {
        spawnedPickups.Add(type);
    }

    /// <summary>
    /// The next recorded spawn, or -1 once they run out.
    /// </summary>
    public int GetNextPickup()
    {
        if (nextSpawnedPickup < spawnedPickups.Count)
            return spawnedPickups[nextSpawnedPickup++];
        return -1;
    }

    public void AddClaimedPickup(float timestamp, int type, float duration)
    {
        ClaimedPickup claim = new ClaimedPickup();
        claim.timestamp = timestamp;
        claim.type = type;
        claim.duration = duration;
        claimedPickups.Add(claim);
    }

    /// <summary>
    /// Applies every claim whose time is at or before the given replay time.
    /// </summary>
    public void UpdateClaimedPickups(float timestamp)
    {
        while (nextClaimedPickup < claimedPickups.Count && claimedPickups[nextClaimedPickup].timestamp <= timestamp)
        {
            ClaimedPickup claim = claimedPickups[nextClaimedPickup++];
            applyClaimedPickup(claim.type, claim.duration);
        }
    }

    public void Reset()
    {
        nextSpawnedPickup = 0;
        nextClaimedPickup = 0;
    }

    public void Write(BinaryWriter bin)
    {
        ReplayFunctions.WriteInt16List(spawnedPickups, bin);
        ReplayFunctions.WriteList(claimedPickups, bin, claim =>
        {
            bin.Write(claim.timestamp);
            bin.Write((short)claim.type);
            bin.Write(claim.duration);
        });
    }

    public void Read(BinaryReader bin)
    {
        ReplayFunctions.ReadInt16List(spawnedPickups, bin);
        nextSpawnedPickup = 0;
        nextClaimedPickup = 0;
        ReplayFunctions.ReadList(claimedPickups, bin, () =>
        {
            ClaimedPickup claim = new ClaimedPickup();
            claim.timestamp = bin.ReadSingle();
            claim.type = bin.ReadInt16();
            claim.duration = bin.ReadSingle();
            return claim;
        });
    }
}
