/*
 * Plays to a loss from LoadAlmostFull, where the only move fills the board, and follows the lose
 * screen over time with Player.Wait. The best score is read from the PlayerPrefs key "high", the
 * leaderboard and the sounds from the console output that GameTest captures.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The lose screen, the best score and the leaderboard, sound, and fireworks.
/// </summary>
public class ScreenTests : GameTest {

    [Fact]
    public void ALossOpensTheLoseScreenThenSubmitsAndStoresABetterScoreAsTheNewBest() {
        PlayerPrefs.SetInt("high", 30);
        GameController game = LoadAlmostFull(50);
        Assert.True(GameLoader.HasSavedGame());
        Assert.True(AdController.instance.bannerView.Visible);
        Player.Drag(1, 0.5f, 0);
        // After one second the lose panel shows, but its elements are still hidden.
        Player.Wait(1);
        Assert.True(UIController.instance.losePanel.activeInHierarchy);
        Assert.False(UIController.instance.loseElements.activeInHierarchy);
        Assert.False(UIController.instance.menuButton.activeInHierarchy);
        Assert.False(AdController.instance.bannerView.Visible);
        Assert.False(GameLoader.HasSavedGame());
        // Stored and submitted at once, since the player may leave before it is shown.
        Assert.Equal(50, PlayerPrefs.GetInt("high"));
        game.ShowHighScores();
        // This matches a leaderboard line such as "1. 50".
        Assert.Matches(@"\d\. 50\b", output.ToString());

        // At 5.6 seconds the elements show with the old best, 30; at 6.6 seconds they show the new
        // one.
        Player.Wait(4.6f);
        Assert.True(UIController.instance.loseElements.activeInHierarchy);
        Assert.Equal("30", UIController.instance.highScoreText.text);
        Player.Wait(1);
        Assert.Equal(50, PlayerPrefs.GetInt("high"));
        Assert.Equal("50", UIController.instance.highScoreText.text);
        Assert.True(UIController.instance.newHighScoreBadge.activeInHierarchy);
        Assert.Contains("♪ win", output.ToString());
    }

    [Fact]
    public void AScoreThatDoesNotBeatTheBestIsNotStored() {
        PlayerPrefs.SetInt("high", 80);
        LoadAlmostFull(50);
        Player.Drag(1, 0.5f, 0);
        // Seven seconds is past the point where a new best would have shown.
        Player.Wait(7);
        Assert.Equal(80, PlayerPrefs.GetInt("high"));
        Assert.Equal("80", UIController.instance.highScoreText.text);
        Assert.False(UIController.instance.newHighScoreBadge.activeInHierarchy);
    }

    [Fact]
    public void APlacedPieceClicksUnlessSoundIsMuted() {
        PlayerPrefs.SetInt("soundMuted", 1);
        LoadOneTrack();
        // Two taps make a half turn, and a straight still fits after it.
        Player.Tap(1);
        Player.Tap(1);
        Player.Drag(1, 1.5f, 1);
        Player.Settle();
        Assert.DoesNotContain("♪", output.ToString());

        // With the key gone, sound plays again.
        PlayerPrefs.DeleteKey("soundMuted");
        LoadOneTrack();
        Player.Drag(1, 1.5f, 1);
        Assert.Contains("♪ click", output.ToString());
    }

    [Fact]
    public void AFinishedTrackSpawnsFireworksThatGoAway() {
        GameController game = LoadOneTrack();
        Player.Drag(1, 1.5f, 1);
        RunUntil(() => game.state != GameController.STATE.PLAYBACK);
        // The ball stopping leaves exactly one DestroyAfterTime object, which is gone 2.5 seconds
        // later.
        Assert.Single(Object.FindObjectsOfType<DestroyAfterTime>());
        Player.Wait(2.5f);
        Assert.Empty(Object.FindObjectsOfType<DestroyAfterTime>());
    }
}
