using System;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Records one value of type T a frame from a target of type U through callbacks: record gives
/// the value to store, interpolate applies a value between two frames to the target, and
/// read/write (de)serialize the frames.
/// </summary>
public class GenericRecordingStream<T, U> : BaseRecordingStream
{
    public class GenericRecordingFrame : Frame
    {
        public T data;
    }

    public U target;

    private Action<T, T, float, float> interpolate;
    private Func<T> record;
    private Action<BinaryReader> read;
    private Action<BinaryWriter> write;

    public GenericRecordingStream(int numFrames, Action<T, T, float, float> interpolate, Func<T> record,
        Action<BinaryReader> read, Action<BinaryWriter> write)
    {
        frames = new List<Frame>(numFrames);
        this.interpolate = interpolate;
        this.record = record;
        this.read = read;
        this.write = write;
    }

    public void SetTargets(U target)
    {
        this.target = target;
    }

    public override void RecordFrame()
    {
        base.RecordFrame();
        GenericRecordingFrame frame = new GenericRecordingFrame();
        frame.data = record();
        frames.Add(frame);
    }

    public override void Interpolate(Frame fr1_, Frame fr2_, float interpolation, float frametime)
    {
        GenericRecordingFrame fr1 = (GenericRecordingFrame)fr1_;
        GenericRecordingFrame fr2 = (GenericRecordingFrame)fr2_;
        interpolate(fr1.data, fr2.data, interpolation, frametime);
    }

    public override void Read(BinaryReader bin)
    {
        int frameCount;
        float[] timestamps;
        ReadTimeStamps(bin, out frameCount, out timestamps);
        read(bin);
    }

    public override void Write(BinaryWriter bin)
    {
        int frameCount;
        float[] timestamps;
        WriteTimeStamps(bin, out frameCount, out timestamps);
        // The read callback reads one value for every frame of the replay, so the frames are
        // padded up to the replay's frame count; playback never reaches the padding, since it
        // only reads frames inside the recorded segments.
        while (frames.Count < controller.frameCount)
        {
            frames.Add(new GenericRecordingFrame());
        }
        write(bin);
    }
}
