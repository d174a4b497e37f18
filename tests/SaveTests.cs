/*
 * Checks that pausing stores the game and that loading the Game scene again brings it back.
 * PlayAndPause places one piece, turns another, sets the score to 12 in both the game and the UI,
 * pauses, and returns the screen as rendered text. The other tests resume from that save, edit it,
 * or start from save lines that Load stores first.
 */
using System.Collections.Generic;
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
        // These are the same middle points used for placing a piece on (1, 1) in the board tests.
        Player.Drag(1, piece.orientation == TilePlacer_Double.ORIENTATION.WIDE ? 1.5f : 1, piece.orientation == TilePlacer_Double.ORIENTATION.WIDE ? 1 : 1.5f);
        Player.Settle();
        Player.Tap(2);
        game.score = 12;
        // The shown score is set as well as the game's, so the rendered screen compared after
        // loading includes 12.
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
        // Only the two tiles of the one placed piece are on the board.
        Assert.Equal(2, tiles);
    }

    [Fact]
    public void AnEditedSaveIsRefusedAndANewGameDealt() {
        PlayAndPause();
        // The first line, the score "12", becomes "912", so the text no longer matches what was
        // stored.
        PlayerPrefs.SetString("savedGame", "9" + PlayerPrefs.GetString("savedGame"));
        GameController game = Load("Game");
        Assert.Equal(0, game.score);
        Assert.Equal(3, Player.Hand().Count);
        foreach (Tile tile in game.board) {
            Assert.Null(tile);
        }
    }

    [Fact]
    public void AFullBoardSavedWhileItsBallRolledPlaysOutAndGoesOn() {
        // Every cell holds a straight except (3, 1), which holds a hole facing west, so row 1 is a
        // finished track of four tiles as soon as the game loads.
        List<string> save = new List<string> { "0", "tile 3 1 -1 3", "piece 1.9 -4.1 0 3 0 3 0" };
        for (int x = 0; x < 4; x++) {
            for (int y = 0; y < 4; y++) {
                if (x < 3 || y != 1) {
                    save.Add("tile " + x + " " + y + " 3 0");
                }
            }
        }
        GameController game = Load("Game", save.ToArray());
        RunUntil(() => game.state == GameController.STATE.USER);
        Assert.Equal(4, game.score);
        // Once the track plays out, the menu and the banner are back, and the game is saved again.
        Assert.True(UIController.instance.menuButton.activeInHierarchy);
        Assert.True(AdController.instance.bannerView.Visible);
        Assert.True(GameLoader.HasSavedGame());
    }

    [Fact]
    public void APauseInTheScoringPauseKeepsThePassesPoints() {
        // This is the two-track board of the board tests, worth 16 in one pass.
        GameController game = Load("Game", "0", "tile 0 1 3 0", "tile 0 2 3 0", "tile 2 1 -1 3", "tile 2 2 -1 3", "piece 1.9 -4.1 1 3 2 3 2");
        Player.Drag(1, 1, 1.5f);
        RunUntil(() => game.state == GameController.STATE.SCORING);
        Host.Pause(true);
        Assert.Equal(16, Load("Game").score);
    }

    [Fact]
    public void TheTutorialNeverSaves() {
        GameController game = Load("Tutorial");
        Host.Pause(true);
        game.Home(true);
        Assert.False(GameLoader.HasSavedGame());
    }
}
