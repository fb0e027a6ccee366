using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effects of a replay: each effect is kept with its time from the start of the replay and,
/// during playback, handed back to the result callback once its time has come.
/// </summary>
public class FxRecordingSystem
{
    private class FxItem
    {
        public int type;
        public float timestamp;
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 velocity;
    }

    private Action<int, Vector3, Quaternion> result;
    private Action<int, Vector3, Quaternion, Vector3> resultWithVelocity;
    private List<FxItem> items = new List<FxItem>();
    private int nextItem;

    // Set while a replay hands back its effects, so the effects it creates are not recorded again.
    private static bool bPlayingItem;

    public FxRecordingSystem(Action<int, Vector3, Quaternion> result)
    {
        this.result = result;
    }

    public FxRecordingSystem(Action<int, Vector3, Quaternion, Vector3> result)
    {
        this.resultWithVelocity = result;
    }

    public void AddFxItem(int type, float timestamp, Vector3 position, Quaternion rotation, Vector3 velocity)
    {
        if (bPlayingItem)
            return;
        FxItem item = new FxItem();
        item.type = type;
        item.timestamp = timestamp;
        item.position = position;
        item.rotation = rotation;
        item.velocity = velocity;
        items.Add(item);
    }

    public void AddFxItem(int type, float timestamp, Vector3 position, Quaternion rotation)
    {
        AddFxItem(type, timestamp, position, rotation, Vector3.zero);
    }

    /// <summary>
    /// Plays every effect whose time is at or before the given replay time.
    /// </summary>
    public void Update(float time)
    {
        while (nextItem < items.Count && items[nextItem].timestamp <= time)
        {
            FxItem item = items[nextItem++];
            bPlayingItem = true;
            try
            {
                if (resultWithVelocity != null)
                    resultWithVelocity(item.type, item.position, item.rotation, item.velocity);
                else
                    result(item.type, item.position, item.rotation);
            }
            finally
            {
                bPlayingItem = false;
            }
        }
    }

    public void Reset()
    {
        nextItem = 0;
    }

    public void Write(BinaryWriter bin)
    {
        ReplayFunctions.WriteList(items, bin, item =>
        {
            bin.Write((short)item.type);
            bin.Write(item.timestamp);
            ReplayFunctions.WriteVector3(item.position, bin);
            ReplayFunctions.WriteQuaternion(item.rotation, bin);
            ReplayFunctions.WriteVector3(item.velocity, bin);
        });
    }

    public void Read(BinaryReader bin)
    {
        nextItem = 0;
        ReplayFunctions.ReadList(items, bin, () =>
        {
            FxItem item = new FxItem();
            item.type = bin.ReadInt16();
            item.timestamp = bin.ReadSingle();
            item.position = ReplayFunctions.ReadVector3(bin);
            item.rotation = ReplayFunctions.ReadQuaternion(bin);
            item.velocity = ReplayFunctions.ReadVector3(bin);
            return item;
        });
    }
}
