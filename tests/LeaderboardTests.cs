/*
 * Checks the leaderboards screen that Scenes.BuildLeaderboards builds, with one screen made per
 * test in the constructor. One test fills an instantiated leaderboard list from replay metadata
 * and taps its header. The other posts feedback text while the screen is active, inactive and
 * destroyed.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests : TestHost
{
    readonly GameObject screen;

    public LeaderboardTests()
    {
        screen = Scenes.BuildLeaderboards(new GameObject("Menus"));
    }

    static string Row(Transform entry)
    {
        // Reads the Rank, Name and Distance texts of one entry in that order, joined by spaces,
        // for example "1 Ann 1234".
        return string.Join(" ", new[] { "Rank", "Name", "Distance" }.Select(n => entry.Find(n).GetComponent<Text>().text));
    }

    [Fact]
    public void AList_FillsOnceFromItsRows_HidesTheRest_AndOpens()
    {
        GameObject board = UnityEngine.Object.Instantiate(screen.GetComponent<LeaderboardsScreen>().leaderboardPrefab, screen.transform.Find("Boards"));
        int headerTaps = 0;
        var list = new LeaderboardsScreen.LeaderboardItem(board.transform, () => headerTaps++);
        Host.Step();

        list.Fill(new[] { new ReplayMetaData("Ann", 1234.4f, 1), new ReplayMetaData("Bob", 987.6f, 2) });
        // These three rows must not show, because only the first Fill is kept.
        list.Fill(new[] { new ReplayMetaData("Cy", 5f, 1), new ReplayMetaData("Di", 4f, 2), new ReplayMetaData("Ed", 3f, 3) });
        Ok(Commands.Tap("Menus/Leaderboards/Boards/Leaderboard(Clone)/Header"));

        Transform entries = board.transform.Find("EntriesScrollview/Viewport/Entries");
        // Distances are shown rounded: 1234.4 becomes 1234 and 987.6 becomes 988.
        Assert.Equal(new[] { "1 Ann 1234", "2 Bob 988" }, entries.Cast<Transform>().Where(e => e.gameObject.activeSelf).Select(Row));
        // Five entry objects exist though only two are active, so the unused rows are hidden
        // rather than removed.
        Assert.Equal(5, entries.childCount);
        Assert.Equal(new[] { "Open" }, board.GetComponent<Animator>().triggers);
        Assert.Equal(1, headerTaps);
    }

    [Fact]
    public void FeedbackText_ShowsOnlyWhileTheScreenIsActive_AndNotOnceItIsGone()
    {
        var leaderboards = screen.GetComponent<LeaderboardsScreen>();
        Text feedback = screen.transform.Find("Feedback/Text").GetComponent<Text>();

        leaderboards.DisplayFeedbackText("Signed in");
        screen.SetActive(false);
        leaderboards.DisplayFeedbackText("Hidden");
        // "Hidden" was posted while the screen was inactive, so the text keeps the first message
        // and only one Reset trigger fired.
        Assert.Equal("Signed in", feedback.text);
        Assert.Equal(new[] { "Reset" }, screen.transform.Find("Feedback").GetComponent<Animator>().triggers);

        screen.SetActive(true);
        UnityEngine.Object.Destroy(screen);
        Host.Step();
        leaderboards.DisplayFeedbackText("Late");
        // Once the screen has been destroyed and a frame has run, a call on the leftover component
        // changes nothing.
        Assert.Equal("Signed in", feedback.text);
    }
}
