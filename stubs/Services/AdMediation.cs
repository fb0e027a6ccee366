// Stands in for the ad mediation SDK's rewarded videos: no video is available unless a test puts one
// up with PutUpRewardedVideo; showing it pays that reward at once and closes.
using System;
using UnityEngine;

public static class AdMediation
{
    static bool videoAvailable;
    static string videoRewardName;
    static int videoRewardAmount;

    static AdMediation()
    {
        Host.onReset += () =>
        {
            videoAvailable = false;
            videoRewardName = null;
            videoRewardAmount = 0;
        };
    }

    /// <summary>
    /// For tests: a rewarded video paying this reward is available until the next Host.Reset.
    /// </summary>
    public static void PutUpRewardedVideo(string rewardName, int rewardAmount)
    {
        videoAvailable = true;
        videoRewardName = rewardName;
        videoRewardAmount = rewardAmount;
    }

    public static bool IsRewardedVideoAvailable()
    {
        return videoAvailable;
    }

    /// <summary>
    /// Calls onReward with the video's reward when a video is available, then onClosed.
    /// </summary>
    public static void ShowRewardedVideo(Action<string, int> onReward, Action onClosed, string placementName, string rewardName = null, int rewardAmount = 0)
    {
        if (videoAvailable)
        {
            onReward(videoRewardName, videoRewardAmount);
        }
        onClosed();
    }

    public static int GetRewardAmount(string placementName, int defaultAmount)
    {
        return videoAvailable ? videoRewardAmount : defaultAmount;
    }
}
