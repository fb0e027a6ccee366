/*
 * Captures a ragdoll's pose each recorded frame and replays it by blending between two frames.
 * SetTargets fixes the body list with the pelvis first; RecordFrame stores one position and
 * rotation per body, and Interpolate writes the blend straight back onto those bodies. Write and
 * Read store the base class's timestamps, one body count, then each frame's bodies in order, so a
 * replay must be played on a ragdoll with the same bodies in the same order.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the rider's ragdoll: the position and rotation of the pelvis and of each limb, and
/// plays them back on the bodies.
/// </summary>
public class RagdollRecordingStream : BaseRecordingStream
{
    public class RagdollFrame : Frame
    {
        public Vector3[] positions;
        public Quaternion[] rotations;
    }

    // The pelvis is body 0, the limbs follow in order.
    private Rigidbody[] bodies = new Rigidbody[0];

    public RagdollRecordingStream()
    {
        frames = new List<Frame>();
    }

    public RagdollRecordingStream(int numFrames)
    {
        frames = new List<Frame>(numFrames);
    }

    public void SetTargets(Rigidbody pelvis, Rigidbody[] limbs)
    {
        // The pelvis sits at index 0 and the limbs are shifted by one, so 10 limbs give an array
        // of 11 bodies.
        bodies = new Rigidbody[limbs.Length + 1];
        bodies[0] = pelvis;
        limbs.CopyTo(bodies, 1);
    }

    public override void RecordFrame()
    {
        base.RecordFrame();
        RagdollFrame frame = new RagdollFrame();
        frame.positions = new Vector3[bodies.Length];
        frame.rotations = new Quaternion[bodies.Length];
        for (int i = 0; i < bodies.Length; i++)
        {
            frame.positions[i] = bodies[i].position;
            frame.rotations[i] = bodies[i].rotation;
        }
        frames.Add(frame);
    }

    public override void Interpolate(Frame fr1_, Frame fr2_, float interpolation, float frametime)
    {
        RagdollFrame fr1 = (RagdollFrame)fr1_;
        RagdollFrame fr2 = (RagdollFrame)fr2_;
        // Frames are indexed by the current bodies, so every frame must hold at least
        // bodies.Length entries.
        for (int i = 0; i < bodies.Length; i++)
        {
            bodies[i].position = Vector3.Lerp(fr1.positions[i], fr2.positions[i], interpolation);
            bodies[i].rotation = Quaternion.Slerp(fr1.rotations[i], fr2.rotations[i], interpolation);
        }
    }

    public override void Read(BinaryReader bin)
    {
        int frameCount;
        float[] timestamps;
        ReadTimeStamps(bin, out frameCount, out timestamps);
        // One body count serves the whole stream, matching the single count that Write puts after
        // the timestamps.
        int bodyCount = bin.ReadUInt16();
        frames.Clear();
        for (int i = 0; i < frameCount; i++)
        {
            RagdollFrame frame = new RagdollFrame();
            frame.positions = new Vector3[bodyCount];
            frame.rotations = new Quaternion[bodyCount];
            for (int j = 0; j < bodyCount; j++)
            {
                frame.positions[j] = ReplayFunctions.ReadVector3(bin);
                frame.rotations[j] = ReplayFunctions.ReadQuaternion(bin);
            }
            frames.Add(frame);
        }
    }

    public override void Write(BinaryWriter bin)
    {
        int frameCount;
        float[] timestamps;
        WriteTimeStamps(bin, out frameCount, out timestamps);
        // Every frame is taken to have the first frame's body count; with no frames the count is 0
        // and no pose data follows. Each body takes 28 bytes per frame (three floats plus four),
        // so 11 bodies use 308 bytes.
        int bodyCount = (frameCount > 0) ? ((RagdollFrame)frames[0]).positions.Length : 0;
        bin.Write((ushort)bodyCount);
        for (int i = 0; i < frameCount; i++)
        {
            RagdollFrame frame = (RagdollFrame)frames[i];
            for (int j = 0; j < bodyCount; j++)
            {
                ReplayFunctions.WriteVector3(frame.positions[j], bin);
                ReplayFunctions.WriteQuaternion(frame.rotations[j], bin);
            }
        }
    }
}
