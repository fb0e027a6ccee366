// Stands in for the Game Center / Google Play Games leaderboards: never signed in, so nothing is
// shown and no score is reported; a callback gets the failed answer.
using System;

public static class Leaderboards
{
    public static void Show(string leaderboardId)
    {
    }

    public static void ReportScore(string leaderboardId, long score, bool a, Action<bool> callback)
    {
        if (callback != null)
        {
            callback(false);
        }
    }
}
