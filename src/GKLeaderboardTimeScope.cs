/// <summary>
/// Three leaderboard time windows, today, week and all time; Today is 0.
/// </summary>
public enum GKLeaderboardTimeScope
{
  Today,
  Week,
  AllTime
}
