/*
 * Draws the current screen as text. Render prints a banner line while the ad is visible, then
 * either a short Home summary or the game: a status line, the board with a one-cell ring around it
 * where balls wait, the hand in three rows, and any game-over or tutorial line. Glyph turns a
 * tile's paths to the turn asked for and picks one character for the result.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Stands in for the renderer: the screen as text. Tracks: │ ─ └ ┌ ┐ ┘ one track, ┼ a crossing,
/// ╱ ╲ two curves; ▲ ▶ ▼ ◀ a hole and its exit. [x] a lit cell and the tile it would get, *x a tile
/// scored this pass, o a ball waiting at the edge, ● a rolling ball.
/// </summary>
public static class TextScreen {

    /// <summary>
    /// The tile's tracks, turned on from its present turn to the one given.
    /// </summary>
    static string Glyph(Tile tile, int turn) {
        // The added 4 keeps every "% 4" below non-negative when the requested turn is lower than
        // the present one.
        int more = turn - tile.turn + 4;
        if (tile.start) {
            // With the direction order N, E, S, W, the turned exit indexes ▲▶▼◀ directly.
            return "▲▶▼◀".Substring(((int)tile.exitDirection + more) % 4, 1);
        }
        int[] keys = new int[tile.paths.Count];
        for (int i = 0; i < keys.Length; i++) {
            int a = ((int)tile.paths[i].side1 + more) % 4, b = ((int)tile.paths[i].side2 + more) % 4;
            // Each path becomes lower side × 4 + higher side. Example: a curve joining S (2) and W
            // (3) gives 11, and one more quarter turn makes W and N, 0 × 4 + 3 = 3.
            keys[i] = a < b ? a * 4 + b : b * 4 + a;
        }
        if (keys.Length == 1) {
            // Only keys 1, 2, 3, 6, 7 and 11 can occur, so the ? entries are never picked; 11
            // gives ┐ and 3 gives ┘, matching the example above.
            return "?└│┘??┌─???┐".Substring(keys[0], 1);
        }
        // Only the first path is checked: N–S (2) or E–W (7) means a crossing; S–W (11) or N–E (1)
        // means the double curve drawn ╱; any other key means ╲.
        return keys[0] == 2 || keys[0] == 7 ? "┼" : keys[0] == 1 || keys[0] == 11 ? "╱" : "╲";
    }

    static string Glyph(Tile tile) {
        return Glyph(tile, tile.turn);
    }

    public static string Render() {
        StringBuilder screen = new StringBuilder();
        AdController ads = AdController.instance;
        if (ads != null && ads.bannerView != null && ads.bannerView.Visible) {
            screen.AppendLine("[ ad banner ]");
        }
        GameController game = Player.Game();
        // No GameController, or one without a board, is drawn as the Home screen.
        if (game == null || game.board == null) {
            screen.AppendLine("HOME   tutorial complete: " + (TutorialController.IsTutorialComplete() ? "yes" : "no"));
            foreach (FacebookController facebook in Object.FindObjectsOfType<FacebookController>()) {
                if (facebook.removeAdsButton.gameObject.activeInHierarchy) {
                    screen.AppendLine("[ remove ads: share ]");
                }
            }
            return screen.ToString();
        }

        UIController ui = UIController.instance;
        screen.AppendLine("score " + ui.scoreText.text + " " + ui.scoreAdditionText.text + " " + ui.scoreMultiplierText.text +
            "   best " + ui.highScoreText.text + (ui.newHighScoreBadge.activeInHierarchy ? " NEW BEST!" : "") + "   " + game.state);
        Ball[] balls = Object.FindObjectsOfType<Ball>();
        // Rows run from boardSize down to -1 so north is printed at the top; -1 and boardSize are
        // the ring outside the board.
        for (int y = game.boardSize; y >= -1; y--) {
            StringBuilder row = new StringBuilder(" ");
            for (int x = -1; x <= game.boardSize; x++) {
                bool inside = x >= 0 && y >= 0 && x < game.boardSize && y < game.boardSize;
                string cell = "   ";
                if (inside) {
                    Tile tile = game.board[x, y];
                    TileBackground cellBackground = game.tileBackgrounds[new Vector2(x, y)];
                    Tile lit = cellBackground.illuminatedTile;
                    // A lit cell wins over the tile under it, and * marks a tile highlighted by a
                    // scoring pass.
                    cell = lit != null ? "[" + Glyph(lit, cellBackground.illuminatedTurn) + "]" : tile == null ? " · " : (tile.highlighted ? "*" : " ") + Glyph(tile) + " ";
                }
                foreach (Ball ball in balls) {
                    // A ball is placed by rounding its position to the nearest cell. A later ball
                    // in the same cell overwrites an earlier one, and inside the board the mark
                    // replaces the cell's third character.
                    if (ball.GetComponent<Renderer>().enabled && Mathf.RoundToInt(ball.transform.position.x) == x && Mathf.RoundToInt(ball.transform.position.y) == y) {
                        string mark = ball.state == Ball.STATE.ROLL ? "●" : "o";
                        cell = inside ? cell.Substring(0, 2) + mark : " " + mark + " ";
                    }
                }
                row.Append(cell);
            }
            screen.AppendLine(row.ToString());
        }

        List<TilePlacer> hand = Player.Hand();
        StringBuilder labels = new StringBuilder("hand "), top = new StringBuilder("     "), bottom = new StringBuilder("     ");
        // Slots are numbered from 1 in Hand order, left to right, matching the slots that tap and
        // drag take.
        for (int i = 0; i < hand.Count; i++) {
            TilePlacer_Double piece = hand[i] as TilePlacer_Double;
            string upper = "", lower, shape;
            if (piece == null) {
                lower = Glyph(((TilePlacer_Single)hand[i]).tile1);
                shape = "single";
            } else if (piece.orientation == TilePlacer_Double.ORIENTATION.WIDE) {
                lower = Glyph(piece.tile1) + Glyph(piece.tile2);
                shape = "wide";
            } else {
                // A tall piece draws tile2 above tile1.
                upper = Glyph(piece.tile2);
                lower = Glyph(piece.tile1);
                shape = "tall";
            }
            labels.Append((i + 1 + " " + shape).PadRight(10));
            top.Append(("  " + upper).PadRight(10));
            bottom.Append(("  " + lower).PadRight(10));
        }
        // TrimEnd removes the padding after the last column.
        screen.AppendLine(labels.ToString().TrimEnd()).AppendLine(top.ToString().TrimEnd()).AppendLine(bottom.ToString().TrimEnd());

        if (ui.losePanel.activeInHierarchy) {
            screen.AppendLine("=== GAME OVER ===" + (ui.loseElements.activeInHierarchy ? "   [ restart ] [ home ] [ highscores ]" : ""));
        }
        if (game.tutorialController != null && game.tutorialController.tutorialText.color.a > 0) {
            screen.AppendLine("tutorial: " + game.tutorialController.tutorialText.text);
        }
        return screen.ToString();
    }
}
