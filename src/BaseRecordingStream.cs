using System.IO;
using System.Collections.Generic;
using System;

/// <summary>
/// Abstract recorder class that encapsulates customised recording the various events within the game.
/// Implement this class for each separate parameter to record.
/// </summary>
public class BaseRecordingStream
{
    protected BaseReplay controller;
    public List<Frame> frames;
	protected List<int> startStopFrames = new List<int>();

	public bool bFirstFrameSet = false;
	public bool bLastFrameSet = false;

	// Call back events with the state of the replay
	public Action OnStartedPlayback;//Replay started to play
	public Action OnFinishedPlayback;//Replay finished to play

    public Action OnStarted;//Has started influencing
    public Action OnFinished;//Has finished being influencing

    private bool _bRecordingActive = false;
	public bool bRecordingActive
	{
		get { return _bRecordingActive; }
		private set { _bRecordingActive = value; }
	}

	public enum FrameInterpolationState
	{
		BEFORE_PLAYBACK,
		DURING_PLAYBACK,
		AFTER_PLAYBACK,
	}
	private FrameInterpolationState lastFrameInterpolationState = FrameInterpolationState.BEFORE_PLAYBACK;

	private int firstTimeStampIdx = -1;
	private int lastTimeStampIdx = -1;

	// Can be turned of to drive the playback via a physics sim.
	public bool bReturnPhysics = true;

    public class Frame { }

    public BaseRecordingStream() { }

    /// <summary>
    /// Sets the recording controller parameters can then access the parent controller.
    /// </summary>
    /// <param name="controller">BaseReplay instance that is currently 
    /// recording, usually this variable is assigned automatically through ReplayController.</param>
    public void SetRecordingController(BaseReplay controller)
    {
        this.controller = controller;
    }

    /// <summary>
    /// Every frame this parameter will be called if it is added as a Recorder to ReplayController.
    /// If it does not contain a frame for the current frame it will ignore this call.
    /// </summary>
    public virtual void RecordFrame()
    {
		if (firstTimeStampIdx == -1)
		{
			// The controller adds the timestamp and increments frameCount before it calls
			// recorders, so frameCount-1 is the index of the frame being recorded now.
			firstTimeStampIdx = controller.frameCount - 1;
		}
		// The end index is exclusive: one past the last frame this stream recorded.
		lastTimeStampIdx = controller.frameCount;
    }

	private void PushAnyPendingFrameIndexes()
	{
		if (firstTimeStampIdx == -1 || lastTimeStampIdx == -1)
			return;
		// startStopFrames holds start/end pairs. Even positions are starts, odd positions are
		// exclusive ends, and the space between one pair's end and the next pair's start is a gap
		// where this stream did not record.
		startStopFrames.Add(firstTimeStampIdx);
		startStopFrames.Add(lastTimeStampIdx);
		firstTimeStampIdx = -1;
		lastTimeStampIdx = -1;
	}

    /// <summary>
    /// Plays a frame of the recorded data. 
    /// It will try and interpolate between two available frames. 
    /// Override and call the parent's class version if you wish to receive the relevant current frame, 
    /// otherwise access frames list at index frameNbr.
    /// </summary>
    public void PlayFrame()
    {
		int trueFrameIter = controller.GetCurrentFrameIter();
		int sumFrameCount = 0;
		// An odd i means the current frame lies in a gap. sumFrameCount adds up the lengths of the
		// earlier segments, because frames holds only recorded frames, packed together. With
		// segments [0,5) and [8,12), frame 9 maps to frames[9-8+5] = frames[6].
		for( int i = 0; i < startStopFrames.Count-1; ++i)
		{
			if (trueFrameIter >= startStopFrames[i] && trueFrameIter < startStopFrames[i+1])
			{
				if (i%2 == 0)
				{
					firstTimeStampIdx = startStopFrames[i];
					lastTimeStampIdx = startStopFrames[i+1];
				}
				else
				{
					firstTimeStampIdx = -1;
					lastTimeStampIdx = -1;
				}
				break;
			}
			if (i%2 == 0)
				sumFrameCount += startStopFrames[i+1] - startStopFrames[i];
		}

		if (startStopFrames.Count > 0)
		{
			bFirstFrameSet = trueFrameIter >= startStopFrames[0];
			// This becomes true one frame before the final end, since interpolation needs a
			// following frame.
			bLastFrameSet = trueFrameIter >= startStopFrames[startStopFrames.Count-1] - 1;
		}
		else
		{
			bFirstFrameSet = true;
			bLastFrameSet = true;
		}

		if (firstTimeStampIdx == -1 || lastTimeStampIdx == -1)
			return;
		// Until the first segment is reached, no callbacks fire and nothing is interpolated.
		if (trueFrameIter - firstTimeStampIdx < 0)
		{
			lastFrameInterpolationState = FrameInterpolationState.BEFORE_PLAYBACK;
		}
		else if (trueFrameIter >= lastTimeStampIdx-1)
		{
			if (lastFrameInterpolationState != FrameInterpolationState.AFTER_PLAYBACK)
			{
				// Callback to say finished that recording.
				if (this.OnFinished != null)
					this.OnFinished();
				if (this.bLastFrameSet)
					this.FinishedPlayback();
				lastFrameInterpolationState = FrameInterpolationState.AFTER_PLAYBACK;
			}
		}
		else
		{
			if (lastFrameInterpolationState != FrameInterpolationState.DURING_PLAYBACK)
			{
				// Callback to say this recorder has started affecting the play
				if (this.OnStarted != null)
					this.OnStarted();
				if (this.bFirstFrameSet)
					this.StartedPlayback();
				lastFrameInterpolationState = FrameInterpolationState.DURING_PLAYBACK;
			}
			float currentTime = UnityEngine.Time.time - controller.timestampAtStart;
			float[] timestamps = controller.frameTimestamps.ToArray();
			// This reads timestamps[trueFrameIter+1], so the frame after the current one must have
			// a timestamp; the lastTimeStampIdx-1 check above keeps the read inside the segment.
			float frametime = timestamps[trueFrameIter+1] - timestamps[trueFrameIter];

			// Guards against dividing by a zero or near-zero frame duration. The fraction can go
			// past 1 if the current time runs ahead of the next frame.
			if (frametime > float.Epsilon)
			{
				float interpolation = (currentTime-timestamps[trueFrameIter])/frametime;
				Frame fr1 = frames[trueFrameIter - firstTimeStampIdx + sumFrameCount];
				Frame fr2 = frames[trueFrameIter - firstTimeStampIdx + sumFrameCount+1];

				Interpolate(fr1, fr2, interpolation, frametime);
			}
		}
    }

	public virtual void StartedPlayback()
	{
		// This is for derived classes to override, remember to call base.StartedPlayback() to propagate the call correctly.
		if (this.OnStartedPlayback != null)
		{
			// Callback to say the replay has started being influenced by this class
			this.OnStartedPlayback();
		}
	}

    public virtual void Interpolate(Frame fr1_, Frame fr2_, float interpolation, float frametime)
    {
    }

	public virtual void FinishedPlayback()
	{
		// This is for derived classes to override, remember to call base.FinishedPlayback() to propagate the call correctly.
		if (this.OnFinishedPlayback != null)
		{
			// Callback to say the replay has finished being influenced by this class
			this.OnFinishedPlayback();
		}
	}

	/// <summary>
	/// Call back to return the affected physics object back to the physics engine.
	/// </summary>
    public virtual void ReturnPhysics(){}

    /// <summary>
    /// Reads the frames of a state from a stream reader, make sure the parent is also read-back first.
    /// </summary>
    /// <param name="bin">The reader.</param>
    public virtual void Read(BinaryReader bin){ }

    /// <summary>
    /// Writes the frames of a state to a stream writer, make sure the parent is written first.
    /// </summary>
    /// <param name="bin">The writer.</param>
    public virtual void Write(BinaryWriter bin){ }

	/// <summary>
	/// Gets the local timestamps.
	/// </summary>
	/// <returns>The local timestamps.</returns>
	private float[] GetLocalTimestamps()
	{
		int count=0;
		for (int i = 0; i < startStopFrames.Count; i += 2)
		{
			// Expects an even count: each start has a matching end.
			count+= startStopFrames[i+1] - startStopFrames[i];
		}
		List<float> ts = new List<float>(count);
		for (int i = 0; i < startStopFrames.Count; i += 2)
		{
			ts.AddRange(controller.frameTimestamps.GetRange(startStopFrames[i], startStopFrames[i+1] - startStopFrames[i]));
		}
		return ts.ToArray();
	}

    /// <summary>
    /// Decodes timestamps from the recording stream into an array of ordered timestamps.
    /// Call this first in your recording stream.
    /// </summary>
    /// <param name="bin">The binary reader</param>
    /// <param name="frameCount">The number of frames created</param>
    /// <param name="timestamps">An array of ordered timestamps</param>
    protected void ReadTimeStamps(BinaryReader bin, out int frameCount, out float[] timestamps)
    {
		// Indices are stored as UInt16, so segment bounds above 65535 cannot be stored.
		ReplayFunctions.ReadUInt16List(startStopFrames, bin);
		timestamps = this.GetLocalTimestamps();
		frameCount = timestamps.Length;
    }

    /// <summary>
    /// Encodes timestamps to the recording stream from the highest-level recording stream.
    /// Call this first in your recording stream.
    /// If your stream creates more frames than the controller originally created, you should return the correct frameCount and timestamps
    /// from this function only in the highest level class.
    /// </summary>
    /// <param name="bin">The binary writer</param>
    /// <param name="frameCount">The number of frames created</param>
    /// <param name="timestamps">An array of ordered timestamps</param>
    protected void WriteTimeStamps(BinaryWriter bin, out int frameCount, out float[] timestamps)
    {
		ReplayFunctions.WriteUInt16List(startStopFrames, bin); 
		timestamps = this.GetLocalTimestamps();
		frameCount = timestamps.Length;
    }

	public void StartRecording()
	{
		bRecordingActive = true;
	}

	public void EndRecording()
	{
		// Closes the open segment. Without this, the last segment is never added to
		// startStopFrames and would be missing on write.
		PushAnyPendingFrameIndexes();
		bRecordingActive = false;
	}
}
