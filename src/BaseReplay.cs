using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract recordable class that is required for recording and playback of game sessions, any class that wishes to
/// recorde a particular portion of the game (eg. player visible objects, movements, and activation) should inherit this class.
/// This will record everything in the game that has been provided as a recorder object.
/// </summary>
public class BaseReplay
{
    protected enum State
    {
        NONE,
        PLAYBACK,
        RECORDING
    }

    protected State state;
    protected bool bActive;
    private FxRecordingSystem fx;
    private PickupRecordingSystem pickups;

    // The frame values to use when calculating with the framesPerSecond value.
    public const int framesPerSecond = 10;
    public const float frameInterval = 0.1f;
    public int frameCount;

	// Added to increase support for replay from different positions.
	public float timestampAtStart = 0f;
	// Time till this status will next start recording a frame, this should represent the frame rate of 0.1f (framenInterval) second intervals.
	private float timeTillNextFrame = 0f;

    // Actions to run before playing and recording a frame.
    protected Action onBeforePlayFrame;
    protected Action onAfterPlayFrame;
    protected Action onAfterPlaybackComplete;
    private bool bHasPlayedLastFrame = false;
    protected Action onBeforeRecordFrame;
    protected Action onAfterRecordFrame;

    // Frame timestamps in seconds.
    public List<float> frameTimestamps = new List<float>(1200); // 1200 is at 10 frames per second for 2 minutes, btw. => 120 
    private List<BaseRecordingStream> recorderObjects = new List<BaseRecordingStream>(0);

    public void AddFxRecordingSystem(Action<int, Vector3, Quaternion> result)
    {
        fx = new FxRecordingSystem(result);
    }

	// Overloaded to allow for recording of fx pickups.
    public void AddFxRecordingSystem(Action<int, Vector3, Quaternion, Vector3> result)
    {
        fx = new FxRecordingSystem(result);
    }

    public void ReadFxSystem(BinaryReader bin)
    {
        fx.Read(bin);
    }

    public void WriteFxSystem(BinaryWriter bin)
    {
        fx.Write(bin);
    }

	// Overloaded to allow for pickup recording.
    public void AddFxItem(int type, Vector3 position, Quaternion rotation, Vector3 velocity)
    {
        float currentTimestamp = Time.time - this.timestampAtStart;
        fx.AddFxItem(type, currentTimestamp, position, rotation, velocity);
    }

	public void AddFxItem(int type, Vector3 position, Quaternion rotation)
    {
        float currentTimestamp = Time.time - this.timestampAtStart;
        fx.AddFxItem(type, currentTimestamp, position, rotation);
    }

	// Added to increase support for saving replay data.
    public void AddPickupRecordingSystem(Action<int,float> applyClaimedPickup)
    {
        pickups = new PickupRecordingSystem(applyClaimedPickup);
    }
    public void ReadPickupSystem(BinaryReader bin)
    {
        pickups.Read(bin);
    }
    public void WritePickupSystem(BinaryWriter bin)
    {
        pickups.Write(bin);
    }

	// Added to increase support for replay from different positions.
    public void AddPickup(int type)
    {
        pickups.AddPickup(type);
    }
	// Added to increase support for replay from different positions.
	public void AddClaimedPickup(int type, float duration)
	{
        float currentTimestamp = Time.time - this.timestampAtStart;
		pickups.AddClaimedPickup(currentTimestamp, type, duration);
	}
	public void UpdateClaimedPickups()
	{
		pickups.UpdateClaimedPickups( Time.time - this.timestampAtStart );
	}
	public int GetNextPickup() {
		return pickups.GetNextPickup();
	}

	// Added to increase support for replay from different positions.
    public virtual void Reset()
    {
		// A negative start time marks the replay as not started; Start overwrites it.
		timestampAtStart = -999.99f;
        this.timeTillNextFrame = 0;
        this.bActive = false;
		this.frameIter = 0;

        if (fx != null) fx.Reset();
        if (pickups != null) pickups.Reset();
    }

	/// <summary>
	/// Start this instance, optionally pass a floar to seek into the record.
	/// </summary>
	/// <param name="howManySecondsAheadToStart">How many seconds ahead to start.</param>
	public void Start( float howManySecondsAheadToStart = 0f )
	{
		// Seeking moves the start time back, so every Time.time - timestampAtStart reading is
		// already ahead by that many seconds.
		this.timestampAtStart = Time.time - howManySecondsAheadToStart;
		this.bActive = true;
	}
    public void Stop()
    {
        this.bActive = false;
        this.state = State.NONE;
    }

    protected void ReadTimeStamps(BinaryReader bin)
    {
        frameCount = bin.ReadInt16();
        frameTimestamps.AddRange(ReplayFunctions.DecodeTimestamps(bin, frameCount));
    }

    protected void WriteTimeStamps(BinaryWriter bin)
    {
        // Written unsigned but read back as Int16, so frame counts must stay below 32768 for a
        // round trip.
        bin.Write((System.UInt16)(frameTimestamps.Count));
        ReplayFunctions.EncodeTimestamps(bin, frameTimestamps.ToArray());
    }

    public void AddRecorder(BaseRecordingStream recorder)
    {
        recorder.SetRecordingController(this);
        this.recorderObjects.Add(recorder);
    }

	private int frameIter = 0;
	public int GetCurrentFrameIter()
	{
		return frameIter;
	}
	private void CalculateFrameIter()
	{
		float currentTime = UnityEngine.Time.time - timestampAtStart;
		int i = 0;
		for (i = 0; i < frameTimestamps.Count; ++i)
		{
			if (frameTimestamps[i] > currentTime)
				break;
		}
		// Now the index of the last timestamp at or before the current time, or -1 if none.
		--i;
		// Follows the current time, so after a seek or a stall playback is at the right frame.
		frameIter = Mathf.Max(i, 0);
	}
    public void Update()
    {
        if (!this.bActive) return;
        switch (state)
        {
            case State.NONE:{return;}
            case State.PLAYBACK:
                PlayFrame();
                break;
            case State.RECORDING:
                this.timeTillNextFrame -= UnityEngine.Time.deltaTime;
                // timeTillNextFrame starts at 0, so the first update records a frame. After that,
                // frames come about every frameInterval (0.1 s, 10 per second).
                if (this.timeTillNextFrame < 0) this.RecordFrame();
                break;
        }
    }

    // Play a frame - recreate the state from that frame. 
    // Pass each recorder the current frame, but don't trigger any events
    private void PlayFrame()
    {
		CalculateFrameIter();

        if (onBeforePlayFrame != null)
            this.onBeforePlayFrame();

        bool framesRemaining = false;
        for (int i = 0; i < recorderObjects.Count; i++)
        {
            recorderObjects[i].PlayFrame();
            // Track whether any recorder still has frames left to play.
            framesRemaining |= !recorderObjects[i].bLastFrameSet;
        }

        if (fx != null) fx.Update(UnityEngine.Time.time - this.timestampAtStart);

        if (framesRemaining)
        {
            // Re-arms the completion callback if a recorder has frames again, for example after a
            // seek.
            bHasPlayedLastFrame = false;
        }

        if (this.onAfterPlayFrame != null)
            this.onAfterPlayFrame();

        // Fires once, on the first update when every recorder has reached its last frame.
        if (bActive && !framesRemaining && !bHasPlayedLastFrame && this.onAfterPlaybackComplete != null)
        {
            this.onAfterPlaybackComplete();
            bHasPlayedLastFrame = true;
        }
    }

    // Record a frame - save each recorder object's state at the given frame
    // Don't pass any events to the recorder objects while doing this, since we don't know the events that occur
    // until we actually have a higher-level class implementing this abstract class
    public void RecordFrame()
    {
        if (!this.bActive) return;

        float currentTimestamp = UnityEngine.Time.time - this.timestampAtStart;

		// Note: Don't touch this it will break stuff badly.
		this.frameTimestamps.Add(currentTimestamp);
        // The timestamp goes in before the recorders run, so they can read frameCount-1 as this
        // frame's index.
        frameCount++;

        if (onBeforeRecordFrame != null)
            this.onBeforeRecordFrame();

        for (int i = 0, recorderCount = recorderObjects.Count; i < recorderCount; i++)
        {
			if (recorderObjects[i].bRecordingActive)
				recorderObjects[i].RecordFrame();
        }

        if (this.onAfterRecordFrame != null)
            this.onAfterRecordFrame();

        // Reset to a full interval rather than adding to the remainder, so any overshoot is
        // dropped and the gaps can be a little longer than 0.1 s.
        this.timeTillNextFrame = frameInterval;
    }

	private static byte[] keyMask = new byte[32];		// Placeholder: supply the real key mask.
	private static byte[] maskedKey = new byte[32];		// Placeholder: supply the real masked key.

	internal static byte[] GetCryptoKey()
	{
		// XOR of the two stored arrays gives the 32-byte HMAC key used to save and load.
		byte[] unmaskedKey = new byte[32];
		for( int i = 0; i < 32; i++ )
		{
			unmaskedKey[i] = (byte)(maskedKey[i] ^ keyMask[i]);
		}
		return unmaskedKey;
	}

	/// <summary>
	/// Save the data to the specified stream.
	/// </summary>
	protected virtual void SaveHeader( Stream output )
	{
	}

	/// <summary>
	/// Save the data to the specified stream.
	/// </summary>
	protected virtual void SaveFooter( Stream output )
	{
	}

	/// <summary>
	/// Save the specified recording to the specified stream.
	/// </summary>
	protected virtual void SaveData( Stream output )
	{
	}

    public bool SaveDataToPath(string filePath)
    {
        try
        {
            using (FileStream output = File.Create(filePath))
			{
				// Save the version of this memory.
				SaveHeader( output );

				MemoryStream uncompressedData = new MemoryStream();

				// Save the remainder of the data to the memory stream.
				SaveData( uncompressedData );

				// Compress it to the output stream.
				uncompressedData.Position = 0;
				SpungeCompression.Compress( uncompressedData, output );

				SaveFooter( output );

				//Hash and add that to the end.
				long positionEnd = output.Position;
				// The HMAC covers every byte written so far: header, compressed body and footer.
				// Its 32-byte tag is then appended at the end of the file.
				output.Position = 0;
				HMACSHA256 hmac = new HMACSHA256(GetCryptoKey());
				byte[] signedData = hmac.ComputeHash(output);

				output.Position = positionEnd;
				output.Write(signedData, 0, signedData.Length);

				output.Close();
			}

			return true;

        }
        catch (Exception ex)
        {
			Analytics.LogException( ex, false );
            return false;
        }
    }

	/// <summary>
	/// Load the header part of the data from a stream.
	/// </summary>
	/// <returns>Returns <c>true</c> when the data was successfully loaded; otherwise, <c>false</c>.</returns>
	/// <param name="bin">The binary stream reader.</param>
	/// <param name="versionMajor">Version Major.</param>
	/// <param name="versionMinor">Version Minor.</param>
	protected virtual bool LoadHeader( BinaryReader bin, out ushort versionMajor, out ushort versionMinor )
	{
		versionMajor = 0;
		versionMinor = 0;
		return false;
	}
	
	/// <summary>
	/// Load the footer part of the data from a stream.
	/// </summary>
	/// <returns>Returns <c>true</c> when the data was successfully loaded; otherwise, <c>false</c>.</returns>
	/// <param name="bin">The binary stream reader.</param>
	/// <param name="versionMajor">Version Major.</param>
	/// <param name="versionMinor">Version Minor.</param>
	protected virtual bool LoadFooter( BinaryReader bin, ushort versionMajor, ushort versionMinor )
	{
		return false;
	}

	/// <summary>
	/// Load the data part of the data from a stream.
	/// </summary>
	/// <returns>Returns <c>true</c> when the data was successfully loaded; otherwise, <c>false</c>.</returns>
	/// <param name="bin">The binary stream reader.</param>
	/// <param name="versionMajor">Version Major.</param>
	/// <param name="versionMinor">Version Minor.</param>
	protected virtual bool LoadData(BinaryReader bin, ushort versionMajor, ushort versionMinor)
	{
		return false;
	}

	public bool LoadDataFromPath(string filePath)
	{
		bool result = false;

		try
		{
			if (!File.Exists(filePath))
			{
				return false;
			}

			using (FileStream input = File.OpenRead(filePath))
			{
				// Calls the Stream overload, which checks the HMAC before any parsing.
				result = LoadData(input);
			}
		}
		catch (Exception ex)
		{
			Analytics.LogException (ex, false);
			return false;
		}

		return result;              
	}

	public bool LoadDataFromResources(string filePath)
	{
		bool result = false;

		try
		{
            // A missing resource returns null; the resulting exception is caught below and gives
            // false.
            TextAsset ta = Resources.Load<TextAsset>(filePath);

            using (MemoryStream input = new MemoryStream(ta.bytes))
            {
				result = LoadData(input);
			}
		}
		catch (Exception ex)
		{
			Analytics.LogException (ex, false);
			return false;
		}

		return result;              
	}

	/// <summary>
	/// Load data from a stream.
	/// </summary>
	/// <returns>Returns <c>true</c> when data is loaded; otherwise, <c>false</c>.</returns>
	/// <param name="input">Input.</param>
	private bool LoadData(Stream input)
	{
		ushort versionMajor;
		ushort versionMinor;

		// Validate the hash before any of the content is parsed.
		const int HASH_SIZE = 32;
		// Layout: header, compressed body, footer, then a 32-byte HMAC-SHA256 tag over everything
		// before it.
		if (input.Length < HASH_SIZE)
			return false;
		input.Position = 0;
		HMACSHA256 hmac = new HMACSHA256(GetCryptoKey());
		byte[] toHashData = new byte[input.Length-HASH_SIZE];
		if (input.Read(toHashData, 0, toHashData.Length) != toHashData.Length)
			return false;
		byte[] signedData = hmac.ComputeHash(toHashData);
		byte[] signature = new byte[HASH_SIZE];
		if (input.Read(signature, 0, signature.Length) != signature.Length)
			return false;
		if (signedData.Length != signature.Length)
			return false;
		// Every byte is compared with no early exit, so the time taken does not show where the
		// first difference is.
		int difference = 0;
		for( int i = 0; i < signedData.Length; i++ )
		{
			difference |= signedData[i] ^ signature[i];
		}
		if (difference != 0)
			return false;

		// Initialise the reader to start of the stream.
		input.Position = 0;
		BinaryReader bin = new BinaryReader(input);
		if (!LoadHeader( bin, out versionMajor, out versionMinor ))
			return false;
		
		// This size MUST be kept in sync with the Footer size.
		int SIGNATURE_SIZE = sizeof(byte)*32 + sizeof(UInt16) + sizeof(UInt16);
		// We need to decompress it and 'destroy' it.
		int compressedLength = (int)input.Length-((int)input.Position + SIGNATURE_SIZE);
		if (compressedLength < 0)
			return false;
		byte[] rle_data = new byte[compressedLength];
		input.Read(rle_data, 0, compressedLength);

		MemoryStream output = SpungeCompression.Decompress( rle_data );

		// Initialise the reader to start of the stream.
		BinaryReader decompressedBin = new BinaryReader(output);
		if (!LoadData( decompressedBin, versionMajor, versionMinor ))
			return false;

		// Now read the footer.
		input.Position = input.Length - SIGNATURE_SIZE;
		bin = new BinaryReader(input);
		if (!LoadFooter( bin, versionMajor, versionMinor ))
			return false;
		
		// Close the stream.
		input.Close();
		return true;
	}
}
