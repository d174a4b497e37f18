using UnityEngine;
using Xunit;

/// <summary>
/// Saving on pause, resuming, refusing an edited save, and when nothing is saved.
/// </summary>
public class SaveTests : GameTest {

    /// <summary>
    /// A dealt game with a piece placed and another turned, paused.
    /// </summary>
    string PlayAndPause() {
        GameController game = Load("Game");
        TilePlacer_Double piece = (TilePlacer_Double)Player.Hand()[0];
        Player.Drag(1, piece.orientation == TilePlacer_Double.ORIENTATION.WIDE ? 1.5f : 1, piece.orientation == TilePlacer_Double.ORIENTATION.WIDE ? 1 : 1.5f);
        Player.Settle();
        Player.Tap(2);
        game.score = 12;
        UIController.SetScore(12);
        Host.Pause(true);
        return TextScreen.Render();
    }

    [Fact]
    public void APausedGameComesBackAsItWas() {
        string before = PlayAndPause();
        Assert.True(GameLoader.HasSavedGame());
        GameController game = Load("Game");
        Assert.Equal(before, TextScreen.Render());
        Assert.Equal(12, game.score);
        int tiles = 0;
        foreach (Tile tile in game.board) {
            tiles += tile != null ? 1 : 0;
        }
        Assert.Equal(2, tiles);
    }

    [Fact]
    public void AnEditedSaveIsRefusedAndANewGameDealt() {
        PlayAndPause();
        PlayerPrefs.SetString("savedGame", "9" + PlayerPrefs.GetString("savedGame"));
        GameController game = Load("Game");
        Assert.Equal(0, game.score);
        Assert.Equal(3, Player.Hand().Count);
        foreach (Tile tile in game.board) {
            Assert.Null(tile);
        }
    }

    [Fact]
    public void TheTutorialNeverSaves() {
        GameController game = Load("Tutorial");
        Host.Pause(true);
        game.Home(true);
        Assert.False(GameLoader.HasSavedGame());
    }
}
