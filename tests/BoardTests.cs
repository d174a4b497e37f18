/*
 * Drives the Game scene through the Player helpers and GameTest's setups, then checks the board,
 * the hand and the score that GameController keeps. Each test loads the scene, often from save
 * lines or from tiles put straight onto the board with Place. It then drags or taps a piece and
 * runs frames with Settle or RunUntil before it asserts. Player numbers the hand from 1, so
 * Drag(1, …) and Tap(1) act on Hand()[0].
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Placing, turning and refusing pieces, finishing tracks, and the rules of tracks and tiles.
/// </summary>
public class BoardTests : GameTest {

    /// <summary>
    /// The board point that puts piece 1 on (1, 1) and its neighbour.
    /// </summary>
    static Vector2 Target(TilePlacer_Double piece) {
        // A wide piece lies across (1, 1) and (2, 1), so its middle is at x 1.5. A tall one lies
        // across (1, 1) and (1, 2), with its middle at y 1.5. The first test checks exactly those
        // cells.
        return piece.orientation == TilePlacer_Double.ORIENTATION.WIDE ? new Vector2(1.5f, 1) : new Vector2(1, 1.5f);
    }

    [Fact]
    public void DragOntoFreeCellsPlacesThePieceAndDealsANewOne() {
        GameController game = Load("Game");
        TilePlacer_Double piece = (TilePlacer_Double)Player.Hand()[0];
        Vector2 target = Target(piece);
        Player.Drag(1, target.x, target.y);
        Player.Settle();

        Assert.Same(piece.tile1, game.board[1, 1]);
        Assert.Same(piece.tile2, piece.orientation == TilePlacer_Double.ORIENTATION.WIDE ? game.board[2, 1] : game.board[1, 2]);
        // A tile on cell (x, y) sits at world (x, y, 1), the same spot Place uses.
        Assert.Equal(new Vector3(1, 1, 1), piece.tile1.transform.position);
        List<TilePlacer> hand = Player.Hand();
        Assert.Equal(3, hand.Count);
        Assert.DoesNotContain(piece, hand);
        // The piece now first in hand starts from the spot the placed piece started from.
        Assert.Equal(piece.initialPosition, hand[0].initialPosition);
    }

    [Fact]
    public void ADropOntoATakenCellOrOffTheBoardSendsThePieceBack() {
        GameController game = Load("Game");
        // A straight turned to nothing fills (1, 1), so the drop below lands on a taken cell.
        Tile taken = Place(game, 3, 0, 1, 1);
        TilePlacer piece = Player.Hand()[0];
        Vector2 target = Target((TilePlacer_Double)piece);
        Player.Drag(1, target.x, target.y);
        Player.Settle();
        Assert.Same(piece, Player.Hand()[0]);
        Assert.InRange(Vector2.Distance(piece.initialPosition, piece.transform.position), 0, 0.05f);
        Assert.Same(taken, game.board[1, 1]);

        // (9, 9) lies beyond the 4 by 4 board, whose cells run from 0 to 3.
        Player.Drag(1, 9, 9);
        Player.Settle();
        Assert.Same(piece, Player.Hand()[0]);
        Assert.InRange(Vector2.Distance(piece.initialPosition, piece.transform.position), 0, 0.05f);
    }

    [Fact]
    public void ATapTurnsThePieceAndItsTilesClockwise() {
        // The piece line holds a wide piece with a hole, left unturned, and a straight.
        Load("Game", "0", "piece 1.9 -4.1 0 -1 0 3 0");
        TilePlacer_Double piece = (TilePlacer_Double)Player.Hand()[0];
        Tile hole = piece.tile1;
        Assert.Equal(TilePlacer_Double.ORIENTATION.WIDE, piece.orientation);
        Assert.Equal(Path.DIRECTION.NORTH, hole.exitDirection);

        Player.Tap(1);
        Assert.Equal(TilePlacer_Double.ORIENTATION.TALL, piece.orientation);
        Assert.Equal(Path.DIRECTION.EAST, hole.exitDirection);
        // A clockwise quarter turn moves the left tile to the top, and in a tall piece the top
        // tile is tile2.
        Assert.Same(hole, piece.tile2);
        // A clockwise quarter turn is -90 degrees about z, which eulerAngles reports as 270.
        Assert.InRange(piece.transform.rotation.eulerAngles.z, 269.5f, 270.5f);
        Assert.True(hole.transform.position.y > piece.transform.position.y);
    }

    [Fact]
    public void AFinishedTrackRollsTheBallIntoTheHoleClearsItAndScores() {
        GameController game = LoadOneTrack();
        Ball ball = game.GetBall(-1, 1);
        // No Settle is needed: finishing the track switches the state to PLAYBACK within the drag.
        Player.Drag(1, 1.5f, 1);
        Assert.Equal(GameController.STATE.PLAYBACK, game.state);
        List<float> path = new List<float>();
        RunUntil(() => {
            path.Add(ball.transform.position.x);
            return game.state != GameController.STATE.PLAYBACK;
        });
        Assert.Equal(Ball.STATE.PIN, ball.state);
        Assert.Equal(new Vector3(3, 1, 0.85f), ball.transform.position);
        for (int i = 1; i < path.Count; i++) {
            // The ball only moves east, from x -1 towards the hole at x 3.
            Assert.True(path[i] >= path[i - 1]);
        }

        RunUntil(() => game.state == GameController.STATE.USER);
        for (int x = 0; x < 4; x++) {
            Assert.Null(game.board[x, 1]);
        }
        // Four tiles: ceil(1.5^3).
        Assert.Equal(4, game.score);
        Assert.Equal(new Vector3(-1, 1, 0.85f), ball.transform.position);
        // One past the ring of balls is off it.
        Assert.Null(game.GetBall(game.boardSize + 1, 1));
    }

    [Fact]
    public void TwoTracksInOnePassDoubleTheAddition() {
        GameController game = Load("Game", "0", "tile 0 1 3 0", "tile 0 2 3 0", "tile 2 1 -1 3", "tile 2 2 -1 3", "piece 1.9 -4.1 1 3 2 3 2");
        Player.Drag(1, 1, 1.5f);
        HashSet<string> shown = new HashSet<string>();
        RunUntil(() => {
            // Texts are gathered on every frame, because the multiplier and the addition show only
            // for a while; the addition is empty again by the end.
            shown.Add(UIController.instance.scoreMultiplierText.text);
            shown.Add(UIController.instance.scoreAdditionText.text);
            return game.state == GameController.STATE.USER;
        });
        // Six tiles give ceil(1.5^5) = 8, twice.
        Assert.Equal(16, game.score);
        Assert.Contains("×2", shown);
        Assert.Contains("+8", shown);
        Assert.Contains("+16", shown);
        Assert.Equal("16", UIController.instance.scoreText.text);
        Assert.Equal("", UIController.instance.scoreAdditionText.text);
    }

    [Fact]
    public void ABoardWithNoRoomForAPieceIsLost() {
        GameController game = LoadAlmostFull(0);
        // The piece fills (0, 0) and (1, 0), the last free cells, so no room is left for the next
        // one.
        Player.Drag(1, 0.5f, 0);
        Player.Settle();
        Assert.Equal(GameController.STATE.LOSE, game.state);
    }

    [Fact]
    public void CheckPathStopsAtAnOpenEndOrASecondHoleAndFinishesOffTheEdge() {
        GameController game = Load("Game");
        int ballX, ballY;
        // A hole with no turns leaves north, and a straight turned once runs north and south.
        Place(game, -1, 0, 1, 1);
        Place(game, 3, 1, 1, 2);
        // False: (1, 3) is still empty, so the track ends open.
        Assert.False(game.CheckPath(1, 1, Path.DIRECTION.NORTH, out ballX, out ballY));
        Place(game, -1, 2, 1, 3);
        // False: the track runs into a second hole.
        Assert.False(game.CheckPath(1, 1, Path.DIRECTION.NORTH, out ballX, out ballY));
        Place(game, 3, 1, 1, 3);
        Assert.True(game.CheckPath(1, 1, Path.DIRECTION.NORTH, out ballX, out ballY));
        // With a straight on (1, 3) the track leaves the top edge, and the ball's cell is reported
        // as (1, 4), one row past the board.
        Assert.Equal((1, 4), (ballX, ballY));
    }

    [Fact]
    public void TracksLeadThroughCrossingsAndDoubleCurvesAndWaypointsRunToTheExit() {
        GameController game = Load("Game");
        Tile crossing = Place(game, 2, 0, 0, 0);
        Assert.Equal(Path.DIRECTION.SOUTH, crossing.GetExitDirection(Path.DIRECTION.NORTH));
        Assert.Equal(Path.DIRECTION.EAST, crossing.GetExitDirection(Path.DIRECTION.WEST));
        Tile curves = Place(game, 1, 1, 1, 0);
        Assert.Equal(Path.DIRECTION.NORTH, curves.GetExitDirection(Path.DIRECTION.WEST));
        Assert.Equal(Path.DIRECTION.SOUTH, curves.GetExitDirection(Path.DIRECTION.EAST));
        // A hole with no turns connects only to the north, not to the south.
        Assert.False(Place(game, -1, 0, 2, 0).HasConnection(Path.DIRECTION.SOUTH));

        List<Vector3> waypoints = Place(game, 0, 0, 1, 1).GetWaypoints(Path.DIRECTION.WEST);
        // Asked for WEST, the list starts at the south edge, 0.45 below the cell's middle, and
        // ends at the west edge, at the ball's height z 0.85.
        Assert.Equal(new Vector3(1, 0.55f, 0.85f), waypoints[0]);
        Assert.Equal(new Vector3(0.55f, 1, 0.85f), waypoints[waypoints.Count - 1]);
    }
}
