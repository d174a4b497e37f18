using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install would: no PlayerPrefs, no objects kept from another scene,
/// a portrait screen and a fixed seed. The scenes are the example's.
/// </summary>
public abstract class GameTest {

    protected StringWriter output = new StringWriter();

    static GameTest() {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json"));
        Scenes.Register();
    }

    protected GameTest() {
        Console.SetOut(output);
        PlayerPrefs.DeleteAll();
        Screen.SetResolution(1080, 1920, false);
        // A scene load left pending by the last test happens first.
        Host.Frame();
        foreach (MonoBehaviour kept in new MonoBehaviour[] { AdController.instance, MusicController.instance }) {
            if (kept != null) {
                UnityEngine.Object.Destroy(kept.gameObject);
            }
        }
        Host.Frame();
        AdController.instance = null;
        MusicController.instance = null;
        UnityEngine.Random.InitState(7);
    }

    /// <summary>
    /// Loads a scene; with save lines, from a game saved as GameLoader writes it.
    /// </summary>
    protected GameController Load(string scene, params string[] save) {
        if (save.Length > 0) {
            PlayerPrefs.SetString("savedGame", string.Join("\n", save));
            new SafePlayerPrefs("YOUR_SAVE_SECRET_KEY", new string[] { "savedGame" }).Save();
        }
        SceneManager.LoadScene(scene);
        Player.Frames(2);
        return Player.Game();
    }

    /// <summary>
    /// A board full of straights but for cells (0, 0) and (1, 0), and a piece of two straights
    /// that fills them.
    /// </summary>
    protected GameController LoadAlmostFull(int score) {
        List<string> save = new List<string> { score.ToString() };
        for (int x = 0; x < 4; x++) {
            for (int y = 0; y < 4; y++) {
                if (y > 0 || x > 1) {
                    save.Add("tile " + x + " " + y + " 3 0");
                }
            }
        }
        save.Add("piece 1.9 -4.1 0 3 0 3 0");
        return Load("Game", save.ToArray());
    }

    /// <summary>
    /// A hole at (3, 1) facing west, a straight at (0, 1), and a piece of two straights in hand that
    /// finishes the track of four tiles on (1, 1) and (2, 1).
    /// </summary>
    protected GameController LoadOneTrack() {
        return Load("Game", "0", "tile 0 1 3 0", "tile 3 1 -1 3", "piece 1.9 -4.1 0 3 0 3 0");
    }

    protected static void RunUntil(Func<bool> done) {
        for (int i = 0; i < 3000 && !done(); i++) {
            Host.Frame();
        }
    }

    protected static Tile Place(GameController game, int kind, int turns, int x, int y) {
        Tile tile = UnityEngine.Object.Instantiate(kind < 0 ? game.prefab_tile_start : game.prefab_tiles[kind], new Vector3(x, y, 1), Quaternion.identity);
        for (int i = 0; i < turns; i++) {
            tile.RotateInitial();
        }
        return game.board[x, y] = tile;
    }
}
