/*
 * Stands in for the engine's main loop, driven from the console. Main applies an optional seed,
 * registers the scene builders, loads Home and prints the first screen. It then reads one command
 * per line, echoes it and passes the split words to Run. Run returns null when the command acted,
 * so Main prints the whole screen, or a one-line answer when nothing changed. "quit" pauses, saves
 * PlayerPrefs and ends the loop without printing.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the engine's part for the game: starts at Home, reads one command a line, runs the frames
/// that it takes, and prints the screen. See the README for the commands.
/// </summary>
public static class Program {

    public static void Main(string[] args) {
        // Stopping at i + 1 keeps a trailing "--seed" with no value from reading past the array; a
        // value that is not an integer makes int.Parse throw.
        for (int i = 0; i + 1 < args.Length; i++) {
            if (args[i] == "--seed") {
                UnityEngine.Random.InitState(int.Parse(args[i + 1]));
            }
        }
        Scenes.Register();
        SceneManager.LoadScene("Home");
        Player.Frames(2);
        Console.Write(TextScreen.Render());
        string line;
        while ((line = Console.ReadLine()) != null) {
            // Runs of spaces count as one separator, and a blank line is skipped without an echo.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit") {
                Host.Pause(true);
                PlayerPrefs.Save();
                return;
            }
            string answer = Run(words);
            Console.Write(answer != null ? answer + "\n" : TextScreen.Render());
        }
    }

    static float Number(string[] words, int index) {
        float value;
        // Yields NaN when the word is missing or is not a number; the invariant culture makes
        // "1.5" parse the same in every locale.
        return index < words.Length && float.TryParse(words[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : float.NaN;
    }

    /// <summary>
    /// Carries out one command; returns a one-line answer when it changes nothing.
    /// </summary>
    static string Run(string[] words) {
        GameController game = Player.Game();
        bool inGame = game != null;
        // A missing or unreadable slot becomes 0, which Player never matches, so "tap" alone
        // answers "no piece in slot 0"; the cast truncates, so "2.7" means slot 2.
        int slot = (int)(float.IsNaN(Number(words, 1)) ? 0 : Number(words, 1));
        switch (words[0]) {
            case "game":
            case "tutorial":
                SceneManager.LoadScene(words[0] == "game" ? "Game" : "Tutorial");
                Player.Wait(1);
                return null;
            case "tap":
                // Each break falls through to the shared "can't do that here" answer below.
                if (!inGame) break;
                return Player.Tap(slot) ? null : "no piece in slot " + slot;
            case "drag":
                if (!inGame || float.IsNaN(Number(words, 2)) || float.IsNaN(Number(words, 3))) break;
                if (!Player.Drag(slot, Number(words, 2), Number(words, 3))) {
                    return "no piece in slot " + slot;
                }
                // Runs frames until any scoring pass the drop set off is over, so the printed
                // screen shows the settled board.
                Player.Settle();
                return null;
            case "wait":
                if (float.IsNaN(Number(words, 1))) break;
                Player.Wait(Number(words, 1));
                return null;
            case "pause":
            case "resume":
                // "pause" passes true and "resume" false; the single frame lets the change take
                // effect before the screen is printed.
                Host.Pause(words[0] == "pause");
                Player.Frames(1);
                return null;
            case "restart":
                if (!inGame) break;
                game.Restart();
                Player.Wait(1);
                return null;
            case "home":
                if (!inGame) break;
                // Only the exact second word "save" asks Home to save; "home" alone or "home x"
                // passes false.
                game.Home(words.Length > 1 && words[1] == "save");
                Player.Wait(1);
                return null;
            case "highscores":
                if (!inGame) break;
                game.ShowHighScores();
                return null;
            case "share":
                FacebookController[] facebook = UnityEngine.Object.FindObjectsOfType<FacebookController>();
                if (facebook.Length == 0) break;
                facebook[0].Share();
                Player.Frames(1);
                return null;
            case "show":
                // Acts on nothing but returns null, so Main prints the screen.
                return null;
        }
        return "can't do that here: " + string.Join(" ", words);
    }
}
