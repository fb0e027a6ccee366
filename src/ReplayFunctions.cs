using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Binary encodings shared by the replay streams. Each Read gives back what its Write wrote.
/// Lists are stored as a UInt16 count followed by the values; vectors and rotations as floats.
/// </summary>
public static class ReplayFunctions
{
    // Fixed point values are stored as Int16 with 8 fractional bits: a range of about -128..128
    // in steps of 1/256.
    private const float FixedPointScale = 256f;

    /// <summary>
    /// Writes the list's count as a UInt16, then each value with writeValue.
    /// </summary>
    public static void WriteList<T>(List<T> list, BinaryWriter bin, Action<T> writeValue)
    {
        bin.Write((ushort)list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            writeValue(list[i]);
        }
    }

    /// <summary>
    /// Replaces the list's contents with what WriteList wrote, each value read with readValue.
    /// </summary>
    public static void ReadList<T>(List<T> list, BinaryReader bin, Func<T> readValue)
    {
        list.Clear();
        int count = bin.ReadUInt16();
        for (int i = 0; i < count; i++)
        {
            list.Add(readValue());
        }
    }

    public static void WriteUInt16List(List<int> list, BinaryWriter bin)
    {
        WriteList(list, bin, value => bin.Write((ushort)value));
    }

    public static void ReadUInt16List(List<int> list, BinaryReader bin)
    {
        ReadList(list, bin, () => bin.ReadUInt16());
    }

    public static void WriteInt16List(List<int> list, BinaryWriter bin)
    {
        WriteList(list, bin, value => bin.Write((short)value));
    }

    public static void ReadInt16List(List<int> list, BinaryReader bin)
    {
        ReadList(list, bin, () => bin.ReadInt16());
    }

    public static void WriteInt32List(List<int> list, BinaryWriter bin)
    {
        WriteList(list, bin, value => bin.Write(value));
    }

    public static void ReadInt32List(List<int> list, BinaryReader bin)
    {
        ReadList(list, bin, () => bin.ReadInt32());
    }

    /// <summary>
    /// Timestamps are kept to the millisecond: each one is written as the difference in
    /// milliseconds from the one before it, in the 7-bit variable length form, so a 0.1 s step
    /// takes one byte. The count is not written; the reader is given it.
    /// </summary>
    public static void EncodeTimestamps(BinaryWriter bin, float[] timestamps)
    {
        int previous = 0;
        for (int i = 0; i < timestamps.Length; i++)
        {
            int ms = (int)Math.Round(timestamps[i] * 1000.0);
            bin.Write7BitEncodedInt(ms - previous);
            previous = ms;
        }
    }

    public static float[] DecodeTimestamps(BinaryReader bin, int frameCount)
    {
        float[] timestamps = new float[frameCount];
        int ms = 0;
        for (int i = 0; i < frameCount; i++)
        {
            ms += bin.Read7BitEncodedInt();
            timestamps[i] = ms / 1000f;
        }
        return timestamps;
    }

    public static void WriteFixedPoint(float value, BinaryWriter bin)
    {
        bin.Write((short)Math.Round(value * FixedPointScale));
    }

    public static float ReadFixedPoint(BinaryReader bin)
    {
        return bin.ReadInt16() / FixedPointScale;
    }

    public static void WriteVector3(Vector3 v, BinaryWriter bin)
    {
        bin.Write(v.x);
        bin.Write(v.y);
        bin.Write(v.z);
    }

    public static Vector3 ReadVector3(BinaryReader bin)
    {
        float x = bin.ReadSingle();
        float y = bin.ReadSingle();
        float z = bin.ReadSingle();
        return new Vector3(x, y, z);
    }

    public static void WriteQuaternion(Quaternion q, BinaryWriter bin)
    {
        bin.Write(q.x);
        bin.Write(q.y);
        bin.Write(q.z);
        bin.Write(q.w);
    }

    public static Quaternion ReadQuaternion(BinaryReader bin)
    {
        float x = bin.ReadSingle();
        float y = bin.ReadSingle();
        float z = bin.ReadSingle();
        float w = bin.ReadSingle();
        return new Quaternion(x, y, z, w);
    }
}
