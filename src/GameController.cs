/*
 * Runs one board game: Start builds a square grid of cell backgrounds, borders, connector nodes
 * and a ring of balls just outside the grid, then either loads a saved game or spawns three
 * draggable tile pieces. Dropped pieces are written into the board array, and CheckTileCompletion
 * walks the path out of each start tile; a path that leaves the grid makes the ball at that edge
 * roll back along it. Update then steps through PLAYBACK, CONFETTI, CLEARING and SCORING and
 * returns to USER, folding the pass's addition and multiplier, raised through HighlightBoard and
 * IncrementScoreMultiplier, into the score. CheckLoseCondition runs after each successful drop and
 * after scoring; it ends the game once no free cell or free pair of adjacent cells can take a
 * piece. Outside the tutorial, state is saved and cleared through GameLoader with the spp instance
 * created in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Normal cycle is USER, then PLAYBACK, CONFETTI, CLEARING, SCORING and back to USER; a lose
    /// goes through LOSE_TRANSITION to LOSE, and LOSE is never left.
    /// </summary>
    public enum STATE
    {
        USER = 0,
        PLAYBACK = 1,
        CONFETTI = 2,
        CLEARING = 3,
        SCORING = 4,
        LOSE_TRANSITION = 5,
        LOSE = 6,
    }
    public STATE state;
    /// <summary>
    /// Null means a normal game. When set, no banner is shown, nothing is saved, the best score is
    /// not shown or stored, and a double drop spawns no replacement.
    /// </summary>
    public TutorialController tutorialController;

    public RectTransform UIPanelRectTransform;
    public TileBackground prefab_tile_background;
    public Tile prefab_tile_start;
    public List<Tile> prefab_tiles;
    public TilePlacer_Double prefab_tilePlacer_double;
    public TilePlacer_Single prefab_tilePlacer_single;
    public TileConnectorNode prefab_tileConnectorNode;
    public GameObject prefab_border_top;
    public GameObject prefab_border_right;
    public GameObject prefab_border_bottom;
    public GameObject prefab_border_left;
    public GameObject prefab_border_tl;
    public GameObject prefab_border_tr;
    public GameObject prefab_border_bl;
    public GameObject prefab_border_br;
    public GameObject prefab_border_generic;
    public Ball prefab_ball;

    public int boardSize = 4;
    /// <summary>
    /// Keyed by grid coordinates stored as a Vector2, with one entry for each cell (i, j) with i
    /// and j from 0 to boardSize - 1.
    /// </summary>
    public Dictionary<Vector2, TileBackground> tileBackgrounds;
    /// <summary>
    /// Wide nodes sit halfway between horizontally adjacent cells, at (i + 0.5, j); tall nodes sit
    /// between vertical neighbours, at (i, j + 0.5). With boardSize 4 each list holds 3 × 4 = 12
    /// nodes.
    /// </summary>
    public List<TileConnectorNode> tileConnectorNodes_wide;
    public List<TileConnectorNode> tileConnectorNodes_tall;
    public GameObject parent_placedTiles;
    public GameObject parent_board;
    public GameObject parent_balls;
    /// <summary>
    /// Indexed [x, y] to match world positions, so a placed tile's rounded world x and y are always
    /// its own index.
    /// </summary>
    public Tile[,] board;
    /// <summary>
    /// Has a one-cell margin on every side: with boardSize 4 it is 6 × 6. Only the ring of cells
    /// just outside the grid is filled, 16 balls for size 4. The corners and the inner cells stay
    /// null, so it is read through GetBall and SetBall, which shift by one.
    /// </summary>
    private Ball[,] balls;
    /// <summary>
    /// Starts at -1, so the first HighlightBoard of a pass passes -1 to Ding and then raises it to
    /// 0, giving an addition of ceil(1.5^0) = 1.
    /// </summary>
    private int numberTilesScored = -1;
    /// <summary>
    /// Raised for each start tile spawned and lowered for each completed start path. At zero or
    /// below, the next replacement piece is forced to carry a start tile.
    /// </summary>
    public int numberOfStartTiles;
    /// <summary>
    /// Number of single-tile pieces currently in hand; CheckLoseCondition lets a lone free cell
    /// keep the game going only while this is above zero.
    /// </summary>
    public int numSingleTilePlacers;
    public int score;
    /// <summary>
    /// The pass's running addition, replaced rather than summed by each HighlightBoard call;
    /// SCORING scales it by the multiplier and adds it to score.
    /// </summary>
    private int scoreAddition;
    private int scoreMultiplier;
    private int highScore;
    /// <summary>
    /// The timers are in seconds and are advanced by Time.deltaTime in Update; each counter is
    /// reset to 0 when its phase ends.
    /// </summary>
    private float confettiTime = 0.5f;
    private float confettiCounter;
    private float scoringTime = 1.5f;
    private float scoringCounter;
    private float loseTransitionTime = 0.5f;
    private float loseTransitionCounter;
    public AudioSource click;
    public AudioSource win;
    private SafePlayerPrefs spp;

    /// <summary>
    /// Saves when the app is paused, outside the tutorial and not once the game is lost, because
    /// Lose has already cleared the save.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && 
            tutorialController == null && 
            state != STATE.LOSE && state != STATE.LOSE_TRANSITION)
        {
            GameLoader.TrySaveGame(this, spp);
        }
    }

    void Update()
    {
        // PLAYBACK ends once no ball reports ROLL. The null check is needed because the ball
        // array's corners and inner cells are empty.
        if (state == STATE.PLAYBACK)
        {
            bool allFinished = true;
            foreach (Ball ball in balls)
            {
                if (ball != null && ball.state == Ball.STATE.ROLL)
                {
                    allFinished = false;
                }
            }

            if (allFinished)
            {
                state = STATE.CONFETTI;
            }
        }
        else if (state == STATE.CONFETTI)
        {
            // After confettiTime seconds, each tile flagged by FlagPathForDelete starts its own
            // Destroy, and the tiles are then watched in CLEARING.
            confettiCounter += Time.deltaTime;
            if (confettiCounter > confettiTime)
            {
                confettiCounter = 0;
                state = STATE.CLEARING;
                foreach (Tile tile in board)
                {
                    if (tile != null && tile.flagForDelete)
                    {
                        // A placed tile sits at integer (x, y), so rounding its position gives
                        // back its board cell.
                        board[Mathf.RoundToInt(tile.transform.position.x), Mathf.RoundToInt(tile.transform.position.y)].Destroy();
                    }
                }
            }
        }
        else if (state == STATE.CLEARING)
        {
            // A tile whose destroy has fully finished is removed from the board and its GameObject
            // is destroyed. A tile still mid-destroy keeps the phase open for another frame.
            bool allFinished = true;
            foreach (Tile tile in board)
            {
                if (tile != null && tile.destroyed && tile.destroyedFinal)
                {
                    board[Mathf.RoundToInt(tile.transform.position.x), Mathf.RoundToInt(tile.transform.position.y)] = null;
                    Destroy(tile.gameObject);
                }
                else if (tile != null && tile.destroyed)
                {
                    allFinished = false;
                }
            }

            // Balls are reset only after every flagged tile is gone, so the next pass starts with
            // a clean board and idle balls.
            if (allFinished)
            {
                foreach (Ball ball in balls)
                {
                    if (ball != null)
                    {
                        ball.Reset();
                    }
                }
                state = STATE.SCORING;
            }

        }
        else if (state == STATE.SCORING)
        {
            // First SCORING frame. A multiplier of exactly 1 gives no bonus, so the counter jumps
            // to scoringTime and the score is added this same frame. Above 1, the addition is
            // multiplied once and the multiplier zeroed so the next frame does not multiply again:
            // an addition of 6 with multiplier 3 shows 18 and is added after 1.5 s. A multiplier
            // of 0 keeps the addition and waits the full time.
            if (scoreMultiplier == 1)
            {
                scoringCounter = scoringTime;
                scoreMultiplier = 0;
            }
            else if (scoreMultiplier > 1)
            {
                scoreAddition = scoreAddition * scoreMultiplier;
                scoreMultiplier = 0;
                UIController.SetScoreMultiplier(0);
                UIController.SetScoreAddition(scoreAddition);
            }

            scoringCounter += Time.deltaTime;
            if (scoringCounter >= scoringTime)
            {
                // Resets the pass values so the next pass's first HighlightBoard starts again at
                // an addition of 1.
                scoringCounter = 0;
                score += scoreAddition;
                UIController.SetScore(score);
                numberTilesScored = -1;
                scoreAddition = 0;
                state = STATE.USER;

                // Runs only after state is USER again, because CheckLoseCondition does nothing
                // during PLAYBACK and the tiles just cleared may have freed cells. In the
                // tutorial, the next level loads 2 s after each scored pass.
                CheckLoseCondition();
                if (tutorialController != null)
                {
                    StartCoroutine(LoadNextTutorialLevel(2));
                }
            }
        }
        else if (state == STATE.LOSE_TRANSITION)
        {
            loseTransitionCounter += Time.deltaTime;
            if (loseTransitionCounter > loseTransitionTime)
            {
                UIController.Lose();
                // The lose screen's elements appear after 5 s. A better score is shown as the new
                // best a second later, and only outside the tutorial.
                StartCoroutine(EnableLoseElements(5));
                if (tutorialController == null)
                {
                    StartCoroutine(CheckHighScore(6));
                }
                state = STATE.LOSE;
            }
        }
        else if (state == STATE.LOSE)
        {

        }
    }

    /// <summary>
    /// These three coroutines wait the given seconds and then make a single call each.
    /// </summary>
    IEnumerator LoadNextTutorialLevel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        tutorialController.LoadNextTutorialLevel();
    }

    IEnumerator EnableLoseElements(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        UIController.EnableLoseElements();
    }

    IEnumerator CheckHighScore(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Lose has already submitted the score and stored a better best; this only shows it.
        if (score > highScore)
        {
            highScore = score;
            UIController.SetHighScore(highScore, true);
            PlayWin();
        }
    }
    
    /// <summary>
    /// The order matters: spp and the board and ball arrays must exist before the board is built,
    /// and the board and connector nodes must exist before a save is loaded or pieces are spawned,
    /// since both read them.
    /// </summary>
    void Start()
    {
        spp = new SafePlayerPrefs("YOUR_SAVE_SECRET_KEY", new string[] { "savedGame" });

        if (tutorialController == null)
        {
            AdController.ShowBanner();
        }

        if (AdController.AdsDisabled())
        {
            // With ads off, the UI panel's top edge is pinned flush to its anchors, using the
            // space the banner would take.
            UIPanelRectTransform.offsetMax = new Vector2(UIPanelRectTransform.offsetMax.x, 0);
        }

        // Stores a best score of 0 the first time, so the GetInt that follows has a stored value
        // to read.
        if (!PlayerPrefs.HasKey("high"))
        {
            PlayerPrefs.SetInt("high", 0);
        }
        highScore = PlayerPrefs.GetInt("high");
        if (tutorialController == null)
        {
            UIController.SetHighScore(highScore, false);
        }

        board = new Tile[boardSize, boardSize];
        balls = new Ball[boardSize + 2, boardSize + 2];

        tileBackgrounds = new Dictionary<Vector2, TileBackground>();
        tileConnectorNodes_wide = new List<TileConnectorNode>();
        tileConnectorNodes_tall = new List<TileConnectorNode>();

        for (int i = 0; i < board.GetLength(0); i++)
        {
            for (int j = 0; j < board.GetLength(1); j++)
            {
                // One background per cell at (i, j, 1.5). Drop and IlluminateTiles look these up
                // by cell to show or clear the drop preview.
                tileBackgrounds[new Vector2(i, j)] = Instantiate(prefab_tile_background, new Vector3(i, j, 1.5f), Quaternion.identity);
                tileBackgrounds[new Vector2(i, j)].transform.parent = parent_board.transform;
            }
        }

        GameObject border;
        // For each column, a border piece and a ball are placed below the grid at y = -1 and above
        // it at y = boardSize. Balls sit at z 0.85, the same depth as a start tile's waypoint.
        for (int i = 0; i < board.GetLength(0); i++)
        {
            border = Instantiate(prefab_border_bottom, new Vector3(i, -1, 1), Quaternion.identity);
            border.transform.parent = parent_board.transform;
            border = Instantiate(prefab_border_top, new Vector3(i, board.GetLength(1), 1), Quaternion.identity);
            border.transform.parent = parent_board.transform;

            SetBall(i, -1, Instantiate(prefab_ball, new Vector3(i, -1, 0.85f), Quaternion.identity));
            SetBall(i, board.GetLength(1), Instantiate(prefab_ball, new Vector3(i, board.GetLength(1), 0.85f), Quaternion.identity));
            GetBall(i, -1).transform.parent = parent_balls.transform;
            GetBall(i, board.GetLength(1)).transform.parent = parent_balls.transform;
        }
        // Does the same for each row, at x = -1 and x = boardSize, which completes the ball ring
        // that CheckPath's exit cells index into.
        for (int i = 0; i < board.GetLength(1); i++)
        {
            border = Instantiate(prefab_border_left, new Vector3(-1, i, 1), Quaternion.identity);
            border.transform.parent = parent_board.transform;
            border = Instantiate(prefab_border_right, new Vector3(board.GetLength(0), i, 1), Quaternion.identity);
            border.transform.parent = parent_board.transform;

            SetBall(-1, i, Instantiate(prefab_ball, new Vector3(-1, i, 0.85f), Quaternion.identity));
            SetBall(board.GetLength(0), i, Instantiate(prefab_ball, new Vector3(board.GetLength(0), i, 0.85f), Quaternion.identity));
            GetBall(-1, i).transform.parent = parent_balls.transform;
            GetBall(board.GetLength(0), i).transform.parent = parent_balls.transform;
        }
        // Four wide generic borders, 11 units thick, frame the ring. For boardSize 4 the bottom
        // one is centred at (1.5, -7) and scaled 28 × 11, so its top edge is at -1.5, the outer
        // edge of the bottom ring row. The right one is centred at x = 10 with height 6, so its
        // left edge is at 4.5.
        float genericBorderThickness = 11;
        border = Instantiate(prefab_border_generic, new Vector3((board.GetLength(0) / 2) - 0.5f, -(genericBorderThickness / 2) - 1.5f, 1), Quaternion.identity);
        border.transform.localScale = new Vector3(board.GetLength(0) + 2 + genericBorderThickness * 2, genericBorderThickness, 1);
        border.transform.parent = parent_board.transform;
        border = Instantiate(prefab_border_generic, new Vector3(board.GetLength(0) + 0.5f + (genericBorderThickness / 2), (board.GetLength(1) / 2) - 0.5f, 1), Quaternion.identity);
        border.transform.localScale = new Vector3(genericBorderThickness, board.GetLength(1) + 2, 1);
        border.transform.parent = parent_board.transform;
        border = Instantiate(prefab_border_generic, new Vector3(-1.5f - (genericBorderThickness / 2), (board.GetLength(1) / 2) - 0.5f, 1), Quaternion.identity);
        border.transform.localScale = new Vector3(genericBorderThickness, board.GetLength(1) + 2, 1);
        border.transform.parent = parent_board.transform;
        border = Instantiate(prefab_border_generic, new Vector3((board.GetLength(0) / 2) - 0.5f, board.GetLength(1) + 0.5f + (genericBorderThickness / 2), 1), Quaternion.identity);
        border.transform.localScale = new Vector3(board.GetLength(0) + 2 + genericBorderThickness * 2, genericBorderThickness, 1);
        border.transform.parent = parent_board.transform;

        // Corner pieces fill the four ring corners, which hold no ball.
        border = Instantiate(prefab_border_bl, new Vector3(-1, -1, 1), Quaternion.identity);
        border.transform.parent = parent_board.transform;
        border = Instantiate(prefab_border_tl, new Vector3(-1, board.GetLength(1), 1), Quaternion.identity);
        border.transform.parent = parent_board.transform;
        border = Instantiate(prefab_border_br, new Vector3(board.GetLength(0), -1, 1), Quaternion.identity);
        border.transform.parent = parent_board.transform;
        border = Instantiate(prefab_border_tr, new Vector3(board.GetLength(0), board.GetLength(1), 1), Quaternion.identity);
        border.transform.parent = parent_board.transform;

        TileConnectorNode tileConnectorNode;
        // A wide node joins cell (i, j) to cell (i + 1, j); tile1 is always the western cell.
        for (int i = 0; i < board.GetLength(0) - 1; i++)
        {
            for (int j = 0; j < board.GetLength(1); j++)
            {
                tileConnectorNode = Instantiate(prefab_tileConnectorNode, new Vector3(i + 0.5f, j, 0), Quaternion.identity);
                tileConnectorNode.tile1 = tileBackgrounds[new Vector2(i, j)];
                tileConnectorNode.tile2 = tileBackgrounds[new Vector2(i + 1, j)];
                tileConnectorNodes_wide.Add(tileConnectorNode);
                tileConnectorNode.transform.parent = parent_board.transform;
            }
        }
        // A tall node joins cell (i, j) to cell (i, j + 1); tile1 is always the southern cell.
        for (int i = 0; i < board.GetLength(0); i++)
        {
            for (int j = 0; j < board.GetLength(1) - 1; j++)
            {
                tileConnectorNode = Instantiate(prefab_tileConnectorNode, new Vector3(i, j + 0.5f, 0), Quaternion.identity);
                tileConnectorNode.tile1 = tileBackgrounds[new Vector2(i, j)];
                tileConnectorNode.tile2 = tileBackgrounds[new Vector2(i, j + 1)];
                tileConnectorNodes_tall.Add(tileConnectorNode);
                tileConnectorNode.transform.parent = parent_board.transform;
            }
        }

        // The first hand spawns at x 1.9, 3.6 and 5.3 and y -4.1, -3.55 and -3. Only the first
        // piece is forced to carry a start tile.
        float firstHandOffsetX = 1.1f;
        float firstHandOffsetY = -3f;
        if (tutorialController == null)
        {
            // A loaded board may already hold completed paths, so completion is checked at once
            // and they play out; the lose check then waits for them, as it does after a drop.
            if (GameLoader.HasSavedGame() && GameLoader.TryLoadGame(this, spp))
            {
                UIController.SetScore(score);
                CheckTileCompletion();
                CheckLoseCondition();
            }
            else
            {
                SpawnRandomTilePlacer(true, 0.8f + firstHandOffsetX, firstHandOffsetY - 1.1f);
                SpawnRandomTilePlacer(false, 2.5f + firstHandOffsetX, firstHandOffsetY - 0.55f);
                SpawnRandomTilePlacer(false, 4.2f + firstHandOffsetX, firstHandOffsetY);
            }
        }
        else
        {
            // The tutorial controller sets up its own first level in place of a loaded or random
            // hand.
            tutorialController.LoadNextTutorialLevel();
        }
    }

    /// <summary>
    /// Accepts x and y from -1 to boardSize and returns null outside that range. The ring corners
    /// and inner cells are in range but return null, since they are never set.
    /// </summary>
    public Ball GetBall(int x, int y)
    {
        if (x >= -1 && y >= -1 && x <= boardSize && y <= boardSize)
        {
            return balls[x + 1, y + 1];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Takes the same grid coordinates as GetBall and offsets them by one, with no range check of
    /// its own. It also hands the ball this controller and initializes it.
    /// </summary>
    public void SetBall(int x, int y, Ball ball)
    {
        balls[x + 1, y + 1] = ball;
        ball.gameController = this;
        ball.Initialize();
    }

    /// <summary>
    /// BuildReverseWaypoints collects points from the start tile outward; reversing them yields a
    /// list that runs from the tile next to the exit edge back to the start tile's centre.
    /// </summary>
    public List<Vector3> GetWaypoints(int x, int y, Path.DIRECTION direction)
    {
        List<Vector3> waypoints = new List<Vector3>();
        BuildReverseWaypoints(x, y, direction, waypoints);
        waypoints.Reverse();
        return waypoints;
    }

    /// <summary>
    /// Expects a path already confirmed by CheckPath, so every cell it steps into holds a tile. A
    /// start tile adds only its centre; any other tile adds its own points for the direction it is
    /// left by. It then steps to the neighbour in that direction and stops once that neighbour is
    /// off the board.
    /// </summary>
    public void BuildReverseWaypoints(int x, int y, Path.DIRECTION direction, List<Vector3> reverseWaypoints)
    {
        if (board[x,y].start)
        {
            reverseWaypoints.Add(new Vector3(x, y, 0.85f));
        }
        else
        {
            reverseWaypoints.AddRange(board[x, y].GetWaypoints(direction));
        }
        switch (direction)
        {
            case Path.DIRECTION.NORTH:
                y = y + 1;
                break;
            case Path.DIRECTION.EAST:
                x = x + 1;
                break;
            case Path.DIRECTION.SOUTH:
                y = y - 1;
                break;
            case Path.DIRECTION.WEST:
                x = x - 1;
                break;
            default:
                break;
        }
        if (x >= boardSize || x < 0 || y >= boardSize || y < 0)
        {
            return;
        }
        else
        {
            // Moving north enters the next tile through its south side, so its exit is asked for
            // that side; the other cases mirror this.
            switch (direction)
            {
                case Path.DIRECTION.NORTH:
                    BuildReverseWaypoints(x, y, board[x, y].GetExitDirection(Path.DIRECTION.SOUTH), reverseWaypoints);
                    break;
                case Path.DIRECTION.EAST:
                    BuildReverseWaypoints(x, y, board[x, y].GetExitDirection(Path.DIRECTION.WEST), reverseWaypoints);
                    break;
                case Path.DIRECTION.SOUTH:
                    BuildReverseWaypoints(x, y, board[x, y].GetExitDirection(Path.DIRECTION.NORTH), reverseWaypoints);
                    break;
                case Path.DIRECTION.WEST:
                    BuildReverseWaypoints(x, y, board[x, y].GetExitDirection(Path.DIRECTION.EAST), reverseWaypoints);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// For each start tile, the path is traced from its exit direction. If it reaches the board
    /// edge, the ball just outside that edge rolls back along the path and the state switches to
    /// PLAYBACK. Whether or not a ball is found, the path's tiles are flagged and the start count
    /// is lowered.
    /// </summary>
    public void CheckTileCompletion()
    {
        foreach (Tile tile in board)
        {
            if (tile != null && tile.start)
            {
                int ballX;
                int ballY;
                bool completedCheck = CheckPath(Mathf.RoundToInt(tile.transform.position.x), Mathf.RoundToInt(tile.transform.position.y), tile.exitDirection, out ballX, out ballY);

                if (completedCheck)
                {
                    // Example: a start tile at (0, 0) exiting WEST steps at once to x = -1, so
                    // CheckPath returns (-1, 0) and the left ring ball at that row rolls.
                    Ball ball = GetBall(ballX, ballY);
                    if (ball != null)
                    {
                        ball.Roll(GetWaypoints(Mathf.RoundToInt(tile.transform.position.x), Mathf.RoundToInt(tile.transform.position.y), tile.exitDirection));
                        if (state != STATE.PLAYBACK)
                        {
                            state = STATE.PLAYBACK;
                        }
                    }
                    FlagPathForDelete(Mathf.RoundToInt(tile.transform.position.x), Mathf.RoundToInt(tile.transform.position.y), tile.exitDirection);
                    numberOfStartTiles--;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same walk as BuildReverseWaypoints, marking each tile on the path, start tile
    /// included, for CONFETTI to destroy.
    /// </summary>
    public void FlagPathForDelete(int x, int y, Path.DIRECTION direction)
    {
        board[x, y].flagForDelete = true;
        switch (direction)
        {
            case Path.DIRECTION.NORTH:
                y = y + 1;
                break;
            case Path.DIRECTION.EAST:
                x = x + 1;
                break;
            case Path.DIRECTION.SOUTH:
                y = y - 1;
                break;
            case Path.DIRECTION.WEST:
                x = x - 1;
                break;
            default:
                break;
        }
        if (x >= boardSize || x < 0 || y >= boardSize || y < 0)
        {
            return;
        }
        else
        {
            switch (direction)
            {
                case Path.DIRECTION.NORTH:
                    FlagPathForDelete(x, y, board[x, y].GetExitDirection(Path.DIRECTION.SOUTH));
                    break;
                case Path.DIRECTION.EAST:
                    FlagPathForDelete(x, y, board[x, y].GetExitDirection(Path.DIRECTION.WEST));
                    break;
                case Path.DIRECTION.SOUTH:
                    FlagPathForDelete(x, y, board[x, y].GetExitDirection(Path.DIRECTION.NORTH));
                    break;
                case Path.DIRECTION.WEST:
                    FlagPathForDelete(x, y, board[x, y].GetExitDirection(Path.DIRECTION.EAST));
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Returns true once a step leaves the board, with ballX and ballY set to that outside cell. It
    /// returns false at an empty cell, at a tile with no connection on the entering side, or at
    /// another start tile. The out values mean nothing when the result is false.
    /// </summary>
    public bool CheckPath(int x, int y, Path.DIRECTION direction, out int ballX, out int ballY)
    {
        ballX = 0;
        ballY = 0;
        switch (direction)
        {
            case Path.DIRECTION.NORTH:
                y = y + 1;
                break;
            case Path.DIRECTION.EAST:
                x = x + 1;
                break;
            case Path.DIRECTION.SOUTH:
                y = y - 1;
                break;
            case Path.DIRECTION.WEST:
                x = x - 1;
                break;
            default:
                break;
        }
        // Only one axis can go out of range on a single step, so the exit cell always lies in the
        // ball ring and never in a corner.
        if (x >= boardSize || x < 0 || y >= boardSize || y < 0)
        {
            ballX = x;
            ballY = y;
            return true;
        }
        else
        {
            switch (direction)
            {
                case Path.DIRECTION.NORTH:
                    if (board[x,y] != null && !board[x,y].start && board[x,y].HasConnection(Path.DIRECTION.SOUTH))
                    {
                        return CheckPath(x, y, board[x,y].GetExitDirection(Path.DIRECTION.SOUTH), out ballX, out ballY);
                    }
                    else
                    {
                        return false;
                    }
                case Path.DIRECTION.EAST:
                    if (board[x, y] != null && !board[x, y].start && board[x, y].HasConnection(Path.DIRECTION.WEST))
                    {
                        return CheckPath(x, y, board[x, y].GetExitDirection(Path.DIRECTION.WEST), out ballX, out ballY);
                    }
                    else
                    {
                        return false;
                    }
                case Path.DIRECTION.SOUTH:
                    if (board[x, y] != null && !board[x, y].start && board[x, y].HasConnection(Path.DIRECTION.NORTH))
                    {
                        return CheckPath(x, y, board[x, y].GetExitDirection(Path.DIRECTION.NORTH), out ballX, out ballY);
                    }
                    else
                    {
                        return false;
                    }
                case Path.DIRECTION.WEST:
                    if (board[x, y] != null && !board[x, y].start && board[x, y].HasConnection(Path.DIRECTION.EAST))
                    {
                        return CheckPath(x, y, board[x, y].GetExitDirection(Path.DIRECTION.EAST), out ballX, out ballY);
                    }
                    else
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }
    }

    public void SpawnDoubleTilePlacer(bool start, float x, float y)
    {
        // The piece rests at TilePlacer.REST_HEIGHT on z; initialPosition keeps this spot so the
        // replacement spawns in the same slot after a drop.
        Vector3 spawnPosition = new Vector3(x, y, TilePlacer.REST_HEIGHT);

        Tile tile1 = null;
        // The first half is a start tile when one is forced, and otherwise with about a 20%
        // chance.
        if (start || Random.Range(0f, 1f) > 0.8f)
        {
            tile1 = Instantiate(prefab_tile_start);
            numberOfStartTiles++;
        }
        else
        {
            tile1 = Instantiate(prefab_tiles[Random.Range(0, prefab_tiles.Count)]);
        }
        int randomRotation = Random.Range(0, 4);
        // The first half gets 1 to 4 RotateInitial calls, since the loop uses <=; the second half
        // and the piece get 0 to 3.
        for (int i = 0; i <= randomRotation; i++)
        {
            tile1.RotateInitial();
        }

        Tile tile2 = null;
        bool leftConnection = tile1.HasConnection(Path.DIRECTION.EAST);
        bool done = false;
        // Draws up to 100 candidates for the second half until its west side matches the first
        // half's east side, so that either both sides connect or neither does.
        for (int i = 0, max = 100; !done && i < max; i++)
        {
            tile2 = Instantiate(prefab_tiles[Random.Range(0, prefab_tiles.Count)]);
            randomRotation = Random.Range(0, 4);
            for (int i2 = 0; i2 < randomRotation; i2++)
            {
                tile2.RotateInitial();
            }
            bool rightConnection = tile2.HasConnection(Path.DIRECTION.WEST);
            if ((leftConnection && rightConnection) || 
                (!leftConnection && !rightConnection))
            {
                done = true;
            }
            else
            {
                Destroy(tile2.gameObject);
            }
        }

        TilePlacer_Double tilePlacer = Instantiate(prefab_tilePlacer_double, spawnPosition, Quaternion.identity);
        tilePlacer.tile1 = tile1;
        tilePlacer.tile2 = tile2;
        tile1.transform.parent = tilePlacer.transform;
        tile2.transform.parent = tilePlacer.transform;
        // Before the piece turns, the first half sits on the western side and the second on the
        // eastern side, one unit apart to match a connector node's two cells.
        tile1.transform.localPosition = new Vector3(-0.5f, 0, 0);
        tile2.transform.localPosition = new Vector3(0.5f, 0, 0);
        tilePlacer.gameController = this;
        tilePlacer.initialPosition = spawnPosition;
        randomRotation = Random.Range(0, 4);
        for (int i = 0; i < randomRotation; i++)
        {
            tilePlacer.Rotate(true);
        }
        tilePlacer.Initialize();
    }

    /// <summary>
    /// Builds the same way as a double piece, but with one tile centred on the piece; a start tile
    /// appears only when forced. The single-piece count is raised here and lowered in its Drop.
    /// </summary>
    public void SpawnSingleTilePlacer(bool start, float x, float y)
    {
        Vector3 spawnPosition = new Vector3(x, y, TilePlacer.REST_HEIGHT);

        Tile tile1 = null;
        if (start)
        {
            tile1 = Instantiate(prefab_tile_start);
            numberOfStartTiles++;
        }
        else
        {
            tile1 = Instantiate(prefab_tiles[Random.Range(0, prefab_tiles.Count)]);
        }
        int randomRotation = Random.Range(0, 4);
        for (int i = 0; i <= randomRotation; i++)
        {
            tile1.RotateInitial();
        }

        TilePlacer_Single tilePlacer = Instantiate(prefab_tilePlacer_single, spawnPosition, Quaternion.identity);
        tilePlacer.tile1 = tile1;
        tile1.transform.parent = tilePlacer.transform;
        tile1.transform.localPosition = new Vector3(0, 0, 0);
        tilePlacer.gameController = this;
        tilePlacer.initialPosition = spawnPosition;
        randomRotation = Random.Range(0, 4);
        for (int i = 0; i < randomRotation; i++)
        {
            tilePlacer.Rotate(true);
        }
        tilePlacer.Initialize();
        numSingleTilePlacers ++;
    }

    public void SpawnRandomTilePlacer(bool start, float x, float y)
    {
        // About 90% of spawns are double pieces and the rest are single.
        if (Random.Range(0f, 1f) > 0.1f)
        {
            SpawnDoubleTilePlacer(start, x, y);
        }
        else
        {
            SpawnSingleTilePlacer(start, x, y);
        }
    }

    /// <summary>
    /// A piece is treated as single whenever it has no TilePlacer_Double component. The click sound
    /// and the lose check run only when the drop succeeded.
    /// </summary>
    public bool Drop(TilePlacer tilePlacer)
    {
        bool dropped;
        if (tilePlacer.GetComponent<TilePlacer_Double>() != null)
        {
            dropped = Drop((TilePlacer_Double)tilePlacer);
        }
        else
        {
            dropped = Drop((TilePlacer_Single)tilePlacer);
        }
        if (dropped)
        {
            PlayClick();
            CheckLoseCondition();
        }
        return dropped;
    }

    /// <summary>
    /// The drop needs a connector node within one unit and both of its cells empty; otherwise it
    /// fails and clears the preview on those cells.
    /// </summary>
    public bool Drop(TilePlacer_Double tilePlacer)
    {
        TileConnectorNode tileConnectorNode = GetConnectorNode(tilePlacer);
        if (tileConnectorNode != null)
        {
            int placeX1 = Mathf.RoundToInt(tileConnectorNode.tile1.transform.position.x);
            int placeY1 = Mathf.RoundToInt(tileConnectorNode.tile1.transform.position.y);
            int placeX2 = Mathf.RoundToInt(tileConnectorNode.tile2.transform.position.x);
            int placeY2 = Mathf.RoundToInt(tileConnectorNode.tile2.transform.position.y);
            if (board[placeX1, placeY1] != null || board[placeX2, placeY2] != null)
            {
                tileBackgrounds[new Vector2(placeX1, placeY1)].Deluminate();
                tileBackgrounds[new Vector2(placeX2, placeY2)].Deluminate();
                return false;
            }
            if (tutorialController != null)
            {
                // The turn the piece is heading for: its picture may still be turning.
                if (!tutorialController.IsValidPlacement(placeX1, placeY1, Quaternion.Euler(0, 0, tilePlacer.smoothTransition.GetRotation()).eulerAngles.z))
                {
                    tileBackgrounds[new Vector2(placeX1, placeY1)].Deluminate();
                    tileBackgrounds[new Vector2(placeX2, placeY2)].Deluminate();
                    return false;
                }
            }

            // Each half is moved under the placed-tiles parent and snapped to its cell at z 1 with
            // unit scale.
            board[placeX1, placeY1] = tilePlacer.tile1;
            tilePlacer.tile1.transform.parent = parent_placedTiles.transform;
            board[placeX1, placeY1].transform.position = new Vector3(placeX1, placeY1, 1);
            board[placeX1, placeY1].transform.localScale = new Vector3(1, 1, 1);

            board[placeX2, placeY2] = tilePlacer.tile2;
            tilePlacer.tile2.transform.parent = parent_placedTiles.transform;
            board[placeX2, placeY2].transform.position = new Vector3(placeX2, placeY2, 1);
            board[placeX2, placeY2].transform.localScale = new Vector3(1, 1, 1);

            // Completion is checked before the replacement spawns, so a drop that finishes the
            // last open start path brings the count to zero and forces the new piece to carry a
            // start tile.
            CheckTileCompletion();

            Vector2 initialPosition = tilePlacer.initialPosition;
            Destroy(tilePlacer.gameObject);

            if (tutorialController == null)
            {
                SpawnRandomTilePlacer(numberOfStartTiles <= 0, initialPosition.x, initialPosition.y);
            }
            tileBackgrounds[new Vector2(placeX1, placeY1)].Deluminate();
            tileBackgrounds[new Vector2(placeX2, placeY2)].Deluminate();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Like the double drop, but with one cell, no tutorial check, and a replacement spawned in the
    /// tutorial as well.
    /// </summary>
    public bool Drop(TilePlacer_Single tilePlacer)
    {
        TileBackground tileConnectorTile = GetConnectorTile(tilePlacer);
        if (tileConnectorTile != null)
        {
            int placeX = Mathf.RoundToInt(tileConnectorTile.transform.position.x);
            int placeY = Mathf.RoundToInt(tileConnectorTile.transform.position.y);
            if (board[placeX, placeY] != null)
            {
                tileBackgrounds[new Vector2(placeX, placeY)].Deluminate();
                return false;
            }

            board[placeX, placeY] = tilePlacer.tile1;
            tilePlacer.tile1.transform.parent = parent_placedTiles.transform;
            board[placeX, placeY].transform.position = new Vector3(placeX, placeY, 1);
            board[placeX, placeY].transform.localScale = new Vector3(1, 1, 1);

            CheckTileCompletion();

            Vector2 initialPosition = tilePlacer.initialPosition;
            Destroy(tilePlacer.gameObject);

            SpawnRandomTilePlacer(numberOfStartTiles <= 0, initialPosition.x, initialPosition.y);

            tileBackgrounds[new Vector2(placeX, placeY)].Deluminate();
            numSingleTilePlacers --;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Skipped during PLAYBACK, since flagged tiles are about to clear; Update runs it again after
    /// SCORING. Each free cell is counted, and each free pair of neighbours is counted once by
    /// looking only right and up. Example on 4 × 4 with only (0, 0) and (3, 3) free: opens is 2 and
    /// connections is 0, so the game is lost unless a single piece is in hand.
    /// </summary>
    public void CheckLoseCondition()
    {
        if (state != STATE.PLAYBACK)
        {
            int opens = 0;
            int connections = 0;
            for (int i = 0; i < board.GetLength(0); i++)
            {
                for (int j = 0; j < board.GetLength(1); j++)
                {
                    if (board[i, j] == null)
                    {
                        opens++;
                        if (i < board.GetLength(0) - 1 && board[i + 1, j] == null)
                        {
                            connections++;
                        }
                        if (j < board.GetLength(1) - 1 && board[i, j + 1] == null)
                        {
                            connections++;
                        }
                    }
                }
            }

            bool loseCondition = true;
            if (connections > 0 || (numSingleTilePlacers > 0 && opens > 0))
            {
                loseCondition = false;
            }

            if (loseCondition)
            {
                Lose();
            }
        }
    }

    /// <summary>
    /// Clearing the save keeps a finished game from being resumed. The lose screen itself appears
    /// from Update once LOSE_TRANSITION has run its 0.5 s.
    /// </summary>
    public void Lose()
    {
        MusicController.Lose();
        UIController.DisableMenu();
        AdController.HideBanner();
        if (tutorialController == null)
        {
            GameLoader.ClearSavedGame(spp);
            // Every final score is submitted, and the stored best overwritten when beaten, at once,
            // since the player may leave before CheckHighScore runs.
            SocialController.SubmitScore(score);
            if (score > highScore)
            {
                PlayerPrefs.SetInt("high", score);
            }
        }
        state = STATE.LOSE_TRANSITION;
    }

    public void IlluminateTiles(TilePlacer tilePlacer)
    {
        if (tilePlacer.GetComponent<TilePlacer_Double>() != null)
        {
            IlluminateTiles((TilePlacer_Double)tilePlacer);
        }
        else
        {
            IlluminateTiles((TilePlacer_Single)tilePlacer);
        }
    }

    /// <summary>
    /// Drag preview: when the nearest node's two cells are both empty, each cell shows the half
    /// that would land on it; every other background is cleared, so only one preview is shown at a
    /// time.
    /// </summary>
    public void IlluminateTiles(TilePlacer_Double tilePlacer)
    {
        TileConnectorNode tileConnectorNode = GetConnectorNode(tilePlacer);
        int placeX1 = 0;
        int placeY1 = 0;
        int placeX2 = 0;
        int placeY2 = 0;
        if (tileConnectorNode != null)
        {
            placeX1 = Mathf.RoundToInt(tileConnectorNode.tile1.transform.position.x);
            placeY1 = Mathf.RoundToInt(tileConnectorNode.tile1.transform.position.y);
            placeX2 = Mathf.RoundToInt(tileConnectorNode.tile2.transform.position.x);
            placeY2 = Mathf.RoundToInt(tileConnectorNode.tile2.transform.position.y);
        }
        foreach (TileBackground tile in tileBackgrounds.Values)
        {
            // The node null check is evaluated first, so the zero defaults above are never used to
            // index the board when no node is in range.
            if (tileConnectorNode != null && board[placeX1, placeY1] == null && board[placeX2, placeY2] == null && 
                (tileConnectorNode.tile1 == tile || tileConnectorNode.tile2 == tile))
            {
                if (tileConnectorNode.tile1 == tile)
                {
                    tile.Illuminate(tilePlacer.tile1);
                }
                else if (tileConnectorNode.tile2 == tile)
                {
                    tile.Illuminate(tilePlacer.tile2);
                }
            }
            else
            {
                tile.Deluminate();
            }
        }
    }

    public void IlluminateTiles(TilePlacer_Single tilePlacer)
    {
        TileBackground tileConnectorTile = GetConnectorTile(tilePlacer);
        int placeX = 0;
        int placeY = 0;
        if (tileConnectorTile != null)
        {
            placeX = Mathf.RoundToInt(tileConnectorTile.transform.position.x);
            placeY = Mathf.RoundToInt(tileConnectorTile.transform.position.y);
        }
        foreach (TileBackground tile in tileBackgrounds.Values)
        {
            if (tileConnectorTile != null && board[placeX, placeY] == null && tileConnectorTile == tile)
            {
                tile.Illuminate(tilePlacer.tile1);
            }
            else
            {
                tile.Deluminate();
            }
        }
    }

    /// <summary>
    /// Vector2.Distance drops z, so the piece's lift does not matter. The start value of 100 acts
    /// as "none yet". Example: a piece at (2.3, 1.6) is 0.5 from cell (2, 2), so that cell is
    /// returned; at (-1.5, -1.5) the nearest cell, (0, 0), is about 2.12 away, so the result is
    /// null.
    /// </summary>
    public TileBackground GetConnectorTile(TilePlacer_Single tilePlacer)
    {
        float shortestDistance = 100;
        TileBackground closestTile = null;
        foreach (TileBackground tileBackground in tileBackgrounds.Values)
        {
            float distance = Vector2.Distance(tileBackground.transform.position, tilePlacer.transform.position);
            if (distance < shortestDistance)
            {
                shortestDistance = distance;
                closestTile = tileBackground;
            }
        }

        if (shortestDistance > 1)
        {
            return null;
        }
        else
        {
            return closestTile;
        }
    }

    /// <summary>
    /// Searches only the node list that matches the piece's orientation, with the same
    /// nearest-within-one-unit rule as GetConnectorTile.
    /// </summary>
    public TileConnectorNode GetConnectorNode(TilePlacer_Double tilePlacer)
    {
        float shortestDistance = 100;
        TileConnectorNode closestTile = null;
        if (tilePlacer.orientation == TilePlacer_Double.ORIENTATION.WIDE)
        {
            foreach (TileConnectorNode tileConnectorNode in tileConnectorNodes_wide)
            {
                float distance = Vector2.Distance(tileConnectorNode.transform.position, tilePlacer.transform.position);
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    closestTile = tileConnectorNode;
                }
            }
        }
        else
        {
            foreach (TileConnectorNode tileConnectorNode in tileConnectorNodes_tall)
            {
                float distance = Vector2.Distance(tileConnectorNode.transform.position, tilePlacer.transform.position);
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    closestTile = tileConnectorNode;
                }
            }
        }

        if (shortestDistance > 1)
        {
            return null;
        }
        else
        {
            return closestTile;
        }
    }

    /// <summary>
    /// Expects a tile in the cell whenever x and y are in range. Each tile counts only once per
    /// pass because highlighted tiles are skipped. The addition grows as ceil(1.5^n): the 1st to
    /// 5th tiles give 1, 2, 3, 4 and 6.
    /// </summary>
    public void HighlightBoard(int x, int y)
    {
        if (x >= 0 && y >= 0 && x < board.GetLength(0) && y < board.GetLength(1) && !board[x,y].highlighted)
        {
            board[x,y].Highlight();
            board[x,y].Ding(numberTilesScored);
            numberTilesScored++;
            scoreAddition = Mathf.CeilToInt(Mathf.Pow(1.5f, numberTilesScored));
            UIController.SetScoreAddition(scoreAddition);
        }
    }

    /// <summary>
    /// Both sounds are skipped while MusicController reports sound as muted.
    /// </summary>
    public void PlayClick()
    {
        if (!MusicController.IsSoundMuted())
        {
            click.Play();
        }
    }

    public void PlayWin()
    {
        if (!MusicController.IsSoundMuted())
        {
            win.Play();
        }
    }

    /// <summary>
    /// Reloading the scene rebuilds everything through Start; nothing is saved first.
    /// </summary>
    public void Restart()
    {
        SceneManager.LoadScene("Game");
    }

    public void Home(bool saveGame)
    {
        if (saveGame)
        {
            GameLoader.TrySaveGame(this, spp);
        }
        AdController.HideBanner();
        SceneManager.LoadScene("Home");
    }

    public void ShowHighScores()
    {
        SocialController.ShowHighScores();
    }

    /// <summary>
    /// The score with the addition that SCORING has yet to add; the pass's tracks have already left
    /// the board, so a save keeps the addition here.
    /// </summary>
    public int ScoreWithPendingAddition()
    {
        // Example: score 100 with addition 6 gives 118 if the multiplier is still 3. After
        // SCORING's first frame has already made the addition 18 and zeroed the multiplier, the
        // factor used is 1, giving 118 again, so the bonus is never counted twice.
        return state == STATE.SCORING ? score + scoreAddition * (scoreMultiplier > 1 ? scoreMultiplier : 1) : score;
    }

    /// <summary>
    /// Each call raises the multiplier by one. SCORING treats 0 and 1 alike as no bonus and zeroes
    /// the multiplier afterwards.
    /// </summary>
    public void IncrementScoreMultiplier()
    {
        scoreMultiplier++;
        UIController.SetScoreMultiplier(scoreMultiplier);
    }
}
