/// <summary>
/// One leaderboard row, with getters that give the text shown for it.
/// </summary>
public class ReplayMetaData
{
    public string name;
    public float distance;
    public int rank;

    public ReplayMetaData(string name, float distance, int rank)
    {
        this.name = name;
        this.distance = distance;
        this.rank = rank;
    }

    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// Whole metres, as the game-over screen shows distances.
    /// </summary>
    public string GetDistance()
    {
        return distance.ToString("F0");
    }

    public string GetRank()
    {
        return rank.ToString();
    }
}
