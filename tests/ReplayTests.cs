using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ReplayTests : TestHost
{
    const float dt = 1f / 60f;
    // Event times of the recorded run, in frames from its start.
    const int spawnFrame = 18, claimFrame = 30, hitFrame = 60, crashFrame = 90;

    static string SavedFile
    {
        get { return Path.Combine(Application.persistentDataPath, BrakesReplayManager.ReplayFileName); }
    }

    public ReplayTests()
    {
        // The replay manager is static: a view or challenge queued by an earlier test is dropped.
        BrakesReplayManager.bReplayNext = false;
        BrakesReplayManager.bChallengeNext = false;
    }

    /// <summary>Where the recorded run's vehicle is t seconds after its start.</summary>
    static Vector3 PathAt(float t)
    {
        return new Vector3(0.5f * t, 0.5f, 10f + 12f * t);
    }

    /// <summary>A quick restart: the main scene's first frame goes straight into the run.</summary>
    static Vehicle StartRun()
    {
        GameManager.ConfigureNextScene(true);
        SceneManager.LoadScene(GameManager.mainScene);
        Host.Step(dt);
        Assert.True(GameManager.gameStarted);
        return GameManager.instance.playerVehicle;
    }

    /// <summary>What the recorded run did, by time from its start.</summary>
    class Run
    {
        public Dictionary<string, float> fxTimes = new Dictionary<string, float>();
        public List<int> spawned = new List<int>();
        public float claimTime;
        public Vector3 restPosition;
    }

    static Pickup PickupAt(Vector3 position)
    {
        return UnityEngine.Object.FindObjectsOfType<Pickup>().First(p => p.transform.position == position);
    }

    /// <summary>The i-th pickup a spawn point ahead asks for; gives its type.</summary>
    static int Spawn(Vehicle car, int i)
    {
        Vector3 at = car.transform.position + new Vector3(0f, 0f, 30f + i);
        PickupManager.RequestSpawn(at);
        return PickupAt(at).index;
    }

    /// <summary>Notes the first time (from start) each effect appears.</summary>
    static void NoteEffects(Dictionary<string, float> times, float t)
    {
        foreach (string fx in new[] { "Pickup(Clone)", "Impact(Clone)", "Crash(Clone)" })
            if (!times.ContainsKey(fx) && Play.Count(fx) > 0)
                times[fx] = t;
    }

    /// <summary>
    /// A run on the road, steering right: pickups spawn (coins until another type comes), an armour
    /// pickup is claimed, a hit is taken by the armour, a second crashes the vehicle, and the rider
    /// flies and comes to rest; the run ends on the game over screen.
    /// </summary>
    static Run RecordRun()
    {
        var run = new Run();
        // A fixed seed, so the sections' own spawns leave the same types eligible every time.
        UnityEngine.Random.InitState(7);
        // A "don't record the next run" left pending by another test is dropped by a start of its own.
        Play.Load();
        BrakesReplayManager.NotifyOnGameStart();
        Vehicle car = StartRun();
        File.Delete(SavedFile);
        float t0 = Time.time;
        Host.SetKey(KeyCode.RightArrow, true);
        for (int frame = 1; !File.Exists(SavedFile) && frame < 900; frame++)
        {
            if (frame <= crashFrame)
                car.transform.position = PathAt(frame * dt);
            else if (frame < crashFrame + 30)
                car.myDriver.pelvis.transform.position += new Vector3(0f, 0.05f, 0.3f);
            Host.Step(dt);
            float t = Time.time - t0;
            NoteEffects(run.fxTimes, t);
            if (frame == spawnFrame)
            {
                for (int i = 0; i == 0 || run.spawned[i - 1] == 0 && i < 60; i++)
                    run.spawned.Add(Spawn(car, i));
                Assert.NotEqual(0, run.spawned.Last());
            }
            else if (frame == claimFrame)
            {
                Vector3 at = car.transform.position + Vector3.forward;
                PickupPool.instance.SpawnPickup(at, (int)PickupManager.PickupType.ArmorPickup);
                Commands.Message(car, "OnTriggerEnter", PickupAt(at).GetComponentInChildren<Collider>());
                run.claimTime = t;
            }
            else if (frame == hitFrame || frame == crashFrame)
            {
                Play.Hit(car, 10f);
            }
        }
        Host.SetKey(KeyCode.RightArrow, false);
        Assert.True(car.crashed);
        Assert.True(File.Exists(SavedFile));
        run.restPosition = car.myDriver.pelvis.transform.position;
        return run;
    }

    [Fact]
    public void ARunIsSavedAtItsEndLoadedFromItsFileAndPlayedBackOnTheNextRun()
    {
        Run run = RecordRun();
        BrakesReplay recorded = BrakesReplayManager.currentReplay;
        Assert.Equal(new[] { "Crash(Clone)", "Impact(Clone)", "Pickup(Clone)" }, run.fxTimes.Keys.OrderBy(k => k));

        var loaded = new BrakesReplay();
        Assert.True(loaded.LoadDataFromPath(SavedFile));
        Assert.Equal((recorded.vehicleID, recorded.driverID, recorded.costumeID, recorded.themeID, recorded.bBigHead),
            (loaded.vehicleID, loaded.driverID, loaded.costumeID, loaded.themeID, loaded.bBigHead));
        Assert.Equal((recorded.distance, recorded.crashTimestamp, recorded.torsoRestedTimestamp),
            (loaded.distance, loaded.crashTimestamp, loaded.torsoRestedTimestamp));
        Assert.Equal(crashFrame * dt, loaded.crashTimestamp, 3);
        Assert.True(loaded.torsoRestedTimestamp > loaded.crashTimestamp + 1f);
        Assert.Equal((recorded.worldBuilderInfo.seed, recorded.worldBuilderInfo.rulesHash, recorded.worldBuilderInfo.propRulesHash),
            (loaded.worldBuilderInfo.seed, loaded.worldBuilderInfo.rulesHash, loaded.worldBuilderInfo.propRulesHash));
        Assert.Equal(recorded.frameCount, loaded.frameCount);
        Assert.Equal(recorded.frameCount, loaded.frameTimestamps.Count);
        for (int i = 0; i < loaded.frameCount; i++)
            Assert.Equal(recorded.frameTimestamps[i], loaded.frameTimestamps[i], 3);

        // The next run plays the file on the player's vehicle, in the same world.
        loaded.ViewNext();
        Vehicle car = StartRun();
        Assert.Equal(loaded.worldBuilderInfo.seed, WorldBuilder.rngSeed);
        Assert.True(BrakesReplayManager.PlayingReplay());
        Assert.False(BrakesReplayManager.RecordingReplay());
        Assert.True(car.rBody.isKinematic);

        float t0 = Time.time, armourTime = -1f, restedTime = -1f;
        var fxTimes = new Dictionary<string, float>();
        var spawned = new List<int>();
        Action rested = () => restedTime = Time.time - t0;
        Driver.OnBecameRested += rested;
        try
        {
            for (int frame = 1; frame < 300; frame++)
            {
                // One long frame, as after a stall: playback is at once where the run was then.
                Host.Step(frame == 40 ? 0.225f : dt);
                float t = Time.time - t0;
                NoteEffects(fxTimes, t);
                if (armourTime < 0f && car.abilityManager.GetCurrentArmorPoints() == 1)
                    armourTime = t;
                if (t < (crashFrame - 10) * dt)
                    Assert.True((car.transform.position - PathAt(t)).magnitude < 0.05f, "frame " + frame);
                // The steering, held right since the start, plays back fully right after half a second.
                if (t > 30 * dt && t < crashFrame * dt)
                    Assert.Equal(1f, car.inputvalue);
                if (frame == spawnFrame)
                    for (int i = 0; i < run.spawned.Count; i++)
                        spawned.Add(Spawn(car, i));
            }
        }
        finally
        {
            Driver.OnBecameRested -= rested;
        }

        Assert.Equal(run.spawned, spawned);
        Assert.Equal(run.claimTime, armourTime, 1.1f * dt);
        Assert.Equal(run.fxTimes.Keys.OrderBy(k => k), fxTimes.Keys.OrderBy(k => k));
        foreach (var fx in run.fxTimes)
            Assert.Equal(fx.Value, fxTimes[fx.Key], 1.1f * dt);
        Assert.True(car.crashed);
        Assert.True((car.myDriver.pelvis.transform.position - run.restPosition).magnitude < 0.05f);
        Assert.Equal(loaded.torsoRestedTimestamp, restedTime, 1.1f * dt);
    }

    [Fact]
    public void AChallengePutsAGhostOnTheRoadThatFollowsTheOldRunWhileTheNewRunRecords()
    {
        RecordRun();
        var old = new BrakesReplay();
        Assert.True(old.LoadDataFromPath(SavedFile));
        File.Delete(SavedFile);

        old.ChallengeNext();
        Vehicle car = StartRun();
        Assert.Equal(old.worldBuilderInfo.seed, WorldBuilder.rngSeed);
        Assert.True(BrakesReplayManager.ChallengingReplay());
        Assert.Same(old, BrakesReplayManager.ghostReplay);
        Assert.NotSame(old, BrakesReplayManager.currentReplay);
        Vehicle ghost = GameObject.Find("Ghost").GetComponent<Vehicle>();
        Assert.True(ghost.bGhost && ghost.rBody.isKinematic);
        Assert.False(car.bGhost || car.rBody.isKinematic);
        Assert.False(ghost.transform.Find("Body/Collision").gameObject.activeSelf);

        float t0 = Time.time;
        for (int frame = 1; frame < 150; frame++)
        {
            float t = frame * dt;
            car.transform.position = new Vector3(-2f, 0.5f, 10f + 20f * t);
            Host.Step(dt);
            if (frame < crashFrame - 10)
                Assert.True((ghost.transform.position - PathAt(Time.time - t0)).magnitude < 0.05f, "frame " + frame);
        }
        // The ghost crashed where the old run did; the new run drives on, and is the one recorded.
        Assert.True(ghost.crashed);
        Assert.False(car.crashed);
        Assert.True(ghost.transform.Find("Body/Collision").gameObject.activeSelf);
        BrakesReplayManager.NotifyOnGameEnd();
        var again = new BrakesReplay();
        Assert.True(again.LoadDataFromPath(SavedFile));
        // Its distance is the new run's, as at its last frame (a tenth of a second at 20 m/s).
        Assert.InRange(again.distance, GameData.travelledDistance - 2.5f, GameData.travelledDistance);
    }

    /// <summary>Saves as the game does, signature and all, but ends with the given footer value.</summary>
    class FooterReplay : BrakesReplay
    {
        public uint footer;

        protected override void SaveFooter(Stream output)
        {
            new BinaryWriter(output).Write(footer);
        }
    }

    [Fact]
    public void LoadingRefusesAFileWithAChangedByteOrAWrongFooter()
    {
        // The first start drops a "don't record the next run" another test may have left pending.
        Play.Load();
        BrakesReplayManager.NotifyOnGameStart();
        GameManager.instance.StartGameIntro();
        Host.Run(1f);
        BrakesReplayManager.NotifyOnGameEnd();
        byte[] bytes = File.ReadAllBytes(SavedFile);
        string copy = SavedFile + ".copy";
        // Any changed byte fails the signature over the whole file.
        bytes[bytes.Length / 2] ^= 0x10;
        File.WriteAllBytes(copy, bytes);
        Assert.False(new BrakesReplay().LoadDataFromPath(copy));

        // Saved again from the loaded file: with the game's footer it loads, with another it doesn't.
        foreach (uint footer in new uint[] { 0xf017faff, 0xf017fafe })
        {
            var resaved = new FooterReplay { footer = footer };
            Assert.True(resaved.LoadDataFromPath(SavedFile));
            Assert.True(resaved.SaveDataToPath(copy));
            Assert.Equal(footer == 0xf017faff, new BrakesReplay().LoadDataFromPath(copy));
        }
    }

    /// <summary>Records and plays from a test's own calls.</summary>
    class StreamReplay : BaseReplay
    {
        public StreamReplay(bool playback)
        {
            state = playback ? State.PLAYBACK : State.RECORDING;
        }
    }

    [Fact]
    public void AStreamPlaysOnlyInsideItsRecordedSegmentsAndFinishesAtTheLast()
    {
        // Frames 0-4 and 8-11 recorded (z = frame number), 5-7 a gap; written and read back.
        var body = new GameObject("Body").AddComponent<Rigidbody>();
        var recording = new StreamReplay(false);
        var stream = new RigidBodyRecordingStream();
        stream.SetTargets(body);
        recording.AddRecorder(stream);
        recording.Start();
        for (int frame = 0; frame < 12; frame++)
        {
            if (frame == 0 || frame == 8)
                stream.StartRecording();
            if (frame == 5)
                stream.EndRecording();
            body.position = new Vector3(0f, 0f, frame);
            body.velocity = new Vector3(0f, 0f, frame);
            recording.RecordFrame();
            Host.Step(0.1f);
        }
        stream.EndRecording();
        var data = new MemoryStream();
        stream.Write(new BinaryWriter(data));
        data.Position = 0;

        var replayed = new GameObject("Replayed").AddComponent<Rigidbody>();
        replayed.isKinematic = true;
        var playback = new StreamReplay(true);
        playback.frameTimestamps.AddRange(recording.frameTimestamps);
        playback.frameCount = recording.frameCount;
        var copy = new RigidBodyRecordingStream();
        copy.SetTargets(replayed);
        playback.AddRecorder(copy);
        copy.Read(new BinaryReader(data));
        Assert.Equal(9, copy.frames.Count);

        int finished = 0;
        copy.OnFinishedPlayback = () => finished++;
        playback.Start();
        var z = new Dictionary<int, float>();
        for (int step = 1; step <= 26; step++)
        {
            Host.Step(0.05f);
            playback.Update();
            z[step] = replayed.position.z;
            if (step <= 21)
                Assert.Equal(0, finished);
        }
        Assert.Equal(1, finished);
        // Midway between frames it is midway between their values; through the gap it holds the
        // first segment's last frame; the second segment's frames follow on in the stream.
        Assert.Equal(2.5f, z[5], 3);
        Assert.Equal(3.5f, z[7], 3);
        for (int step = 9; step <= 16; step++)
            Assert.Equal(4f, z[step], 3);
        Assert.Equal(8.5f, z[17], 3);
        Assert.Equal(9.5f, z[19], 3);
        Assert.Equal(10.5f, z[21], 3);
        Assert.Equal(11f, z[25], 3);
        // At the end of the last segment the body goes back to physics at its last velocity.
        Assert.False(replayed.isKinematic);
        Assert.Equal(new Vector3(0f, 0f, 11f), replayed.velocity);
    }
}
