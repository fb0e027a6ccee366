/*
 * Records a rigidbody's position, rotation and velocity each frame and replays the pose by
 * blending between frames. Interpolate sets only position and rotation; the stored velocity is
 * used once, by ReturnPhysics, when playback hands the body back to physics. Write and Read store
 * the base class's timestamps followed by ten floats per frame.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the position, rotation and velocity of a rigidbody and plays them back on it.
/// </summary>
public class RigidBodyRecordingStream : BaseRecordingStream
{
    public class RigidBodyFrame : Frame
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 velocity;
    }

    /// <summary>
    /// Set by SetTargets; RecordFrame, Interpolate and ReturnPhysics all act on this one body.
    /// </summary>
    private Rigidbody target;

    public RigidBodyRecordingStream()
    {
        frames = new List<Frame>();
    }

    public RigidBodyRecordingStream(int numFrames)
    {
        frames = new List<Frame>(numFrames);
    }

    public void SetTargets(Rigidbody target)
    {
        this.target = target;
    }

    public override void RecordFrame()
    {
        base.RecordFrame();
        RigidBodyFrame frame = new RigidBodyFrame();
        frame.position = target.position;
        frame.rotation = target.rotation;
        frame.velocity = target.velocity;
        frames.Add(frame);
    }

    public override void Interpolate(Frame fr1_, Frame fr2_, float interpolation, float frametime)
    {
        RigidBodyFrame fr1 = (RigidBodyFrame)fr1_;
        RigidBodyFrame fr2 = (RigidBodyFrame)fr2_;
        // Velocity is not set here, so during playback the body moves only by these poses.
        target.position = Vector3.Lerp(fr1.position, fr2.position, interpolation);
        target.rotation = Quaternion.Slerp(fr1.rotation, fr2.rotation, interpolation);
    }

    public override void FinishedPlayback()
    {
        // Physics is handed back before the base class finishes playback, and only when
        // bReturnPhysics is set.
        if (bReturnPhysics)
            ReturnPhysics();
        base.FinishedPlayback();
    }

    /// <summary>
    /// Hands the body back to physics, moving on with the velocity of its last recorded frame.
    /// </summary>
    public override void ReturnPhysics()
    {
        target.isKinematic = false;
        // Reads the last frame, so at least one frame must have been recorded or read; the body
        // goes on at the speed it had when that frame was captured.
        target.velocity = ((RigidBodyFrame)frames[frames.Count - 1]).velocity;
    }

    public override void Read(BinaryReader bin)
    {
        int frameCount;
        float[] timestamps;
        ReadTimeStamps(bin, out frameCount, out timestamps);
        frames.Clear();
        for (int i = 0; i < frameCount; i++)
        {
            RigidBodyFrame frame = new RigidBodyFrame();
            frame.position = ReplayFunctions.ReadVector3(bin);
            frame.rotation = ReplayFunctions.ReadQuaternion(bin);
            frame.velocity = ReplayFunctions.ReadVector3(bin);
            frames.Add(frame);
        }
    }

    public override void Write(BinaryWriter bin)
    {
        int frameCount;
        float[] timestamps;
        WriteTimeStamps(bin, out frameCount, out timestamps);
        // Each frame takes 40 bytes: three floats of position, four of rotation and three of
        // velocity, in the order Read expects.
        for (int i = 0; i < frameCount; i++)
        {
            RigidBodyFrame frame = (RigidBodyFrame)frames[i];
            ReplayFunctions.WriteVector3(frame.position, bin);
            ReplayFunctions.WriteQuaternion(frame.rotation, bin);
            ReplayFunctions.WriteVector3(frame.velocity, bin);
        }
    }
}
