using System.IO;
using UnityEngine;

/// <summary>
/// Records every run from the start of its intro until it ends, and saves it. A recorded replay
/// can be queued to be watched on the player's vehicle in the next run, or to be raced there as a
/// ghost while the new run is recorded.
/// </summary>
public static class BrakesReplayManager
{
    /// <summary>
    /// Drives the replays every frame. Made by the manager in the scene of the run.
    /// </summary>
    private class Updater : MonoBehaviour
    {
        void Update()
        {
            UpdateReplays();
        }
    }

    public const string ReplayFileName = "LastRun.replay";

    // Queued by ViewThisReplayNext and ChallengeThisReplayNext, taken by the next run.
    public static bool bReplayNext;
    public static bool bChallengeNext;
    private static BrakesReplay nextReplay;
    private static bool bDisableRecordingNext;

    // The replay of the current (or last) run: recorded, or played back on the player's vehicle.
    public static BrakesReplay currentReplay;
    // The replay the ghost vehicle plays in a challenge.
    public static BrakesReplay ghostReplay;

    // What the current (or last) run does; kept after it ends for the game over screen.
    private static bool bRecording;
    private static bool bPlaying;
    private static bool bChallenging;

    // True from the start of a recorded run until NotifyOnGameEnd saves it.
    private static bool bRecordingActive;
    private static bool bCrashRecorded;
    private static bool bRestRecorded;

    private static Updater updater;

    public static bool RecordingReplay()
    {
        return bRecording;
    }

    public static bool PlayingReplay()
    {
        return bPlaying;
    }

    public static bool ChallengingReplay()
    {
        return bChallenging;
    }

    public static void ViewThisReplayNext(BrakesReplay replay)
    {
        Init();
        nextReplay = replay;
        bReplayNext = true;
        bChallengeNext = false;
    }

    public static void ChallengeThisReplayNext(BrakesReplay replay)
    {
        Init();
        nextReplay = replay;
        bChallengeNext = true;
        bReplayNext = false;
    }

    public static void DisableRecordingNextRun()
    {
        bDisableRecordingNext = true;
    }

    /// <summary>
    /// Called by GameManager.StartGameIntro before the world is built: sets up this run's
    /// recording, playback or challenge.
    /// </summary>
    public static void NotifyOnGameStart()
    {
        Init();
        // A run left without reaching the game over screen is closed and saved first.
        NotifyOnGameEnd();

        bRecording = false;
        bPlaying = false;
        bChallenging = false;
        bCrashRecorded = false;
        bRestRecorded = false;
        ghostReplay = null;

        if (updater == null)
        {
            updater = new GameObject("BrakesReplayManager").AddComponent<Updater>();
        }

        if (bDisableRecordingNext)
        {
            bDisableRecordingNext = false;
        }
        else if (bReplayNext)
        {
            currentReplay = nextReplay;
            currentReplay.SetupPlayerVehicle(false);
            currentReplay.Start();
            bPlaying = true;
        }
        else
        {
            if (bChallengeNext)
            {
                ghostReplay = nextReplay;
                // Reset clears the ghost vehicle of an earlier playback, so it comes before the setup.
                ghostReplay.Reset();
                ghostReplay.SetupGhostVehicle();
                ghostReplay.Start();
                bChallenging = true;
            }
            else
            {
                bRecording = true;
            }

            currentReplay = new BrakesReplay();
            currentReplay.SetupPlayerVehicle(true);
            currentReplay.Start();
            currentReplay.ActivateVehicleRecorder();
            bRecordingActive = true;
        }

        bReplayNext = false;
        bChallengeNext = false;
        nextReplay = null;
    }

    /// <summary>
    /// Ends the run's replays; a recording is closed and saved. Called again for the same run it
    /// does nothing more.
    /// </summary>
    public static void NotifyOnGameEnd()
    {
        if (currentReplay != null)
            currentReplay.Stop();
        if (ghostReplay != null)
            ghostReplay.Stop();

        if (bRecordingActive)
        {
            // A crashed run that ends before its rider rests (off a cliff, say) takes its end as
            // the rest, so that its playback ends there too.
            OnRiderRested();
            bRecordingActive = false;
            currentReplay.DeactivateVehicleRecorder();
            currentReplay.DeactivateRagdollRecorder();
            currentReplay.SaveDataToPath(Path.Combine(Application.persistentDataPath, ReplayFileName));
        }
    }

    private static void Init()
    {
        WorldBuilder.GetRNGSeed = GiveWorldParameters;
        PickupManager.onHandlePercentilesBefore = GetRecordedPickup;
        PickupManager.onHandlePercentilesAfter = RecordPickup;

        Vehicle.onVehicleCrashed -= OnVehicleCrashed;
        Vehicle.onVehicleCrashed += OnVehicleCrashed;
        Vehicle.onVehicleCliffed -= OnVehicleCliffed;
        Vehicle.onVehicleCliffed += OnVehicleCliffed;
        Driver.OnBecameRested -= OnRiderRested;
        Driver.OnBecameRested += OnRiderRested;
        GameOverScreen.onDisplayed -= NotifyOnGameEnd;
        GameOverScreen.onDisplayed += NotifyOnGameEnd;
    }

    private static void UpdateReplays()
    {
        if (currentReplay != null)
            currentReplay.Update();
        if (ghostReplay != null)
            ghostReplay.Update();
    }

    /// <summary>
    /// WorldBuilder's seed hook: a queued replay or challenge builds the world of its replay.
    /// </summary>
    private static void GiveWorldParameters()
    {
        if (bReplayNext || bChallengeNext)
        {
            WorldBuilder.rngSeed = nextReplay.worldBuilderInfo.seed;
            WorldBuilder.rulesHash = nextReplay.worldBuilderInfo.rulesHash;
            WorldBuilder.propRulesHash = nextReplay.worldBuilderInfo.propRulesHash;
        }
        else
        {
            WorldBuilder.rulesHash = null;
            WorldBuilder.propRulesHash = null;
        }
    }

    private static int GetRecordedPickup()
    {
        return bPlaying ? currentReplay.GetNextPickup() : -1;
    }

    private static void RecordPickup(int type)
    {
        if (bRecordingActive)
            currentReplay.AddPickup(type);
    }

    private static void OnVehicleCrashed()
    {
        RecordCrash(true);
    }

    /// <summary>
    /// Off a cliff the rider stays on the falling vehicle, so both go on being recorded. Playback
    /// of the ragdoll crashes the target, as for any crash.
    /// </summary>
    private static void OnVehicleCliffed()
    {
        RecordCrash(false);
    }

    /// <summary>
    /// Records the run's first crash: its time, and the switch to recording the ragdoll.
    /// </summary>
    private static void RecordCrash(bool bStopVehicleRecorder)
    {
        if (!bRecordingActive || bCrashRecorded)
            return;
        bCrashRecorded = true;
        currentReplay.crashTimestamp = Time.time - currentReplay.timestampAtStart;
        if (bStopVehicleRecorder)
            currentReplay.DeactivateVehicleRecorder();
        currentReplay.ActivateRagdollRecorder();
    }

    private static void OnRiderRested()
    {
        if (!bRecordingActive || !bCrashRecorded || bRestRecorded)
            return;
        bRestRecorded = true;
        currentReplay.torsoRestedTimestamp = Time.time - currentReplay.timestampAtStart;
        currentReplay.DeactivateRagdollRecorder();
    }
}
