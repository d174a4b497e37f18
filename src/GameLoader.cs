using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Saves the game under "savedGame" and rebuilds it. The save is a line for the score (with any
/// addition that a scoring pass has yet to add), then "tile x y kind turn" for each tile on the board
/// and "piece x y turns kind turn [kind turn]" for each piece in the hand: its slot, its quarter
/// turns, and its tiles as tile1 and tile2 are now.
/// </summary>
public static class GameLoader
{
    private const string KEY = "savedGame";

    public static bool HasSavedGame()
    {
        return PlayerPrefs.HasKey(KEY);
    }

    /// <summary>
    /// Tutorials and lost games are never saved. A finished track still on the board is saved as
    /// it is and plays out again on load.
    /// </summary>
    public static bool TrySaveGame(GameController game, SafePlayerPrefs spp)
    {
        if (game.tutorialController != null || game.state == GameController.STATE.LOSE || game.state == GameController.STATE.LOSE_TRANSITION)
        {
            return false;
        }
        List<string> lines = new List<string> { game.ScoreWithPendingAddition().ToString() };
        for (int x = 0; x < game.board.GetLength(0); x++)
        {
            for (int y = 0; y < game.board.GetLength(1); y++)
            {
                if (game.board[x, y] != null)
                {
                    lines.Add("tile " + x + " " + y + " " + game.board[x, y].kind + " " + game.board[x, y].turn);
                }
            }
        }
        foreach (TilePlacer placer in Object.FindObjectsOfType<TilePlacer>())
        {
            int turns = (Mathf.RoundToInt(-placer.smoothTransition.GetRotation() / 90) % 4 + 4) % 4;
            string line = "piece " + placer.initialPosition.x.ToString(CultureInfo.InvariantCulture) + " " +
                placer.initialPosition.y.ToString(CultureInfo.InvariantCulture) + " " + turns;
            TilePlacer_Double placerDouble = placer as TilePlacer_Double;
            Tile[] tiles = placerDouble != null ? new Tile[] { placerDouble.tile1, placerDouble.tile2 } : new Tile[] { ((TilePlacer_Single)placer).tile1 };
            foreach (Tile tile in tiles)
            {
                line += " " + tile.kind + " " + tile.turn;
            }
            lines.Add(line);
        }
        PlayerPrefs.SetString(KEY, string.Join("\n", lines));
        spp.Save();
        PlayerPrefs.Save();
        return true;
    }

    /// <summary>
    /// Loads nothing and returns false when the save was edited outside the game or can't be read.
    /// </summary>
    public static bool TryLoadGame(GameController game, SafePlayerPrefs spp)
    {
        if (spp.HasBeenEdited())
        {
            return false;
        }
        int score;
        List<int[]> tiles = new List<int[]>();
        List<float[]> pieces = new List<float[]>();
        try
        {
            string[] lines = PlayerPrefs.GetString(KEY).Split('\n');
            score = int.Parse(lines[0]);
            for (int i = 1; i < lines.Length; i++)
            {
                string[] parts = lines[i].Split(' ');
                float[] values = new float[parts.Length - 1];
                for (int j = 1; j < parts.Length; j++)
                {
                    values[j - 1] = float.Parse(parts[j], CultureInfo.InvariantCulture);
                }
                if (parts[0] == "tile" && values.Length == 4)
                {
                    int[] tile = { (int)values[0], (int)values[1], (int)values[2], (int)values[3] };
                    // Both throw for a cell off the board or an unknown kind.
                    if (game.board[tile[0], tile[1]] != null || Prefab(game, tile[2]) == null)
                    {
                        return false;
                    }
                    tiles.Add(tile);
                }
                else if (parts[0] == "piece" && (values.Length == 5 || values.Length == 7))
                {
                    for (int j = 3; j < values.Length; j += 2)
                    {
                        Prefab(game, (int)values[j]);
                    }
                    pieces.Add(values);
                }
                else
                {
                    return false;
                }
            }
        }
        catch (System.Exception)
        {
            return false;
        }

        int startTiles = 0;
        foreach (int[] saved in tiles)
        {
            Tile tile = Object.Instantiate(Prefab(game, saved[2]), new Vector3(saved[0], saved[1], 1), Quaternion.identity);
            for (int i = 0; i < saved[3]; i++)
            {
                tile.RotateInitial();
            }
            tile.transform.parent = game.parent_placedTiles.transform;
            game.board[saved[0], saved[1]] = tile;
            startTiles += tile.start ? 1 : 0;
        }

        int singleTilePlacers = 0;
        foreach (float[] piece in pieces)
        {
            Vector3 spawnPosition = new Vector3(piece[0], piece[1], TilePlacer.REST_HEIGHT);
            int turns = (int)piece[2];
            // Each tile was spawned with its own turns less the piece's, and the piece then turned.
            List<Tile> pieceTiles = new List<Tile>();
            for (int j = 3; j < piece.Length; j += 2)
            {
                Tile tile = Object.Instantiate(Prefab(game, (int)piece[j]));
                for (int i = 0; i < ((int)piece[j + 1] - turns + 4) % 4; i++)
                {
                    tile.RotateInitial();
                }
                pieceTiles.Add(tile);
                startTiles += tile.start ? 1 : 0;
            }

            TilePlacer tilePlacer;
            if (pieceTiles.Count == 2)
            {
                // Each turn from WIDE to TALL swaps tile1 and tile2; one or two turns swap them once.
                if (turns == 1 || turns == 2)
                {
                    pieceTiles.Reverse();
                }
                TilePlacer_Double placerDouble = Object.Instantiate(game.prefab_tilePlacer_double, spawnPosition, Quaternion.identity);
                placerDouble.tile1 = pieceTiles[0];
                placerDouble.tile2 = pieceTiles[1];
                pieceTiles[0].transform.parent = placerDouble.transform;
                pieceTiles[1].transform.parent = placerDouble.transform;
                pieceTiles[0].transform.localPosition = new Vector3(-0.5f, 0, 0);
                pieceTiles[1].transform.localPosition = new Vector3(0.5f, 0, 0);
                tilePlacer = placerDouble;
            }
            else
            {
                TilePlacer_Single placerSingle = Object.Instantiate(game.prefab_tilePlacer_single, spawnPosition, Quaternion.identity);
                placerSingle.tile1 = pieceTiles[0];
                pieceTiles[0].transform.parent = placerSingle.transform;
                pieceTiles[0].transform.localPosition = new Vector3(0, 0, 0);
                tilePlacer = placerSingle;
                singleTilePlacers++;
            }
            tilePlacer.gameController = game;
            tilePlacer.initialPosition = spawnPosition;
            for (int i = 0; i < turns; i++)
            {
                tilePlacer.Rotate(true);
            }
            tilePlacer.Initialize();
        }

        game.score = score;
        game.numberOfStartTiles = startTiles;
        game.numSingleTilePlacers = singleTilePlacers;
        return true;
    }

    public static void ClearSavedGame(SafePlayerPrefs spp)
    {
        PlayerPrefs.DeleteKey(KEY);
        spp.Save();
    }

    private static Tile Prefab(GameController game, int kind)
    {
        return kind < 0 ? game.prefab_tile_start : game.prefab_tiles[kind];
    }
}
