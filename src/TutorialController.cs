/*
 * Runs a scripted tutorial of four levels, indexed from 0 to 3. Each LoadNextTutorialLevel call
 * advances the level, shows that level's text, places fixed tiles into gameController.board,
 * spawns one prebuilt double piece through a matching SpawnDoubleTilePlacerN method and lights the
 * target cells. IsValidPlacement then checks an x, y and rotation against validPlacements and that
 * level's rotation rule, and on success clears showingTutorialText so FixedUpdate fades the text
 * out. Success on the last level writes the completion flag to PlayerPrefs. LoadNextTutorialLevel
 * must run before IsValidPlacement, since both read tutorialLevelIndex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    public Text tutorialText;
    /// <summary>
    /// Indexed by tutorialLevelIndex, so it needs an entry for each level that gets loaded.
    /// </summary>
    public List<string> tutorialTexts;
    public GameController gameController;

    /// <summary>
    /// One target cell per level, at the same index as tutorialLevelIndex.
    /// </summary>
    private List<Vector2> validPlacements;
    /// <summary>
    /// Starts true, so the text fades in from the start.
    /// </summary>
    private bool showingTutorialText = true;
    /// <summary>
    /// Starts at -1 so that the first LoadNextTutorialLevel call moves to level 0.
    /// </summary>
    private int tutorialLevelIndex = -1;
    /// <summary>
    /// With the 2.5 and -0.55 added at each spawn call, the spawn point is x 3.6, y -3.55.
    /// </summary>
    private float x_offset = 1.1f;
    private float y_offset = -3;


    private void Start()
    {
        // The Vector3 values convert to Vector2 and lose z. The targets are (2,1), (1,1), (2,1)
        // and (1,1) for levels 0 to 3.
        validPlacements = new List<Vector2>();
        validPlacements.Add(new Vector3(2, 1));
        validPlacements.Add(new Vector3(1, 1));
        validPlacements.Add(new Vector3(2, 1));
        validPlacements.Add(new Vector3(1, 1));
    }

    /// <summary>
    /// Moves alpha by 0.025 per fixed step toward visible or hidden depending on
    /// showingTutorialText, so a full fade from 0 to 1 takes 40 steps.
    /// </summary>
    private void FixedUpdate()
    {
        if(showingTutorialText)
        {
            if(tutorialText.color.a < 1)
            {
                Color col = tutorialText.color;
                col.a += 0.025f;
                tutorialText.color = col;
            }
        }
        if(!showingTutorialText)
        {
            if (tutorialText.color.a > 0)
            {
                Color col = tutorialText.color;
                col.a -= 0.025f;
                tutorialText.color = col;
            }
        }
    }
    public void LoadNextTutorialLevel()
    {
         // Increments before reading, so the first call shows tutorialTexts[0] and builds level 0.
         tutorialLevelIndex++;
        tutorialText.text = tutorialTexts[tutorialLevelIndex];
        showingTutorialText = true;

        // Only indices 0 to 3 build a board and a piece; any other index just shows its text.
        switch (tutorialLevelIndex)
        {
            case 0:

                // Fixed tiles sit at z 1 with whole-number x and y, so rounding gives their board
                // cell; for example (3,2,1) becomes board[3,2].
                Tile tutorial_0_tile_0 = Instantiate(gameController.prefab_tiles[3], new Vector3(0, 1, 1), Quaternion.identity);
                Tile tutorial_0_tile_1 = Instantiate(gameController.prefab_tiles[2], new Vector3(1, 1, 1), Quaternion.identity);
                Tile tutorial_0_tile_2 = Instantiate(gameController.prefab_tile_start, new Vector3(3, 2, 1), Quaternion.identity);
                Tile tutorial_0_tile_3 = Instantiate(gameController.prefab_tiles[3], new Vector3(3, 3, 1), Quaternion.identity);

                // Counts of RotateInitial calls on each tile; 0 leaves a tile as instantiated.
                Rotate(tutorial_0_tile_1, 1);
                Rotate(tutorial_0_tile_2, 3);

                // Registers each fixed tile in the cell at its rounded x and y, so the controller
                // sees them as occupied.
                gameController.board[Mathf.RoundToInt(tutorial_0_tile_0.transform.position.x), Mathf.RoundToInt(tutorial_0_tile_0.transform.position.y)] = tutorial_0_tile_0;
                gameController.board[Mathf.RoundToInt(tutorial_0_tile_1.transform.position.x), Mathf.RoundToInt(tutorial_0_tile_1.transform.position.y)] = tutorial_0_tile_1;
                gameController.board[Mathf.RoundToInt(tutorial_0_tile_2.transform.position.x), Mathf.RoundToInt(tutorial_0_tile_2.transform.position.y)] = tutorial_0_tile_2;
                gameController.board[Mathf.RoundToInt(tutorial_0_tile_3.transform.position.x), Mathf.RoundToInt(tutorial_0_tile_3.transform.position.y)] = tutorial_0_tile_3;

                TilePlacer_Double tutorial_0_tilePlacer = SpawnDoubleTilePlacer0(2.5f + x_offset, y_offset - 0.55f);
                // Lights (2,1) for tile1 and (2,2) for tile2. This is a vertical pair, and (2,1)
                // is validPlacements[0]; IsValidPlacement accepts level 0 at rotation index 1 or
                // 3.
                gameController.tileBackgrounds[new Vector2(2, 1)].Illuminate(tutorial_0_tilePlacer.tile1);
                gameController.tileBackgrounds[new Vector2(2, 2)].Illuminate(tutorial_0_tilePlacer.tile2);

                break;
            case 1:

                Tile tutorial_1_tile_0 = Instantiate(gameController.prefab_tiles[3], new Vector3(0, 3, 1), Quaternion.identity);
                Tile tutorial_1_tile_1 = Instantiate(gameController.prefab_tiles[3], new Vector3(1, 3, 1), Quaternion.identity);
                Tile tutorial_1_tile_2 = Instantiate(gameController.prefab_tiles[1], new Vector3(2, 3, 1), Quaternion.identity);
                Tile tutorial_1_tile_3 = Instantiate(gameController.prefab_tiles[2], new Vector3(2, 2, 1), Quaternion.identity);

                Rotate(tutorial_1_tile_3, 1);

                gameController.board[Mathf.RoundToInt(tutorial_1_tile_0.transform.position.x), Mathf.RoundToInt(tutorial_1_tile_0.transform.position.y)] = tutorial_1_tile_0;
                gameController.board[Mathf.RoundToInt(tutorial_1_tile_1.transform.position.x), Mathf.RoundToInt(tutorial_1_tile_1.transform.position.y)] = tutorial_1_tile_1;
                gameController.board[Mathf.RoundToInt(tutorial_1_tile_2.transform.position.x), Mathf.RoundToInt(tutorial_1_tile_2.transform.position.y)] = tutorial_1_tile_2;
                gameController.board[Mathf.RoundToInt(tutorial_1_tile_3.transform.position.x), Mathf.RoundToInt(tutorial_1_tile_3.transform.position.y)] = tutorial_1_tile_3;

                TilePlacer_Double tutorial_1_tilePlacer = SpawnDoubleTilePlacer1(2.5f + x_offset, y_offset - 0.55f);
                // Lights (1,1) and (2,1), a horizontal pair, using the tile references as they
                // were before the two rotations below.
                gameController.tileBackgrounds[new Vector2(1, 1)].Illuminate(tutorial_1_tilePlacer.tile1);
                gameController.tileBackgrounds[new Vector2(2, 1)].Illuminate(tutorial_1_tilePlacer.tile2);

                // Two calls turn the piece by -180 degrees in total. Orientation goes WIDE to
                // TALL, with a swap, then back to WIDE with no swap, so tile1 and tile2 end up
                // swapped.
                tutorial_1_tilePlacer.Rotate(true);
                tutorial_1_tilePlacer.Rotate(true);

                break;
            case 2:

                Tile tutorial_2_tile_0 = Instantiate(gameController.prefab_tiles[0], new Vector3(0, 0, 1), Quaternion.identity);
                Tile tutorial_2_tile_1 = Instantiate(gameController.prefab_tiles[3], new Vector3(1, 0, 1), Quaternion.identity);
                Tile tutorial_2_tile_2 = Instantiate(gameController.prefab_tiles[0], new Vector3(2, 0, 1), Quaternion.identity);
                Tile tutorial_2_tile_3 = Instantiate(gameController.prefab_tiles[0], new Vector3(0, 1, 1), Quaternion.identity);
                Tile tutorial_2_tile_4 = Instantiate(gameController.prefab_tiles[3], new Vector3(1, 1, 1), Quaternion.identity);
                Tile tutorial_2_tile_5 = Instantiate(gameController.prefab_tiles[2], new Vector3(0, 2, 1), Quaternion.identity);
                Tile tutorial_2_tile_6 = Instantiate(gameController.prefab_tiles[0], new Vector3(1, 2, 1), Quaternion.identity);
                Tile tutorial_2_tile_7 = Instantiate(gameController.prefab_tiles[3], new Vector3(2, 2, 1), Quaternion.identity);
                Tile tutorial_2_tile_8 = Instantiate(gameController.prefab_tiles[0], new Vector3(0, 3, 1), Quaternion.identity);
                Tile tutorial_2_tile_9 = Instantiate(gameController.prefab_tiles[1], new Vector3(1, 3, 1), Quaternion.identity);
                Tile tutorial_2_tile_10 = Instantiate(gameController.prefab_tile_start, new Vector3(2, 3, 1), Quaternion.identity);
                // Two start tiles are placed on this board, at (2,3) and (3,2).
                Tile tutorial_2_tile_11 = Instantiate(gameController.prefab_tile_start, new Vector3(3, 2, 1), Quaternion.identity);

                Rotate(tutorial_2_tile_0, 3);
                Rotate(tutorial_2_tile_1, 0);
                Rotate(tutorial_2_tile_2, 1);
                Rotate(tutorial_2_tile_3, 2);
                Rotate(tutorial_2_tile_4, 0);
                Rotate(tutorial_2_tile_5, 0);
                Rotate(tutorial_2_tile_6, 1);
                Rotate(tutorial_2_tile_7, 1);
                Rotate(tutorial_2_tile_8, 3);
                Rotate(tutorial_2_tile_9, 0);
                Rotate(tutorial_2_tile_10, 2);
                Rotate(tutorial_2_tile_11, 2);
                

                gameController.board[Mathf.RoundToInt(tutorial_2_tile_0.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_0.transform.position.y)] = tutorial_2_tile_0;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_1.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_1.transform.position.y)] = tutorial_2_tile_1;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_2.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_2.transform.position.y)] = tutorial_2_tile_2;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_3.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_3.transform.position.y)] = tutorial_2_tile_3;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_4.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_4.transform.position.y)] = tutorial_2_tile_4;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_5.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_5.transform.position.y)] = tutorial_2_tile_5;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_6.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_6.transform.position.y)] = tutorial_2_tile_6;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_7.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_7.transform.position.y)] = tutorial_2_tile_7;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_8.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_8.transform.position.y)] = tutorial_2_tile_8;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_9.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_9.transform.position.y)] = tutorial_2_tile_9;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_10.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_10.transform.position.y)] = tutorial_2_tile_10;
                gameController.board[Mathf.RoundToInt(tutorial_2_tile_11.transform.position.x), Mathf.RoundToInt(tutorial_2_tile_11.transform.position.y)] = tutorial_2_tile_11;

                TilePlacer_Double tutorial_2_tilePlacer = SpawnDoubleTilePlacer2(2.5f + x_offset, y_offset - 0.55f);
                // Lights (2,1) and (3,1) before the single rotation below, which leaves the piece
                // TALL with tile1 and tile2 swapped and turned by -90 degrees.
                gameController.tileBackgrounds[new Vector2(2, 1)].Illuminate(tutorial_2_tilePlacer.tile1);
                gameController.tileBackgrounds[new Vector2(3, 1)].Illuminate(tutorial_2_tilePlacer.tile2);

                tutorial_2_tilePlacer.Rotate(true);
                break;
            case 3:
                Tile tutorial_3_tile_0 = Instantiate(gameController.prefab_tiles[0], new Vector3(0, 0, 1), Quaternion.identity);
                Tile tutorial_3_tile_1 = Instantiate(gameController.prefab_tiles[3], new Vector3(1, 0, 1), Quaternion.identity);
                Tile tutorial_3_tile_2 = Instantiate(gameController.prefab_tiles[2], new Vector3(2, 0, 1), Quaternion.identity);
                Tile tutorial_3_tile_3 = Instantiate(gameController.prefab_tiles[0], new Vector3(3, 0, 1), Quaternion.identity);
                Tile tutorial_3_tile_4 = Instantiate(gameController.prefab_tiles[3], new Vector3(0, 1, 1), Quaternion.identity);
                Tile tutorial_3_tile_5 = Instantiate(gameController.prefab_tiles[0], new Vector3(2, 1, 1), Quaternion.identity);
                Tile tutorial_3_tile_6 = Instantiate(gameController.prefab_tiles[3], new Vector3(3, 1, 1), Quaternion.identity);
                Tile tutorial_3_tile_7 = Instantiate(gameController.prefab_tiles[0], new Vector3(0, 2, 1), Quaternion.identity);
                Tile tutorial_3_tile_8 = Instantiate(gameController.prefab_tiles[3], new Vector3(2, 2, 1), Quaternion.identity);
                Tile tutorial_3_tile_9 = Instantiate(gameController.prefab_tiles[1], new Vector3(3, 2, 1), Quaternion.identity);
                Tile tutorial_3_tile_10 = Instantiate(gameController.prefab_tiles[3], new Vector3(0, 3, 1), Quaternion.identity);
                Tile tutorial_3_tile_11 = Instantiate(gameController.prefab_tiles[1], new Vector3(1, 3, 1), Quaternion.identity);
                Tile tutorial_3_tile_12 = Instantiate(gameController.prefab_tiles[0], new Vector3(2, 3, 1), Quaternion.identity);

                // This is the only fixed tile on this board that gets rotated.
                Rotate(tutorial_3_tile_5, 3);

                gameController.board[Mathf.RoundToInt(tutorial_3_tile_0.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_0.transform.position.y)] = tutorial_3_tile_0;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_1.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_1.transform.position.y)] = tutorial_3_tile_1;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_2.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_2.transform.position.y)] = tutorial_3_tile_2;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_3.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_3.transform.position.y)] = tutorial_3_tile_3;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_4.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_4.transform.position.y)] = tutorial_3_tile_4;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_5.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_5.transform.position.y)] = tutorial_3_tile_5;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_6.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_6.transform.position.y)] = tutorial_3_tile_6;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_7.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_7.transform.position.y)] = tutorial_3_tile_7;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_8.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_8.transform.position.y)] = tutorial_3_tile_8;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_9.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_9.transform.position.y)] = tutorial_3_tile_9;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_10.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_10.transform.position.y)] = tutorial_3_tile_10;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_11.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_11.transform.position.y)] = tutorial_3_tile_11;
                gameController.board[Mathf.RoundToInt(tutorial_3_tile_12.transform.position.x), Mathf.RoundToInt(tutorial_3_tile_12.transform.position.y)] = tutorial_3_tile_12;

                TilePlacer_Double tutorial_3_tilePlacer = SpawnDoubleTilePlacer3(2.5f + x_offset, y_offset - 0.55f);
                // Lights the vertical pair (1,1) and (1,2); (1,1) is validPlacements[3].
                gameController.tileBackgrounds[new Vector2(1, 1)].Illuminate(tutorial_3_tilePlacer.tile1);
                gameController.tileBackgrounds[new Vector2(1, 2)].Illuminate(tutorial_3_tilePlacer.tile2);

                break;
        }
    }

    /// <summary>
    /// Rounds the rotation, then adds 360 and takes the remainder, so -90 becomes 270 (index 3) and
    /// 450 becomes 90 (index 1).
    /// </summary>
    public bool IsValidPlacement(int x, int y, float rotationIn)
    {

        int rotation = Mathf.RoundToInt(rotationIn);
        rotation += 360;
        rotation %= 360;

        // Values that are not 0, 90, 180 or 270 after that step keep index 0.
        int index = 0;
        if(rotation == 0)
        {
            index = 0;
        }
        else if(rotation == 90)
        {
            index = 1;
        }
        else if (rotation == 180)
        {
            index = 2;
        }
        else if (rotation == 270)
        {
            index = 3;
        }

        // The position must match this level's entry exactly, x first and then y, before any
        // rotation rule is checked.
        if (x == Mathf.RoundToInt(validPlacements[tutorialLevelIndex].x))
        {
            if (y == Mathf.RoundToInt(validPlacements[tutorialLevelIndex].y))
            {
                switch (tutorialLevelIndex)
                {
                    case 0:

                        // Level 0 accepts both quarter-turn angles, 90 and 270.
                        if (index == 1 || index == 3)
                        {
                            showingTutorialText = false;
                            return true;
                        }
                        break;
                    case 1:
                        // Levels 1 and 2 accept only rotation 0.
                        if (index == 0)
                        {
                            showingTutorialText = false;
                            return true;
                        }
                        break;
                    case 2:
                        if (index == 0)
                        {
                            showingTutorialText = false;
                            return true;
                        }
                        break;
                    case 3:
                        // Level 3 accepts any rotation at the target cell and records completion
                        // before returning true.
                        showingTutorialText = false;
                        CompleteTutorial();
                        return true;
                }
            }
        }
        // A wrong cell, or a wrong rotation at the right cell, returns false and leaves
        // showingTutorialText unchanged.
        return false;
    }


    /// <summary>
    /// Calls RotateInitial numRotations times; zero or a negative count does nothing.
    /// </summary>
    void Rotate(Tile tile, int numRotations)
    {
        for (int i = 0; i < numRotations; i++)
            tile.RotateInitial();
    }
    /// <summary>
    /// Builds the level 0 piece. The loop uses &lt;=, so tile1 gets RotateInitial twice when
    /// numRotations1 is 1, and tile2 gets it zero times. Both tiles are parented to the placer,
    /// with tile1 at local x -0.5 and tile2 at +0.5. Then the placer is rotated once, which sets it
    /// to TALL and swaps tile1 and tile2, and Initialize runs last. Tiles and gameController are
    /// assigned before placer.Rotate, because Rotate turns tile1 and tile2.
    /// </summary>
    public TilePlacer_Double SpawnDoubleTilePlacer0(float x, float y)
    {
        Vector3 position = new Vector3(x, y, TilePlacer.REST_HEIGHT);
        Tile tile1 = null;
        Tile tile2 = null;

        tile1 = Instantiate(gameController.prefab_tiles[0]);

        int numRotations1 = 1;
        for (int i = 0; i <= numRotations1; i++)
            tile1.RotateInitial();

        tile2 = Instantiate(gameController.prefab_tiles[0]);

        int numRotations2 = 0;
        for (int i = 0; i < numRotations2; i++)
            tile2.RotateInitial();

        TilePlacer_Double placer = Instantiate(gameController.prefab_tilePlacer_double, position, Quaternion.identity);
        placer.tile1 = tile1;
        placer.tile2 = tile2;
        tile1.transform.parent = placer.transform;
        tile2.transform.parent = placer.transform;

        tile1.transform.localPosition = new Vector3(-0.5f, 0, 0);
        tile2.transform.localPosition = new Vector3(0.5f, 0, 0);

        placer.gameController = gameController;
        // The spawn point, where Drop sends the piece back after a failed placement.
        placer.initialPosition = position;

        numRotations1 = 1;
        for (int i = 0; i < numRotations1; i++)
            placer.Rotate(true);

        placer.Initialize();


        return placer;
    }

    /// <summary>
    /// Level 1 piece: a start tile that gets RotateInitial once through the &lt;= loop at 0, and a
    /// tile from prefab_tiles[0] rotated once. The placer is not rotated here;
    /// LoadNextTutorialLevel rotates it twice afterwards.
    /// </summary>
    public TilePlacer_Double SpawnDoubleTilePlacer1(float x, float y)
    {
        Vector3 position = new Vector3(x, y, TilePlacer.REST_HEIGHT);
        Tile tile1 = null;
        Tile tile2 = null;

        tile1 = Instantiate(gameController.prefab_tile_start);

        int numRotations1 = 0;
        for (int i = 0; i <= numRotations1; i++)
            tile1.RotateInitial();

        tile2 = Instantiate(gameController.prefab_tiles[0]);

        int numRotations2 = 1;
        for (int i = 0; i < numRotations2; i++)
            tile2.RotateInitial();

        TilePlacer_Double placer = Instantiate(gameController.prefab_tilePlacer_double, position, Quaternion.identity);
        placer.tile1 = tile1;
        placer.tile2 = tile2;
        tile1.transform.parent = placer.transform;
        tile2.transform.parent = placer.transform;

        tile1.transform.localPosition = new Vector3(-0.5f, 0, 0);
        tile2.transform.localPosition = new Vector3(0.5f, 0, 0);

        placer.gameController = gameController;
        placer.initialPosition = position;

        numRotations1 = 0;
        for (int i = 0; i < numRotations1; i++)
            placer.Rotate(true);

        placer.Initialize();


        return placer;
    }

    /// <summary>
    /// Level 2 piece: a tile from prefab_tiles[2] that gets RotateInitial once through the &lt;=
    /// loop, and a tile from prefab_tiles[0] rotated once. The placer is not rotated here; its
    /// caller rotates it once.
    /// </summary>
    public TilePlacer_Double SpawnDoubleTilePlacer2(float x, float y)
    {
        Vector3 position = new Vector3(x, y, TilePlacer.REST_HEIGHT);
        Tile tile1 = null;
        Tile tile2 = null;

        tile1 = Instantiate(gameController.prefab_tiles[2]);

        int numRotations1 = 0;
        for (int i = 0; i <= numRotations1; i++)
            tile1.RotateInitial();

        tile2 = Instantiate(gameController.prefab_tiles[0]);

        int numRotations2 = 1;
        for (int i = 0; i < numRotations2; i++)
            tile2.RotateInitial();

        TilePlacer_Double placer = Instantiate(gameController.prefab_tilePlacer_double, position, Quaternion.identity);
        placer.tile1 = tile1;
        placer.tile2 = tile2;
        tile1.transform.parent = placer.transform;
        tile2.transform.parent = placer.transform;

        tile1.transform.localPosition = new Vector3(-0.5f, 0, 0);
        tile2.transform.localPosition = new Vector3(0.5f, 0, 0);

        placer.gameController = gameController;
        placer.initialPosition = position;

        numRotations1 = 0;
        for (int i = 0; i < numRotations1; i++)
            placer.Rotate(true);

        placer.Initialize();


        return placer;
    }

    /// <summary>
    /// Level 3 piece: a start tile that gets RotateInitial twice through the &lt;= loop at 1, and a
    /// tile from prefab_tiles[3] rotated once. The placer is then rotated once, to TALL with tile1
    /// and tile2 swapped, before Initialize.
    /// </summary>
    public TilePlacer_Double SpawnDoubleTilePlacer3(float x, float y)
    {
        Vector3 position = new Vector3(x, y, TilePlacer.REST_HEIGHT);
        Tile tile1 = null;
        Tile tile2 = null;

        tile1 = Instantiate(gameController.prefab_tile_start);

        int numRotations1 = 1;
        for (int i = 0; i <= numRotations1; i++)
            tile1.RotateInitial();

        tile2 = Instantiate(gameController.prefab_tiles[3]);

        int numRotations2 = 1;
        for (int i = 0; i < numRotations2; i++)
            tile2.RotateInitial();

        TilePlacer_Double placer = Instantiate(gameController.prefab_tilePlacer_double, position, Quaternion.identity);
        placer.tile1 = tile1;
        placer.tile2 = tile2;
        tile1.transform.parent = placer.transform;
        tile2.transform.parent = placer.transform;

        tile1.transform.localPosition = new Vector3(-0.5f, 0, 0);
        tile2.transform.localPosition = new Vector3(0.5f, 0, 0);

        placer.gameController = gameController;
        placer.initialPosition = position;

        numRotations1 = 1;
        for (int i = 0; i < numRotations1; i++)
            placer.Rotate(true);

        placer.Initialize();


        return placer;
    }

    public static void CompleteTutorial()
    {
        // Stored under the same key that IsTutorialComplete checks.
        PlayerPrefs.SetInt("tutorialComplete", 1);
    }

    public static bool IsTutorialComplete()
    {
        // Checks only that the key exists, so any stored value counts as complete.
        return PlayerPrefs.HasKey("tutorialComplete");
    }
}
